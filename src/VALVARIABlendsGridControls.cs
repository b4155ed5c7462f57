/*
 * Defines a checkable, named item that raises change notifications for Name and IsChecked, and a
 * grid control that shows a blends view model's Table. The grid's data source is bound to this
 * control's ViewModel.Table, so the grid follows whichever view model is set. When a view model
 * arrives, the control asks it to build its data and then sets custom header templates on its
 * weight-fraction and volume-fraction columns. It also listens for the view model's rebuild event
 * so those headers are set again after the table is rebuilt. The adorning-editor and hide-control
 * handlers are overridden to do nothing.
 */
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using System;
using System.Windows;
using System.Windows.Data;

namespace BelneLia.TorroRex.BasicScreens
{
    // BlendSelectAssay class implements the INofifyPropertyChanged interface 
    public class BlendSelectAssay : System.ComponentModel.INotifyPropertyChanged
    {
        private string name;
        /// <summary>
        /// Set only by the three-argument constructor here; changing it raises no PropertyChanged.
        /// </summary>
        public Guid uuid;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Defaults to false, which the parameterless constructor leaves unchanged.
        /// </summary>
        private bool ischecked = false;

        public BlendSelectAssay()
        {

        }

        /// <summary>
        /// Values are set through the properties, so PropertyChanged is raised, though no handler
        /// can be attached yet while the object is being constructed.
        /// </summary>
        public BlendSelectAssay(string n, bool check, Guid id)
        {
            this.Name = n;
            this.IsChecked = check;
            this.uuid = id;
        }

        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                // Raised on every set, even when the new value equals the old one.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Name"));
                }
            }
        }

        public bool IsChecked
        {
            get { return this.ischecked; }
            set
            {
                this.ischecked = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("IsChecked"));
                }
            }
        }

    }

    public class VALVARIABlendsGridControl : VALVARIACompositeEditorControl
    {

        #region Constructors

        /// <summary>
        /// The binding path goes through this control's ViewModel property, so replacing the view
        /// model points the grid at the new Table without rebinding.
        /// </summary>
        public VALVARIABlendsGridControl()
        {
            // Set the main grid binding
            System.Windows.Data.BindingOperations.SetBinding(this.MainGrid, GridControl.DataSourceProperty, new
                System.Windows.Data.Binding()
            {
                Source = this,
                Path = new System.Windows.PropertyPath("ViewModel.Table"),
            });

            this.MainGrid.AllowRecordFiltering = false;
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// A null view model is ignored. Any other value must be a VALVARIABlendsViewModel, because
        /// the cast result is used without a check.
        /// </summary>
        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            if (newValue != null)
            {
                VALVARIABlendsViewModel viewModel = newValue as VALVARIABlendsViewModel;
                // BuildData runs before the headers are set, because SetColumnsTemplate reads the
                // columns of viewModel.Table.
                viewModel.BuildData();

                SetColumnsTemplate();
                // Attached after the first template pass, so each later table rebuild reapplies
                // the header templates.
                viewModel.RebuildDataTableEvent += OnDataTableRebuild;
            }
        }

        /// <summary>
        /// Ignores sender and args and works on the current ViewModel's table.
        /// </summary>
        private void OnDataTableRebuild(object sender, EventArgs args)
        {
            SetColumnsTemplate();
        }


        /// <summary>
        /// Only columns tagged with a VALVARIABlendsViewModel whose header matches the localized
        /// weight or volume fraction text get a custom header. All other columns keep their current
        /// template.
        /// </summary>
        private void SetColumnsTemplate()
        {
            
            // Reads this.ViewModel rather than a parameter; a view model of another type, or one
            // without a Table, makes this method do nothing.
            var viewModel = this.ViewModel as VALVARIABlendsViewModel;
            if (viewModel != null && viewModel.Table != null)
            {
                foreach (DataColumn column in viewModel.Table.Columns)
                {
                    // Columns without a blends view model in their Tag are skipped, even when
                    // their header text matches.
                    var blendsViewModel = column.Tag as VALVARIABlendsViewModel;

                    if (blendsViewModel != null)
                    {
                        // Header must be non-null here, because Equals is called on it.
                        if (column.Header.Equals(VALVARIABasicScreensResource.TextWeightFraction))
                        {
                            // FindResource throws if the key is not found, and the as cast yields
                            // null if the resource is not a DataTemplate.
                            column.HeaderContentTemplate = FindResource("BlendBasisColumnHeaderTemplate") as DataTemplate;
                        }
                        else if (column.Header.Equals(VALVARIABasicScreensResource.TextVolumeFraction))
                        {
                            column.HeaderContentTemplate = FindResource("BlendBasisColumnHeaderTemplateVolume") as DataTemplate;
                        }
                    }
                }
            }
        }

        #endregion
        #region Overriden Methods

        public override void MainGrid_RequestAdorningEditor(object sender, RequestAdorningEditorRoutedEventArgs e)
        {
            // Do nothing for this screen.
        }

        public override void CompositeControl_HideControl(object sender, VALVARIAHideControlEventArgs e)
        {
            // Do nothing for this screen.
        }

        #endregion

    }
}
