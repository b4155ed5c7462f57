/*
 * Exposes three regression settings of the assay's molecular characterisation (tolerance, maximum
 * iterations and the sloppy value) as bindable properties. Each setter writes through to
 * Assay.MolChar, notifies its own property and raises the input-changed event. Assay and its
 * MolChar must therefore be set before any of these properties is read.
 */
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.Infrastructure;

using Microsoft.Practices.Unity;
using Microsoft.Practices.Composite.Events;

namespace BelneLia.TorroRex.BasicScreens
{
    public class TabPartAlgorithmViewModel : TabPartViewModelBasis
    {
        public TabPartAlgorithmViewModel(IUnityContainer container, IEventAggregator eventAggregator)
            : base(container, eventAggregator)
        {
        }

        public double RegressTolerance
        {
            get
            {
                return Assay.MolChar.RegTol;
            }
            set
            {
                // Writing an equal value does nothing, so rebinding the same value raises no
                // input-changed event.
                if (value != Assay.MolChar.RegTol)
                {
                    Assay.MolChar.RegTol = value;

                    OnPropertyChanged("RegressTolerance");

                    RaiseInputChangedEvent(null);
                }
            }
        }
        public int RegressMaxterations
        {
            get
            {
                return Assay.MolChar.RegMaxIter;
            }
            set
            {
                if (value != Assay.MolChar.RegMaxIter)
                {
                    Assay.MolChar.RegMaxIter = value;

                    OnPropertyChanged("RegressMaxterations");

                    RaiseInputChangedEvent(null);
                }
            }
        }

        public double SloppyValue
        {
            get
            {
                return Assay.MolChar.SloppyValue;
            }
            set
            {
                if (value != Assay.MolChar.SloppyValue)
                {
                    Assay.MolChar.SloppyValue = value;
                    OnPropertyChanged("SloppyValue");
                    RaiseInputChangedEvent(null);
                }
            }
        }

        public override void BuildData()
        {
            // Raised before base.BuildData so that bindings re-read all three values from the
            // assay as it now stands.
            OnPropertyChanged("RegressTolerance");
            OnPropertyChanged("RegressMaxterations");
            OnPropertyChanged("SloppyValue");

            base.BuildData();
        }
    }
}
