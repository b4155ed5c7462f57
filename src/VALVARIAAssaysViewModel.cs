/*
 * Computes the cell values for the assay grid and keeps each assay's reference fluid package in
 * step with the case's fluid packages. Description columns yield strings and property columns
 * yield nullable doubles, with separate calculators for original, characterized, failed and
 * fluid-package-changed assays. Reading a status or fluid-package cell can assign the case's
 * default package to an assay that has none, so display and data are linked. When a case package
 * is removed or replaced, the affected assays are updated and one FluidPackageChanged event is
 * published through the injected event aggregator, whose subscriptions follow the EventAggregator
 * setter. The class also drives batch molecular-profile generation and supplies plot data and
 * gallery items to CommonPlot.
 */
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.Ribbon;
using Infragistics.Windows.Ribbon.Events;
using Microsoft.Practices.Composite.Logging;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Events;
using System.Reflection;
using Infragistics;
using System.Xml.Serialization;

namespace BelneLia.TorroRex.BasicScreens
{
    public partial class VALVARIAAssaysViewModel : VALVARIABasicViewModel, INotifyPropertyChanged, IValvariaPlotForTargetAssays, IValvariaPlotData
    {
        /// <summary>
        /// Returns the original-data cell for one assay in one column: a string for description
        /// columns and a nullable double for property columns. Property values are computed only
        /// when bCharacterizedOK is true. Otherwise the cell is null, so an uncharacterized assay
        /// shows empty numeric cells while its description cells still fill in.
        /// </summary>
        private object CalcOriginalDataColumValue(IValvariaAssay assay, VALVARIACutPropertyVM cutPropVM, bool bCharacterizedOK)
        {
            object retVal = null;
            // A null column view model gives a null cell instead of an exception.
            if (cutPropVM == null) return null;

