using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace BelneLia.TorroRex.BasicScreens {
    /// <summary>
    /// This class shows distribution conversion class in a popup for users to select
    /// They can check with more than one class checked
    /// </summary>
    public partial class AFAMMCSelectExcelAssayDialog : Window {

        /// <summary>
        /// Constructor
        /// </summary>
        public AFAMMCSelectExcelAssayDialog() {
            InitializeComponent();
            // CancelImport starts true, so closing the window any way other than the Import button
            // counts as a cancel.
            CancelImport = true;
            // The dialog is its own DataContext, so its XAML binds to the dialog's own properties.
            this.DataContext = this;
        }

        /// <summary>
        /// Gets or Sets Cancel popup value.
        /// This value is used to check whether user CLICK import button.
        /// If yes, value is false, otherwise value is true.
        /// </summary>
        public bool CancelImport {
            get; set;
        }


        /// <summary>
        /// Mouse event for Import button
        /// </summary>
        /// <param name="sender">Object which triggers the event</param>
        /// <param name="e">Event program data</param>
        private void btn_Import_Click(object sender, RoutedEventArgs e) {
            //Send check information back
            CancelImport = false;
            // The flag is set before Close, so a caller reading GetSelectedSegments after the
            // dialog closes sees the import choice.
            this.Close();
        }

        /// <summary>
        /// Mouse event for Cancel button
        /// </summary>
        /// <param name="sender">Object which triggers the event</param>
        /// <param name="e">Event program data</param>
        private void btn_Cancel_Click(object sender, RoutedEventArgs e) {
            CancelImport = true;
            this.Close();
        }

        /// <summary>
        /// Add one assay segment info in this popup
        /// </summary>
        /// <param name="engineSegmentName">Assay segment's name for engine</param>
        /// <param name="className">Assay segment's class name</param>
        /// <param name="UISegmentName">Assay segment's name for UI</param>
        public void AddAssaySegmentInfo(string engineSegmentName, string className, string UISegmentName) {
            // Segments go straight to the embedded control, and the dialog keeps no copy. The
            // order of the calls is the order the segments are listed.
            SEAC.AddSegmentToDiscreteConversion(engineSegmentName, className, UISegmentName);
        }

        /// <summary>
        /// Set the selection mode
        /// </summary>
        /// <param name="isSingleSelect"></param>
        public void SetSelectionMode(bool isSingleSelect) {
            // In single-select mode the check-all option is disabled.
            SEAC.CheckAllEnabled = !isSingleSelect;
        }


        /// <summary>
        /// Gets the selected assay segment result
        /// </summary>
        /// <returns>Assay segment dictionary. It is a Dictionary with Key=ClassName, Value=SegmentName,
        /// If cancel, null is returned.
        /// </returns>
        public Dictionary<string, List<string>> GetSelectedSegments() {
            // Null, not an empty dictionary, signals a cancel. An empty dictionary means Import
            // was pressed with nothing checked.
            if (CancelImport) {
                return null;
            }
            Dictionary<string, List<string>> DictAssaySegmentInfo = new Dictionary<string, List<string>>();
            // Segments are read in the control's order. Each checked segment adds its UI name
            // under its ClassName, and repeated names are kept.
            foreach (MCAssayDiscreteSegmentInfo assaySegment in SEAC.DistributionConversionToDiscreteSegmentInfo) {
                if (!assaySegment.IsChecked) {
                    continue;
                }
                if (DictAssaySegmentInfo.ContainsKey(assaySegment.ClassName)) {
                    DictAssaySegmentInfo[assaySegment.ClassName].Add(assaySegment.SegmentNameUI);
                } else {
                    List<string> aSegmentNames = new List<string>();
                    aSegmentNames.Add(assaySegment.SegmentNameUI);
                    DictAssaySegmentInfo.Add(assaySegment.ClassName, aSegmentNames);
                }
            }
            return DictAssaySegmentInfo;
        }
    }
}
