/*
 * Shows the blend details grid, binding MainGrid's data source to ViewModel.DetailsTable and
 * supplying two named inline editors: a parameter editor and a unit editor. When a view model
 * arrives, it builds the details data and fills both editors with the component list, case,
 * filter, available properties and property groups. When the grid asks for an editor on a cell in
 * edit mode, the cell's column type picks it: non-frozen parameter cells get the parameter editor,
 * and unit cells, frozen or not, get the unit editor if it can show. Hiding an editor ends the
 * cell's edit mode with the event's commit flag.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.EventArgs;
using System.Windows.Data;
using System.Windows.Automation.Peers;
using BelneLia.TorroRex.Localization;

namespace BelneLia.TorroRex.BasicScreens
{
    public class VALVARIABlendAssayDetailsGridControl : VALVARIACompositeEditorControl
    {
        public VALVARIABlendAssayDetailsGridControl()
        {
            // The path goes through ViewModel, so assigning a new view model rebinds the table
            // without further code.
            BindingOperations.SetBinding(this.MainGrid, GridControl.DataSourceProperty, new Binding()
            {
                Source = this,
                Path = new PropertyPath("ViewModel.DetailsTable")
            });

            // Scrolling is deferred on both axes.
            this.MainGrid.IsVerticalScrollDeferred = true;
            this.MainGrid.IsHorizontalScrollDeferred = true;
            this.MainGrid.CellControlEditModeChanged += this.MainGrid_CellControlEditModeChanged;

            this.Loaded += GridControl_Loaded;
            this.MainGrid.AllowRecordFiltering = false; // disable the filtering feature

            // These names are the keys later passed to GetCompositeControl.
            this.InsertCompositeControl("ParameterControl", new VALVARIAPropertyParameterControl());
            this.InsertCompositeControl("UnitControl", new VALVARIAUnitControl());
        }

        private void MainGrid_CellControlEditModeChanged(object sender, GridControlCellEventArgs e)
        {
        }

        private void GridControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            if (newValue != null)
            {
                VALVARIABlendAssayViewModel viewModel = newValue as VALVARIABlendAssayViewModel;
                // Details data is built before the editors are prepared.
                viewModel.BuildDetailsData();
                //prepare: VALVARIAParameterControl
                IValvariaCompositeControl parameterControl = GetCompositeControl("ParameterControl");
                VALVARIAPropertyParameterControl parameter = parameterControl as VALVARIAPropertyParameterControl;
                if (parameter != null)
                {
                    // A new component map is made on every view model change.
                    parameter.ComponentMap = new VALVARIAComponentMap(viewModel.UnityContainer);
                    parameter.ComponentList = viewModel.GetComponentList();
                    parameter.CurrentCase = viewModel.Case;
                    parameter.PropertyFilter = viewModel.PropFilter;
                    parameter.AvailableProperties = viewModel.GetAvailableProperties();
                }

                //prepare: VALVARIAUnitControl
                IValvariaCompositeControl unitControl = GetCompositeControl("UnitControl");
                VALVARIAUnitControl unit = unitControl as VALVARIAUnitControl;
                if (unit != null) unit.GroupList = viewModel.GetPropertyGroup();
            }
        }

        public override void MainGrid_RequestAdorningEditor(object sender, RequestAdorningEditorRoutedEventArgs e)
        {
            GridControl grid = sender as GridControl;
            if (grid == null) return;
            // Leaves e.AdorningEditor untouched unless the current cell has a row and data and its
            // host cell is in edit mode.
            if (grid.CurrentCell.Row == null || grid.CurrentCell.Data == null) return;
            GridControlCell gridCell = grid.CurrentCell.Data.HostControl;
            if (!gridCell.IsInEditMode) return;
            if (VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.Parameter) &&
               !VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.Frozen))
            {
                VALVARIADataTag tag = VALVARIAGridCellHelp.GetCellDataContext(e.AdornedCell);
                if (tag != null)
                {
                    IValvariaAssay assay = this.ViewModel.Parent.GetDataObject() as IValvariaAssay;
                    IValvariaCompositeControl parameterControl = GetCompositeControl("ParameterControl");
                    if (parameterControl != null)
                    {
                        // The editor is initialized with the cell's tag, then becomes the adorning
                        // editor bound to the cell being edited.
                        parameterControl.InitializeControl(tag);
                        e.AdorningEditor = parameterControl as Control;
                        parameterControl.AdorningCell = gridCell;
                    }
                    else
                    {
                        // With no editor or no tag, any shown editor is hidden and none is
                        // requested.
                        this.AdorningEditorManager.HideEditor();
                        e.AdorningEditor = null;
                    }
                }
                else
                {
                    this.AdorningEditorManager.HideEditor();
                    e.AdorningEditor = null;
                }
            }
            else if (VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.Unit) &&
                !VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.Frozen))
            {
                IValvariaCompositeControl unitControl = GetCompositeControl("UnitControl");
                // Cleared with null first. It is then bound to the cell and re-initialized with
                // the tag.
                unitControl.InitializeControl(null);
                VALVARIADataTag tag = VALVARIAGridCellHelp.GetCellDataContext(e.AdornedCell);
                if (tag != null)
                {
                    unitControl.AdorningCell = gridCell; //set it before initialize, so the datasource of UnitControl can be read/wrroteback
                    unitControl.InitializeControl(tag); // this line indicates that "unitControl" can't be reused. Always have to create new instance
                    VALVARIAUnitControl control1 = unitControl as VALVARIAUnitControl;
                    // Shown only when CanShow allows; otherwise its cell link is dropped so no
                    // cell is left attached.
                    if (control1 != null && control1.CanShow())
                    {
                        e.AdorningEditor = control1;
                    }
                    else
                    {
                        e.AdorningEditor = null;
                        control1.AdorningCell = null;
                    }
                }
            }
            else if (VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.Frozen) &&
                VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.Unit))
            {
                // Frozen unit cells follow the same steps as non-frozen ones. Cells matching no
                // branch keep e.AdorningEditor as it arrived.
                IValvariaCompositeControl unitControl = GetCompositeControl("UnitControl");
                unitControl.InitializeControl(null);
                VALVARIADataTag tag = VALVARIAGridCellHelp.GetCellDataContext(e.AdornedCell);
                if (tag != null)
                {
                    unitControl.AdorningCell = gridCell; //set it before initialize, so the datasource of UnitControl can be read/wrroteback
                    unitControl.InitializeControl(tag); // this line indicates that "unitControl" can't be reused. Always have to create new instance
                    VALVARIAUnitControl control2 = unitControl as VALVARIAUnitControl;
                    if (control2 != null && control2.CanShow())
                    {
                        e.AdorningEditor = control2;
                    }
                    else
                    {
                        e.AdorningEditor = null;
                        control2.AdorningCell = null;
                    }
                }
            }
        }

        public override void CompositeControl_HideControl(object sender, VALVARIAHideControlEventArgs e)
        {
            if (e.AdorningCell != null)
            {
                // A null cell means nothing is ending edit mode; otherwise isCommitChange chooses
                // between commit and discard.
                e.AdorningCell.EndEditModeIfPossible(e.isCommitChange);
            }
        }
    }
}
