/*
 * Lets the user choose properties in a grid and asks the injected view model to compute Frechet
 * distances over them. The view model also becomes the DataContext. On Loaded the grid is filled
 * from its PropertyNames. CompareCommand passes the grid's chosen properties to the view model's
 * "Calculate" command.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.BasicScreens
{
    using UI = BelneLia.TorroRex.UI.Infrastructure;

    /// <summary>
    /// Interaction logic for TestFrechetWindow.xaml
    /// </summary>
    public partial class TestFrechetWindow : Window
    {
        private TestFrechetWindowViewModel _viewModel;
        private VALVARIAPropertySelectionViewModel _gridviewModel;

        public TestFrechetWindow()
        {
            // CompareCommand is a plain property with no change notification, so it is created
            // before InitializeComponent, ahead of anything in the XAML that reads it.
            InitCommands();
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(TestFrechetWindow_Loaded);
        }

        /// <summary>
        /// Done on Loaded rather than in the constructor, because the injected view models are only
        /// set after construction.
        /// </summary>
        void TestFrechetWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            InitializeGrid();
        }

        [Dependency]
        public TestFrechetWindowViewModel ViewModel
        {
            get { return _viewModel; }
            set
            {
                _viewModel = value;
                this.DataContext = value;
            }
        }

        [Dependency]
        public VALVARIAPropertySelectionViewModel GridViewModel
        {
            get { return _gridviewModel; }
            set { _gridviewModel = value; }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }


        #region Private

        public void InitializeGrid()
        {
            PropertySelectGrid.ViewModel = _gridviewModel;
            _gridviewModel.OrderedProperties = ViewModel.PropertyNames.ToList();
            _gridviewModel.BuildData();
        }

        #endregion

        #region Compute Frechet Distance

        public ICommand CompareCommand { get; private set; }

        private void ExecuteCompareCommand(object args)
        {
            UI.VALVARIACommandGeneralResult properInfo = new UI.VALVARIACommandGeneralResult();
            _gridviewModel.RunCommand("GetProperties", properInfo);
            // Whatever "GetProperties" stored in Result is passed on as is, without a type check.
            ViewModel.RunCommand("Calculate", properInfo.Result);
        }

        private bool CanExecuteCompareCommand(object args)
        {
            // The command is always enabled.
            return true;
        }

        private void InitCommands()
        {
            CompareCommand = new DelegateCommand<object>(ExecuteCompareCommand, CanExecuteCompareCommand);
        }

        #endregion
    }
}