            if (cutPropVM.IsAssayDescriptionProp)
            {
                // Starts empty so a description type the switch below does not handle yields an
                // empty string, not null.
                string strVal = string.Empty;
                if (cutPropVM.IsAssayName)
                {
                    strVal = assay.Name;
                }
                else if (cutPropVM.IsCharacterizationMethod)
                {
                    strVal = GetAssayMethod(assay);
                }
                else if (cutPropVM.IsAssayStatus)
                {
                    // When the assay has no usable reference fluid package and the case has any,
                    // the case package whose name equals Case.DefaultRefsysFP is assigned to the
                    // assay before the status is read. This writes to the assay itself, so just
                    // displaying the status column can set its package. If no package carries the
                    // default name, the assay is left unchanged.
                    if ((assay.RefsysFluidPkg == null || string.IsNullOrEmpty(assay.RefsysFluidPkg.FluidPackageName)) && Case.FluidPackages != null && Case.FluidPackages.Count > 0)
                    {
                        IValvariaAssayRefsys fp = Case.FluidPackages.FirstOrDefault(p => string.Equals(p.FluidPackageName, Case.DefaultRefsysFP));
                        if (fp != null)
                        {
                            assay.RefsysFluidPkg = fp;
                        }
                    }
                    // The status text depends on both the stored status and the fluid package,
                    // which is why the default is filled in first.
                    strVal = GetAssayStatusAsString(assay.Description.Status, assay.RefsysFluidPkg);
                }
                else if (cutPropVM.IsAssayFluidPackage)
                {
                    // This is the same default assignment as for the status column, so whichever
                    // of the two columns is read first sets the package.
                    if ((assay.RefsysFluidPkg == null || string.IsNullOrEmpty(assay.RefsysFluidPkg.FluidPackageName)) && Case.FluidPackages != null && Case.FluidPackages.Count > 0)
                    {
                        IValvariaAssayRefsys fp = Case.FluidPackages.FirstOrDefault(p => string.Equals(p.FluidPackageName, Case.DefaultRefsysFP));
                        if (fp != null)
                        {
                            assay.RefsysFluidPkg = fp;
                        }
                    }
                    // A missing package or a package with a null name shows an empty cell. An
                    // empty name reaches the else branch and also shows empty.
                    if (assay.RefsysFluidPkg == null || assay.RefsysFluidPkg.FluidPackageName == null)
                        strVal = string.Empty;
                    else
                        strVal = assay.RefsysFluidPkg.FluidPackageName;
                }
                else if (cutPropVM.IsAssayFromSource)
                {
                    strVal = assay.Description.FromSource;
                }
                else
                {
                    // This is the same type-to-field mapping as GetDescriptionByType, written
                    // inline.
                    switch (cutPropVM.DescriptionType)
                    {
                        case ValvariaDescriptionItemType.PIMSTag:
                            strVal = assay.Description.PIMSTag;
                            break;
                        case ValvariaDescriptionItemType.Description:
                            strVal = assay.Description.Description;
                            break;
                        case ValvariaDescriptionItemType.Region:
                            strVal = assay.Description.Region;
                            break;
                        case ValvariaDescriptionItemType.Country:
                            strVal = assay.Description.Country;
                            break;
                        case ValvariaDescriptionItemType.Well:
                            strVal = assay.Description.Well;
                            break;
                        case ValvariaDescriptionItemType.Laboratory:
                            strVal = assay.Description.LaboratoryName;
                            break;
                        case ValvariaDescriptionItemType.SampleDate:
                            strVal = assay.Description.SampleDateAsString;
                            break;
                        case ValvariaDescriptionItemType.SampleID:
                            strVal = assay.Description.SampleId;
                            break;
                        case ValvariaDescriptionItemType.SourceRefNo:
                            strVal = assay.Description.SourceReference;
                            break;
                        case ValvariaDescriptionItemType.CharacterizedBy:
                            strVal = assay.Description.CharacterizedBy;
                            break;
                        case ValvariaDescriptionItemType.CharactizationDate:
                            strVal = assay.Description.CharacterizationDateAsString;
                            break;
                        case ValvariaDescriptionItemType.CharacterizationNote:
                            strVal = assay.Description.CharacterizationNotes;
                            break;
                        case ValvariaDescriptionItemType.AssayDate:
                            strVal = assay.Description.AssayDateAsString;
                            break;
                        default:
                            break;
                    }
                }
                retVal = strVal;
            }
            else
            {
                // cVal stays null when bCharacterizedOK is false, and a null double? boxes to a
                // null object in retVal.
                double? cVal = null;
		        if (bCharacterizedOK)
                {
                    // Whole-crude properties are read through GetWholeCutPropertyValue and all
                    // others through GetAssayAddedCutPropertyValue.
                    if (cutPropVM.CutProperty.WholeCrude)
                    {
                        cVal = GetWholeCutPropertyValue(assay, cutPropVM);
                    }
                    else
                    {
                        cVal = GetAssayAddedCutPropertyValue(assay, cutPropVM);
                    }
                }
                retVal = cVal;
            }
            return retVal;
        }

