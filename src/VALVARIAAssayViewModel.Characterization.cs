/*
 * Drives one assay's characterization run and keeps its child views, names and property lists in
 * step with that assay. CalculateAssay and ExecuteCharacterizeAssayWithoutAdjustCommand follow the
 * same pattern: confirm the input, run CharacterizeAssay on a worker thread behind a progress
 * window, then refresh the children and publish an AssayCharacteried change.
 * OnHandleAssayChangedEvent receives that change for this assay's uuid, so each run also reaches
 * this view model's own update path. SetDataObject must be called before most other members,
 * because nearly all of them read Assay and the Children it names.
 */
using AAMGridControl.Common;
using AAMGridControl.Views;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.Services;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.Modeling.Unit;
using BelneLia.Visualisation.CommonShell;
using BelneLia.Visualisation.CommonShell.Contracts;
using Infragistics.Windows.Toolbars;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Modularity;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Composite.Presentation.Events;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using EventAggregator = Microsoft.Practices.Composite.Events.EventAggregator;
using IEventAggregator = Microsoft.Practices.Composite.Events.IEventAggregator;
using Infragistics.Windows.DataPresenter;
using System.ComponentModel;
using System.Windows.Media;

namespace BelneLia.TorroRex.BasicScreens
{
    public partial class VALVARIAAssayViewModel : VALVARIABasicViewModel, IValvariaPlotData, INotifyPropertyChanged
    {
        /// <summary>
        /// Runs a characterization with the assay's current AdjustBulk setting. A failed input
        /// check only shows a message and the run continues. Declining the
        /// molecular-characterization confirmation ends the run.
        /// </summary>
        public virtual void CalculateAssay(object args)
        {
            if (!VALVARIAUtility.CheckAssayInput(this.Assay))
            {
                VALVARIAMessageService.HandleMessage(VALVARIABasicScreensResource.TextCheckAssayInput_GC);
            }
            if (!MCUtility.ConfirmCharacterizeLibraryAssayWithMC(new List<IValvariaAssay>() { this.Assay }))
                return;

            try
            {
                try
                {
                    ShowStatusMessage(VALVARIAShellResource.Status_Characterzing);

                    // Runs the characterization calulations
                    var message = VALVARIABasicScreensResource.MessageRunCharacterization;
                    // The progress window is set up before the worker starts, because
                    // CharacterizeAssay reports progress to it and closes it.
                    VALVARIAProgressWindowHelp.Initialize(null);
                    VALVARIAProgressWindowHelp.InitializeProgressWindow(message);
                    VALVARIAProgressWindowHelp.StartWorkThread(CharacterizeAssay);
                    VALVARIAProgressWindowHelp.ShowStopButton(false);
                    VALVARIAProgressWindowHelp.ShowProgressWindow();

                    if (Assay != null)
                    {
                        // Children are refreshed before the change event is published, so handlers
                        // see the new child set.
                        UpdateChildren();
                        VALVARIAAssayChangedType type = VALVARIAAssayChangedType.AssayCharacteried;
                        var assaysID = new List<Guid>
                        {
                            Assay.uuid
                        };

                        var args1 = new VALVARIAAssayChangeEventArgs(type, assaysID, Case.uuid);
                        EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Publish(args1);
                        // This decides whether to jump to the results. The string "Characterize"
                        // (any case) navigates, and so does any non-string object. Null, an empty
                        // string or a string such as "recalc" does not.
                        if ((string.IsNullOrEmpty(args as string) == false &&
                            String.Equals("characterize", args.ToString().ToLowerInvariant())) ||
                            (args != null && (args is string) == false))
                        {
                            var characterizationVM = Children.FirstOrDefault(v => v.Type.Equals("ValvariaCharacterizationViewModel"));
                            if (characterizationVM != null)
                            {

                                VALVARIANavigatorToEventArgs ent = new VALVARIANavigatorToEventArgs();
                                ent.Path.Add(characterizationVM.DataId.ToString());
                                EventAggregator.GetEvent<VALVARIANavigatorToEvent>().Publish(ent);
                            }


                            if (Assay.IsSingleStream)
                            {
                                // A single-stream assay also has its Distillation tab focused on
                                // the characterization child.
                                EventAggregator.GetEvent<VALVARIAFocusTabEvent>().Publish(new VALVARIAFocusTabEventArgs { AllAssayNameList = new List<Guid>() { Assay.uuid }, TabName = "Distillation", ViewModel = GetChildByType("ValvariaCharacterizationViewModel") });
                            }
                        }
                        ShowStatusMessage(VALVARIAShellResource.Status_CharacterizationCompleted);

                    }
                }
                catch (Exception ex)
                {
                    // Any exception in the run or the follow-up steps is shown as a message and
                    // not rethrown.
                    VALVARIAMessageService.HandleMessage(ex.Message);
                }
            }
            finally
            {
            }
        }

