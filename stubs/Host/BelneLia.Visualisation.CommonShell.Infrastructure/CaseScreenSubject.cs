// Stand-in for the shell's subject of a case screen: the case's name and its view model.
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.Visualisation.CommonShell.Infrastructure
{
    /// <summary>
    /// What a case screen shows.
    /// </summary>
    public class CaseScreenSubject : ScreenSubject
    {
        /// <summary>
        /// The case's name, the screen's header.
        /// </summary>
        public string CaseName { get; set; }

        /// <summary>
        /// The case node.
        /// </summary>
        public IValvariaViewModel ViewModel { get; set; }

        /// <summary>
        /// Subjects of the same case node show the same screen.
        /// </summary>
        public override bool Equals(object obj)
        {
            CaseScreenSubject other = obj as CaseScreenSubject;
            return other != null && ReferenceEquals(other.ViewModel, ViewModel);
        }

        /// <summary>
        /// The hash of the case node.
        /// </summary>
        public override int GetHashCode()
        {
            return ViewModel == null ? 0 : ViewModel.GetHashCode();
        }
    }
}
