/*
 * A WPF dialog that lists the view model's assay descriptions, each with its own check box, and
 * keeps a three-state "check all" value in step with them. The constructor that takes a view model
 * sets it as the data context and hooks Loaded. Loaded fills the list and computes the first
 * header state, each item click recomputes that state, and a header click pushes its value to
 * every item. OK sets the view model's Insert flag before closing, so after the dialog closes the
 * caller can tell OK apart from Cancel.
 */
using BelneLia.TorroRex.Utility;
using System.Windows;
using BelneLia.TorroRex.Localization;
using System;
using BelneLia.TorroRex.UI.Infrastructure;
using System.Linq;
using System.Windows.Controls;

namespace BelneLia.TorroRex.BasicScreens
{
    public partial class VALVARIAAssayDescriptionDialog : Window
    {
        public VALVARIAAssayDescriptionVM ViewModel
        {
            get { return _ViewModel; }
            set
            {
                _ViewModel = value;
            }
        }
        VALVARIAAssayDescriptionVM _ViewModel = null;

        public VALVARIAAssayDescriptionDialog():base()
        {
            InitializeComponent();
        }
        public VALVARIAAssayDescriptionDialog(VALVARIAAssayDescriptionVM VM)
            : this()
        {
            _ViewModel = VM;
            DataContext = VM;
            // Loaded is hooked only here, so a dialog built with the parameterless constructor
            // never fills the list or sets the header state.
            Loaded += VALVARIAAssayDescriptionDialog_Loaded;
        }
        private void VALVARIAAssayDescriptionDialog_Loaded(object sender, RoutedEventArgs e)
        {
            lv_Description.ItemsSource= ViewModel.AssayDescriptions;
            CheckBoxStatusLoad();
        }
        
        public bool? CheckAllDataSource
        {
            get { return (bool?)GetValue(CheckAllDataSourceProperty); }
            set { SetValue(CheckAllDataSourceProperty, value); }
        }

        /// <summary>
        /// The default false means none are checked, true means all are checked, and null means
        /// only some are.
        /// </summary>
        public static readonly DependencyProperty CheckAllDataSourceProperty =
            DependencyProperty.Register("CheckAllDataSource", typeof(bool?), typeof(VALVARIAAssayDescriptionDialog), new UIPropertyMetadata(false));
        private void btn_OK_Click(object sender, RoutedEventArgs e)
        {
            // Only this handler sets Insert to true; Cancel, or closing the window any other way,
            // leaves it as it was.
            ViewModel.Insert = true;
            this.Close();
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {            
            this.Close();
        }

        private void Window_Closed(object sender, System.EventArgs e) 
        {
            if (!ViewModel.Insert)
            {
            }
        }

        private void checkboxInclude_Click(object sender, RoutedEventArgs e)
        {
            CheckBoxStatusLoad();
        }

        private void CheckBoxStatusLoad()
        {
            // Three descriptions with two checked give null, all three give true and none give
            // false; an empty list also gives false, because zero is tested before the comparison
            // with Count.
            int nCountCheck = 0;
            foreach (VALVARIAAssayDescriptionViewModel ad in ViewModel.AssayDescriptions)
            {
                if (ad.IsChecked)
                    nCountCheck += 1;
            }

            if (nCountCheck == 0)
            {
                this.CheckAllDataSource = false;
            }
            else
            {
                if (nCountCheck == ViewModel.AssayDescriptions.Count) this.CheckAllDataSource = true;
                else this.CheckAllDataSource = default(bool?);
            }
        }



        private void CheckBox_ClicktoCheckAll(object sender, RoutedEventArgs e)
        {
            var currentBox = sender as CheckBox;
            if (currentBox == null) return;
            var checkStatus = currentBox.IsChecked;
            // An indeterminate header state is ignored, so the items keep their current values.
            if(checkStatus==null)return;
            // Every item takes the header's value, so the header state already matches and is not
            // recomputed here.
            ViewModel.AssayDescriptions.ToList().ForEach(ad=>ad.IsChecked = checkStatus.Value);
        }




    }
}
