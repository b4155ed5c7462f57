/*
 * Exposes regression summary values read from the assay's MolChar data and tells bound views to
 * reread them whenever data is rebuilt.
 */
using System;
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
    public class TabPartSummaryViewModel : TabPartViewModelBasis
    {
        public TabPartSummaryViewModel(IUnityContainer container, IEventAggregator eventAggregator)
            : base(container, eventAggregator)
        {
            
        }

        public override void BuildData()
        {
           
            // The getters cache nothing, so raising these notifications makes bound views read the
            // current MolChar values again before the base rebuild runs.
            OnPropertyChanged("RegStatusText");
            OnPropertyChanged("ObjectiveFunction");
            OnPropertyChanged("NumberOfIteration");
            OnPropertyChanged("SumOfSquares");
            
            base.BuildData();
        }

        public string RegStatusText
        {
            get
            {
                
                // Each getter goes through Assay.MolChar on every access, so Assay must be set
                // before a view reads these properties.
                return this.Assay.MolChar.RegStatusText;

            }
        }

        public string ObjectiveFunction
        {
            get
            {
                return this.Assay.MolChar.ObjectiveFunction;
            }
        }

        public Int32 NumberOfIteration
        {
            get
            {
                return this.Assay.MolChar.NumberOfIteration;
            }
        }

        public double SumOfSquares
        {
            get
            {
                // Residual is rounded to two decimals for display; for example 12.3456 becomes
                // 12.35.
                return Math.Round(this.Assay.MolChar.Residual, 2);
            }
        }

        
    }
}
