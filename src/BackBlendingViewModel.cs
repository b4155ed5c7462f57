/*
 * Drives the back blending screen. The constructor builds four child view models, makes itself
 * their Parent and subscribes to assay change events. Most members read the assay through
 * Parent.GetDataObject(), while SetDataObject stores a separate Assay that is used by SID, the
 * plot data and the characterize guard. When the parent's back-blend assay changes,
 * UpdateAssayStatusBar sets a status colour and message, and in the pop-up with auto calculation
 * on it queues a characterization. The export and characterize commands are created lazily, and
 * their enabled state follows the assay status and CanRunCommand.
 */
using System;
using System.ComponentModel;       //For Attribute DesignerSerializationVisibility
using System.Collections.Generic;  //For List<Guid>
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;              //MessageBox
using System.Windows.Controls;     //For Controls
using System.Windows.Input;
using System.Xml;

using Microsoft.Practices.Composite;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Events;
using Microsoft.Practices.Unity;   //for IUnityContainer Resolve
using Microsoft.Win32;

using BelneLia.Visualisation.CommonShell;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Presentation.Commands;
using System.Windows.Media;
using Infragistics.Windows.Ribbon;

namespace BelneLia.TorroRex.BasicScreens
{
    public class BackBlendingViewModel : VALVARIABasicViewModel, IValvariaPlotData, INotifyPropertyChanged
    {

        #region Member Variable

        /// <summary>
        /// Backing field for EventAggregator; it stays null until the last line of the constructor
        /// assigns it.
        /// </summary>
        IEventAggregator _eventAggregator = null;
        private DelegateCommand<object> _commandExportToCSV;
        private DelegateCommand<object> _commandExportToPIMSCSV;
        /// <summary>
        /// Each command field is null until its property is first read; after that the same
        /// DelegateCommand instance is returned.
        /// </summary>
        private DelegateCommand<object> _commandExportTo;
        private Brush _statusColor;
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        private IValvariaViewModel _ActiveScreenViewModel = null;

        /// <summary>
        /// Tags chosen for plotting. RunCommand "SelectProperty" appends to this list and does not
        /// filter out duplicates; "ClearSelectProperty" empties it.
        /// </summary>
        private List<VALVARIADataTag> _SelectedProperties = new List<VALVARIADataTag>();
        bool _bAutoCalc = false;
        private DelegateCommand<object> _commandCalculateAssay;
        /// <summary>
        /// Starts true. UpdateAssayStatusBar sets it false while an automatic characterization runs
        /// and sets it back to true afterwards.
        /// </summary>
        bool _bIsAutoCalcEnable = true;
        #endregion

        #region Constructor