        /// <summary>
        /// Returns the characterized-data cell. Unlike CalcOriginalDataColumValue, it computes
        /// property values with no success flag and checks for numeric columns first. For the
        /// status column it uses the assay's current package as it is. Only the fluid-package
        /// column fills in the case default.
        /// </summary>
        private object CalcCharactorizeDataColumnValue(IValvariaAssay assay, VALVARIACutPropertyVM cpVM)
        {
            object retVal = null;
            if (cpVM == null) return null;
            if (!cpVM.IsAssayDescriptionProp)
            {
                double? cVal = null;
                if (cpVM.CutProperty.WholeCrude)
                {
                    cVal = GetWholeCutPropertyValue(assay, cpVM);
                }
                else
                {
                    cVal = GetAssayAddedCutPropertyValue(assay, cpVM);
                }
                retVal = cVal;
            }
            else
            {
                string strVal = string.Empty;
                if (cpVM.IsAssayName)
                {
                    strVal = assay.Name;
                }
                else if (cpVM.IsCharacterizationMethod)
                {
                    strVal = GetAssayMethod(assay);
                }
                else if (cpVM.IsAssayStatus)
                {
                    strVal = GetAssayStatusAsString(assay.Description.Status, assay.RefsysFluidPkg);
                }
                else if (cpVM.IsAssayFluidPackage)
                {
                    if ((assay.RefsysFluidPkg == null || string.IsNullOrEmpty(assay.RefsysFluidPkg.FluidPackageName)) && Case.FluidPackages != null && Case.FluidPackages.Count > 0)
                    {
                        IValvariaAssayRefsys fp = Case.FluidPackages.FirstOrDefault(p => string.Equals(p.FluidPackageName, Case.DefaultRefsysFP));
                        if (fp != null)
                        {
                            assay.RefsysFluidPkg = fp;
                        }
                    }
                    if (assay.RefsysFluidPkg == null || assay.RefsysFluidPkg.FluidPackageName == null)
                        strVal = string.Empty;
                    else
                        strVal = assay.RefsysFluidPkg.FluidPackageName;
                }
                else if (cpVM.IsAssayFromSource)
                {
                    strVal = assay.Description.FromSource;
                }
                else
                {
                    // Any type that GetDescriptionByType does not list yields an empty string.
                    strVal = GetDescriptionByType(assay, cpVM.DescriptionType);
                }
                retVal = strVal;
            }
            return retVal;
        }

        /// <summary>
        /// Maps a description item type to the matching text field of the assay's description.
        /// Types without a case fall to default and return string.Empty. A listed field that is
        /// itself null is returned as null. Date fields come back through their ...AsString
        /// properties, not as date values.
        /// </summary>
        private string GetDescriptionByType(IValvariaAssay assay, ValvariaDescriptionItemType descriptionType)
        {
            string retVal = string.Empty;
            switch (descriptionType)
            {
                case ValvariaDescriptionItemType.PIMSTag:
                    retVal = assay.Description.PIMSTag;
                    break;
                case ValvariaDescriptionItemType.Description:
                    retVal = assay.Description.Description;
                    break;
                case ValvariaDescriptionItemType.Region:
                    retVal = assay.Description.Region;
                    break;
                case ValvariaDescriptionItemType.Country:
                    retVal = assay.Description.Country;
                    break;
                case ValvariaDescriptionItemType.Well:
                    retVal = assay.Description.Well;
                    break;
                case ValvariaDescriptionItemType.Laboratory:
                    retVal = assay.Description.LaboratoryName;
                    break;
                case ValvariaDescriptionItemType.SampleDate:
                    retVal = assay.Description.SampleDateAsString;
                    break;
                case ValvariaDescriptionItemType.SampleID:
                    retVal = assay.Description.SampleId;
                    break;
                case ValvariaDescriptionItemType.SourceRefNo:
                    retVal = assay.Description.SourceReference;
                    break;
                case ValvariaDescriptionItemType.CharacterizedBy:
                    retVal = assay.Description.CharacterizedBy;
                    break;
                case ValvariaDescriptionItemType.CharactizationDate:
                    retVal = assay.Description.CharacterizationDateAsString;
                    break;
                case ValvariaDescriptionItemType.CharacterizationNote:
                    retVal = assay.Description.CharacterizationNotes;
                    break;
                case ValvariaDescriptionItemType.AssayDate:
                    retVal = assay.Description.AssayDateAsString;
                    break;
                default:
                    break;
            }
            return retVal;
        }