        /// <summary>
        /// Permission is looked up under the key "CharacterMatchCut".
        /// </summary>
        protected virtual bool CanExecuteCharacterizeAssayCommand(object args)
        {
            return CanRunCommand("CharacterMatchCut", this);
        }

        /// <summary>
        /// Characterizes with AdjustBulk forced on. A license check comes first: the event's
        /// subscribers set param.Result, and a false result stops the run before anything else
        /// happens.
        /// </summary>
        protected virtual void ExecuteCharacterizeAssayWithoutAdjustCommand(object args)
        {
            VALVARIACheckLicenseEventArgs param = new VALVARIACheckLicenseEventArgs();
            _eventAggregator.GetEvent<VALVARIACheckLicenseEvent>().Publish(param);
            if (!param.Result)
            {
                VALVARIAMessageService.HandleMessage(VALVARIABasicScreensResource.MessageWithoutRefsysLicense);
                return;
            }

            if (!VALVARIAUtility.CheckAssayInput(this.Assay))
            {
                VALVARIAMessageService.HandleMessage(VALVARIABasicScreensResource.TextCheckAssayInput_GC);
            }

            if (!MCUtility.ConfirmCharacterizeLibraryAssayWithMC(new List<IValvariaAssay>() { this.Assay }))
                return;

            ShowStatusMessage(VALVARIAShellResource.Status_Characterzing);
            // The caller's AdjustBulk value is saved here and written back after the progress
            // window, so the forced true applies only to this run.
            var oldAdjustBulk = Assay.AdjustBulk;
            Assay.AdjustBulk = true;
            var message = VALVARIABasicScreensResource.MessageRunCharacterization;
            VALVARIAProgressWindowHelp.Initialize(null);
            VALVARIAProgressWindowHelp.InitializeProgressWindow(message);
            VALVARIAProgressWindowHelp.StartWorkThread(CharacterizeAssay);
            VALVARIAProgressWindowHelp.ShowStopButton(false);
            VALVARIAProgressWindowHelp.ShowProgressWindow();
            Assay.AdjustBulk = oldAdjustBulk;

            if (Assay != null)
            {
                UpdateChildren();
                VALVARIAAssayChangedType type = VALVARIAAssayChangedType.AssayCharacteried;
                var assaysID = new List<Guid>
                {
                    Assay.uuid
                };

                var args1 = new VALVARIAAssayChangeEventArgs(type, assaysID, Case.uuid);
                EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Publish(args1);
                var characterizationVM = this.Children.FirstOrDefault(v => v.Type.Equals("ValvariaCharacterizationViewModel"));
                // Unlike CalculateAssay, navigation here does not depend on the argument.
                if (characterizationVM != null && !Assay.IsRefSYSSimEnv)
                {//if it is refsim assay do not activate the node since this will switch active case to the refsim case
                    VALVARIANavigatorToEventArgs ent = new VALVARIANavigatorToEventArgs();
                    ent.Path.Add(characterizationVM.DataId.ToString());
                    EventAggregator.GetEvent<VALVARIANavigatorToEvent>().Publish(ent);
                }
                ShowStatusMessage(VALVARIAShellResource.Status_CharacterizationCompleted);
                if (Assay.IsSingleStream)
                {
                    EventAggregator.GetEvent<VALVARIAFocusTabEvent>().Publish(new VALVARIAFocusTabEventArgs { AllAssayNameList = new List<Guid>() { Assay.uuid }, TabName = "Distillation", ViewModel = GetChildByType("ValvariaCharacterizationViewModel") });
                }
            }

            // After the change event and navigation, the molecular characterization profile is
            // checked for this single assay.
            MCUtility.checkMolecularCharacterizationProfile(new List<IValvariaAssay>() { this.Assay }, true);
        }