        /// <summary>
        /// Children are resolved by their registered names and added in a fixed order: light
        /// streams, light and heavy stream, options, then heavy streams. Each child gets this as its
        /// Parent before it is added.
        /// </summary>
        public BackBlendingViewModel(IUnityContainer container, IEventAggregator eventAggregator)
            : base()
        {
            // Assigned first because every Resolve call below goes through UnityContainer.
            UnityContainer = container;
            Type = "BackBlendingViewModel"; 


            IValvariaViewModel lightStreamsVm = UnityContainer.Resolve<IValvariaViewModel>("LightStreamsViewModel");
            lightStreamsVm.Parent = this;
            this.Children.Add(lightStreamsVm);

            IValvariaViewModel lightAndHeavyStreamVm = UnityContainer.Resolve<IValvariaViewModel>("LightAndHeavyStreamViewModel");
            lightAndHeavyStreamVm.Parent = this;
            this.Children.Add(lightAndHeavyStreamVm);

            IValvariaViewModel optionVm = UnityContainer.Resolve<IValvariaViewModel>("BackBlendingOptionViewModel");
            optionVm.Parent = this;
            this.Children.Add(optionVm);

            // The heavy streams editor, shown on its own tab.
            IValvariaViewModel heavyStreamsVm = UnityContainer.Resolve<IValvariaViewModel>("HeavyStreamsViewModel");
            heavyStreamsVm.Parent = this;
            this.Children.Add(heavyStreamsVm);

            // for subscribing the events
            eventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Subscribe(OnHandleAssayChangedEvent);

            _ActiveScreenViewModel = this;
            EventAggregator = eventAggregator;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Event aggregator
        /// </summary>
        public IEventAggregator EventAggregator
        {
            get
            {
                return _eventAggregator;
            }
            set
            {
                this._eventAggregator = value;
            }
        }
        /// <summary>
        /// Override property. The viewmodel doesn't show Mc.
        /// </summary>
        public override bool IsMcEnable
        {

            // Getter only; it returns false whatever the state.
            get { return false; }
        }

        /// <summary>
        /// Override property. Node configuration of the back blending screen.
        /// </summary>
        public override VALVARIANodeConfig NodeConfig
        {
            // A new config object is built on every read. The setter discards the assigned value.
            get
            {
                return new VALVARIANodeConfig()
                {
                    MainFactoryKey = "BackBlendingScreenFactory",
                    MainSubject = new VALVARIAScreenSubject() { ViewModel = this },
                    NodeDisplayText = "BackBlending"
                };
            }
            set
            {

            }
        }

        /// <summary>
        /// Current Assay
        /// </summary>
        public IValvariaAssay Assay { get; set; }


        /// <summary>
        /// Current document
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IValvariaDocument Document
        {
            get
            {
                // Resolved from the container on every read, not cached.
                return UnityContainer.Resolve<IValvariaDocument>();
            }
        }

        /// <summary>
        /// Active screen view model
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IValvariaViewModel ActiveScreenViewModel
        {
            get
            {
                return _ActiveScreenViewModel;
            }
            set
            {
                _ActiveScreenViewModel = value;
                OnPropertyChanged("ActiveScreenViewModel");
            }
        }

        #endregion

        #region Overriden IAFAMViewModel methods

        /// <summary>
        /// data obj is the assay
        /// </summary>
        /// <param name="data"></param>
        public override void SetDataObject(object data)
        {
            // The as cast leaves Assay null for null or non-assay data instead of throwing.
            Assay = data as IValvariaAssay;
        }

        public override object GetDataObject()
        {
            return Assay;
        }

        /// <summary>
        /// Get XML which stores the key and ViewModel type
        /// </summary>
        public override string SID
        {
            get
            {
                // Builds a single ViewModel element. The ObjectId attribute is added only when an
                // assay is set, and Type is added in every case, so with no assay the string
                // carries only the Type attribute.
                VALVARIAXmlDataHelper xmlDataSet = new VALVARIAXmlDataHelper();
                XmlElement vm_element = xmlDataSet.CreateElement("ViewModel");
                if (GetDataObject() is IValvariaAssay)
                {
                    Guid uuid = (GetDataObject() as IValvariaAssay).uuid;
                    vm_element.SetAttribute("ObjectId", uuid.ToString());
                }
                vm_element.SetAttribute("Type", this.Type);
                return vm_element.OuterXml;
            }
        }

        #endregion

        /// <summary>
        /// Selected properties for plotting
        /// </summary>
        public List<VALVARIADataTag> SelectedProperties
        {
            get
            {
                return _SelectedProperties;
            }
            set
            {
                // Replaces the list instance. GetPlotDataObject and GetPlotAttachedData return
                // this same instance, so callers share it rather than a copy.
                _SelectedProperties = value;
            }
        }

        /// <summary>
        /// Objects which should be send. For selected properties and item.
        /// </summary>
        /// <returns>list of prop tag</returns>
        public object GetPlotDataObject()
        {
            return _SelectedProperties;
        }
        /// <summary>
        /// Get Items which show on plot left.
        /// </summary>
        /// <returns></returns>
        public ObservableCollection<GalleryItem> GetPlotItems()
        {
            // Returns null when there is no assay or its status is not Good, which leaves the plot
            // without items in those cases.
            IValvariaAssay assay = this.GetDataObject() as IValvariaAssay;
            if (assay == null)
                return null;

            if (assay.Description.Status != ValvariaAssayStatus.Good)
                return null;

            // True only when molecular characterization is on, MolChar exists and RegStatusFlag is
            // exactly 1. For example, a RegStatusFlag of 0 yields false.
            bool isMolEnable = (!assay.MolecularCharacterization||  assay.Description.Status != ValvariaAssayStatus.Good 
                || assay.MolChar ==null || assay.MolChar.RegStatusFlag !=1 ? false : true) ;

            return VALVARIAUtility.ConventionalCharacterizationForAssayNodeOrItsSubNodeGroup(false, isMolEnable);
        }
        /// <summary>
        /// Assay ids and selected properties.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<object> GetPlotAttachedData()
        {
            // The result always has two entries in fixed order: index 0 is a List<Guid> holding
            // zero or one assay id, and index 1 is the selected-properties list.
            List<object> attachedata = new List<object>();
            List<Guid> assaysid = new List<Guid>();
            if (Assay != null)
                assaysid.Add(Assay.uuid);
            List<VALVARIADataTag> selectedproperties = GetPlotDataObject() as List<VALVARIADataTag>;

            attachedata.Add(assaysid);
            attachedata.Add(selectedproperties);
            return attachedata;
        }

        private void OnHandleAssayChangedEvent(VALVARIAAssayChangeEventArgs args)
        {
            // Reads the parent's assay, not this.Assay. Events that do not list that assay's id,
            // and assays that are not back blends, cause no update.
            IValvariaAssay assay = this.Parent.GetDataObject() as IValvariaAssay;
            if (assay != null
                && args.AssaysID.Contains(assay.uuid))
            {
                if (!assay.IsBackBlend)
                    return;

                UpdateAssayStatusBar();
                UpdateCharacterizeButtonStatus();

            }
        }

        /// <summary>
        /// Re-raises the change for ActiveScreenViewModel without changing its value, so bindings
        /// that go through it re-read their state.
        /// </summary>
        private void UpdateCharacterizeButtonStatus()
        {
            OnPropertyChanged("ActiveScreenViewModel");
        }

        public bool IsfromHysysPopUp { get; set; }

        /// <summary>
        /// Opposite of BtnExportToVisible: in the pop-up the export button shows and the
        /// characterize button is hidden. Neither property raises change notifications, so
        /// IsfromHysysPopUp must be set before bindings read them.
        /// </summary>
        public Visibility BtnCharterVisible
        {
            get
            {
                if (!IsfromHysysPopUp)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }
        public Visibility BtnExportToVisible
        {
            get
            {
                if (IsfromHysysPopUp)
                    return Visibility.Visible;

                return Visibility.Collapsed;
            }
        }
        public ICommand CommandExportToCSV
        {
            get
            {
                if (_commandExportToCSV == null)
                    _commandExportToCSV = new DelegateCommand<object>(ExecuteCommandExportToCSV, CanExecuteCommandExportToCSV);
                return _commandExportToCSV;
            }
        }

        /// <summary>
        /// Enabled only when the parent's assay exists and its status is Good. A DelegateCommand
        /// re-evaluates this only when RaiseCanExecuteChanged is called.
        /// </summary>
        private bool CanExecuteCommandExportToCSV(object arg)
        {
            UnityContainer.Resolve<IValvariaDocument>();
            IValvariaAssay assay = this.Parent.GetDataObject() as IValvariaAssay;

            if (assay == null)
                return false;

            if (assay.Description.Status == ValvariaAssayStatus.Good)
            {
                return true;
            }
            else
            {
                // The warning is shown when the export is asked for (Execute), not on each
                // re-query of the command.
                return false;
            }
        }

        private void ExecuteCommandExportToCSV(object obj)
        {
            this.UnityContainer.Resolve<IValvariaCaseManager>();
            UnityContainer.Resolve<IValvariaDocument>();
            IValvariaAssay assay = this.Parent.GetDataObject() as IValvariaAssay;
            if (assay == null)
                return;
            // Status is checked again here because the enabled state may be stale by the time the
            // command runs.
            if (assay.Description.Status != ValvariaAssayStatus.Good)
            {
                MessageBox.Show(VALVARIABasicScreensResource.MsgWarningOfExportAssaysToCSV, VALVARIAShellResource.Shell_ProductName);
                return;
            }
            // A single entry maps the assay's name to true, so Add cannot meet a duplicate key.
            Dictionary<string, bool> assayNames = new Dictionary<string, bool>();
            assayNames.Add(assay.Name, true);
            // The CSV export receives the event aggregator, while the PIMS export below is called
            // without it.
            VALVARIAUtility.ExportAssaysToCSVFiles(assayNames, this.UnityContainer, this.EventAggregator);
        }

        public ICommand CommandExportToPIMSCSV
        {
            get
            {
                if (_commandExportToPIMSCSV == null)
                    _commandExportToPIMSCSV = new DelegateCommand<object>(ExecuteCommandExportToPIMSCSV, CanExecuteCommandExportToPIMSCSV);
                return _commandExportToPIMSCSV;
            }
        }

        private bool CanExecuteCommandExportToPIMSCSV(object arg)
        {
            UnityContainer.Resolve<IValvariaDocument>();
            IValvariaAssay assay = this.Parent.GetDataObject() as IValvariaAssay;

            if (assay == null)
                return false;

            if (assay.Description.Status == ValvariaAssayStatus.Good)
            {
                return true;
            }
            else
            {
                // The warning is shown when the export is asked for (Execute), not on each
                // re-query of the command.
                return false;
            }
        }

        /// <summary>
        /// Same guards and warning as the CSV export, but the export targets the PIMS CSV format.
        /// </summary>
        private void ExecuteCommandExportToPIMSCSV(object obj)
        {
            IValvariaAssay assay = this.Parent.GetDataObject() as IValvariaAssay;
            if (assay == null)
                return;
            if (assay.Description.Status != ValvariaAssayStatus.Good)
            {
                MessageBox.Show(VALVARIABasicScreensResource.MsgWarningOfExportAssaysToCSV, VALVARIAShellResource.Shell_ProductName);
                return;
            }
            Dictionary<string, bool> assayNames = new Dictionary<string, bool>();
            assayNames.Add(assay.Name, true);
            VALVARIAUtility.ExportAssaysToPIMSCSVFile(assayNames, this.UnityContainer);
        }

        public ICommand CommandExportTo
        {
            get
            {
                if (_commandExportTo == null)
                    _commandExportTo = new DelegateCommand<object>(ExecuteCommandExportTo, CanExecuteCommandExportTo);
                return _commandExportTo;
            }
        }

        /// <summary>
        /// Unlike the CSV exports, this runs for any assay status; only a missing parent assay
        /// stops it.
        /// </summary>
        protected void ExecuteCommandExportTo(object arg)
        {
            IValvariaAssay assay = this.Parent.GetDataObject() as IValvariaAssay;
            if (assay == null)
                return;
            IValvariaDocument doc = UnityContainer.Resolve<IValvariaDocument>();
            // Exports the current case restricted to this assay's name into an .valvaria file. The
            // dialog is owned by the shell's active window.
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "Assay Management files (*.valvaria)|*.valvaria";
            dialog.AddExtension = true;
            dialog.Title = VALVARIABasicScreensResource.ExportDialogTitle;

            IShellApplication shell = UnityContainer.Resolve<IShellApplication>();
            // The as cast yields null if the active window is not a WPF Window, and the dialog
            // then opens without an owner.
            Window _window = shell.ActiveWindow as Window;

            // ShowDialog returns bool?, so == true treats both cancel (false) and null as no
            // export.
            if (dialog.ShowDialog(_window) == true)
            {
                List<string> assayNames = new List<string>() { assay.Name };
                UnityContainer.Resolve<IValvariaCaseManager>().ExportCase(doc.GetCurrentCase(), dialog.FileName, assayNames, "");
            }
        }

        protected bool CanExecuteCommandExportTo(object arg)
        {
            return true;
        }



        /// <summary>
        /// Get or set auto characterize of the assay
        /// </summary>
        public bool AutoCalculate
        {
            // Reads the flag from the parent's assay; with no assay it reports false.
            get
            {
                IValvariaAssay assay = this.Parent.GetDataObject() as IValvariaAssay;
                if (assay != null)
                    return assay.IsAutoCharacterize;

                return false;
            }
            set
            {
                IValvariaAssay assay = this.Parent.GetDataObject() as IValvariaAssay;

                // Does nothing when there is no assay or the value is unchanged. Only a real
                // change writes the assay flag and raises AutoCalculate.
                if (assay != null && assay.IsAutoCharacterize != value)
                {
                    assay.IsAutoCharacterize = value;
                    _bAutoCalc = value;
                    OnPropertyChanged("AutoCalculate");
                }
            }
        }

        public bool IsAutoCalculateEnable
        {
            get
            {
                return _bIsAutoCalcEnable;
            }
            set
            {
                if (_bIsAutoCalcEnable != value)
                {
                    _bIsAutoCalcEnable = value;
                    OnPropertyChanged("IsAutoCalculateEnable");
                }
            }
        }

        string _statusMessage = null;

        /// <summary>
        /// Null until UpdateAssayStatusBar first sets a message.
        /// </summary>
        public string StatusMessage
        {
            get { return _statusMessage; }
            set
            {
                if (_statusMessage != value)
                {
                    _statusMessage = value;
                    OnPropertyChanged("StatusMessage");
                }
            }
        }

        public IValvariaViewModel AssayWatcherVM { get; set; }

        public Brush StatusColor
        {
            get { return _statusColor; }
            set
            {
                if (_statusColor != value)
                {
                    _statusColor = value;
                    OnPropertyChanged("StatusColor");
                }
            }
        }

        /// <summary>
        /// Maps the parent assay's status to a colour and message: Good gives green and the OK
        /// text, Bad gives red and a failure text. The two dirty states check cut yields first,
        /// then valid FP, and otherwise show yellow as uncharacterized. Other statuses keep the
        /// previous colour and message. After the switch it raises CanExecuteChanged on the
        /// characterize command, even when there is no assay.
        /// </summary>
        public void UpdateAssayStatusBar()
        {
            IValvariaAssay assay = this.Parent.GetDataObject() as IValvariaAssay;
            if (assay != null)
            {
                switch (assay.Description.Status)
                {
                    case ValvariaAssayStatus.Good:
                        StatusColor = System.Windows.Media.Brushes.Green;
                        StatusMessage = VALVARIABasicScreensResource.ContentOKButton;
                        break;
                    case ValvariaAssayStatus.Bad:
                        StatusColor = System.Windows.Media.Brushes.Red;
                        StatusMessage = "Characterization Failed";
                        break;
                    case ValvariaAssayStatus.DirtyCut:
                    case ValvariaAssayStatus.DirtyWhole:
                        if (!VALVARIAUtility.IsCutYieldCompleted(this.UnityContainer, assay))
                        {
                            StatusColor = System.Windows.Media.Brushes.Red;

                            // Uses the first error starting with the marker and removes every
                            // occurrence of it, so "Error@ Missing cut" becomes "Missing cut". If
                            // no error matches, the colour turns red but the message keeps its
                            // previous text.
                            IEnumerable<string> errors = assay.Errors.Where(x => x.StartsWith("Error@ "));
                            if (errors != null)
                            {
                                if (errors.Count() > 0)
                                {
                                    StatusMessage = errors.FirstOrDefault().Replace("Error@ ", "");
                                }
                            }
                        }
                        else if (!VALVARIAUtility.IsWithValidFp(this.UnityContainer, assay))
                        {
                            StatusColor = System.Windows.Media.Brushes.Red;
                            StatusMessage = VALVARIABasicScreensResource.StatusBarMsgValidFp;
                        }
                        else
                        {
                            StatusColor = System.Windows.Media.Brushes.Yellow;
                            StatusMessage = VALVARIABasicScreensResource.StatusBarMsgUnChara;
                            // Characterizes automatically only in the pop-up with AutoCalculate
                            // on. The work is queued at Background priority, so it runs after the
                            // current work finishes. The "true" argument is ignored by
                            // ExecuteCommandCalculateAssay.
                            if (IsfromHysysPopUp && AutoCalculate)
                            {
                                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    IsAutoCalculateEnable = false;
                                    ExecuteCommandCalculateAssay("true");
                                    IsAutoCalculateEnable = true;

                                }), System.Windows.Threading.DispatcherPriority.Background);
                            }

                        }
                        break;
                    default:
                        break;
                }
            }
            (CommandCalculateAssay as DelegateCommand<object>).RaiseCanExecuteChanged();
        }

