/*
 * Provides a modal window for editing one VALVARIAPropertyData, which the second constructor
 * stores and also sets as the DataContext for the XAML bindings. Text boxes are checked as the
 * user types and when they lose focus. The tag box has its spaces removed and is checked for
 * format and for clashes with other properties, using an IValvariaPropertyList resolved through
 * the injected Container. The precision box must hold digits, and other boxes must parse as
 * doubles. A failed check disables the OK button and a later successful check enables it again.
 * OK, Cancel and Reset close the window and record the outcome as flags on the view model, and
 * Cancel also calls RestoreInitialData.
 */
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.UI.Infrastructure;
using Microsoft.Practices.Unity;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Practices.Composite.Presentation.Commands;
using System.Windows.Input;
using System.Text.RegularExpressions;
using BelneLia.TorroRex.ServiceLayer;
using BelneLia.TorroRex.Data;
using BelneLia.TorroRex.GridControls.RecordExtend;
using BelneLia.TorroRex.Localization;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Interaction logic for VALVARIAPropertyDetailDataControl.xaml
    /// </summary>
    public partial class VALVARIAPropertyDetailDataControl : Window
    {
        /// <summary>
        /// Backing field for ViewModel. The parameterless constructor leaves it null, and the
        /// button handlers use it without a check, so it must be set through ViewModel before any
        /// button is pressed.
        /// </summary>
        VALVARIAPropertyData _ViewModel = null;
        /// <summary>
        /// Filled by Unity property injection when the window is built up through the container.
        /// The tag handlers resolve IValvariaPropertyList from it, so those handlers need it set
        /// before the tag box is edited.
        /// </summary>
        [Dependency]
        public IUnityContainer Container { get; set; }

        public VALVARIAPropertyDetailDataControl()
        {
            InitializeComponent();       
        }

        /// <summary>
        /// Chains to the parameterless constructor so that InitializeComponent runs before
        /// DataContext is set, and the XAML bindings then resolve against vm.
        /// </summary>
        public VALVARIAPropertyDetailDataControl(VALVARIAPropertyData vm)
            : this()
        {
            this.ViewModel = vm;
            this.DataContext = this.ViewModel;
        }
          
        public VALVARIAPropertyData ViewModel
        {
            get { return _ViewModel; }
            set { _ViewModel = value; }
        }

        private void btn_OK_Click(object sender, RoutedEventArgs e)
        {
            //First make sure, current property units are Ok.
            //Dont want to change units here, coz there are some grouping factors that can improve perf
            //Only store the fact that they should be changed in memory and then overwrite it at once later.
            ViewModel.OverwriteWithChangedUnits = false;
            // IsChecked is a nullable bool, so comparing with true turns an indeterminate (null)
            // check box into false.
            ViewModel.UpdateAssays = UpdateAssayCheckBox.IsChecked == true;
            // The global unit question is asked only when assays are to be updated and the units
            // differ. Answering No leaves OverwriteWithChangedUnits at the false set just above.
            if (UpdateAssayCheckBox.IsChecked == true && ViewModel.UnitsChanged())
            {
                MessageBoxResult mr = MessageBox.Show(VALVARIAShellResource.Message_ChangePropertyUnitsGlobally,
                                                  VALVARIAShellResource.Caption_UpdateAllAssays,
                                                  MessageBoxButton.YesNo);
                if (mr == MessageBoxResult.Yes)
                    ViewModel.OverwriteWithChangedUnits = true;
            }
            
            this.Close();
            // SaveChange is true only on this path; Cancel sets it false.
            ViewModel.SaveChange = true;
        }

        /// <summary>
        /// Besides clearing SaveChange, Cancel calls RestoreInitialData so that edits already
        /// pushed into the view model through bindings are undone.
        /// </summary>
        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            ViewModel.SaveChange = false;
            ViewModel.RestoreInitialData();
        }

        private void btn_Reset_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.OverwriteWithChangedUnits = false; // Need to cancel any unit changes before resetting everything
            MessageBoxResult mr = MessageBox.Show(VALVARIAShellResource.Message_ResetProperty,
                                                  VALVARIAShellResource.Shell_ProductName,
                                                  MessageBoxButton.OKCancel,
                                                  MessageBoxImage.Question);
            // Only OK in the confirmation box sets ResetProperty and closes the window. Cancel
            // keeps the window open and leaves the flag unchanged, although
            // OverwriteWithChangedUnits has already been cleared.
            if (mr == MessageBoxResult.OK)
            {
                ViewModel.ResetProperty = true;
                this.Close();
            }
          
        }

        private void AdjustOnCheck(object sender, EventArgs e)
        {
        }

        private void AdjustBulkValueOnCheck(object sender, EventArgs e)
        {
        }


        private void Window_Closed(object sender, EventArgs e)
        {

        }
      
        /// <summary>
        /// Both Enter and Tab request a focus move to the next element in tab order, so Enter steps
        /// through the boxes in the same way as Tab.
        /// </summary>
        void txtBox_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox txtBox = sender as TextBox;
            if ( txtBox == null)
                return;
            if (e.Key == Key.Enter )
            {
                txtBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
            if (e.Key == Key.Tab)
            {
                txtBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        /// <summary>
        /// Runs on every key release in the tag box. It removes all spaces, puts the caret back,
        /// and enables OK only when both tag checks pass.
        /// </summary>
        private void tb_Tag_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            
            TextBox txtBox = sender as TextBox;
            if (txtBox == null)
                return;
            var position = txtBox.SelectionStart;
            string sNewString = txtBox.Text;
            if (sNewString.Contains(" "))
            {
                sNewString = sNewString.Replace(" ", "");
            }
            txtBox.Text = sNewString;
            // Restores the caret after the text is rewritten. For example, "AB C" with the caret
            // at 4 becomes "ABC", and since 4 >= 3 the caret is placed at the end (3). A caret
            // inside the new text keeps its index.
            if(position >= sNewString.Length)
                txtBox.Select(sNewString.Length, 0);
            else
                txtBox.SelectionStart = position;
            // This call passes false as its second argument, while the focus-loss check passes
            // true, so the two handlers do not run the same format test.
            if (!VALVARIAUtility.isValidPropertyPIMSCode(sNewString, false))
            {
                btn_OK.IsEnabled = false;
                return;
            }
            // The clash check runs against the full property list resolved from Container. A tag
            // that is already in use disables OK, but the text is not changed here.
            if (!VALVARIAUtility.isPIMSPropertyCodeNotUsedByOtherProperty(Container.Resolve<IValvariaPropertyList>().Properties, sNewString, 1))
            {
                btn_OK.IsEnabled = false;
                return;
            }
            btn_OK.IsEnabled = true;
            return;
        }

        /// <summary>
        /// Validates a box when it loses focus, choosing the rule by the box's Name. Empty or null
        /// text skips every check and falls through to re-enable OK.
        /// </summary>
        void txtBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox txtBox = sender as TextBox;
            if (txtBox == null)
                return;
            string sNewString = txtBox.Text;
            if (!string.IsNullOrEmpty(sNewString))
            {
                // Precision must be one or more ASCII digits after trimming. For example, "12"
                // passes, while "-1", "1.5" and "1e3" show a message and disable OK.
                if (txtBox.Name.Equals("tb_Precision"))
                {
                    if (!Regex.IsMatch(sNewString.Trim(), @"^[0-9]+$"))
                    {
                        MessageBox.Show(VALVARIAShellResource.Message_IntegerValueNeeded,
                                         VALVARIAShellResource.Shell_ProductName,
                                        MessageBoxButton.OK,
                                        MessageBoxImage.Asterisk);
                        btn_OK.IsEnabled = false;
                        return;
                    }
                }

                // An invalid or clashing tag is replaced with the current property's PIMSTag and
                // OK is re-enabled, because the box then holds the stored tag again. Only a clash
                // shows a message.
                if (txtBox.Name.Equals("tb_Tag"))
                {
                    
                    //Check the tag text, if it is not a valid code, then reset it.
                    if (!VALVARIAUtility.isValidPropertyPIMSCode(sNewString, true))
                    {
                        txtBox.Text = ViewModel.GetCurrentProperty().PIMSTag;// Reset the tag.
                        txtBox.Text = ViewModel.GetCurrentProperty().PIMSTag;// Reset the tag.
                        btn_OK.IsEnabled = true;
                        return;
                    }
                    // The message is formatted with the rejected text, and the box is then reset.
                    if (!VALVARIAUtility.isPIMSPropertyCodeNotUsedByOtherProperty(Container.Resolve<IValvariaPropertyList>().Properties, sNewString, 1))
                    {
                        //Tag is re-named to be used by another property
                        MessageBox.Show(string.Format(Localization.VALVARIABasicScreensResource.Msg_PropertyTagAlreadyExists, sNewString),
                                            VALVARIAShellResource.Shell_ProductName,
                                           MessageBoxButton.OK,
                                           MessageBoxImage.Asterisk);
                        txtBox.Text = ViewModel.GetCurrentProperty().PIMSTag;// Reset the tag.
                        btn_OK.IsEnabled = true;
                        return;
                    }
                }
                else
                {
                    //Clone of default boiling point before the change of BP definitions. Do not check for valid numbers
                    if ((sNewString.Trim().ToUpperInvariant().Equals(Localization.VALVARIABasicScreensResource.TextIBP) ||
                        sNewString.Trim().ToUpperInvariant().Equals(Localization.VALVARIABasicScreensResource.TextFBP)) &&
                        (txtBox.Name.Equals("tb_MinTemp") || txtBox.Name.Equals("tb_MaxTemp")))
                        return;

                    // Remaining boxes, including the temperature boxes when they do not hold the
                    // IBP or FBP text, must parse with double.TryParse, which uses the current
                    // culture. Text that does not parse shows a message and disables OK.
                    double val = 0;
                    if (!double.TryParse(sNewString.Trim(), out val))
                    {
                        MessageBox.Show(VALVARIAShellResource.Message_DoubleValueNeeded,
                                          VALVARIAShellResource.Shell_ProductName,
                                         MessageBoxButton.OK,
                                         MessageBoxImage.Asterisk);
                        btn_OK.IsEnabled = false;
                        return;
                    }
                }
                
            }
            // Reached for empty text and for text that passed its box's checks, so a valid focus
            // loss enables OK again.
            if (!btn_OK.IsEnabled)
                btn_OK.IsEnabled = true;
        }


        private void UpdateAssayCheckBox_Checked(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Gives an enabled text box the user-modified font style when the user changes its text;
        /// disabled text boxes are given the normal read-only style.
        /// </summary>
        /// <param name="sender">
        ///  The textbox whose text was changed.
        ///  </param>
        private void textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox txtBox = sender as TextBox;
            if (txtBox != null && !txtBox.IsEnabled)
            {
                // set the default data only reading format for fields that are disabled.
                // this is to make sure disabled textboxes do not get the highlight style
                txtBox.FontStyle = FontStyles.Normal;
                txtBox.FontWeight = FontWeights.Normal;
                txtBox.Foreground = Brushes.Black;
                return;
            }
            
                             
            // Only a non-empty change list is examined; the first change decides whether the
            // highlight style is applied.
            if (txtBox != null && e.Changes != null)
            {
                if (e.Changes.Count > 0)
                {
                    TextChange c;
                    c = e.Changes.FirstOrDefault();
                    if (c == null)
                        return;
                    int length = txtBox.Text == null ? 0 : txtBox.Text.Length;
                    // Skips styling when a single insertion at offset 0, with nothing removed,
                    // makes up the whole text, as happens when an empty box receives its value.
                    // For example, "12.5" inserted into an empty box gives Offset 0, AddedLength
                    // 4, RemovedLength 0 and length 4, so it returns. Typing "5" after "12." gives
                    // AddedLength 1, which is not 4, so the style is applied.
                    if (length == c.AddedLength && c.Offset == 0 && c.RemovedLength == 0)
                        return;

                    VALVARIAUtility.SetUserModifiableFontStyle(txtBox);
                }
            }
        }
    }
}
