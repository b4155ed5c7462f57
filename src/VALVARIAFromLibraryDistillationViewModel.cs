/*
 * A distillation view model for library assays whose only change is SetGridReadOnlyProperty, which
 * marks every cell of Table read-only starting at column 0; Table must be non-null.
 */
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.BasicScreens
{
    internal class VALVARIAFromLibraryDistillationViewModel : VALVARIADistillationViewModel
    {
        public VALVARIAFromLibraryDistillationViewModel(IUnityContainer container, IEventAggregator eventAggregator) : base(container, eventAggregator)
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