        public ICommand CommandCalculateAssay
        {
            get
            {
                if (_commandCalculateAssay == null)
                    _commandCalculateAssay = new DelegateCommand<object>(ExecuteCommandCalculateAssay, CanExecuteCommandCalculateAssay);
                return _commandCalculateAssay;
            }
        }

        /// <summary>
        /// Uses this.Assay, set by SetDataObject, not the parent's assay. An assay that
        /// auto-characterizes and is already Good needs no run.
        /// </summary>
        protected void ExecuteCommandCalculateAssay(object arg)
        {
            if (Assay.IsAutoCharacterize && Assay.Description.Status == ValvariaAssayStatus.Good)
                return;

            IValvariaDocument doc = this.UnityContainer.Resolve<IValvariaDocument>();
            // Characterization is routed through the document with the active view model (the
            // assay watcher's in the pop-up, else this one) as the argument, not through this
            // view model's RunCommand.
            doc.RunCommand("CharacterMatchCut", this.ActiveScreenViewModel);


        }

        /// <summary>
        /// Enablement goes through CanRunCommand, which uses
        /// ValidateAssayViewModelForCharacterizing.
        /// </summary>
        protected bool CanExecuteCommandCalculateAssay(object arg)
        {
            return CanRunCommand("CharacterMatchCut", this);
        }

