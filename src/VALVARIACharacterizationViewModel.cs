/*
 * Drives the characterization output screen for one assay. The grid is built and edited through a
 * swappable display service, either output only or output next to input, while child view models
 * for pure components, distillation, validation and property match settings are resolved on first
 * read and share the parent's case and assay. Members read the assay from Parent.GetDataObject()
 * when they need it, and the cut/property table is cached in _cutsTable until an assay change,
 * "SetAssay" or ClearData drops it. Commands arrive as strings through CanRunCommand and
 * RunCommand and are handled here, forwarded to Parent, or passed to the display service and the
 * children. Assay-change events rebuild the grid and the status bar, and Clear unsubscribes and
 * tears the children down.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Json;
using System.Linq;
using System.Text;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using Microsoft.Practices.Unity;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Commands;

using BelneLia.Infrastructure;

using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Infrastructure.Input;

using BelneLia.TorroRex.UI;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure.Events;
using BelneLia.TorroRex.Utility;

using BelneLia.Visualisation.CommonShell;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.Utility.AssayIO;
using BelneLia.TorroRex.BasicScreens;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.GridControls;
using System.Xml;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Besides the grid behaviour it inherits, this view model serves plot content through
    /// AdditionalContents, InsertUIItem and RemoveUIItem, and reports assay state through
    /// StatusMessage and StatusColor.
    /// </summary>
    public class VALVARIACharacterizationViewModel : VALVARIAGridViewModel, IValvariaPlotData, IValvariaContentManager
    {
        /// <summary>
        /// Cache of assay.Characterization, filled on first read of CutsTable. It is set back to
        /// null on a cut-point change, on "SetAssay" and in ClearData, so the next read fetches the
        /// table again from the current assay.
        /// </summary>
        private IValvariaPropertiesForCutsTable _cutsTable = null;
        /// <summary>
        /// Map from group name to the property names allowed in the character output view. It is
        /// computed once per instance, when the field is initialized, and GetAvailableProperties
        /// reads it.
        /// </summary>
        private Dictionary<string, List<string>> _AssayResultProperties = VALVARIAPropertyFilter.GetCorrectProperties(VALVARIAPropertyDisplaySource.CharacterOutputView);
        /// <summary>
        /// This field and the three below stay null until their property is first read. Reading the
        /// property resolves the child from the container by name.
        /// </summary>
        private IValvariaViewModel _Validation = null;
        private IValvariaViewModel _pureComponent = null;
        private IValvariaViewModel _DistillationData = null;
        private IValvariaViewModel _propertyMatchSetting = null;

        /// <summary>
        /// Extra UI contents added through InsertUIItem. Those that are also view models receive
        /// "SetAssay", BuildData and Clear from this node, and every entry is closed in Clear.
        /// </summary>
        private List<IValvariaUIContent> _additionalContents = new List<IValvariaUIContent>();
        private string _statusMessage = null;
        private Brush _statusColor;
        private DelegateCommand<object> _commandNavigateToInput;
        private DelegateCommand<object> _commandRecharacterize;
        /// <summary>
        /// Backing value for CanRechacaterizeButtonShown. Whenever an assay is present, the getter
        /// overwrites it from OverWriteType, so a value set from outside only lasts while there is
        /// no assay.
        /// </summary>
        private bool _canRechacaterizeButtonShown = false;

        #region constructors
        /// <summary>
        /// Starts with the output-only display service, which the "BuildCurrentTable" command can
        /// later swap for the with-input one. Both subscriptions made here, to RawData changes and
        /// to assay-change events, are undone in Clear.
        /// </summary>
        public VALVARIACharacterizationViewModel(IUnityContainer container, IEventAggregator eventAggregator)
        {
            EventAggregator = eventAggregator;
            UnityContainer = container;
            // The Type string also goes into the SID element, so it names this screen wherever the
            // SID is read.
            Type = "ValvariaCharacterizationViewModel";

            //Register properties
            UnitTable = _container.Resolve<IValvariaUnitTable>();

            //Build property model

            ResultDisplayService = new VALVARIACharacterizationWithoutInputDisplayService() { ViewModel = this};

            // Raw data changes go to the override at the end of this class. That override sends
            // them to the base handler or to the with-input display service, depending on which
            // service is active.
            RawData.PropertyChanged += new PropertyChangedEventHandler(RawData_PropertyChanged);

            //Register where the view model will appear
            DispContext.Add(ValvariaDisplayContext.Property);
            DispContext.Add(ValvariaDisplayContext.Inspect);

            // Other screens publish assay changes. OnAssayChanged filters them down to this node's
            // own assay.
            EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Subscribe(OnAssayChanged);
        }

        /// <summary>
        /// Reacts only to events that list this assay's uuid. A cut-point change drops the cached
        /// table and rebuilds the grid before the status bar is refreshed. Any other change type
        /// for this assay, for example CharacterizationMethodChanged, only refreshes the status
        /// bar.
        /// </summary>
        private void OnAssayChanged(VALVARIAAssayChangeEventArgs args)
        {
            IValvariaAssay assay = Parent.GetDataObject() as IValvariaAssay;
            if (assay == null) return;

            // The cache is cleared before BuildData runs, so the rebuild reads the newly
            // characterized table and not the stale one.
            if (args.AssaysID.Contains(assay.uuid) && args.ChangedType == VALVARIAAssayChangedType.CutPointAssayChanged)
            {
                _cutsTable = null;
                BuildData();
            }
            if (assay != null && args.AssaysID.Contains(assay.uuid))
                UpdateAssayStatusBar();
            
        }
        #endregion
        #region properties
        /// <summary>
        /// The node is disabled while the assay is uncharacterized or its molecular
        /// characterization has not been run. Every other status enables it.
        /// </summary>
        public override bool IsEnable
        {
            get
            {
                IValvariaAssay assay = Parent.GetDataObject() as IValvariaAssay;

                // Only these two statuses disable the node. Failed or
                // recharacterization-recommended assays stay enabled, so their output can still be
                // inspected.
                if (assay.Description.Status == ValvariaAssayStatus.IsStatusUncharacterized || assay.Description.Status == ValvariaAssayStatus.IsMolecularCharacterizationUnrun)
                    return false;

                return true;
            }
        }

        /// <summary>
        /// A new config is built on every read. The display text and the tooltip both switch
        /// between the molecular and the plain characterization labels according to
        /// IsMolecularMethod.
        /// </summary>
        public override VALVARIANodeConfig NodeConfig
        {
            get
            {
                return new VALVARIANodeConfig()
                {
                    MainFactoryKey = VALVARIAScreenFactoryKeys.CharacterizationDataScreenFactory,
                    MainSubject = new VALVARIAScreenSubject() { ViewModel = this },
                    NodeDisplayText = this.IsMolecularMethod.Value ? VALVARIABasicScreensResource.TextMolecularCharacterization : VALVARIABasicScreensResource.TextCharacterization,
                    ToolTip = this.IsMolecularMethod.Value ? VALVARIABasicScreensResource.TextMolecularCharacterization : VALVARIABasicScreensResource.TextCharacterization
                };
            }
            // Assignments are ignored, because the config is derived again on each read.
            set
            {

            }
        }

        /// <summary>
        /// Created on first use by "DoFlashAssay", "ExportFlashAssay", GetDataString("FlashAssay")
        /// and GetChildByType, each time with the assay current at that moment. "SetAssay" leaves
        /// it in place; "ResetFlashVM" clears it and drops it so the next use builds a new one.
        /// </summary>
        public VALVARIAFlashAssayViewModel FlashAssayVm { get; set; }

        /// <summary>
        /// Builds the output table and handles its edits: without the input (the default) or with
        /// the input next to each output value ("BuildCurrentTable").
        /// </summary>
        public IValvariaShowCharacterizationDataService ResultDisplayService { get; set; }


        /// <summary>
        /// Reports false under a blends parent or when there is no assay, and otherwise reports the
        /// assay's own flag. The setter acts only on an actual change of a non-Feed assay and then
        /// runs the steps below in order.
        /// </summary>
        public override bool? IsMolecularMethod
        {
            get
            {
                // Under a blends parent, or with no parent, the molecular method never applies.
                if (Parent == null || Parent.Type.Equals("VALVARIABlendsViewModel")) return false;
                IValvariaAssay assay = Parent.GetDataObject() as IValvariaAssay;
                if (assay == null) return false;
                return assay.MolecularCharacterization;
            }
            set
            {

                if (Parent == null || Parent.Type.Equals("VALVARIABlendsViewModel")) return;
                IValvariaAssay assay = Parent.GetDataObject() as IValvariaAssay;

                // molecular method can't be applied to build feed
                if (assay.AssayType == ValvariaAssayType.Feed) return;

                // A null value, or a value equal to the current flag, leaves the assay untouched
                // and publishes nothing.
                if (assay != null && value.HasValue && ((assay.MolecularCharacterization != value.Value)))
                {

                    assay.MolecularCharacterization = value.Value;

                    if (assay.MolecularCharacterization)
                    {
                        // An assay switched to molecular without a profile name has one looked up
                        // through the calculate-assay service before any event announces the
                        // change.
                        if (string.IsNullOrEmpty(assay.Description.ProfileName))
                        {
                            var calculateAssay = UnityContainer.Resolve<BelneLia.TorroRex.Infrastructure.IValvariaCalculateAssay>();
                            calculateAssay.FindProfforAssay(assay);
                        }
                    }
                    // publish assay change event
                    List<Guid> assays = new List<Guid>();
                    assays.Add(assay.uuid);
                    // Two events follow. The general assay-change event carries the case uuid, and
                    // the method-changed event carries the new flag. Turning the method off stops
                    // after these events and does not navigate.
                    EventAggregator.GetEvent<VALVARIAAssayChangeEvent>()
                        .Publish(new VALVARIAAssayChangeEventArgs(VALVARIAAssayChangedType.CharacterizationMethodChanged, assays, Case.uuid));
                    EventAggregator.GetEvent<VALVARIAAssayCharacterizationMethodChangedEvent>()
                        .Publish(new VALVARIAAssayCharacterizationMethodChangedEventArgs(assays) { IsMolecularMethod = assay.MolecularCharacterization });

                    if (assay.MolecularCharacterization)
                    {
                        IValvariaViewModel molecularViewModel = null;
                        // The first child whose Type names the molecular characterization screen
                        // is used. If no child matches, initialization and navigation are both
                        // skipped.
                        foreach (var child in Parent.Children)
                        {
                            if (child.Type.Equals("VALVARIAMolecularCharacterizationViewModel"))
                            {
                                molecularViewModel = child;
                                break;
                            }
                        }

                        if (assay.MolecularCharacterization && molecularViewModel != null)
                            molecularViewModel.RunCommand("InitializeChildViewModel", assay);

                        // Navigation happens only when the molecular child reports itself enabled.
                        // The path holds the child's DataId.
                        if (molecularViewModel != null && molecularViewModel.IsEnable)
                        {
                            // navigator to next node
                            VALVARIANavigatorToEventArgs eventArgs = new VALVARIANavigatorToEventArgs();
                            eventArgs.Path.Add(molecularViewModel.DataId.ToString());
                            EventAggregator.GetEvent<VALVARIANavigatorToEvent>().Publish(eventArgs);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The molecular method is offered only when the license check passes, a parent and a
        /// non-Feed assay exist, the assay is not a clone of a clone, and it is not a single stream
        /// of a blend.
        /// </summary>
        public override bool IsMcEnable
        {
            get
            {   
                VALVARIACheckLicenseEventArgs check = new VALVARIACheckLicenseEventArgs();

                // Result is read right after Publish, so a subscriber has to fill it during the
                // publish call. Without one, the default value of Result decides.
                EventAggregator.GetEvent<VALVARIACheckLicenseEvent>().Publish(check);

                if (!check.Result)
                {
                    return false;
                }

                if (Parent == null) return false;
                IValvariaAssay assay = Parent.GetDataObject() as IValvariaAssay;
                if (assay == null || assay.AssayType == ValvariaAssayType.Feed) return false;

                // molecular method cannot be applied to clone of clone
                if (assay.OverWriteType == 3) // clone of clone
                {
                    return false;
                }

                // molecular method cannot be applied to single stream of blend
                return (!assay.IsSingleStream);
            }
        }

        /// <summary>
        /// Mirrors assay.MCFineTune. The setter writes only on a real change, and publishes no
        /// event and raises no property change.
        /// </summary>
        public override bool? IsFineTune
        {
            get
            {
                if (Parent == null || Parent.Type.Equals("VALVARIABlendsViewModel")) return false;
                IValvariaAssay assay = Parent.GetDataObject() as IValvariaAssay;
                if (assay == null) return false;
                return assay.MCFineTune;
            }
            set
            {
                if (Parent == null || Parent.Type.Equals("VALVARIABlendsViewModel")) return;

                IValvariaAssay assay = Parent.GetDataObject() as IValvariaAssay;

                if (assay != null && value.HasValue
                    && ((assay.MCFineTune != value.Value)))
                {
                    assay.MCFineTune = value.Value;
                }
            }
        }

        /// <summary>
        /// The getter falls back to the fixed default version string under a blends parent or
        /// without an assay. The setter maps null and the localized default-library label to that
        /// same string and publishes nothing in that case.
        /// </summary>
        public override string SelectedMolecularLibrary
        {
            get
            {
                if (Parent == null || Parent.Type.Equals("VALVARIABlendsViewModel")) return "V12.0.0.0";

                IValvariaAssay assay = Parent.GetDataObject() as IValvariaAssay;

                if (assay == null) return "V12.0.0.0";

                return assay.MolChar.MCAssayVersion;
            }
            set
            {
                if (Parent == null || Parent.Type.Equals("VALVARIABlendsViewModel")) return;
                IValvariaAssay assay = Parent.GetDataObject() as IValvariaAssay;

                if (assay != null && assay.MolChar != null && assay.MolChar.MCAssayVersion != value)
                {
                    // A null value is treated as the default-library label, so clearing the
                    // selection restores the fixed default version.
                    if (value == null) value = VALVARIABasicScreensResource.TextDefaultLibrary;

                    // Any other library name is stored only when the assay allows input editing,
                    // so a choice made for an assay edited from a blend is dropped.
                    if (value == VALVARIABasicScreensResource.TextDefaultLibrary)
                        assay.MolChar.MCAssayVersion = "V12.0.0.0";
                    else
                    {   if (assay.IsEditInput)
                        {
                            //it isn't edit assay from blend
                            if (assay.MolChar.MCAssayVersion != value && assay.Description.MCStatus == ValvariaAssayStatus.None)
                            {
                                 //status change
                                assay.Description.MCStatus = ValvariaAssayStatus.IsMolecularCharacterizationUnrun;
                                // When the molecular status was None, it becomes "unrun" and the
                                // status change is raised before the new version is written. A
                                // status that is already set, other than None, is kept.
                                this.RaiseStatusChanged();
                            }
                            // A CharacterizationMethodChanged event for this assay follows every
                            // stored library change, so other screens can react to it.
                            assay.MolChar.MCAssayVersion = value;
                            List<Guid> assays = new List<Guid>();
                            assays.Add(assay.uuid);

                            EventAggregator.GetEvent<VALVARIAAssayChangeEvent>()
                                .Publish(new VALVARIAAssayChangeEventArgs(VALVARIAAssayChangedType.CharacterizationMethodChanged, assays, Case.uuid));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lists the molecular libraries found as .zip files in the folder of this assembly, in the
        /// order Directory.GetFiles returns them. For example "&lt;dir&gt;\MolecularBased-Lib1.zip"
        /// becomes "Lib1", and "&lt;dir&gt;\MolecularBased.zip" leaves an empty name, which is
        /// shown as the default-library label.
        /// </summary>
        public string[] LoadMoleculeLibrary()
        {
            string path = typeof(VALVARIACharacterizationViewModel).Assembly.Location;
            FileInfo dfi = new FileInfo(path);
            path = dfi.DirectoryName;
            string[] files = Directory.GetFiles(path, "*.zip");
            List<string> libraryNames = new List<string>();
            string remove_Prefix_Path = "MolecularBased";
            string remove_Prefix_File = "MolecularBased-";
            foreach (string s in files)
            {
                // The order of the Replace calls matters. "MolecularBased-" is removed before
                // "MolecularBased", otherwise a leading dash would be left behind. The path is
                // removed first, and TrimStart then drops the separator that remains.
                libraryNames.Add(s.Replace(path, "").Replace(remove_Prefix_File, "").Replace(remove_Prefix_Path, "").Replace(".zip", "").TrimStart('\\'));
            }
            string[] libArray = new string[libraryNames.Count];
            for(int i = 0; i < libraryNames.Count; i++)
            {
                // The empty name becomes the same localized label that the
                // SelectedMolecularLibrary setter maps back to the fixed default version.
                if (libraryNames[i] != "")
                    libArray[i] = libraryNames[i];
                else
                    libArray[i] = VALVARIABasicScreensResource.TextDefaultLibrary;
            }
            return libArray;
        }

        /// <summary>
        /// Editing the library is allowed only when the assay permits input editing. A blends
        /// parent or a missing assay gives false, and the setter stores nothing.
        /// </summary>
        public override bool? IsLibraryEnableEdit
        {
            get
            {
                if (Parent == null || Parent.Type.Equals("VALVARIABlendsViewModel")) return false;
                IValvariaAssay assay = Parent.GetDataObject() as IValvariaAssay;
                if (assay != null)
                {
                    if (assay.IsEditInput)
                        return true;
                    else
                        return false;
                }
                else
                {
                    return false;
                }

            }
            set
            {
                if (Parent == null || Parent.Type.Equals("VALVARIABlendsViewModel")) return;

            }
        }

        /// <summary>
        /// Rescans the folder on every read. The setter discards the value.
        /// </summary>
        public override string[] ListMolecularLibrary
        {
            get
            {
                return LoadMoleculeLibrary();
            }
            set
            {
                if (Parent == null || Parent.Type.Equals("VALVARIABlendsViewModel")) return;

            }
        }
        
        #endregion
        # region Layout Customization
        public override bool IsFilteredProperty(string propertyName)
        {
            // Uses the same CharacterOutputView source as _AssayResultProperties, so the grid
            // filter and the available-property list agree.
            return VALVARIAPropertyFilter.excludePropertyFromSource(propertyName, VALVARIAPropertyDisplaySource.CharacterOutputView);
        }

        public override void SetGridReadOnlyProperty()
        {
            // Column 0 is never made read-only. From column 1 on, every column tagged
            // PropertyParameter becomes read-only in every row, and each of these columns is
            // expected to carry a VALVARIADataTag.
            for (int i = 1; i < Table.Columns.Count; ++i)
            {
                VALVARIADataTag tag = Table.Columns[i].Tag as VALVARIADataTag;
                if (tag.DataType == VALVARIADataColumnType.PropertyParameter)
                {
                    foreach (DataRow row in Table.Rows)
                    {
                        // The flag is set on each existing cell rather than on the column, so only
                        // rows present when this runs are affected.
                        row[Table.Columns[i]].IsReadOnly = true;
                    }
                }
            }
        }
        #endregion

        #region publice property/method
        public override IValvariaCase Case
        {
            get
            {
                // Found again on each read by walking up to the parent case. The setter discards
                // the value.
                return VALVARIAUtility.GetParentCase(this);
            }
            set
            {

            }
        }

        /// <summary>
        /// The cached table is filled lazily. Without an assay it stays null, and the next read
        /// tries again.
        /// </summary>
        public override IValvariaPropertiesForCutsTable CutsTable
        {
            get
            {
                if (_cutsTable == null)
                {
                    IValvariaAssay assay = Parent.GetDataObject() as IValvariaAssay;
                    if (assay != null)
                    {
                        _cutsTable = assay.Characterization;
                    }
                }
                return _cutsTable;
            }

        }

        /// <summary>
        /// The base data is cleared first, then the cache is dropped. Reading PureComponent and
        /// DistillationData here creates those children if they do not exist yet. Validation is not
        /// cleared.
        /// </summary>
        public override void ClearData()
        {
            base.ClearData();
            _cutsTable = null;

            PureComponent.ClearData();
            DistillationData.ClearData();
        }

        /// <summary>
        /// Groups are kept only when named "User Defined" or listed in _AssayResultProperties. For
        /// example, a listed group with only "A" on its list keeps A and its formula properties and
        /// drops B, while the unlisted "User Defined" group keeps all of its properties.
        /// </summary>
        public Dictionary<IValvariaPropertyGroup, IList<IValvariaProperty>> GetAvailableProperties()
        {
            Dictionary<IValvariaPropertyGroup, IList<IValvariaProperty>> attrDefs = new Dictionary<IValvariaPropertyGroup, IList<IValvariaProperty>>();
            IValvariaPropertyList propertyDefns = _container.Resolve<IValvariaPropertyList>();
            IValvariaPropertyGroupList groups = propertyDefns.GroupList;
            foreach (IValvariaPropertyGroup group in groups.Groups)
            {

                if (!group.Name.Equals("User Defined") && !_AssayResultProperties.ContainsKey(group.Name))
                {
                    continue;
                }

                foreach (IValvariaProperty property in group.Properties)
                {
                    // Within a group, formula properties are always kept; others are kept only
                    // when listed for that group, or when the group is not listed at all.
                    if (!property.IsFormula && _AssayResultProperties.ContainsKey(group.Name) && !_AssayResultProperties[group.Name].Contains(property.Name))
                    {
                        continue;
                    }
                    // The group's entry is created with its first kept property, so a group whose
                    // properties are all filtered out is missing from the result rather than
                    // mapped to an empty list.
                    if (attrDefs.ContainsKey(group))
                    {
                        attrDefs[group].Add(property);
                    }
                    else
                    {
                        List<IValvariaProperty> itemList = new List<IValvariaProperty>();
                        itemList.Add(property);
                        attrDefs.Add(group, itemList);
                    }
                }

            }

            return attrDefs;
        }

        /// <summary>
        /// Only the temperature unit of cuts is changed. The localized Metric and English labels
        /// are mapped to the internal unit-set names, and any other name is looked up as given.
        /// </summary>
        public override void UpdateCutUnit(string oldUnitSet, string newUnitSet)
        {

            if (oldUnitSet.Equals(VALVARIABasicScreensResource.TextUnitSetMetric))
            {
                oldUnitSet = "EuroSI";
            }
            else if (oldUnitSet.Equals(VALVARIABasicScreensResource.TextUnitSetEnglish))
            {
                oldUnitSet = "Field";
            }

            if (newUnitSet.Equals(VALVARIABasicScreensResource.TextUnitSetMetric))
            {
                newUnitSet = "EuroSI";
            }
            else if (newUnitSet.Equals(VALVARIABasicScreensResource.TextUnitSetEnglish))
            {
                newUnitSet = "Field";
            }

            IValvariaUnitSet oldUnit = UnitTable.FindUnitSet(oldUnitSet);
            IValvariaUnitSet newUnits = UnitTable.FindUnitSet(newUnitSet);
            IValvariaUnitValue oldTempUnit = oldUnit.GetUnitValueForDimension("Temperature");
            IValvariaUnitValue newTempUnit = newUnits.GetUnitValueForDimension("Temperature");

            // Two unit sets that share the same temperature unit leave every cut untouched. For
            // example, switching between sets that both use one temperature unit returns at this
            // point.
            if (oldTempUnit.Name.Equals(newTempUnit.Name))
            {
                return;
            }

            // The cached cut table is updated first. The assay's characterized component and
            // distillation cuts follow, and only when an assay is present.
            foreach (IValvariaCutDescription cut in CutsTable.Cuts.Cuts)
            {
                cut.TemperatureUnit = newTempUnit;
            }

            IValvariaAssay assay = Parent.GetDataObject() as IValvariaAssay;

            if (assay == null)
            {
                return;
            }

            foreach (IValvariaCutDescription cut in assay.CharacterizedComponents.Cuts.Cuts)
            {
                cut.TemperatureUnit = newTempUnit;
            }

            foreach (IValvariaCutDescription cut in assay.CharacterizedDistillation.Cuts.Cuts)
            {
                cut.TemperatureUnit = newTempUnit;
            }

        }

        /// <summary>
        /// Rebuilds only for this assay, only once it has been characterized, and only when the
        /// change came from the characterization output. Changes this node publishes itself are
        /// tagged as coming from the inspect-table checkbox, so they do not trigger a rebuild here.
        /// </summary>
        public override void OnHandleShowPropertyChangedEvent(VALVARIASingleAssayShowPropertyChangeEventArgs args)
        {
            IValvariaAssay assay = Parent.GetDataObject() as IValvariaAssay;
            if (assay == null) return;
            if (assay.uuid != args.AssayID) return;

            if (assay.Description.Status != ValvariaAssayStatus.IsStatusUncharacterized
                && args.ChangeSource == VALVARIASingleAssayPropertyChangeSourceEnum.FromCharacteriastionOutput)
            {
                BuildData();
            }
        }

        /// <summary>
        /// bAdd says whether a property was added or removed. The event is tagged with the
        /// inspect-table checkbox source and this assay's uuid.
        /// </summary>
        public override void PublishPropertyChangedEvent(bool bAdd)
        {
            IValvariaAssay assay = Parent.GetDataObject() as IValvariaAssay;
            if (assay == null) return;

            EventAggregator.GetEvent<VALVARIASingleAssayShowPropertyChangeEvent>().Publish
                (new VALVARIASingleAssayShowPropertyChangeEventArgs(bAdd, VALVARIASingleAssayPropertyChangeSourceEnum.FromInspectTableCheckbox, assay.uuid));
        }

        /// <summary>
        /// Checks whether the property described by the tag already exists in the cut table under
        /// the same name. A stored instance counts as a duplicate only when its units, its
        /// estimation method and its parameter all agree with the tag, and the first instance that
        /// matches returns true.
        /// </summary>
        public override bool IsDuplicateProperty(VALVARIADataTag tag)
        {
            if (CutsTable == null) return false;

            int index = 0;
            // Index is the tag's own instance in the table, or -1 for a property that is new, so
            // the tag's own entry is never compared with itself.
            if (tag.PropertyInstance != null) index = CutsTable.Properties.IndexOf(tag.PropertyInstance);
            else index = -1;

            int count = CutsTable.Properties.Length;
            IEnumerable<IValvariaPropertyInstance> properties = CutsTable.Properties.PropertyInstancesForProperty(tag.PropertyParameter.PropertyName);

            foreach (IValvariaPropertyInstance property in properties)
            {
                if (index == CutsTable.Properties.IndexOf(property)) continue;

                // for pourpoint and flash point with units, only when the units are the same do we treat it as duplicates.
                if (tag.PropertyParameter != null && property.UnitValue != null)
                {
                    // Only applies when the stored instance has a unit. Two different unit names,
                    // or a unit on just one side, make the instance distinct. For example, unit A
                    // against unit B is skipped, while A against A goes on to the method and
                    // parameter checks.
                    string tagUnit = tag.PropertyParameter.UnitValue;
                    string instanceUnit = property.UnitValue.Name;
                    if (!string.IsNullOrEmpty(tagUnit) && !string.IsNullOrEmpty(instanceUnit) && tagUnit != instanceUnit)
                    {
                        continue;
                    }
                    else if (string.IsNullOrEmpty(tagUnit) && !string.IsNullOrEmpty(instanceUnit))
                    {
                        continue;
                    }
                    else if (!string.IsNullOrEmpty(tagUnit) && string.IsNullOrEmpty(instanceUnit))
                    {
                        continue;
                    }
                }

                //for vanadium, nickel, viscosity with estimate method, only when the method are the same do we treat it as duplicates.
                if (tag.PropertyParameter != null && !String.IsNullOrEmpty(property.Property.EstimationMethod))
                {
                    // A tag without a method goes on to the parameter checks whatever method is
                    // stored. Only a tag method that differs from the stored one skips the
                    // instance.
                    if (string.IsNullOrEmpty(tag.PropertyParameter.Method) && string.IsNullOrEmpty(property.Method))
                    {
                        //pass, both method'ss value are empty
                    }
                    else
                    if (!string.IsNullOrEmpty(tag.PropertyParameter.Method) && !tag.PropertyParameter.Method.Equals(property.Method))
                    {
                        continue;
                    }
                }



                // Parameters: both sides without a parameter (a stored one that is null or unknown,
                // with no text) is a duplicate. Both with one is a duplicate when the values differ
                // by less than TOL. A stored parameter of VType None, or a parameter on only one
                // side, is not a duplicate.
                if ((property.Parameter == null || (property.Parameter.VType == ValvariaValueType.vaf_UNKNOWN && string.IsNullOrEmpty(property.Parameter.StringValue))) && !tag.PropertyParameter.ParameterValue.HasValue)
                {
                    return true;
                }
                else if (property.Parameter != null && !property.Parameter.VType.Equals(ValvariaValueType.None) && tag.PropertyParameter.ParameterValue.HasValue)
                {

                    // Without a parameter unit, the tag value is compared with the stored SI
                    // value. For example, 10 against a stored SI value of 10 plus less than TOL
                    // counts as a duplicate.
                    if (string.IsNullOrEmpty(tag.PropertyParameter.ParameterUnitValue))
                    {
                        if (Math.Abs(tag.PropertyParameter.ParameterValue.Value - property.Parameter.ValueSI) < VALVARIAPreDefineValue.TOL)
                            return true;
                    }
                    else
                    {
                        // With a unit, the stored parameter is converted into the tag's unit
                        // through the dimension before the same TOL comparison.
                        IValvariaUnitDimension unitDim = UnitTable.FindDimension(tag.PropertyParameter.ParameterUnit);
                        IValvariaUnitValue val = unitDim.FindValue(tag.PropertyParameter.ParameterUnitValue);

                        if (Math.Abs(tag.PropertyParameter.ParameterValue.Value - property.Parameter.GetValueInUnits(val)) < VALVARIAPreDefineValue.TOL)
                            return true;
                    }
                }
            }
            return false;
        }

        #endregion

        #region sub control
        /// <summary>
        /// Resolved by name on first read and given this case, the current assay and this node's
        /// Parent as its own parent. The setter replaces it and raises a change, and assigning null
        /// makes the next read resolve a new one.
        /// </summary>
        public IValvariaViewModel Validation
        {
            get
            {
                if (_Validation == null)
                {
                    _Validation = _container.Resolve<IValvariaViewModel>("VALVARIACharacterizationValidationViewModel");

                    VALVARIACharacterizationValidationViewModel theValidationVM = _Validation as VALVARIACharacterizationValidationViewModel;

                    theValidationVM.Case = this.Case;
                    theValidationVM.Assay = (Parent.GetDataObject() as IValvariaAssay);
                    theValidationVM.Parent = this.Parent;
                }
                return _Validation;
            }
            set
            {
                _Validation = value;
                OnPropertyChanged("Validation");
            }
        }

        public IValvariaViewModel PureComponent
        {
            get
            {
                if (_pureComponent == null)
                {
                    _pureComponent = _container.Resolve<IValvariaViewModel>("VALVARIACharacterizationGCDataViewModel");
                    VALVARIACharacterizationGCDataViewModel theGCDataVM = _pureComponent as VALVARIACharacterizationGCDataViewModel;
                    // The child copies ScreenOpened only when it is created. Later changes reach
                    // it through SetScreenOpen.
                    theGCDataVM.ScreenOpened = ScreenOpened;

                    theGCDataVM.Case = this.Case;
                    theGCDataVM.Assay = (Parent.GetDataObject() as IValvariaAssay);
                    theGCDataVM.Parent = this.Parent;
                }
                return _pureComponent;
            }
            set
            {
                _pureComponent = value;
                OnPropertyChanged("PureComponent");
            }
        }

        public IValvariaViewModel DistillationData
        {
            get
            {
                if (_DistillationData == null)
                {
                    _DistillationData = _container.Resolve<IValvariaViewModel>("VALVARIACharacterizationDistillationViewModel");
                    VALVARIACharacterizationDistillationViewModel theDistVM = _DistillationData as VALVARIACharacterizationDistillationViewModel;
                    // Set up the same way as PureComponent: the screen-open state, the case, the
                    // assay and this node's Parent are copied once, when it is created.
                    theDistVM.ScreenOpened = ScreenOpened;

                    theDistVM.Case = this.Case;
                    theDistVM.Assay = (Parent.GetDataObject() as IValvariaAssay);
                    theDistVM.Parent = this.Parent;
                }
                return _DistillationData;
            }
            set
            {
                _DistillationData = value;
                OnPropertyChanged("DistillationData");
            }
        }

        /// <summary>
        /// The property match settings (Cut, Both or Bulk per property), resolved on first read.
        /// Its parent is this node, as it reads the assay from Parent.Parent.
        /// </summary>
        public IValvariaViewModel PropertyMatchSetting
        {
            get
            {
                if (_propertyMatchSetting == null)
                {
                    _propertyMatchSetting = _container.Resolve<IValvariaViewModel>("VALVARIAPropertyMatchSettingViewModel");
                    // There is no setter, and Clear never touches this child, so it stays for the
                    // life of this view model once it has been resolved.
                    _propertyMatchSetting.Parent = this;
                }
                return _propertyMatchSetting;
            }
        }
        #endregion


        #region IValvariaPlotData Members
        public IEnumerable<IValvariaUIContent> AdditionalContents
        {
            get
            {
                // Exposes the live list, so InsertUIItem and RemoveUIItem show up in it at once.
                return _additionalContents;
            }
        }
        public void InsertUIItem(IValvariaUIContent content)
        {
            // Duplicates are not checked, so the same content can be added, and later rebuilt,
            // more than once.
            _additionalContents.Add(content);
        }
        public void RemoveUIItem(IValvariaUIContent content)
        {
            // Removes only the first occurrence of the content.
            _additionalContents.Remove(content);
        }
        #endregion
        #region status bar support
        public string StatusMessage
        {
            get
            {
                return _statusMessage;
            }
            set
            {
                // Listeners are notified only when the text actually changes.
                if (_statusMessage != value)
                {
                    _statusMessage = value;
                    OnPropertyChanged("StatusMessage");
                }
            }
        }
        public Brush StatusColor
        {
            get
            {
                return _statusColor;
            }
            set
            {
                if (_statusColor != value)
                {
                    _statusColor = value;
                    OnPropertyChanged("StatusColor");
                }
            }
        }
        #endregion
        #region public functions
        /// <summary>
        /// Reading the three child properties resolves any child that does not exist yet, so after
        /// this call all three exist and share the same screen-open state.
        /// </summary>
        public void SetScreenOpen(bool isopen)
        {
            ScreenOpened = isopen;

            (PureComponent as VALVARIABasicViewModel).ScreenOpened = isopen;
            (DistillationData as VALVARIABasicViewModel).ScreenOpened = isopen;
            (Validation as VALVARIABasicViewModel).ScreenOpened = isopen;
        }


        /// <summary>
        /// Sets the status colour and message from the assay status. Statuses not listed in the
        /// switch leave the previous colour and message in place.
        /// </summary>
        public void UpdateAssayStatusBar()
        {
            IValvariaAssay assay = Parent.GetDataObject() as IValvariaAssay;
            if (assay != null)
            {
                switch (assay.Description.Status)
                {
                    case ValvariaAssayStatus.None:
                        StatusColor = Brushes.Green;
                        StatusMessage = VALVARIABasicScreensResource.ContentOKButton;
                        break;
                    case ValvariaAssayStatus.CharacterizationFailed:
                        StatusColor = Brushes.Red;
                        StatusMessage = "Characterization Failed";
                        break;
                    case ValvariaAssayStatus.IsRecharacterizationRecommended:
                        StatusColor = Brushes.Yellow;
                        StatusMessage = "Recharacterization recommended";
                        break;
                    case ValvariaAssayStatus.IsStatusUncharacterized:
                    case ValvariaAssayStatus.IsMolecularCharacterizationUnrun:
                        // Incomplete cut yields show red together with the first error that
                        // carries the "Error@ " prefix, with the prefix removed. For example,
                        // "Error@ Cut 2 missing" is shown as "Cut 2 missing". If no such error
                        // exists, only the colour changes.
                        if (!VALVARIAUtility.IsCutYieldCompleted(UnityContainer, assay))
                        {
                            StatusColor = Brushes.Red;
                            var msgs = assay.Errors.Where((string x) => x.StartsWith("Error@ "));
                            if (msgs != null && msgs.Count() > 0)
                            {
                                StatusMessage = msgs.FirstOrDefault().Replace("Error@ ", "");
                            }
                        }
                        else if (!VALVARIAUtility.IsWithValidFp(UnityContainer, assay))
                        {
                            StatusColor = Brushes.Red;
                            StatusMessage = VALVARIABasicScreensResource.StatusBarMsgValidFp;
                        }
                        else
                        {
                            StatusColor = Brushes.Yellow;
                            StatusMessage = VALVARIABasicScreensResource.StatusBarMsgUnChara;
                        }
                        break;
                }
            }
        }

        #region command handling

        /// <summary>
        /// Created once, on first read, with no CanExecute delegate, so the command is always
        /// executable.
        /// </summary>
        public ICommand CommandNavigateToInput
        {
            get
            {
                if (_commandNavigateToInput == null)
                    _commandNavigateToInput = new DelegateCommand<object>(ExecuteCommandNavigateToInput);
                return _commandNavigateToInput;
            }
        }


        /// <summary>
        /// Nothing happens without an assay or without a child of the input type. For an assay in
        /// the reference simulation environment, an input-view event with the assay id is published
        /// instead of navigating to the node.
        /// </summary>
        protected void ExecuteCommandNavigateToInput(object arg)
        {
            IValvariaAssay assay = Parent.GetDataObject() as IValvariaAssay;

            if (assay == null) return;

            IValvariaViewModel targetViewModel = Parent.Children.FirstOrDefault((IValvariaViewModel v) => v.Type.Equals("VALVARIAInputViewModel"));

            if (targetViewModel != null)
            {                
                if (assay.IsRefSYSSimEnv) // Hysys simulation
                {
                    VALVARIAInputViewEventArgs eventArgs = new VALVARIAInputViewEventArgs()
                    {
                        AssayId = assay.uuid
                    };
                    EventAggregator.GetEvent<VALVARIAInputViewEvent>().Publish(eventArgs);

                }
                else
                {
                    VALVARIANavigatorToEventArgs eventArgs = new VALVARIANavigatorToEventArgs();
                    eventArgs.Path.Add(targetViewModel.DataId.ToString());
                    EventAggregator.GetEvent<VALVARIANavigatorToEvent>().Publish(eventArgs);
                }
            }
        }

        /// <summary>
        /// Created lazily, like the navigation command.
        /// </summary>
        public DelegateCommand<object> CommandRecharacterize
        {
            get
            {
                if (_commandRecharacterize == null)
                    _commandRecharacterize = new DelegateCommand<object>(ExecuteCommandRecharacterize);
                return _commandRecharacterize;
            }
        }

        /// <summary>
        /// Recharacterizes a clone or bootstrapped assay, meaning one with OverWriteType of 0 or
        /// more, then refreshes the grid and announces a cut-point change. Any exception is shown
        /// through the message service, and the cursor is restored in every case.
        /// </summary>
        protected void ExecuteCommandRecharacterize(object arg)
        {
            IValvariaAssay assay = Parent.GetDataObject() as IValvariaAssay;

            if (assay == null) return;
            if (assay.OverWriteType < 0) return; // only clone or bootstrapped assays allow recharacterization


            // The previous override, which may be null, is saved so that the finally block puts
            // back exactly what was there before.
            Cursor oldCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                // OverWriteType is set to -1 before Characterize runs, so even a failed run leaves
                // the assay in the state where this command returns early and the button is
                // hidden.
                assay.OverWriteType = -1;
                assay.Characterize();

                // The customized property table is calculated before BuildData, so the rebuilt
                // grid includes it.
                HYSYSUtility.CalculatePropertyTable(this.UnityContainer, assay); // store customized properties

                BuildData();
                // The getter would also give false now, since OverWriteType is -1. The setter
                // raises the change that makes the button disappear.
                CanRechacaterizeButtonShown = false;
                // publish assay changed event
                IValvariaCase aCase = Case;
                List<Guid> assaysID = new List<Guid>();
                assaysID.Add(assay.uuid);
                VALVARIAAssayChangeEventArgs eventArgs = new VALVARIAAssayChangeEventArgs(VALVARIAAssayChangedType.CutPointAssayChanged, assaysID, aCase.uuid);
                // Publishes CutPointAssayChanged for this assay, the change type that
                // OnAssayChanged answers by dropping the cache and rebuilding.
                EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Publish(eventArgs);
            }
            catch (Exception ex)
            {
                VALVARIAMessageService.HandleMessage(ex.Message);
            }
            finally
            {
                Mouse.OverrideCursor = oldCursor;
            }
        }

        // for external resue
        public bool CanRechacaterizeButtonShown
        {
            // With an assay present, the value is derived again from OverWriteType on each read: a
            // negative value hides the button, and 0 or more shows it.
            get
            {
                IValvariaAssay assay = Parent.GetDataObject() as IValvariaAssay;
                if (assay != null)
                {
                    if (assay.OverWriteType < 0)
                        _canRechacaterizeButtonShown = false; // only clone or bootstrapped assays allow recharacterization
                    else
                        _canRechacaterizeButtonShown = true;
                }
                return _canRechacaterizeButtonShown;
            }
            set
            {
                if (value != _canRechacaterizeButtonShown)
                {
                    _canRechacaterizeButtonShown = value;
                    OnPropertyChanged("CanRechacaterizeButtonShown");
                }
            }
        }

        #endregion
        #endregion

        #region IValvariaViewModel Members

        /// <summary>
        /// Decides whether either characterize command may run. The parent must be an assay or a
        /// back-blending assay view model, and the assay must not be Feed.
        /// </summary>
        private bool ValidateAssayViewModelForCharacterizing()
        {
            if (Parent.Type != "VALVARIAAssayViewModel" && Parent.Type != "HysysBackBlendingAssayViewModel") return false;

            IValvariaAssay assay = Parent.GetDataObject() as IValvariaAssay;
            if (assay == null) return false;
            if (assay.AssayType == ValvariaAssayType.Feed) return false;

            // For a molecular assay that is not back-blended, the first molecular child decides.
            // Flag value 1 allows the run. Flag value 0 allows it for assays not from the library
            // or open for input editing. Any other case asks the child whether its regress or
            // evaluation command can run.
            if (!assay.IsBackBlend && assay.MolecularCharacterization)
            {
                IValvariaOptions option = UnityContainer.Resolve<IValvariaOptions>();

                foreach (var child in Parent.Children)
                {
                    if (child.Type == "VALVARIAMolecularCharacterizationViewModel")
                    {
                        if (option.MolecularMethodNodeFlag == 1)
                            return true;
                        else if (option.MolecularMethodNodeFlag == 0 && (!assay.IsFromLibrary || assay.IsEditInput))
                            return true;
                        else
                            return child.CanRunCommand("ExecuteRegressOrEvaluationCommand",null);                
                    }
                }
            }

            // Non-molecular assays, and molecular ones without a molecular child, need complete
            // cut yields and a valid FP.
            return VALVARIAUtility.IsCutYieldCompleted(this.UnityContainer, assay)
                && VALVARIAUtility.IsWithValidFp(this.UnityContainer, assay);
        }

        /// <summary>
        /// Empty and unknown command names are allowed. Both characterize commands publish a fresh
        /// license check on every call, and the whole-crude match is also refused for molecular
        /// assays.
        /// </summary>
        public override bool CanRunCommand(string commandname, object args)
        {
            if (string.IsNullOrEmpty(commandname)) return true;

            switch (commandname)
            {
                case "CharacterMatchCut":
                    VALVARIACheckLicenseEventArgs checkArgs = new VALVARIACheckLicenseEventArgs();

                    EventAggregator.GetEvent<VALVARIACheckLicenseEvent>().Publish(checkArgs);

                    if (!checkArgs.Result)
                    {
                        return false;
                    }
                    return ValidateAssayViewModelForCharacterizing();
                 case "CharacterMatchWholeCrude":
                    VALVARIACheckLicenseEventArgs checkArgs1 = new VALVARIACheckLicenseEventArgs();

                    EventAggregator.GetEvent<VALVARIACheckLicenseEvent>().Publish(checkArgs1);

                    if (!checkArgs1.Result)
                    {
                        return false;
                    }

                    IValvariaAssay assay = Parent.GetDataObject() as IValvariaAssay;
                    if (assay != null && assay.MolecularCharacterization) // molecular method doesn't match this feature.
                        return false;

                    return ValidateAssayViewModelForCharacterizing();
            }

            return true;
        }

        /// <summary>
        /// Dispatches string commands. Most cases cast args to the expected type and do nothing
        /// when the cast fails, and a few return from the whole method in that case.
        /// </summary>
        public override void RunCommand(string commandname, object args)
        {
            if (string.IsNullOrEmpty(commandname)) { return; }

            switch (commandname)
            {
                // Both characterize commands are forwarded to Parent as its menu item names, so
                // the characterization itself runs in the parent.
                case "CharacterMatchCut":
                    Parent.RunCommand(VALVARIABasicScreensResource.MenuItem_CharacterizeAllAssaysCutProperties, args);
                    break;
                case "CharacterMatchWholeCrude":
                    Parent.RunCommand(VALVARIABasicScreensResource.MenuItem_CharacterizeAllAssaysBulkProperties, args);
                    break;
                // Drops the cached table and passes the new assay to the three children, creating
                // any that do not exist yet, and to each additional content that is a view model.
                // No rebuild happens here.
                case "SetAssay":
                    _cutsTable = null;

                    PureComponent.RunCommand("SetAssay", args);
                    DistillationData.RunCommand("SetAssay", args);
                    Validation.RunCommand("SetAssay", args);

                    foreach (IValvariaUIContent content in AdditionalContents)
                    {
                        IValvariaViewModel targetViewModel = content as IValvariaViewModel;

                        if (targetViewModel == null)
                        {
                            continue;
                        }

                        targetViewModel.RunCommand("SetAssay", args);
                    }
                    break;
                // Reuses an existing flash view model and builds one with the current assay only
                // when none exists.
                case "DoFlashAssay":

                    IValvariaAssay assay_fv = Parent.GetDataObject() as IValvariaAssay;
                    if (FlashAssayVm == null)
                        FlashAssayVm = new VALVARIAFlashAssayViewModel(UnityContainer, EventAggregator, assay_fv, Case);

                    FlashAssayVm.RunCommand("DoFlashAssay", args);

                    break;
                case "ExportTableModel":
                    {
                        VALVARIACommandGeneralResult eventArgs = args as VALVARIACommandGeneralResult;
                        if (eventArgs != null)
                        {
                            TableModel model = new TableModel();

                            // Fills a new TableModel from the current table and hands it back
                            // through Result. The inner break and the outer break have the same
                            // effect.
                            ExportTableModel(Table as BindingDataTable, model);


                            eventArgs.Result = model;
                            break;
                        }
                    }
                    break;
                case "RebuildRawData":
                    RebuildRawData();
                    break;
                case "ExportFlashAssay":
                    {
                        VALVARIACommandGeneralResult eventArgs = args as VALVARIACommandGeneralResult;
                        // A wrong argument type returns from RunCommand, which has the same effect
                        // as break.
                        if (eventArgs == null) return;

                        IValvariaAssay assay_fv_export = Parent.GetDataObject() as IValvariaAssay;
                        if (FlashAssayVm == null)
                            FlashAssayVm = new VALVARIAFlashAssayViewModel(UnityContainer, EventAggregator, assay_fv_export, Case);

                        eventArgs.Result = FlashAssayVm.GetFlashAssay();
                        break;
                    }
                case "ModifyValue":
                    {
                        VALVARIATableEditData editData = args as VALVARIATableEditData;
                        if (editData != null)
                        {
                            // Each edit command below calls UpdateDataWhenNeed before it changes
                            // the raw data.
                            UpdateDataWhenNeed();
                            ModifyValue(editData);
                        }
                        break;
                    }
                case "AddCut":
                    {
                        VALVARIACutData cutData = args as VALVARIACutData;
                        if (cutData != null)
                        {
                            UpdateDataWhenNeed();
                            AddCutInRawData(cutData);
                        }
                        break;
                    }
                case "ModifyCut":
                    {
                        VALVARIACutData cutData = args as VALVARIACutData;
                        if (cutData != null)
                        {
                            UpdateDataWhenNeed();
                            ModifyCutInRawData(cutData);
                        }
                        break;
                    }
                case "RemoveCut":
                    {
                        // A boxed int unboxes through "as int?". Any other argument gives null,
                        // and nothing is removed.
                        int? colIndex = args as int?;
                        if (colIndex.HasValue)
                        {
                            UpdateDataWhenNeed();
                            RemoveCutFromRawData(colIndex.Value);
                        }
                        break;
                    }
                case "RemoveProperty":
                    {
                        VALVARIATableEditData editData = args as VALVARIATableEditData;                        
                        if (editData != null)
                        {
                            UpdateDataWhenNeed();
                            RemoveProperty(editData.RowIndex);
                            break;
                        }
                        break;
                    }
                case "ResetFlashVM":
                    // The null-conditional call allows a reset when no flash view model exists.
                    // Dropping the reference makes the next flash command build a fresh one.
                    FlashAssayVm?.Clear();
                    FlashAssayVm = null;
                    break;
                case "ShowMCProperty":
                    {
                        // Opens a modal property picker of molecular properties, then writes each
                        // selected name into raw data through "ModifyValue" as a Percent property.
                        AFAMMCPropertyGrid propertyGrid = new AFAMMCPropertyGrid();
                        propertyGrid.MaxHeight = 400;

                        AFAMMCPropertyViewModel ViewModel = new AFAMMCPropertyViewModel();
                        //inject data first
                        this.UnityContainer.BuildUp(ViewModel);
                        ViewModel.InitializeProperties();
                        IValvariaUnitValue percentUnit = Case.CurrentUnits.GetUnitValueForDimension("Percent");

                        List<string> includeNameList = new List<string>();
                        // Names are collected per property instance, so a property with several
                        // instances adds its name more than once.
                        foreach (var item in CutsTable.Properties.PropertyInstances)
                        {
                            includeNameList.Add(item.Property.Name);
                        }

                        ViewModel.RunCommand("RemoveProperty", includeNameList);
                        ViewModel.BuildData();
                        propertyGrid.ViewModel = ViewModel;


                        GenericWindow window = new GenericWindow();
                        window.Title = VALVARIABasicScreensResource.WndTitleSelectProperty;

                        window.SetButtonAlignment(System.Windows.HorizontalAlignment.Right);

                        window.SetContent(propertyGrid);
                        window.Owner = Application.Current.MainWindow;
                        window.SetHelpId("530");
                        window.ShowDialog();

                        foreach (string selection in ViewModel.Selection)
                        {
                            // The JSON has the form ModifyValue parses into a
                            // VALVARIAPropertyParameter: the Percent dimension and the case's
                            // current percent unit. The cell text is the name followed by the
                            // unit, so selection S with unit U gives "S(U)".
                            string tag = "{\"Name\":\"VALVARIAPropertyParameter\",\"PropertyName\":\"" + selection + "\",\"DimensionName\":\"Percent\",\"Group\":\"PONA and composition Property\",\"UnitValue\":\"" + percentUnit.Name + "\",\"IsCustomizedParameterUnitValue\":false,\"IsCustomizedPropertyUnitValue\":false}";
                            // The target row index is the current last raw record, read again for
                            // each selection.
                            int rows = RawData.DataRecords.Count;
                            VALVARIATableEditData editData = new VALVARIATableEditData()
                            { ColIndex = 0, RowIndex = rows - 1, Value = selection + "(" + percentUnit.Name + ")", Tag = tag, TableName = string.Empty };
                            RunCommand("ModifyValue", editData);
                        }

                        break;
                    }
                case "RemoveLibraryProperty":  // used to remove property which is exist in molecular property library
                    {
                        VALVARIAPropertyCustomizationEventArgs eventArgs = args as VALVARIAPropertyCustomizationEventArgs;
                        if (eventArgs == null || eventArgs.ChangeType != VALVARIAPropertyCustomerizationType.RemoveProperty)
                        {
                            break;
                        }

                        // Matching instances are gathered first and removed afterwards, so the
                        // property collection being enumerated is not changed during the loop.
                        var updatedList = new List<IValvariaPropertyInstance>();

                        foreach (IValvariaPropertyInstance instance in CutsTable.Properties.PropertyInstances)
                        {
                            if (string.Equals(eventArgs.PropertyName, instance.Property.Name))
                            {
                                updatedList.Add(instance);
                            }
                        }

                        foreach (var instance in updatedList)
                            RemoveProperty(instance);

                        break;
                    }
                case "SetDeltaColor":
                    {
                        BindingDataTable table = args as BindingDataTable;
                        SetDeltaColor(table);
                        break;
                    }
                case "UpdateDeltaColor":
                    {
                        // Recolours this table and then asks both children to recolour theirs.
                        // Reading the two child properties creates them if needed.
                        if (Table != null) SetDeltaColor(Table as BindingDataTable);
                        if (PureComponent != null)
                        {
                            PureComponent.RunCommand("UpdateDeltaColor", null);
                        }
                        if (DistillationData != null)
                        {
                            DistillationData.RunCommand("UpdateDeltaColor", null);
                        }
                        break;
                    }
                case "SetControlTemplate":
                    {
                        // Null args keep the previous template. A non-template argument sets it to
                        // null, because the "as" cast fails.
                        if (args != null)
                            ColumnTemplate = args as ControlTemplate;
                        break;
                    }
                case "GetShowInputOutput":
                    {
                        VALVARIACommandGeneralResult eventArgs = args as VALVARIACommandGeneralResult;
                        if (eventArgs == null) return;

                        if (ResultDisplayService == null)
                            eventArgs.Result = false;
                        else
                            eventArgs.Result = (ResultDisplayService is VALVARIACharacterizationWithInputDisplayService) ? true : false;

                        break;
                    }
                case "UpdateCutData":
                    {
                        var data = args as IValvariaCutDescription;
                        if (data == null) return;
                        // Cut edits, new cuts, removals, tabs and cell text are delegated to the
                        // active display service, so their behaviour depends on which table mode
                        // is active.
                        ResultDisplayService.UpdateCutData(data);
                        break;
                    }
                case "AddNewCut":
                    {
                        var eventArgs = args as VALVARIACommandGeneralResult;
                        if (eventArgs != null && eventArgs.Parameter is string)
                        {
                            var name = eventArgs.Parameter as string;
                            if (name == null) return;

                            eventArgs.Result = ResultDisplayService.AddNewCut(name);

                        }
                        break;
                    }
                case "BuildCurrentTable":
                    {
                        // True selects the with-input service and false the output-only one. Any
                        // other argument keeps the current service. Column widths are reset only
                        // when the service is swapped, and the table is rebuilt in every case.
                        if (args != null && args is bool?)
                        {
                            if ((args as bool?).Value)
                            {
                                ResultDisplayService = new VALVARIACharacterizationWithInputDisplayService() { ViewModel = this };
                            }
                            else
                            {
                                ResultDisplayService = new VALVARIACharacterizationWithoutInputDisplayService() { ViewModel = this };
                            }

                            if (ColumnWidthSetting != null)
                                ColumnWidthSetting.Clear();
                        }
                        BuildData();
                        break;
                    }
                case "RemoveCutForViewModel":
                    {
                        VALVARIACommandGeneralResult eventArgs = args as VALVARIACommandGeneralResult;

                        if (eventArgs == null || eventArgs.Parameter == null || !(eventArgs.Parameter is IValvariaCutDescription)) return;

                        ResultDisplayService.RemoveCut(eventArgs.Parameter as IValvariaCutDescription);

                        break;
                    }
                case "PublishChangeEvent":
                    {
                        // Skipped while assay-change events are suppressed.
                        if (!IsSuppressAssayChangeEvent) PublishChangeEvent();
                        break;
                    }
                case "RawData_PropertyChanged":
                    {
                        VALVARIACommandComplexResult result = args as VALVARIACommandComplexResult;

                        // Gives callers a path to the base-class handler that bypasses the
                        // override below, which would send the change to the with-input service.
                        // It expects exactly the sender and the event args.
                        if (result != null && result.Parameters.Count == 2)
                            base.RawData_PropertyChanged(result.Parameters[0], result.Parameters[1] as PropertyChangedEventArgs);

                        break;
                    }
                case "GetTab":
                    {
                        VALVARIACommandGeneralResult eventArgs = args as VALVARIACommandGeneralResult;

                        if (eventArgs != null)
                            eventArgs.Result = ResultDisplayService.GetTab();

                        break;
                    }
                case "AppendCellDataToLine":
                    {
                        VALVARIACommandComplexResult result = args as VALVARIACommandComplexResult;

                        // Two parameters mean a builder and cell text. One parameter means a
                        // builder with null text. Anything else is ignored.
                        if (result != null && result.Parameters != null && result.Parameters.Count == 2)
                        {
                            var builder = result.Parameters[0] as StringBuilder;
                            var data = result.Parameters[1] as string;

                            ResultDisplayService.AppendCellDataToLine(builder, data);
                        }
                        else if (result != null && result.Parameters != null && result.Parameters.Count == 1)
                        {
                            var builder = result.Parameters[0] as StringBuilder;

                            ResultDisplayService.AppendCellDataToLine(builder, null);
                        }
                          
                        break;
                    }
            }
        }

        /// <summary>
        /// Applies a property-column edit: the JSON in Tag becomes the record's property parameter,
        /// and the cell gets that parameter's description string in the case's current units.
        /// Invalid JSON makes JsonValue.Parse throw before anything is written.
        /// </summary>
        private void ModifyValue(VALVARIATableEditData editdata)
        {
            VALVARIADataField field = DataFields[editdata.ColIndex];
            VALVARIADataTag tag = field.Tag as VALVARIADataTag;
            // Acts only when the edited column is the property column (General, as the grid base
            // and the grid control name it) and Tag carries JSON text.
            if (tag != null && tag.DataType.Equals(VALVARIADataColumnType.General))
            {
                // property unit change
                if (!string.IsNullOrEmpty(editdata.Tag))
                {
                    // RowIndex indexes the raw records, while ColIndex indexes DataFields and the
                    // values of the record.
                    VALVARIADataRecord rec = RawData.DataRecords[editdata.RowIndex];
                    VALVARIAPropertyParameter pp = null;
                    JsonObject jsobj = JsonValue.Parse(editdata.Tag) as JsonObject;

                    if (jsobj != null)
                    {
                        pp = new VALVARIAPropertyParameter();
                        pp.ParseJsonObject(jsobj);
                        pp.Record = rec;
                    }

                    // If Tag parses to something other than a JSON object, pp stays null, and that
                    // null replaces the record's parameter.
                    VALVARIADataTag rectag = rec.Tag as VALVARIADataTag;
                    if (rectag != null)
                        rectag.PropertyParameter = pp;
                    string val_converted = VALVARIAUtility.GetDescriptionStringFromParameter(pp, Case == null ? null : Case.CurrentUnits);

                    rec[editdata.ColIndex] = val_converted;
                }
            }
        }

        /// <summary>
        /// Renames a cut and moves its bounds in place on the cut description held by the column
        /// tag, then lets UpdateCutData propagate the change. Indexes at or beyond DataFields.Count
        /// are ignored.
        /// </summary>
        private void ModifyCutInRawData(VALVARIACutData cutdata)
        {
            if (DataFields.Count <= cutdata.ColIndex)
                return;
            CutTemperatureSetting temperAnalyse = new CutTemperatureSetting();
            // The temperature helper is injected and given this case and cut table, so it converts
            // the edited lower and upper temperatures to SI values.
            this.UnityContainer.BuildUp(temperAnalyse);
            temperAnalyse.Case = this.Case;
            temperAnalyse.CutsTable = this.CutsTable;
            double lowersi = temperAnalyse.GetTemperSIValue(cutdata.LowerTemplerature);
            double uppersi = temperAnalyse.GetTemperSIValue(cutdata.UpperTemperature);
            VALVARIADataField field = DataFields[cutdata.ColIndex];
            VALVARIADataTag tag = field.Tag as VALVARIADataTag;
            if (tag == null || tag.CutDescription == null) return;
            IValvariaCutDescription curCutDesc = tag.CutDescription;
            curCutDesc.Name = cutdata.CutName;
            curCutDesc.LowerTemperature.ValueSI = lowersi;
            curCutDesc.UpperTemperature.ValueSI = uppersi;

            UpdateCutData(curCutDesc);
        }

        public override string SID
        {
            get
            {
                // Produces an element such as <ViewModel ObjectId="assay uuid"
                // Type="ValvariaCharacterizationViewModel"/>, naming this screen by assay id and
                // type.
                VALVARIAXmlDataHelper helper = new VALVARIAXmlDataHelper();
                XmlElement element = helper.CreateElement("ViewModel");
                Guid id = (Parent.GetDataObject() as IValvariaAssay).uuid;
                element.SetAttribute("ObjectId", id.ToString());
                element.SetAttribute("Type", Type);
                return element.OuterXml;
            }
        }

        /// <summary>
        /// Clears the children, then detaches both event handlers, closes every additional content
        /// and clears those that are view models, and ends with the base class. Reading
        /// PureComponent and DistillationData creates them if absent, while Validation is cleared
        /// only if it exists.
        /// </summary>
        public override void Clear()
        {
            ColumnTemplate = null;
            if (this.PureComponent != null)
                PureComponent.Clear();
            if (this.DistillationData != null)
                DistillationData.Clear();
            if (_Validation != null)
                _Validation.Clear();
            this.EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Unsubscribe(OnAssayChanged);
            RawData.PropertyChanged -= RawData_PropertyChanged;

            foreach (var item in AdditionalContents)
            {
                item.CloseUIContent();
                var vm = item as IValvariaViewModel;
                if (vm != null)
                    vm.Clear();
            }
            _additionalContents.Clear();
            base.Clear();
        }

        /// <summary>
        /// The active display service builds the main table, and every additional content that is a
        /// view model then rebuilds. The child screens are not rebuilt here.
        /// </summary>
        public override void BuildData()
        {
            ResultDisplayService.BuildData();            

            foreach (var item in AdditionalContents)
            {
                IValvariaViewModel targetViewModel = item as IValvariaViewModel;

                if (targetViewModel == null)
                {
                    continue;
                }
                targetViewModel.BuildData();
            }

        }

        /// <summary>
        /// Highlights in yellow every cell whose characterized value differs from the input value
        /// by more than the warning threshold. WarningThreshold is a percentage: 5 gives 0.05, and
        /// characterized 200 against input 180 gives a delta of 0.1, so the cell turns yellow.
        /// </summary>
        private void SetDeltaColor(BindingDataTable table)
        {
            IValvariaAssay assay = Parent.GetDataObject() as IValvariaAssay;
            if (table == null || assay == null) return;
            double warn = assay.AdvSetting.WarningThreshold / 100d;

            // get characterized calculated value
            foreach (DataRow row in table.Rows)
            {
                BindingDataRow br = row as BindingDataRow;
                VALVARIADataRecord datarec = br.DataItem as VALVARIADataRecord;
                VALVARIADataTag rectag = datarec.Tag as VALVARIADataTag;

                // Only property records are checked. Header and group columns, and columns without
                // a cut, are skipped.
                if (rectag != null && rectag.PropertyInstance != null)
                {   // this is a property record
                    IValvariaPropertyInstance propertyinstance = rectag.PropertyInstance;
                    foreach (DataColumn column in table.Columns)
                    {
                        VALVARIADataTag coltag = column.Tag as VALVARIADataTag;
                        if (coltag != null && coltag.CutDescription != null && coltag.DataType != VALVARIADataColumnType.PropertyGroup && coltag.DataType != VALVARIADataColumnType.Header)
                        {
                            // Every cell checked is first reset, so earlier highlights disappear
                            // when the values come back within the threshold.
                            row[column].Background = null;
                            IValvariaPropertyValue val = CutsTable[coltag.CutDescription, rectag.PropertyInstance];
                            if (val == null || val.VType.Equals(ValvariaValueType.None))
                            {
                                continue;
                            }

                            // compare property values in the same units
                            double characterizedValue = val.ValueSI;
                            VALVARIACommandComplexResult args = new VALVARIACommandComplexResult();
                            args.Parameters.Add(propertyinstance);
                            args.Parameters.Add(coltag.CutDescription);
                            args.Parameters.Add("SI");
                            // Parent supplies the input value for this property and cut in SI
                            // units, so both sides are compared in the same units.
                            Parent.RunCommand("GetInputData", args);

                            if (args.Results.Count > 0)
                            {
                                double? inputValue = args.Results[0] as double?;
                                // Both values must be larger than TOL in magnitude. This keeps the
                                // division below away from zero and never highlights cells with
                                // zero values.
                                if (inputValue != null && (Math.Abs(characterizedValue) > VALVARIAPreDefineValue.TOL && Math.Abs(inputValue.Value) > VALVARIAPreDefineValue.TOL) )
                                {
                                   double delta = Math.Abs((characterizedValue - inputValue.Value) / characterizedValue);//change delta to positive                                    
                                    if (delta > warn)
                                    {
                                        row[column].Background = new SolidColorBrush(Colors.Yellow);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// The cut-match button shows the plain characterize label when the method is molecular or
        /// unknown, and the cut-properties label otherwise. Unknown commands get an empty string.
        /// </summary>
        public override string GetCommandString(string commandname)
        {
            switch (commandname)
            {
                case "CharacterMatchCut":
                    if (!IsMolecularMethod.HasValue || IsMolecularMethod.Value)
                        return VALVARIAShellResource.Shell_ButtonCharacterizeAssay;
                    else
                        return VALVARIAShellResource.Shell_ButtonCharacterizeAssayCutProperties;
                case "CharacterMatchWholeCrude":
                    return VALVARIAShellResource.Shell_ButtonCharacterizeAssayWithoutAdjusting;

            }
            return string.Empty;
        }


        /// <summary>
        /// Null gives the current table as JSON. "FlashAssay" builds the three flash tables before
        /// serializing them, creating the flash view model if needed. Any other setting gives an
        /// empty string.
        /// </summary>
        public override string GetDataString(object datasetting)
        {
            if (datasetting == null)
                return ExportTableToJson(Table as BindingDataTable);
            else if (string.Equals("FlashAssay", datasetting.ToString()))
            {
                IValvariaAssay assay = Parent.GetDataObject() as IValvariaAssay;

                if (FlashAssayVm == null)
                    FlashAssayVm = new VALVARIAFlashAssayViewModel(UnityContainer, EventAggregator, assay, Case);

                FlashAssayVm.BuildBindingData_BulkProperty();
                FlashAssayVm.BuildBindingData_Distillation();
                FlashAssayVm.BuildBindingData_DistillationType();


                return FlashAssayVm.GetDataString(null);

            }
            return string.Empty;
        }

        /// <summary>
        /// Maps child type names to the lazy children. The flash child is initialized with
        /// "InitializeTable" on every request, and unknown names give null.
        /// </summary>
        public override IValvariaViewModel GetChildByType(string childtype)
        {
            if (string.Equals("VALVARIACharacterizationGCDataViewModel", childtype))
                return PureComponent;
            else if (string.Equals("VALVARIACharacterizationDistillationViewModel", childtype))
                return DistillationData;
            else if (string.Equals("VALVARIACharacterizationValidationViewModel", childtype))
                return Validation;
            else if (string.Equals("VALVARIAFlashAssayViewModel", childtype))
            {
                IValvariaAssay assay = Parent.GetDataObject() as IValvariaAssay;
                if (FlashAssayVm == null)
                    FlashAssayVm = new VALVARIAFlashAssayViewModel(UnityContainer, EventAggregator, assay, Case);
                FlashAssayVm.RunCommand("InitializeTable", null);
                return FlashAssayVm;
            }
            return null;
        }

        #endregion

        public void ShowFlashAssayWindow()
        {
            IValvariaAssay assay = Parent.GetDataObject() as IValvariaAssay;

            // Uses its own flash view model, separate from FlashAssayVm, and shows nothing when
            // the flash assay cannot run.
            VALVARIAFlashAssayViewModel theFlashAssayVM = new VALVARIAFlashAssayViewModel(UnityContainer, EventAggregator, assay, Case);
            VALVARIAFlashAssayWindow theFlashAssayWindow = new VALVARIAFlashAssayWindow();

            if (!theFlashAssayVM.CanExecuteFlashAssay()) return;

            // Grid bindings are set by path before the view model is attached.
            // BindingViewModelToChild then runs after both the injection and the assignment.
            theFlashAssayWindow.FlashAssayBulkValue.SetGridBinding("ViewModel.BulkPropertyTable");
            theFlashAssayWindow.FlashAssayDistillationTypeValue.SetGridBinding("ViewModel.DistillationTypeTable");
            theFlashAssayWindow.FlashAssayDistillationValue.SetGridBinding("ViewModel.DistillationTable");

            UnityContainer.BuildUp(theFlashAssayWindow);
            theFlashAssayWindow.ViewModel = theFlashAssayVM;
            theFlashAssayWindow.BindingViewModelToChild();

            var windowApp = _container.Resolve<IShellApplication>();
            // The dialog is owned by the shell's active window, so it opens modally over the
            // window in use.
            theFlashAssayWindow.Owner = windowApp.ActiveWindow as Window;

            theFlashAssayWindow.ShowDialog();
        }

        /// <summary>
        /// Set by "SetControlTemplate" and reset to null in Clear.
        /// </summary>
        public ControlTemplate ColumnTemplate
        {
            get;
            set;
        }


        /// <summary>
        /// While the output-only service is active, raw data changes use the base grid handling.
        /// The with-input service handles them itself, and it can reach the base handler through
        /// the "RawData_PropertyChanged" command.
        /// </summary>
        public override void RawData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!(ResultDisplayService is VALVARIACharacterizationWithInputDisplayService))
            {
                base.RawData_PropertyChanged(sender, e);
            }
            else
            {
                ResultDisplayService.RawData_PropertyChanged(sender, e);
            }
        }

    }

}
