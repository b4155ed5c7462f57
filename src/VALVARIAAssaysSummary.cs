using System.Collections.Generic;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Composite.Events;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Gives other code access to the assays screen's selection through IValvariaAssaySummary.
    /// </summary>
    public class VALVARIAAssaysSummary : IValvariaAssaySummary
    {
        #region Constructors

        public VALVARIAAssaysSummary(IUnityContainer container, IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            _container = container;
        }

        #endregion

        /// <summary>
        /// Returns null, not an empty list, when the view model is not a VALVARIAAssaysViewModel,
        /// so callers must check for null.
        /// </summary>
        public List<IValvariaAssay> GetAllSelectedAssays(IValvariaViewModel viewModel)
        {
            VALVARIAAssaysViewModel assaysViewModel = viewModel as VALVARIAAssaysViewModel;

            if (assaysViewModel == null)
            {
                return null;
            }
            return assaysViewModel.SelectedAssays;
        }

        #region Private
        private IUnityContainer _container;
        private IEventAggregator _eventAggregator;
        #endregion
    }
}