        /// <summary>
        /// INotifyPropertyChanged Interface
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event only when at least one handler is attached.
        /// </summary>
        protected void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        /// <summary>
        /// Checks run in order: the parent's Type must be one of two names, its assay must exist,
        /// and it must not be crude oil. A non-back-blend assay with molecular characterization
        /// defers to the first child with the molecular characterization Type; if no such child
        /// exists, it falls through to the last check. A back-blend assay goes straight to
        /// requiring completed cut yields and a valid FP.
        /// </summary>
        private bool ValidateAssayViewModelForCharacterizing()
        {
            if (Parent.Type != "VALVARIAAssayViewModel" && Parent.Type != "HysysBackBlendingAssayViewModel")
                return false;

            IValvariaAssay assay = Parent.GetDataObject() as IValvariaAssay;
            if (assay == null)
                return false;

            if (assay.AssayType == ValvariaAssayType.CrudeOil)
                return false;

            if (!assay.IsBackBlend && assay.MolecularCharacterization)
            {
                foreach (IValvariaViewModel vm in Parent.Children)
                {
                    if (vm.Type == "VALVARIAMolecularCharacterizationViewModel")
                    {
                        return vm.CanRunCommand("ExecuteRegressOrEvaluationCommand", null);
                    }
                }
            }

            return VALVARIAUtility.IsCutYieldCompleted(this.UnityContainer, assay) && VALVARIAUtility.IsWithValidFp(this.UnityContainer, assay);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="commandname"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public override bool CanRunCommand(string commandname, object args)
        {
            // A null or empty name, and any name not listed below, counts as runnable. Both
            // characterize commands share the same validation.
            if (string.IsNullOrEmpty(commandname))
                return true;

            switch (commandname)
            {
                case "CharacterMatchCut":
                    return ValidateAssayViewModelForCharacterizing();

                case "CharacterMatchWholeCrude":
                    return ValidateAssayViewModelForCharacterizing();
            }

            return true;
        }
        /// <summary>
        /// The two characterize commands are forwarded to Parent, with resource menu-item strings
        /// as the command names and args passed through unchanged. SelectProperty ignores arguments
        /// that are not data tags, and unknown names do nothing.
        /// </summary>
        public override void RunCommand(string commandname, object args)
        {
            if (string.IsNullOrEmpty(commandname))
                return;

            switch (commandname)
            {
                case "CharacterMatchCut":                  
                    Parent.RunCommand(VALVARIABasicScreensResource.MenuItem_CharacterizeAllAssaysCutProperties, args);
                    break;
                case "CharacterMatchWholeCrude":
                    Parent.RunCommand(VALVARIABasicScreensResource.MenuItem_CharacterizeAllAssaysBulkProperties, args);
                    break;
                case "SelectProperty":
                    VALVARIADataTag dataTag = args as VALVARIADataTag;
                    if (dataTag != null)
                        SelectedProperties.Add(dataTag);
                    break;
                case "ClearSelectProperty":
                    SelectedProperties.Clear();
                    break;
            }
        }

        /// <summary>
        /// Returns the button text for each characterize command, and an empty string for any other
        /// name.
        /// </summary>
        public override string GetCommandString(string commandname)
        {
            switch (commandname)
            {
                case "CharacterMatchCut":
                    return VALVARIAShellResource.Shell_ButtonCharacterizeAssay;
                case "CharacterMatchWholeCrude":
                    return VALVARIAShellResource.Shell_ButtonCharacterizeAssayWithoutAdjusting;
                default:
                    return string.Empty;
            }
        }

    }
}
