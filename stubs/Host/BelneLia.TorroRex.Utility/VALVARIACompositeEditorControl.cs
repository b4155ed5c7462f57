// Stand-in for the host's composite editor: the base of the module's grid editors, a plain WPF
// control holding its view model.
using System.Windows.Controls;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// A grid editor bound to a view model.
    /// </summary>
    public class VALVARIACompositeEditorControl : UserControl
    {
        /// <summary>
        /// The editor's view model.
        /// </summary>
        public IValvariaViewModel ViewModel { get; set; }

        /// <summary>
        /// Records a change of a property's data, such as its unit, through the view model's
        /// "UpdatePropertyData" command.
        /// </summary>
        public virtual void UpdatePropertyData(string propertyName, string value)
        {
            if (ViewModel != null)
            {
                ViewModel.RunCommand("UpdatePropertyData", new string[] { propertyName, value });
            }
        }
    }
}
