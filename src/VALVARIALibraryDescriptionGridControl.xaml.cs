/*
 * Shows the library description grid as a shell screen. On initialization it takes the view model
 * from the screen subject and uses that view model's name as the header. It then creates the grid
 * control with the grid bound to the view model's Table and makes that control the screen content.
 * Loading and unloading switch the screen type between LibraryScreen and None.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.BasicScreens
{
    public class VALVARIALibraryScreen : VALVARIABasicScreen 
    {

        #region Basic Methods (Override from UserControl)

        /// <summary>
        /// VALVARIALibraryViewModel.NodeConfig uses this key as MainFactoryKey, so the library node
        /// opens this screen.
        /// </summary>
        public static string FactoryKey { get { return "VALVARIALibraryScreenFactory"; } }
        #endregion

        public IValvariaViewModel ViewModel { get; set; }

        #region IAFAMBasicScreen implementations

        public override void InitializeScreen(IUnityContainer container, Visualisation.CommonShell.ScreenSubject screenSubjectOpaque, Visualisation.CommonShell.ScreenState screenState)
        {
            base.InitializeScreen(container, screenSubjectOpaque, screenState);

            // The subject must be an VALVARIAScreenSubject with a view model. Any other subject leaves
            // this null, and the next line throws.
            var subject = screenSubjectOpaque as VALVARIAScreenSubject;
            this.Header = subject.ViewModel.Name; 

            // An empty or null group on the subject leaves whatever value the base initialization
            // set.
            if (!string.IsNullOrEmpty(screenSubjectOpaque.NavigationGroupKey))         
                this.NavigationGroupKey = screenSubjectOpaque.NavigationGroupKey;

            // The screen keeps the same view model instance it hands to the grid control, so both
            // work on one Table.
            ViewModel = subject.ViewModel;
            var view = new VALVARIALibraryDescriptionGridControl() { ViewModel = ViewModel };
            view.SetGridBinding("ViewModel.Table");
            Content = view;
            // The background is a fixed opaque colour with red 239, green 243 and blue 255.
            this.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(239, 243, 255));
            this.Focusable = false;
        }

        public override void VALVARIAScreen_Loaded(object sender, RoutedEventArgs e)
        {
            this.ScreenType = VALVARIAScreenType.LibraryScreen;
        }

        public override void VALVARIAScreen_Unloaded(object sender, RoutedEventArgs e)
        {
            this.ScreenType = VALVARIAScreenType.None;
        }

        #endregion IAFAMBasicScreen implementations
    }
}
