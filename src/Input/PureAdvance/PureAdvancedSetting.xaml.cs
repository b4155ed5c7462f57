/*
 * Code-behind for a dialog window that edits one assay's advanced settings in a grid. The
 * constructor builds the view model from the assay and the passed view model and hooks the Loaded
 * and context-menu events. The Loaded handler then sets the data context and binds the grid to the
 * view model's SettingTable. OK runs the view model's OK command and closes the dialog with a true
 * result.
 */
using System.Windows;
using System.Windows.Controls;
using BelneLia.TorroRex.BasicScreens;
using BelneLia.TorroRex.GridControls.EventArgs;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.BasicScreens.Input.PureAdvance
{
    /// <summary>
    /// PureAdvancedSetting.xaml 的交互逻辑
    /// </summary>
    public partial class PureAdvancedSetting : Window
    {
        private PureAdvancedSettingViewModel ViewModel;      
      
        public PureAdvancedSetting(IValvariaAssay assay, IUnityContainer UnityContainer ,IValvariaViewModel gcvm)
        {
            InitializeComponent();
            this.Title = string.Format(Localization.VALVARIABasicScreensResource.AdvancedTitle, assay.Name);
            this.ViewModel = new PureAdvancedSettingViewModel(assay, gcvm);

            // Setting the DataContext and the grid binding waits for Loaded rather than running in
            // the constructor.
            this.Loaded += PureAdvancedSetting_Loaded;
            this.settinggrid.MainGrid.DefaultContextMenuOpening += settinggrid_DefaultContextMenuOpening;
            this.SetValue(BelneLia.TorroRex.UI.Infrastructure.VALVARIAHelpProvider.HelpIdProperty, "444");
        }

        #region Delegates
        void PureAdvancedSetting_Loaded(object sender, RoutedEventArgs e)
        {
            this.DataContext = this.ViewModel;
            this.settinggrid.ViewModel = this.ViewModel;
            this.settinggrid.SetGridBinding("ViewModel.SettingTable");
        }

        void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // The settings are written to the assay before the window closes. Setting
            // DialogResult closes a window shown with ShowDialog. Cancel needs no handler because
            // its button has IsCancel set.
            this.ViewModel.CommandOnOK.Execute(null);
            this.DialogResult = true;
        }

        void settinggrid_DefaultContextMenuOpening(object sender, DefaultContextMenuEventArgs e)
        {
            // Only menus opened from a row header or a cell are replaced, and menus opened
            // elsewhere keep their default items.
            if (e.IsOpenFromRowHeader || e.IsOpenFromGridCell)
            {
                // Clearing first leaves the remove item as the only entry.
                e.DefaultContextMenu.Items.Clear();

                //Add Delete option
                var menuRemove = new MenuItem
                {
                    Header = Localization.VALVARIABasicScreensResource.MenuItem_RemoveComponent,
                    CommandParameter = sender,
                    Command = this.ViewModel.CommandOnDeleteRow,
                    CommandTarget = sender as IInputElement
                };
                e.DefaultContextMenu.Items.Add(menuRemove);
            }
        }
        #endregion
    }
}