        /// <summary>
        /// Runs on the worker thread that StartWorkThread starts. It reports progress at 0 and then
        /// 1, and closes the progress window itself once the characterization call returns.
        /// </summary>
        private void CharacterizeAssay()
        {
            var progressText = VALVARIABasicScreensResource.MessageCharacterizingAssay + " " + Assay.Name + " ... ";
            VALVARIAProgressWindowHelp.RefreshProgress(progressText, 0);

            // A fresh characterization service is resolved from the container for each run and
            // given this view model.
            var characterization = this._container.Resolve<IValvariaCharaterization>();
            // ----------------------------------------------------------------------------------------------
            // Calculate characterization curves and other calculated properties
            // ----------------------------------------------------------------------------------------------
            characterization.CharacterizeAssay(this, true);
            VALVARIAProgressWindowHelp.RefreshProgress("Characterization finished ...", 1);
            VALVARIAProgressWindowHelp.CloseProgressWindow();
        }

        /// <summary>
        /// Permission is looked up under the key "CharacterMatchWholeCrude".
        /// </summary>
        protected virtual bool CanExecuteCharacterizeAssayWithoutAdjustCommand(object args)
        {
            return CanRunCommand("CharacterMatchWholeCrude", this);
        }

        public IValvariaAssay Assay
        {
            get;
            set;
        }

        /// <summary>
        /// Binds the view model to an assay and renames or adds children to match it. Data that is
        /// not an IValvariaAssay leaves Assay null.
        /// </summary>
        public override void SetDataObject(object data)
        {
            Assay = data as IValvariaAssay;

            bool hasInput = false;
            bool hasCharacterization = false;
            foreach (var child in this.Children)
            {
                // Every child receives the assay through the "SetAssay" command, whatever its
                // type.
                child.RunCommand("SetAssay", Assay);
                if (child.Type.Equals("VALVARIAInputViewModel"))
                {
                    child.Name = Assay.Name + " - " + VALVARIABasicScreensResource.TextInput;
                    (child as VALVARIAInputModel).AutoCalculate = Assay.IsAutoCharacterize;
                    hasInput = true;
                }
                else if (child.Type.Equals("ValvariaCharacterizationViewModel"))
                {
                    var modelName = VALVARIABasicScreensResource.TextCharacterizationModelName;
                    child.Name = Assay.Name + " - " + modelName;
                    hasCharacterization = true;
                }
                else if (child.Type.Equals(nameof(VALVARIAMolecularCharacterizationViewModel)))
                {
                    child.Name = Assay.Name + " - " + VALVARIABasicScreensResource.TitleMolecularProfile;
                }
            }

            // An input view model is created only when no child of that type was found.
            if (!hasInput)
            {
                this.CreateInputViewModel();
            }
            // A second pass over Children, after any input child has been added, renames every
            // characterization child and records that one exists.
            foreach (var child in this.Children)
            {
                if (child.Type.Equals("ValvariaCharacterizationViewModel"))
                {
                    var modelName = VALVARIABasicScreensResource.TextCharacterizationModelName;
                    child.Name = Assay.Name + " - " + modelName;
                    hasCharacterization = true;
                }
            }

            // A characterization child is added only if none exists and the status is one of the
            // three CharacterizationFailed values. Other statuses without the child get none here.
            if (!hasCharacterization && (Assay.Description.Status == ValvariaAssayStatus.CharacterizationFailed || Assay.Description.Status == ValvariaAssayStatus.CharacterizationFailedInValidInput || Assay.Description.Status == ValvariaAssayStatus.CharacterizationFailedPlateRestore))
            {
                var characterizationModel = this._container.Resolve<IValvariaViewModel>("ValvariaCharacterizationViewModel");
                characterizationModel.Parent = this;
                var modelName = VALVARIABasicScreensResource.TextCharacterizationModelName;
                if (Assay != null)
                    characterizationModel.Name = Assay.Name + " - " + modelName;
                else
                    characterizationModel.Name = modelName;
                Children.Add(characterizationModel);
            }
            // The children the assay's kind and status call for (library input, MC, characterization).
            UpdateChildren();
        }

        /// <summary>
        /// Returns the same object SetDataObject stored, or null if that call received something
        /// that was not an assay.
        /// </summary>
        public override object GetDataObject()
        {
            return Assay;
        }

        /// <summary>
        /// The case is found again on every read by walking up from this view model.
        /// </summary>
        public IValvariaCase Case
        {
            get
            {
                return VALVARIAUtility.GetParentCase(this);
            }
            set
            {
            }
        }

