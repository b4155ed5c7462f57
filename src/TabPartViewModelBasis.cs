/*
 * Base view model for a tab part that edits one assay and exposes its regression settings and
 * input state as bindable properties. The Assay setter copies the assay's regression status flag
 * into a local cache. Reads of RegressStatusFlag use the assay's value and fall back to that cache
 * when no assay or MolChar is set. BuildData announces the four derived properties again so bound
 * views refresh once data is built. Derived parts report edits through RaiseInputChangedEvent to
 * subscribers of InputChanged.
 */
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure.Commands;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.BasicScreens
{
    public class TabPartViewModelBasis : VALVARIABasicViewModel, System.ComponentModel.INotifyPropertyChanged
    {
        #region field
        /// <summary>
        /// Cached status flag, -1 until an assay is assigned; it is read only when no assay or
        /// MolChar is available.
        /// </summary>
        private int _RegressStatusFlag = -1;
        private bool _IsInputChanged = false;
        private IValvariaAssay _Assay = null;
        #endregion
        #region constructors and distructor
        public TabPartViewModelBasis(IUnityContainer container, IEventAggregator eventAggregator)
        {
            UnityContainer = container;
        }
        #endregion
        #region public method
        public virtual void InitData()
        {
        }

        public override void BuildData()
        {
            base.BuildData();
            OnPropertyChanged("IsInputComplete");
            OnPropertyChanged("IsRegressionEnabled");
            OnPropertyChanged("IsInputChanged");
            OnPropertyChanged("RegressStatusFlag");
        }
        #endregion
        #region event delcare
        public event InputChangedHandler InputChanged;
        #endregion
        #region protected method
        public virtual void RaiseInputChangedEvent(object changeinfo = null)
        {
            // Any reported edit moves the assay's MC status to InPass, unless it is already Pass,
            // which is kept.
            if (Assay.Description.MCStatus != ValvariaAssayStatus.Pass)
                Assay.Description.MCStatus = ValvariaAssayStatus.InPass;
            if (InputChanged != null)
            {
                InputChangedArgs argsobj = new InputChangedArgs();
                argsobj.Sender = this;
                argsobj.ChangeInfo = changeinfo;
                InputChanged(argsobj);
            }            
        }        
        #endregion
        #region properties
        public bool IsRegressionEnabled
        {
            get
            {
                return Assay.MolChar.EnableRegression;
            }
            set
            {
                // The value lives on the assay itself. The input-changed field is set directly, so
                // only IsRegressionEnabled is announced here, and derived classes react through
                // IsRegressionEnabledChangedCallBack.
                if(value != Assay.MolChar.EnableRegression)
                {                    
                    Assay.MolChar.EnableRegression = value;
                    OnPropertyChanged("IsRegressionEnabled");
                    _IsInputChanged = true;
                    this.IsRegressionEnabledChangedCallBack();
                }
            }
        }
        public bool IsInputComplete
        {
            get
            {
                if (Assay == null)
                    return false;
                // A new qualifier is built on every read. All four checks must hold, and && stops
                // at the first one that fails, so the later checks run only when InputComplete is
                // true.
                QualifyInputDataClass qualifyobj = new QualifyInputDataClass(Assay);
                qualifyobj.Container = UnityContainer;
                return Assay.MolChar.InputComplete && qualifyobj.IsInputDataQualified() && qualifyobj.IsInputPropertyQualified() && VALVARIAUtility.IsWithValidFp(UnityContainer, Assay);
            }
        }

        public int RegressStatusFlag
        {
            get
            {
                if (Assay != null && Assay.MolChar != null)
                    return Assay.MolChar.RegStatusFlag;
                return _RegressStatusFlag;
            }
            set
            {
                // The new value is compared with the cache, not with the assay. For example,
                // assigning an assay whose flag is 2 while the cache is -1 stores 2, skips the
                // write back because the assay already holds 2, and raises the notification.
                if (value != _RegressStatusFlag)
                {
                    _RegressStatusFlag = value;
                    if (Assay.MolChar.RegStatusFlag != value)
                        Assay.MolChar.RegStatusFlag = value;
                    OnPropertyChanged("RegressStatusFlag");
                }
            }
        }
        public bool IsInputChanged
        {
            get
            {
                return _IsInputChanged;
            }
            set
            {
                if (value != _IsInputChanged)
                {
                    _IsInputChanged = value;
                    OnPropertyChanged("IsInputChanged");
                }
            }
        }
        protected virtual void IsRegressionEnabledChangedCallBack()
        {
        }

        public IValvariaAssay Assay
        {
            get { return _Assay; }
            set
            {
                // Assigning null clears the assay but leaves the cached flag as it was.
                _Assay = value;
                if (_Assay != null)
                    RegressStatusFlag = _Assay.MolChar.RegStatusFlag;
            }

        }

        #endregion
        #region INotifyPropertyChanged related
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(property));
        }
        #endregion
    }


    /// <summary>
    /// Payload of InputChanged: the raising view model and optional change details defined by the
    /// caller.
    /// </summary>
    public class InputChangedArgs
    {
        public object Sender { get; set; }
        public object ChangeInfo { get; set; }
    }
}
