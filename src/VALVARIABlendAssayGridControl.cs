/*
 * Shows the blend view model's Table in a grid and puts custom header templates on its
 * weight-fraction and volume-fraction columns. The constructor binds the grid to ViewModel.Table
 * and sets deferred scrolling and no filtering once. OnViewModelChanged builds the data, applies
 * the header templates, and then subscribes to the rebuild event. After that, each table rebuild
 * applies the templates again through OnDataTableRebuild. Adorning-editor and hide-control
 * requests are overridden to do nothing.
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
    public class VALVARIABlendAssayGridControl : VALVARIACompositeEditorControl
    {
        public VALVARIABlendAssayGridControl()
        {
            // The binding's source is this control with the path ViewModel.Table, so the grid
            // follows both a new view model and a replaced Table without being bound again.
            BindingOperations.SetBinding(this.MainGrid, GridControl.DataSourceProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath("ViewModel.Table"),
            });

            // Improves scrolling performance
            this.MainGrid.IsVerticalScrollDeferred = true;
            this.MainGrid.IsHorizontalScrollDeferred = true;

            // Record filtering is turned off and the filter header row is hidden, so users cannot
            // filter rows in this grid.
            this.MainGrid.AllowRecordFiltering = false;
            this.MainGrid.FilterHeaderVisibility = Visibility.Hidden;
        }

        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            if (newValue != null)
            {
                VALVARIABlendAssayViewModel viewModel = newValue as VALVARIABlendAssayViewModel;
                // BuildData must run before SetColumnsTemplate because the templates go on the
                // columns of the table it produces.
                viewModel.BuildData();

                SetColumnsTemplate();

                // Subscribing after the first template pass means later rebuilds apply the
                // templates again, since their new columns would otherwise keep default headers.
                viewModel.RebuildDataTableEvent += OnDataTableRebuild;
            }
        }

        private void OnDataTableRebuild(object sender, EventArgs args)
        {
            SetColumnsTemplate();
        }

        private void SetColumnsTemplate()
        {
            VALVARIABlendAssayViewModel viewModel = ViewModel as VALVARIABlendAssayViewModel;
            if (viewModel != null && viewModel.Table != null)
            {
                // Only columns whose Tag is a blend view model are considered, and their header
                // text is compared with the localized resource strings.
                foreach (DataColumn col in viewModel.Table.Columns)
                {
                    VALVARIABlendAssayViewModel columnModel = col.Tag as VALVARIABlendAssayViewModel;
                    if (columnModel != null)
                    {

                        // A weight-fraction header gets BlendBasisColumnHeaderTemplate and a
                        // volume-fraction header gets BlendBasisColumnHeaderTemplateVolume. Any
                        // other header keeps its current template. A resource that is not a
                        // DataTemplate gives null through the as cast.
                        if (col.Header.Equals(VALVARIABasicScreensResource.TextWeightFraction))
                        {
                            col.HeaderContentTemplate = this.FindResource("BlendBasisColumnHeaderTemplate") as DataTemplate;
                        }
                        else if (col.Header.Equals(VALVARIABasicScreensResource.TextVolumeFraction))
                        {
                            col.HeaderContentTemplate = this.FindResource("BlendBasisColumnHeaderTemplateVolume") as DataTemplate;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Empty overrides make adorning-editor requests and hide-control events do nothing in this
        /// grid.
        /// </summary>
        public override void MainGrid_RequestAdorningEditor(object sender, RequestAdorningEditorRoutedEventArgs e) { }

        public override void CompositeControl_HideControl(object sender, VALVARIAHideControlEventArgs e) { } 
    }
}