        public List<ValvariaPropertyClass> PropFilter
        {
            get { return _propFilter; }
            set { _propFilter = value; }
        }

        /// <summary>
        /// Builds, per group, the properties that the assay summary offers. The Distillation and GC
        /// Properties groups are always skipped. Other groups must be keys of
        /// _AssaySummaryProperties, except User Defined.
        /// </summary>
        public Dictionary<IValvariaPropertyGroup, IList<IValvariaProperty>> GetAvailableProperties()
        {
            Dictionary<IValvariaPropertyGroup, IList<IValvariaProperty>> retVal = new Dictionary<IValvariaPropertyGroup, IList<IValvariaProperty>>();
            var list = _container.Resolve<IValvariaPropertyList>();
            IValvariaPropertyGroupList groupList = list.GroupList;
            foreach (var group in groupList.Groups)
            {
                if (group.Name.Equals("Distillation") || group.Name.Equals("GC Properties"))
                {
                    continue;
                }
                //Only show properties that are visible in the assay summary
                if (group.Name.Equals("User Defined") == false && this._AssaySummaryProperties.ContainsKey(group.Name) == false)
                {
                    continue;
                }
                foreach (var prop in group.Properties)
                {
                    // A formula property is always kept; any other property is kept only if its
                    // name is listed for its group. For example, if only "Density" is listed,
                    // "Density" and every formula property are kept and "Sulfur" is skipped.
                    if (!prop.IsFormula && this._AssaySummaryProperties[group.Name].Contains(prop.Name) == false)
                    {
                        continue;
                    }
                    // A group enters the result only when its first kept property is found, so a
                    // group with no kept properties is left out.
                    if (retVal.ContainsKey(group))
                    {
                        retVal[group].Add(prop);
                    }
                    else
                    {
                        List<IValvariaProperty> proList = new List<IValvariaProperty>();
                        proList.Add(prop);
                        retVal.Add(group, proList);
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Keeps each group in list order that has at least one property whose PropertyClass is in
        /// PropFilter. An empty PropFilter yields no groups.
        /// </summary>
        public IEnumerable<IValvariaPropertyGroup> GetPropertyGroup()
        {
            List<IValvariaPropertyGroup> retVal = new List<IValvariaPropertyGroup>();
            var list = this._container.Resolve<IValvariaPropertyList>();
            IValvariaPropertyGroupList groupList = list.GroupList;
            foreach (var group in groupList.Groups)
            {
                IValvariaProperty foundProperty = group.Properties.FirstOrDefault(p => this.PropFilter.Contains(p.PropertyClass));
                if (foundProperty == null)
                    continue;
                retVal.Add(group);
            }
            return retVal;
        }

        /// <summary>
        /// Unsubscribes exactly the four handlers that RegisterEvents subscribes, so the two should
        /// stay in step.
        /// </summary>
        protected virtual void UnregisterEvents(IEventAggregator aggregator)
        {
            aggregator.GetEvent<VALVARIAAssayChangeEvent>().Unsubscribe(OnHandleAssayChangedEvent);
            aggregator.GetEvent<VALVARIAGlobalUnitSetChangedEvent>().Unsubscribe(OnHandleGlobalUnitSetChangedEvent);
            aggregator.GetEvent<VALVARIASingleAssayShowPropertyChangeEvent>().Unsubscribe(OnHandleShowPropertyChangedEvent);
            aggregator.GetEvent<VALVARIAAssayDeletedEvent>().Unsubscribe(OnHandleAssayDeletedEvent);
        }

        protected virtual void RegisterEvents(IEventAggregator aggregator)
        {
            aggregator.GetEvent<VALVARIAAssayChangeEvent>().Subscribe(OnHandleAssayChangedEvent);
            aggregator.GetEvent<VALVARIAGlobalUnitSetChangedEvent>().Subscribe(OnHandleGlobalUnitSetChangedEvent);
            aggregator.GetEvent<VALVARIASingleAssayShowPropertyChangeEvent>().Subscribe(OnHandleShowPropertyChangedEvent);
            aggregator.GetEvent<VALVARIAAssayDeletedEvent>().Subscribe(OnHandleAssayDeletedEvent);
        }

        public void ShowStatusMessage(string message)
        {
            // Status text is always shown in blue.
            EventAggregator.GetEvent<UpdateStatusTextEvent>().Publish(new UpdateStatusTextEventArgs { Text = message, TextForeground = System.Windows.Media.Brushes.Blue });
        }

        /// <summary>
        /// Returns false and changes nothing when there is no assay or the name is null or empty.
        /// Otherwise the name is made unique, a message reports any change, and the view model's
        /// Name and display name follow the assay.
        /// </summary>
        public bool RenameAssay(string newname)
        {
            if (this.Assay != null && newname != null && newname != "")
            {
                this.Assay.Name = GetUnrepeatedAssayName(newname);
                if (this.Assay.Name.Equals(newname) == false)
                {
                    VALVARIAMessageService.HandleMessage(string.Format(VALVARIABasicScreensResource.MessageAssayNameExist, newname));
                }
                this.Name = this.Assay.Name;
                UpdateDisplayAssayName();

                return true;
            }
            return false;
        }

        /// <summary>
        /// Publishes a node update for this view model with no sub-models. It then sends an
        /// Assay_Add change that carries the new and old names for the assay's uuid, and
        /// OnHandleAssayChangedEvent ignores that change type.
        /// </summary>
        public void RaiseRenameAssayNotification(string oldAssayName, string newAssayName)
        {
            _eventAggregator.GetEvent<VALVARIAAddNodeEvent>().Publish(new VALVARIAAddNodeEventArgs { Updatenode = this, SubModels = new List<IValvariaViewModel>() });
            RaiseStatusChanged();
            var assaysID = new List<Guid>
            {
                this.Assay.uuid
            };
            var assayChangeEventArgs = new VALVARIAAssayChangeEventArgs(VALVARIAAssayChangedType.Assay_Add, assaysID, this.Case.uuid);
            assayChangeEventArgs.NameItemList.AddItem(this.Assay.uuid, newAssayName, oldAssayName);
            EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Publish(assayChangeEventArgs);
        }

        /// <summary>
        /// Appends " - n" until no sibling assay view model uses the name. It compares against
        /// siblings' view-model Name and skips this assay's own uuid. For example, if "Crude" and
        /// "Crude - 1" are both taken, it returns "Crude - 2".
        /// </summary>
        private string GetUnrepeatedAssayName(string assayName)
        {
            var str = assayName;
            int number = 0;
            // The parent is expected to be a VALVARIAAssaysViewModel, whose Children are the
            // sibling assays.
            var assaysVM = this.Parent as VALVARIAAssaysViewModel;
            for (int i = 0; i < assaysVM.Children.Count; i++)
            {
                var child = assaysVM.Children[i];
                if (child is VALVARIAAssayViewModel)
                {
                    if (child is VALVARIAAssayViewModel assayVMChild && assayVMChild.Assay.uuid != this.Assay.uuid && assayVMChild.Name.Equals(str))
                    {
                        number += 1;
                        str = $"{assayName} - {number}";
                        // Setting i to -1 restarts the scan at index 0 after the loop increment. A
                        // candidate name is accepted only after a full pass with no match, even if
                        // an earlier sibling matched.
                        i = -1;
                    }
                }
            }
            return str;
        }


        /// <summary>
        /// Reacts only to AssayCharacteried and InputPropertyChanged changes that list this assay's
        /// uuid. An empty id list and every other change type return without action.
        /// </summary>
        public void OnHandleAssayChangedEvent(VALVARIAAssayChangeEventArgs args)
        {
            List<Guid> assaysID = args.AssaysID;
            if (assaysID.Count == 0)
                return;
            if (args.ChangedType == VALVARIAAssayChangedType.AssayCharacteried)
            {
                if (assaysID.Contains(Assay.uuid))
                {
                    OnUpdateCharactorizedAssay();
                }
            }
            else if (args.ChangedType == VALVARIAAssayChangedType.InputPropertyChanged)
            {
                if (assaysID.Contains(Assay.uuid))
                {
                    OnUpdateInputChangedAssay();
                }
            }
            else if (args.ChangedType == VALVARIAAssayChangedType.InputPropertyClear)
            {
                return;
            }
            else if (args.ChangedType == VALVARIAAssayChangedType.Assay_Add)
            {
                return;
            }
            else if (args.ChangedType == VALVARIAAssayChangedType.LoadTBP)
            {
                return;
            }
            else if (args.ChangedType == VALVARIAAssayChangedType.Assay_Rename)
            {
                return;
            }
        }
    }
}
