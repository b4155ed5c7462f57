using System.Collections.Generic;
using System.Threading;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// The characterization service the assay nodes and the assays list call: runs the host's
    /// characterization engine on each assay given (the molecular regression for an assay
    /// characterized by molecular methods) and stores the assay's customized properties.
    /// </summary>
    public class VALVARIACharacterization : IValvariaCharaterization
    {
        private IUnityContainer _container;
        private IEventAggregator _eventAggregator;

        /// <summary>
        /// A service working with the host's services of the container.
        /// </summary>
        public VALVARIACharacterization(IUnityContainer container, IEventAggregator eventAggregator)
        {
            _container = container;
            _eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Characterizes the assay of the node. When the assays list runs it (isSingleAssay
        /// false), the node's children are refreshed and the assay's change is published here,
        /// as the node does itself after a run of its own.
        /// </summary>
        public void CharacterizeAssay(IValvariaViewModel assayViewModel, bool isSingleAssay)
        {
            if (assayViewModel == null)
            {
                return;
            }

            IValvariaAssay assay = assayViewModel.GetDataObject() as IValvariaAssay;
            if (assay == null)
            {
                return;
            }

            CharacterizeOneAssay(assay, assay.MolecularCharacterization, true);

            if (!isSingleAssay)
            {
                assayViewModel.UpdateChildren();
                PublishCharacterized(new List<IValvariaAssay>() { assay });
            }
        }

        /// <summary>
        /// Characterizes the assays of one batch, one after another, until stopHandle is set.
        /// Blends are left out: they are characterized from their components.
        /// </summary>
        public void CharacterizeAssayInParallel(IList<IValvariaAssay> assays, WaitHandle stopHandle, bool isRegression, bool isStoreProperties, bool isPublishChange)
        {
            if (assays == null)
            {
                return;
            }

            List<IValvariaAssay> done = new List<IValvariaAssay>();
            foreach (IValvariaAssay assay in assays)
            {
                if (IsStopped(stopHandle))
                {
                    break;
                }

                if (assay == null || assay.AssayType == ValvariaAssayType.Blend)
                {
                    continue;
                }

                CharacterizeOneAssay(assay, isRegression || assay.MolecularCharacterization, isStoreProperties);
                done.Add(assay);
            }

            if (isPublishChange)
            {
                PublishCharacterized(done);
            }
        }

        /// <summary>
        /// Runs the molecular regression of the assays of one batch until stopHandle is set.
        /// </summary>
        public void RunRegressionInParallel(IList<IValvariaAssay> assays, WaitHandle stopHandle, bool isPublishChange)
        {
            CharacterizeAssayInParallel(assays, stopHandle, true, true, isPublishChange);
        }

        /// <summary>
        /// The host's characterization of one assay (its molecular regression when asked), then
        /// the store of its customized properties.
        /// </summary>
        private void CharacterizeOneAssay(IValvariaAssay assay, bool isRegression, bool isStoreProperties)
        {
            if (isRegression)
            {
                IValvariaCalculateAssay calculateAssay = _container.Resolve<IValvariaCalculateAssay>();
                calculateAssay.RunRegression(assay);
            }
            else
            {
                assay.Characterize();
            }

            if (isStoreProperties)
            {
                HYSYSUtility.CalculatePropertyTable(_container, assay);
            }
        }

        private static bool IsStopped(WaitHandle stopHandle)
        {
            return stopHandle != null && stopHandle.WaitOne(0);
        }

        /// <summary>
        /// Tells the screens that the assays were characterized.
        /// </summary>
        private void PublishCharacterized(List<IValvariaAssay> assays)
        {
            if (_eventAggregator == null || assays.Count == 0)
            {
                return;
            }

            List<System.Guid> ids = new List<System.Guid>();
            foreach (IValvariaAssay assay in assays)
            {
                ids.Add(assay.uuid);
            }

            IValvariaDocument document = _container.IsRegistered<IValvariaDocument>() ? _container.Resolve<IValvariaDocument>() : null;
            IValvariaCase currentCase = document == null ? null : document.GetCurrentCase();
            System.Guid caseId = currentCase == null ? System.Guid.Empty : currentCase.uuid;
            _eventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Publish(new VALVARIAAssayChangeEventArgs(VALVARIAAssayChangedType.AssayCharacteried, ids, caseId));
        }
    }
}