        /// <summary>
        /// Returns the cell for an assay whose characterization did not succeed. Description
        /// columns are filled as usual, and every numeric property column gets null, so no computed
        /// values appear for such an assay.
        /// </summary>
        private object CalcNonSuccessfulCharactorizedDataColumValue(IValvariaAssay assay, VALVARIACutPropertyVM cpVM)
        {
            object retVal = null;
            if (cpVM != null && cpVM.IsAssayDescriptionProp)
            {
                if (cpVM.DescriptionType.Equals(VALVARIABasicScreensResource.TextStatus))
                {
                    retVal = GetAssayStatusAsString(assay.Description.Status, assay.RefsysFluidPkg);
                    return retVal;
                }

                string strVal = string.Empty;
                if (cpVM.IsAssayName)
                {
                    strVal = assay.Name;
                }
                else if (cpVM.IsCharacterizationMethod)
                {
                    strVal = GetAssayMethod(assay);
                }
                else if (cpVM.IsAssayStatus)
                {
                    strVal = GetAssayStatusAsString(assay.Description.Status, assay.RefsysFluidPkg);
                }
                else if (cpVM.IsAssayFluidPackage)
                {
                    // The same default-package assignment as in the other calculators, applied
                    // before the package name is read.
                    if ((assay.RefsysFluidPkg == null || string.IsNullOrEmpty(assay.RefsysFluidPkg.FluidPackageName)) && Case.FluidPackages != null && Case.FluidPackages.Count > 0)
                    {
                        IValvariaAssayRefsys fp = Case.FluidPackages.FirstOrDefault(p => string.Equals(p.FluidPackageName, Case.DefaultRefsysFP));
                        if (fp != null)
                        {
                            assay.RefsysFluidPkg = fp;
                        }
                    }
                    if (assay.RefsysFluidPkg == null || assay.RefsysFluidPkg.FluidPackageName == null)
                        strVal = string.Empty;
                    else
                        strVal = assay.RefsysFluidPkg.FluidPackageName;
                }
                else if (cpVM.IsAssayFromSource)
                {
                    strVal = assay.Description.FromSource;
                }
                else
                {
                    strVal = GetDescriptionByType(assay, cpVM.DescriptionType);
                }
                retVal = strVal;
            }
            else
            {
                // Null for every property column and for a null cpVM.
                retVal = null;
            }

            return retVal;
        }

        /// <summary>
        /// After a fluid package change, only the status column gets a value, because its text
        /// depends on the package. Every other column returns null. cpVM is dereferenced without a
        /// check, so callers must pass a non-null column.
        /// </summary>
        private object CalcHYSYSFluidPackageChangedDataColumValue(IValvariaAssay assay, VALVARIACutPropertyVM cpVM)
        {
            object retVal = null;
            if (cpVM.IsAssayStatus)
            {
                retVal = GetAssayStatusAsString(assay.Description.Status, assay.RefsysFluidPkg);
            }
            else
            {
                retVal = null;
            }
            return retVal;
        }

        /// <summary>
        /// Detaches a removed fluid package from each assay that refers to it by name and refreshes
        /// that assay's data through UpdateHYSYSFluidPackageChangedAssayData. The match uses
        /// string.Equals, which is ordinal and case-sensitive. If no assay used the package,
        /// nothing is published.
        /// </summary>
        public void RemoveFPFromAssayWhenFPRemoved(string FPName)
        {
            List<Guid> assayIds = new List<Guid>();
            foreach (var assay in Case.Assays)
            {
                if (assay.RefsysFluidPkg != null && string.Equals(assay.RefsysFluidPkg.FluidPackageName, FPName))
                {
                    // The reference is cleared before the refresh, so the recomputed status
                    // reflects the missing package.
                    assay.RefsysFluidPkg = null;
                    assayIds.Add(assay.uuid);
                    UpdateHYSYSFluidPackageChangedAssayData(assay);
                }
            }

            // One event carries all affected assay ids, not one event per assay.
            if (assayIds.Count > 0)
            {
                VALVARIAAssayChangeEventArgs args = new VALVARIAAssayChangeEventArgs(VALVARIAAssayChangedType.FluidPackageChanged, assayIds, Case.uuid);
                EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Publish(args);
            }
        }

