/*
 * Base view model for a tab part that shows a grid. It adds a Table property whose setter releases
 * the previous binding table's rows before storing the new table.
 */
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Composite.Events;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.BasicScreens
{
    public class TabPartGridControlViewModelBasis : TabPartViewModelBasis
    {
        #region privateData
        private DataTable _table = null;
        #endregion
        #region cunstructors and distructor
        public TabPartGridControlViewModelBasis(IUnityContainer container, IEventAggregator eventAggregator)
            : base(container, eventAggregator)
        {
            
        }
        #endregion
        #region new methods/properties
        public DataTable Table
        {
            get
            {
                return _table;
            }
            protected set
            {
                if (_table != value)
                {
                    // When a BindingDataTable is replaced, its ItemsSource is detached first, so
                    // the emptying of a VALVARIADataCollection source and the table reset act on
                    // data the table no longer holds.
                    BindingDataTable table = _table as BindingDataTable;
                    if (table != null)
                    {
                        VALVARIADataCollection collectionobj = table.ItemsSource as VALVARIADataCollection;
                        table.ItemsSource = null;
                        if (collectionobj != null)
                            collectionobj.Clear();
                        table.Reset();
                    }
                    _table = value;
                }
                // The notification is raised on every assignment, even when the same table is
                // assigned again.
                OnPropertyChanged("Table");
            }
        }
        #endregion        
    }


}
