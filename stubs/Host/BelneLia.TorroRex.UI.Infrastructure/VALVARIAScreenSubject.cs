// Stand-in for the host's screen subject of a view model's screen: the screen is opened on the
// view model. Two subjects are equal when they hold the same view model, so the shell reuses the
// tab already open on it.
using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// A screen subject holding the view model the screen shows.
    /// </summary>
    public class VALVARIAScreenSubject : ScreenSubject
    {
        /// <summary>
        /// The view model the screen shows.
        /// </summary>
        public IValvariaViewModel ViewModel { get; set; }

        /// <summary>
        /// Equal when the other subject is of the same type and holds the same view model.
        /// </summary>
        public override bool Equals(object obj)
        {
            VALVARIAScreenSubject other = obj as VALVARIAScreenSubject;
            return other != null && other.GetType() == GetType() && ReferenceEquals(other.ViewModel, ViewModel);
        }

        /// <summary>
        /// The view model's hash code.
        /// </summary>
        public override int GetHashCode()
        {
            return ViewModel == null ? 0 : ViewModel.GetHashCode();
        }
    
        /// <summary>
        /// Whether the subject carries no view model.
        /// </summary>
        public bool IsEmpty()
        {
            return ViewModel == null;
        }
    }
}
