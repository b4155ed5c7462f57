/*
 * Hosts a file list in a wizard or generic window and forwards file choices to its view model as
 * commands. Assigning ViewModel makes it the data context and rebuilds the Open and Check buttons
 * exposed through CustomerizedButtons. Open shows a multi-select Excel file dialog and sends the
 * chosen paths as "AddFiles", while Remove sends the selected list items as "RemoveFiles". Remove
 * is enabled only while the list has a selection, and ItemCounts reports whether a string sequence
 * has any items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.Localization;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Interaction logic for VALVARIAOpenFileControl.xaml
    /// </summary>
    public partial class VALVARIAOpenFileControl : IValvariaWizardWorkspaceControl, IValvariaGenericWindowContent
    {
        #region Dependency properties and general properties

        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register("ViewModel",
           typeof(IValvariaViewModel), typeof(VALVARIAOpenFileControl), new UIPropertyMetadata(null, OnViewModelPropertyChanged));

        /// <summary>
        /// Dependency property for the CustomerizedButtons property.
        /// </summary>
        public static readonly DependencyProperty CustomerizedButtonsProperty = DependencyProperty.Register("CustomerizedButtons",
                                                                               typeof(List<Button>), typeof(VALVARIAOpenFileControl), new UIPropertyMetadata(null));

        /// <summary>
        /// This one list instance is cleared and refilled each time the view model changes, and it
        /// is then assigned to CustomerizedButtons.
        /// </summary>
        private List<Button> _customerBtns = new List<Button>();
        #endregion

        #region Constructors /Destructor
        public VALVARIAOpenFileControl()
        {
            InitializeComponent();
            // ViewModel still holds its default null here, so the real data context arrives
            // through OnViewModelPropertyChanged.
            this.DataContext = ViewModel;
        }

        #endregion

        #region Callbacks

        // ViewModel
        public IValvariaViewModel ViewModel
        {
            get { return (IValvariaViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        /// <summary>
        /// A null new value keeps the previous data context, but the buttons are still rebuilt.
        /// </summary>
        private static void OnViewModelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VALVARIAOpenFileControl control = d as VALVARIAOpenFileControl;
            if (control != null)
            {
                if (e.NewValue != null)
                    control.DataContext = e.NewValue;

                control.SetOpenButton();
            }
        }
        #endregion

        #region Dependency members

        /// <summary>
        /// Gets or sets the unity container.
        /// </summary>
        /// <value>The unity container.</value>
        [Dependency]
        public IUnityContainer UnityContainer { get; set; }

        /// <summary>
        /// Gets or sets the event aggregator.
        /// </summary>
        /// <value>The event aggregator.</value>
        [Dependency]
        public IEventAggregator EventAggregator { get; set; }


        #endregion

        #region Private method

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            {
                // The filter offers two choices, .xlsx and .xls, and the dialog lets the user pick
                // several files at once.
                var openFileDialog = new Microsoft.Win32.OpenFileDialog
                {
                    DefaultExt = "xlsx",
                    Filter = "Ixrario Excel File (*.xlsx)|*.xlsx|Ixrario Excel File (*.xls)|*.xls"
                };

                openFileDialog.Multiselect = true;
                bool? dlgResult = openFileDialog.ShowDialog();
                // A cancelled or closed dialog, or an empty pick, sends nothing to the view model.
                if (dlgResult == null || !dlgResult.Value || openFileDialog.FileNames.Count() <= 0)
                    return;
                
                if (ViewModel != null)
                {
                    // The view model receives the full paths as a string array under the
                    // "AddFiles" command.
                    ViewModel.RunCommand("AddFiles", openFileDialog.FileNames);
                }
                
                GridView gView = this.ListView.View as GridView;
                if (gView != null)
                {
                    foreach (GridViewColumn column in gView.Columns)
                    {
                        // Width is set to a concrete value first, so that the following NaN counts
                        // as a change even when the column was already auto-sized.
                        column.Width = column.ActualWidth;
                        column.Width = Double.NaN; //forcing the column to recalculate its size, this will give it auto width now.
                    }
                }
            }
        }

        public List<Button> CustomerizedButtons
        {
            get { return (List<Button>)GetValue(CustomerizedButtonsProperty); }
            set { SetValue(CustomerizedButtonsProperty, value); }
        }

        /// <summary>
        /// Recreates the Open and Check buttons. Only Open gets a click handler here. It then syncs
        /// the Remove button's enabled state with the current list selection.
        /// </summary>
        private void SetOpenButton()
        {
            this._customerBtns.Clear();

            Button openFile = new Button()
            {
                Content = VALVARIABasicScreensResource.BtnOpen,
            };
            openFile.Click += Button_Click;
            
            Button checkCon = new Button()
            {
                Content = VALVARIABasicScreensResource.BtnCheck,
            };

            this._customerBtns.Add(openFile);
            this._customerBtns.Add(checkCon);
            // Assigning the list to the dependency property publishes the buttons to whatever
            // binds CustomerizedButtons.
            CustomerizedButtons = this._customerBtns;

            if (this.ListView.SelectedItems.Count > 0)
                Remove.IsEnabled = true;
            else
                Remove.IsEnabled = false;
        }

        private void Remove_Click(object sender, RoutedEventArgs e)
        {
            var result = new List<String>();
            
            foreach (var selectedItem in this.ListView.SelectedItems)
            {
                if (selectedItem != null)
                {
                    // Items are sent by their ToString text, so the view model must match files by
                    // that string.
                    result.Add(selectedItem.ToString());
                }
            }
            ViewModel.RunCommand("RemoveFiles", result.ToArray());
        }

        #endregion

        #region IWizardWorkspaceContent Members

        /// <summary>
        /// Determines whether this instance can close.
        /// </summary>
        /// <returns></returns>
        public bool CanClose()
        {
            return true;
        }

        /// <summary>
        /// Gets the user interface.
        /// </summary>
        /// <returns></returns>
        public Control GetUI()
        {
            return this;
        }
        #endregion

        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.ListView.SelectedItems.Count > 0)
                Remove.IsEnabled = true;
            else
                Remove.IsEnabled = false;
        }
    }
    
    public class ItemCounts : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Returns true only for a non-empty string sequence. Null or any other type gives false.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            IEnumerable<string> it = value as IEnumerable<string>;
            if (it != null)
            {
                if (it.Count() > 0)
                    return true;
                else
                    return false;
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // UnsetValue means no value flows back to the source.
            return DependencyProperty.UnsetValue;
        }
    }
}
