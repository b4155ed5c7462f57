using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Events;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// The light streams of the back-blend result: the light streams editor's grid on the
    /// characterized light stream of the assay.
    /// </summary>
    public class LightStreamsConventionalResultViewModel : LightStreamsViewModel
    {
        /// <summary>
        /// A result view model, resolved as "LightStreamsConventionalResultViewModel".
        /// </summary>
        public LightStreamsConventionalResultViewModel(IUnityContainer container, IEventAggregator eventAggregator)
            : base(container, eventAggregator)
        {
            Type = "LightStreamsConventionalResultViewModel";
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

        protected override VALVARIADataColumnType NameColumnType { get { return VALVARIADataColumnType.Temp; } }
        protected override VALVARIADataColumnType CutColumnType { get { return VALVARIADataColumnType.EndPoint; } }
        protected override VALVARIADataColumnType AddColumnType { get { return VALVARIADataColumnType.Add; } }

        /// <summary>
        /// "SetAssay" shows the results of the assay the screen is set to; other commands as the
        /// light streams editor.
        /// </summary>
        public override void RunCommand(string commandname, object args)
        {
            if (string.Equals(commandname, "SetAssay"))
            {
                BuildData();
                return;
            }
            base.RunCommand(commandname, args);
        }
    }
}