        /// <summary>
        /// Looks up the updated case package by FPId and points each assay that referenced oldname
        /// at it. Matching on the old name, not the id, is what lets a rename be caught. renameOnly
        /// is only passed on to subscribers through the event args.
        /// </summary>
        public void UpdateAssayFPWhenCaseFPUpdated(Guid FPId, bool renameOnly, string oldname)
        {
            List<Guid> assayIds = new List<Guid>();
            //replace the reference FP in assays
            IValvariaAssayRefsys newFp = Case.FindFluidPackage(FPId);
            // If the id is not found in the case, no assay changes and no event is raised.
            if (newFp == null) return;

            foreach (var assay in Case.Assays)
            {
                if (assay.RefsysFluidPkg != null && string.Equals(assay.RefsysFluidPkg.FluidPackageName, oldname))
                {
                    // The new package is set before the refresh, so the refreshed status reflects
                    // it.
                    assay.RefsysFluidPkg = newFp;
                    assayIds.Add(assay.uuid);
                    UpdateHYSYSFluidPackageChangedAssayData(assay);
                }
            }

            if (assayIds.Count > 0)
            {
                VALVARIAAssayChangeEventArgs args = new VALVARIAAssayChangeEventArgs(VALVARIAAssayChangedType.FluidPackageChanged, assayIds, Case.uuid);
                args.RenameFPOnly = renameOnly;
                EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Publish(args);
            }
        }


        #region VALVARIAViewModel Members

        /// <summary>
        /// Hides the base class event with new. OnPropertyChanged below raises only this event, so
        /// handlers attached through a VALVARIABasicViewModel reference subscribe to the base event
        /// and do not receive these notifications.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged;

