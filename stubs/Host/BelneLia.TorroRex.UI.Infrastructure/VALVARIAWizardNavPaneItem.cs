// Stand-in for the host's VALVARIAWizardNavPaneItem: a step's entry in the wizard's navigation
// pane, its image and its text. The image is kept as an object so that the wizard's view models
// stay free of WPF types.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// A step's entry in the wizard's navigation pane.
    /// </summary>
    public class VALVARIAWizardNavPaneItem
    {
        /// <summary>
        /// An entry with the given image (an ImageSource) and text.
        /// </summary>
        public VALVARIAWizardNavPaneItem(object image, string indicatorText)
        {
            Image = image;
            IndicatorText = indicatorText;
        }

        /// <summary>
        /// The entry's image, an ImageSource or null.
        /// </summary>
        public object Image { get; set; }

        /// <summary>
        /// The entry's text, the step's title.
        /// </summary>
        public string IndicatorText { get; set; }
    }
}
