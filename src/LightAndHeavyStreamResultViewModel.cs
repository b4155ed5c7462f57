using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using Microsoft.Practices.Composite.Events;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// The light and heavy stream results of a back-blend assay: the stream grid on the assay's
    /// characterized streams. "Recut" cuts the assay again into its heavy stream's cuts, and
    /// "SetAssay" shows the results of the assay the screen is set to.
    /// </summary>
    public class LightAndHeavyStreamResultViewModel : LightAndHeavyStreamViewModel
    {
        /// <summary>
        /// A result view model, resolved as "LightAndHeavyStreamResultViewModel".
        /// </summary>
        public LightAndHeavyStreamResultViewModel(IUnityContainer container, IEventAggregator eventAggregator)
            : base(container, eventAggregator)
        {
            Type = "LightAndHeavyStreamResultViewModel";
        }

        /// <summary>
        /// The back-blend assay's characterized light stream; null unless the grandparent's
        /// data object is a back-blend assay.
        /// </summary>
        public override IValvariaPropertiesForCutsTable LightStreamTable
        {
            get { return BackBlendAssay == null ? null : BackBlendAssay.BackBlend.LightStreamTable; }
        }

        /// <summary>
        /// The back-blend assay's characterized heavy stream.
        /// </summary>
        public override IValvariaPropertiesForCutsTable HeavyStreamTable
        {
            get { return BackBlendAssay == null ? null : BackBlendAssay.BackBlend.HeavyStreamTable; }
        }

        /// <summary>
        /// "Recut" fills the heavy stream's property values for its cuts from the assay (the
        /// host's recut) and tells the program; "SetAssay" rebuilds the grid. Other commands as
        /// the stream grid.
        /// </summary>
        public override void RunCommand(string commandname, object args)
        {
            if (string.Equals(commandname, "Recut"))
            {
                IValvariaAssay assay = BackBlendAssay;
                if (assay == null)
                    return;
                assay.ReCut(assay.BackBlend.HeavyStreamTable);
                PublishChangeEvent();
                return;
            }
            if (string.Equals(commandname, "SetAssay"))
            {
                BuildData();
                return;
            }
            base.RunCommand(commandname, args);
        }
    }
}
