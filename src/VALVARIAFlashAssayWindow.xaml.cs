/*
 * Provides a window that edits flash-assay data through three child editors sharing one view
 * model, and decides what happens to unsaved input on close. Setting ViewModel makes it the
 * DataContext. BindingViewModelToChild binds each child editor's ViewModel to the window's, and
 * InitializeData builds the data, so ViewModel must be set before InitializeData is called. The
 * buttons clear _ConfirmClose before closing so that Window_Closing skips its own prompt.
 */
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure.Contracts;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Unity;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Shapes;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Interaction logic for VALVARIAFlashAssayWindow.xaml
    /// </summary>
    public partial class VALVARIAFlashAssayWindow : Window
    {
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ViewModel",
                typeof(IValvariaViewModel),
                typeof(VALVARIAFlashAssayWindow),
                new UIPropertyMetadata(null, OnViewModelPropertyChanged));

        /// <summary>
        /// Stays true until a button has already handled the close, so Window_Closing prompts only
        /// for other ways of closing.
        /// </summary>
        private bool _ConfirmClose = true;

        public VALVARIAFlashAssayWindow()
        {
            
            InitializeComponent();

        }

        public IValvariaViewModel ViewModel
        {
            get { return (IValvariaViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }       
        private static void OnViewModelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            VALVARIAFlashAssayWindow ctl = d as VALVARIAFlashAssayWindow;
            // The instance handler ignores the old and new values and reads ViewModel directly.
            ctl.OnViewModelChanged(args.OldValue as IValvariaViewModel, args.NewValue as IValvariaViewModel);
        }

        void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            DataContext = this.ViewModel;
        }

        public void BindingViewModelToChild()
        {
            FlashAssayBulkValue.SetBinding(VALVARIACompositeEditorControl.ViewModelProperty, new Binding() { Source = this, Path = new PropertyPath("ViewModel") });
            FlashAssayDistillationTypeValue.SetBinding(VALVARIACompositeEditorControl.ViewModelProperty, new Binding() { Source = this, Path = new PropertyPath("ViewModel") });
            FlashAssayDistillationValue.SetBinding(VALVARIACompositeEditorControl.ViewModelProperty, new Binding() { Source = this, Path = new PropertyPath("ViewModel") });
        }

        public void InitializeData()
        {
            this.ViewModel.BuildData();
        }

        /// <summary>
        /// Unity fills this through property injection when the window is built up by the
        /// container.
        /// </summary>
        [Dependency]
        public IUnityContainer Container { get; set; }

        private void btn_Recharacterize_Click(object sender, RoutedEventArgs e)
        {
            // Cleared first because Close raises Closing synchronously, which would otherwise
            // prompt again.
            _ConfirmClose = false;
            this.ViewModel.RunCommand("UpdateChange", null);
            (this.ViewModel as VALVARIAFlashAssayViewModel).ReCharacterizeAssayWithFlashData();
            Close();
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Only dirty data asks for confirmation: Cancel keeps the window open, while OK
            // restores the flash data before closing.
            if (this.ViewModel.IsDirty)
            {
                MessageBoxResult res = MessageBox.Show(VALVARIABasicScreensResource.Msg_FlashAssayInputLost, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OKCancel, MessageBoxImage.Asterisk);
                if (res == MessageBoxResult.Cancel)
                    return;
                (this.ViewModel as VALVARIAFlashAssayViewModel).RestoreFlashData();
            }
            _ConfirmClose = false;
            Close();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!_ConfirmClose)
            {
                e.Cancel = false;
            }
            else
            {
                // Cancel in the prompt vetoes the close; otherwise the flash data is restored,
                // even when nothing was dirty.
                if (this.ViewModel.IsDirty)
                {
                    MessageBoxResult res = MessageBox.Show(VALVARIABasicScreensResource.Msg_FlashAssayInputLost, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OKCancel, MessageBoxImage.Asterisk);
                    if (res == MessageBoxResult.Cancel)
                    {
                        e.Cancel = true;
                        return;
                    }
                }
                (this.ViewModel as VALVARIAFlashAssayViewModel).RestoreFlashData();
            }
        }
    }
}