        public new void OnPropertyChanged(string property)
        {
            // The null check skips raising when nothing is subscribed.
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        /// <summary>
        /// Unity injects the aggregator through this setter because of [Dependency]. Assigning the
        /// same instance again returns at once, which prevents double subscription. Replacing it
        /// unsubscribes all six handlers from the old aggregator before subscribing them on the new
        /// one, so the view model never listens on two aggregators.
        /// </summary>
        [Dependency]
        public IEventAggregator EventAggregator
        {
            get { return this._eventAggregator; }
            set
            {
                if (this._eventAggregator == value) return;
                if (this._eventAggregator != null) UnregisterEvents(this._eventAggregator);

                this._eventAggregator = value;
                if (this._eventAggregator != null) RegisterEvents(this._eventAggregator);
            }
        }

        /// <summary>
        /// Must mirror RegisterEvents handler for handler. A handler subscribed there but not
        /// removed here would keep firing from a replaced aggregator.
        /// </summary>
        private void UnregisterEvents(IEventAggregator aggregator)
        {
            aggregator.GetEvent<VALVARIAAssayChangeEvent>().Unsubscribe(OnHandleAssayChangedEvent);
            aggregator.GetEvent<VALVARIAGlobalUnitSetChangedEvent>().Unsubscribe(OnHandleGlobalUnitSetChangedEvent);
            aggregator.GetEvent<VALVARIAGlobalPropertyUnitValueChangedEvent>().Unsubscribe(OnHandleGlobalPropertyUnitChangedEvent);
            aggregator.GetEvent<VALVARIAAssayCharacterizationMethodChangedEvent>().Unsubscribe(OnHandleCharacterizationMethodChangedEvent);
            aggregator.GetEvent<VALVARIAPropertyCustomizationEvent>().Unsubscribe(OnHandlePropertyCustomerizationEvent);
            aggregator.GetEvent<AFAMHYSYSFluidPackageEvent>().Unsubscribe(OnHandleHYSYSFluidPackageChangedEvent);
        }

        private void RegisterEvents(IEventAggregator aggregator)
        {
            aggregator.GetEvent<VALVARIAAssayChangeEvent>().Subscribe(OnHandleAssayChangedEvent);
            aggregator.GetEvent<VALVARIAGlobalUnitSetChangedEvent>().Subscribe(OnHandleGlobalUnitSetChangedEvent);
            aggregator.GetEvent<VALVARIAGlobalPropertyUnitValueChangedEvent>().Subscribe(OnHandleGlobalPropertyUnitChangedEvent);
            aggregator.GetEvent<VALVARIAAssayCharacterizationMethodChangedEvent>().Subscribe(OnHandleCharacterizationMethodChangedEvent);
            aggregator.GetEvent<VALVARIAPropertyCustomizationEvent>().Subscribe(OnHandlePropertyCustomerizationEvent);
            aggregator.GetEvent<AFAMHYSYSFluidPackageEvent>().Subscribe(OnHandleHYSYSFluidPackageChangedEvent);
        }
        #endregion

        #region Commands

        /// <summary>
        /// Shows the configuration dialog and, unless it is cancelled, generates a molecular
        /// characterization profile for each non-physical assay in the case. For each one it makes
        /// that assay the only selection and sets the molecular-method flag, the fine-tune flag and
        /// a fixed library name. It then finds the assay's view model by name and runs generation
        /// on its first molecular characterization child. Assays without such a view model or child
        /// are skipped.
        /// </summary>
        private void ExecuteAutoGenerateMCProfileCommand(object args)
        {
            VALVARIAAutoGenerateMCProfileConfigureDlg generateMCProfileConfigureDlg = new VALVARIAAutoGenerateMCProfileConfigureDlg();
            generateMCProfileConfigureDlg.Option = this.UnityContainer.Resolve<IValvariaOptions>();
            generateMCProfileConfigureDlg.InitializeData();
            bool? res = generateMCProfileConfigureDlg.ShowDialog();
            // ShowDialog returns a nullable bool, so both true and null proceed. Only an explicit
            // false stops the run.
            if (res != false)
            {
                // The current override cursor is saved so the finally block restores it whether or
                // not generation throws.
                Cursor origin = Mouse.OverrideCursor;
                Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                try
                {
                    foreach (IValvariaAssay assay in this.Case.Assays)
                    {
                        if (assay.AssayType != ValvariaAssayType.Physical)
                        {
                            // These settings are rewritten for every non-physical assay, even one
                            // that is later skipped. After the loop the selection holds only the
                            // last non-physical assay in the case.
                            SelectedAssays.Clear();
                            SelectedAssays.Add(assay);
                            IsMolecularMethod = true;
                            IsFineTune = true;
                            SelectedMolecularLibrary = "V12.0.0.0";
                            // FindAssayVM returns the first child with this exact name, or null.
                            VALVARIAAssayViewModel assayviewModel = FindAssayVM(assay.Name) as VALVARIAAssayViewModel;
                            if (assayviewModel != null)
                            {
                                VALVARIAMolecularCharacterizationViewModel mcViewModel = null;
                                // The loop stops at the first child that is a molecular
                                // characterization view model. Other children are ignored.
                                foreach (IValvariaViewModel viewModel in assayviewModel.Children)
                                {
                                    if (viewModel is VALVARIAMolecularCharacterizationViewModel)
                                    {
                                        mcViewModel = viewModel as VALVARIAMolecularCharacterizationViewModel;
                                        break;
                                    }
                                }

                                if (mcViewModel != null)
                                {
                                    try
                                    {
                                        // The child is initialized with the assay before
                                        // AutoGenerateProfile runs. The dialog's isSecondVersion
                                        // result is passed to that call.
                                        mcViewModel.InitializeControlViewModels(assay);
                                        mcViewModel.AutoGenerateProfile(generateMCProfileConfigureDlg.isSecondVersion());
                                    }
                                    catch (Exception ex)
                                    {
                                        // A failing assay is reported, and the next assays still get their profiles.
                                        VALVARIAMessageService.HandleMessage(assay.Name + ": " + ex.Message);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    Mouse.OverrideCursor = origin;
                }
            }
        }
        bool CanExecuteAutoGenerateMCProfileCommand(object args)
        {
            return true;
        }
        /// <summary>
        /// Compares each child's Name to assayName with exact string equality and returns the first
        /// match. It returns null when none matches, and with duplicate names the later children
        /// are never returned.
        /// </summary>
        private IValvariaViewModel FindAssayVM(string assayName)
        {
            foreach (IValvariaViewModel child in this.Children)
            {
                if (child.Name != assayName)
                {
                    continue;
                }

                return child;
            }
            return null;
        }
        #region IValvariaPlotData Members

        /// <summary>
        ///     Used in CommonPlot to get the desired assays the plot will create chart.
        /// </summary> 
        public object GetPlotDataObject()
        {
            return SelectedPlotAssays;
        }

        /// <summary>
        ///     Used in CommonPlot, get desired utilities which has predefine chart behavior.
        /// </summary>
        public ObservableCollection<Infragistics.Windows.Ribbon.GalleryItem> GetPlotItems()
        {
            // Reads SelectedPlotAssays once into a local, so the counts below and the null check
            // all use the same list.
            List<IValvariaAssay> plotAssays = SelectedPlotAssays;
            if (plotAssays == null || plotAssays.Count == 0) return null;
            // An assay counts toward a blend only if it has molecular characterization, a
            // succeeded status, a MolChar object and RegStatusFlag equal to 1. Every counted assay
            // has also succeeded.
            int countForCharacterizedMC = plotAssays.Count(assay => (assay.MolecularCharacterization && assay.Description.Status == ValvariaAssayStatus.Succeeded && assay.MolChar != null && assay.MolChar.RegStatusFlag == 1));
            int countForSucceededAssays = plotAssays.Count(assay => ( assay.Description.Status == ValvariaAssayStatus.Succeeded));
            // Example: with three plot assays, two succeeded and one of those characterized,
            // countForSucceededAssays is 2 and countForCharacterizedMC is 1, so both flags are
            // true.
            bool hasMoreAssays = countForSucceededAssays >= 2 ? true : false;
            bool hasAssaysBlend = countForCharacterizedMC >= 1 ? true : false;
            // With no succeeded assay there are no gallery items, even if some assays are
            // selected.
            if (countForSucceededAssays == 0) return null;

            return VALVARIAUtility.ConventionalCharacterizationForAssayNodeOrItsSubNodeGroup(hasMoreAssays, hasAssaysBlend);

        }

        /// <summary>
        /// Used in CommonPlot, returns the ids of assays which were passed to CommonPlot.
        /// </summary> 
        /// <returns> a list whose elemets are the ids of passed assays to CommonPlot.</returns>
        public IEnumerable<object> GetPlotAttachedData()
        {
            // Returns a list of exactly two entries: first the ids of the succeeded assays among
            // SelectedAssays, then an empty data-tag list. The id list is present but empty when
            // nothing is selected or nothing succeeded.
            List<object> attachedArgs = new List<object>();
            List<Guid> assayIds = new List<Guid>();
            List<IValvariaAssay> selectedAssays = SelectedAssays;
            if (selectedAssays != null && selectedAssays.Count > 0)
            {
                foreach (IValvariaAssay assay in selectedAssays)
                {
                    if(assay.Description.Status == ValvariaAssayStatus.Succeeded)
                        assayIds.Add(assay.uuid);
                }
            }
            attachedArgs.Add(assayIds);
            attachedArgs.Add(new List<VALVARIADataTag>());
            return attachedArgs;
        }
        #endregion


        public ICommand GenerateNodeContextCommand { get; set; }

        private void ExecuteGenerateNodeContextCommand(object args)
        {
            var ctxMenus = args as ObservableCollection<KeyValuePair<string, ICommand>>;
            if (ctxMenus == null)
            {
                return;
            }
        }
        #endregion
    }
}
