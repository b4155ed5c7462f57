/*
 * Grid view model for results, created with the Unity container and event aggregator that it
 * passes to its base class.
 */
using System.Windows;

using BelneLia.TorroRex.Applications;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Utility;

using BelneLia.TorroRex.UI.Proxies;
using BelneLia.TorroRex.UI.Infrastructure;

using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.UI.Services;

namespace BelneLia.TorroRex.BasicScreens
{
    public class ResultsGridViewModel : TabPartGridControlViewModelBasis
    {
        public ResultsGridViewModel(IUnityContainer container, IEventAggregator eventAggregator)
            : base(container, eventAggregator)
        {
            
        }

        /// <summary>
        /// The override body is empty, so calling BuildData neither builds data nor runs the base
        /// version.
        /// </summary>
        public override void BuildData()
        {

        }
    }
}
