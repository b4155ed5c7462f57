/*
 * Holds the two text values of the back blending options, H2S difference and NH3 difference, as
 * bindable properties. Each setter stores the new value and raises PropertyChanged only when it
 * differs from the old one. The constructor sets Type to the same string that
 * BackBlendingViewModel uses to resolve its options child.
 */
using System;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Composite.Events;
using System.ComponentModel;
using BelneLia.TorroRex.UI.Infrastructure;
namespace BelneLia.TorroRex.BasicScreens
{
    public class BackBlendingOptionViewModel : VALVARIABasicViewModel, INotifyPropertyChanged
    {
        #region Constructor
        public BackBlendingOptionViewModel(IUnityContainer container,
            IEventAggregator eventaggregator)
        {
            UnityContainer = container;
            EventAggregator = eventaggregator;
            Type = "BackBlendingOptionViewModel";

        }
        #endregion
        #region Member Vareiable
        private string _h2sinput;
        public event PropertyChangedEventHandler PropertyChanged ;
        private string _nh3Input;
        #endregion

        #region Protected Methods
        /// <summary>
        /// Raises PropertyChanged for the given property name. When no handler is attached the call
        /// is skipped, because invoking a null delegate would throw.
        /// </summary>
        protected void NotifyPropertyChanged(String PropName)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(PropName));
            }
        }

        #endregion

        #region Properties

        public IEventAggregator EventAggregator { get; set; }

        public string H2SDifference { 
            get
            {

                return _h2sinput;
            }
            set
            {
                // The != check on strings compares by value, so assigning an equal string raises
                // no event and bindings are not refreshed needlessly.
                if (_h2sinput != value)
                {
                    _h2sinput = value;
                    NotifyPropertyChanged("H2SDifference");
                }
            }
        }

        public string NH3Difference
        {
            get
            {

                return _nh3Input;
            }
            set
            {
                if (_nh3Input != value)
                {
                    _nh3Input = value;
                    NotifyPropertyChanged("NH3Difference");
                }
            }
        }
        #endregion
    }
}
