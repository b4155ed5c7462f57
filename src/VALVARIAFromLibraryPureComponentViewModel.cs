/*
 * A pure-component view model for library assays; it only overrides SetGridReadOnlyProperty to
 * mark every cell of Table read-only from column 0, and Table must be non-null.
 */
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.BasicScreens
{
    internal class VALVARIAFromLibraryPureComponentViewModel : VALVARIAPureComponentViewModel
    {
        public VALVARIAFromLibraryPureComponentViewModel(IUnityContainer container, IEventAggregator eventAggregator) : base(container, eventAggregator)
        {
        }

        public override void SetGridReadOnlyProperty()
        {
            for (int i = 0; i < Table.Columns.Count; i++)
            {
                foreach (GridControls.DataRow row in Table.Rows)
                {
                    row[Table.Columns[i]].IsReadOnly = true;
                }
            }
        }
    }
}
