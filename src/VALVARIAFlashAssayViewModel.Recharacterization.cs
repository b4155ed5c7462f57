/*
 * Keeps a flash assay's distillation and bulk tables in step with edits made in the view, decides
 * whether a recharacterization may run, runs it on a worker thread behind a progress window, and
 * can roll both tables back to a saved snapshot. RemoveDistillationYield deletes yield rows, sets
 * _DistillationTableChanged and refreshes CanRunRecharacterize from
 * CanRecharacterizeWithFlashAssay. RestoreFlashData rebuilds each table from whatever
 * BackupFlashAssayData last stored, but only for a table whose changed flag is set, and it clears
 * that flag afterwards. The backup dictionaries, the backup cuts and the changed flags are fields
 * shared across the partial class.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.ComponentModel;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Regions;
using Microsoft.Practices.Unity;
using VALVARIA.UI.ViewModels;
using System.Windows.Threading;
using BelneLia.TorroRex.UI.Infrastructure;
using VALVARIA.Utility;
using BelneLia.Visualisation.CommonShell;
using System.Windows.Media;
using BelneLia.TorroRex.Localization;
using System.Threading;
using System.Windows;

namespace BelneLia.TorroRex.BasicScreens
{
    public partial class VALVARIAFlashAssayViewModel : VALVARIABasicViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Applies the property and units chosen for one distillation row (the tag) to the table's
        /// instance with the same uuid, then converts the row's data when the display unit changes.
        /// A null tag, or a tag with no PropertyInstance, changes nothing. The unit steps read and
        /// write tag.PropertyInstance rather than the loop's instance; both carry the same uuid.
        /// </summary>
        public void UpdateDistillationPropertyInstance(VALVARIADataTag tag)
        {
            if (tag != null)
            {
                foreach (IValvariaPropertyInstance instance in Assay.FlashAssay.DistillationTable.Properties.PropertyInstances)
                {
                    
                    if (tag.PropertyInstance != null && instance.uuid.Equals(tag.PropertyInstance.uuid))
                    {
                        // The property is looked up by name in the container's property list. A
                        // name that is not found clears the instance's property and parameter unit
                        // instead of failing.
                        var proList = _container.Resolve<IValvariaPropertyList>();
                        var property = proList.Find(tag.PropertyParameter.PropertyName);

                        if (property == null)
                        {
                            instance.Property = null;
                            instance.ParameterUnitValue = null;
                        }
                        else
                        {
                            instance.Property = property;
                            // The parameter unit is looked up only when the tag names one and the
                            // property has at least one unit. If the property has units but no
                            // ParameterUnits, the instance's dimension and parameter unit are
                            // cleared. A parameter value is written only when its unit name is
                            // found, and then in that unit, not in SI.
                            if (!string.IsNullOrEmpty(tag.PropertyParameter.ParameterUnitValue) && property.Units != null && property.Units.Values.Count() > 0)
                            {
                                if (property.ParameterUnits != null)
                                {
                                    instance.ParameterUnitValue = property.ParameterUnits.FindValue(tag.PropertyParameter.ParameterUnitValue);
                                    if (instance.ParameterUnitValue != null)
                                    {
                                        if (tag.PropertyParameter.ParameterValue.HasValue)
                                        {
                                            instance.Parameter.SetValueInUnits(tag.PropertyParameter.ParameterValue.Value, instance.ParameterUnitValue);
                                        }
                                    }
                                }
                                else
                                {
                                    instance.UnitDimension = null;
                                    instance.ParameterUnitValue = null;
                                }
                            }
                            if (property.Units != null)
                            {
                                // The target unit is matched by name among the new property's
                                // units. When nothing matches, the unit and the data stay unchanged.
                                var targetunit = property.Units.Values.FirstOrDefault(uv => uv.Name.Equals(tag.PropertyParameter.UnitValue));
                                // The case's current unit for the tag's dimension stands in for
                                // the old unit when the instance has none yet.
                                var curunit = VALVARIAUtility.GetCurrentUnitFromCase(Case, tag.PropertyParameter.DimensionName);
                                if (targetunit != null)
                                {
                                    // Two cases convert the row data. An instance with no unit,
                                    // whose target differs from the case's unit, is converted from
                                    // the case unit. An instance with a unit whose name differs
                                    // from the target is converted from that unit. When the names
                                    // already match, nothing is converted, so repeated calls with
                                    // the same unit leave the values alone.
                                    if (tag.PropertyInstance.UnitValue == null && !targetunit.Name.Equals(curunit.Name))
                                    {
                                        var oldunit = tag.PropertyInstance.UnitValue;
                                        // The instance's unit is set before the data are
                                        // converted, so the row carries the target unit once the
                                        // conversion runs.
                                        tag.PropertyInstance.UnitValue = targetunit;
                                        if (oldunit == null)
                                            UpdateDistillationPropertyValue(tag, targetunit, curunit);
                                        else
                                            UpdateDistillationPropertyValue(tag, targetunit, oldunit);
                                    }
                                    else if (tag.PropertyInstance.UnitValue != null && !targetunit.Name.Equals(tag.PropertyInstance.UnitValue.Name))
                                    {
                                        var oldunit = tag.PropertyInstance.UnitValue;
                                        tag.PropertyInstance.UnitValue = targetunit;
                                        UpdateDistillationPropertyValue(tag, targetunit, oldunit);
                                    }
                                }
                            }
                        }

                        // The search stops after the first match, so a second instance with the
                        // same uuid would be left untouched.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Converts each numeric cell of the tag's record from originunit to targetunit in place.
        /// Column 0 is skipped, so for a record with three columns only columns 1 and 2 change.
        /// Null cells, and cells whose text does not parse as a double, keep their contents.
        /// </summary>
        private static void UpdateDistillationPropertyValue(VALVARIADataTag tag, IValvariaUnitValue targetunit, IValvariaUnitValue originunit)
        {
            int datacolumncount = tag.PropertyParameter.Record.DataColumns.Count();

            for (int i = 1; i < datacolumncount; i++)
            {
                if (tag.PropertyParameter.Record.DataColumns[i] != null)
                {
                    double origindvalue;
                    // Each value is parsed from its string form under the current culture's number
                    // format, so a cell holding text such as "12.5" converts as well as one
                    // holding a number.
                    if (Double.TryParse(tag.PropertyParameter.Record.DataColumns[i].ToString(), out origindvalue))
                    {
                        double targetvalue = VALVARIAUtility.ConvertValueBetweenUnits(originunit,targetunit, origindvalue);
                        // The converted value is written back as a string, so the cell holds text
                        // afterwards even if it held a number before.
                        tag.PropertyParameter.Record[i] = targetvalue.ToString();
                    }
                }
            }
        }


        /// <summary>
        /// Removes one yield row from the distillation table. A key that begins with AddRowMarker
        /// and is present in _AddedDistYieldDic is only dropped from that dictionary. Any other
        /// text must parse as a number; the matching stored entry is then removed, and every mass
        /// and volume distillation instance at that yield is deleted from the table. Text that does
        /// not parse, such as an empty string, returns without any change.
        /// </summary>
        public void RemoveDistillationYield( string sYield)
        {
            double yield;
            bool isNotNumber = false;
            // The percent sign is stripped before the text is parsed, so "50%" counts as 50.
            if (Double.TryParse(sYield == null ? null : sYield.Replace("%", ""), out yield))
                isNotNumber = false;
            else
                isNotNumber = true;

            // sYield itself is stripped as well, so the dictionary lookup below uses the same text
            // that was parsed.
            if (!string.IsNullOrEmpty(sYield))
            {
                sYield = sYield.Replace("%", "");
            }

            // key starts as the parsed yield (0 when parsing failed) and is replaced by the stored
            // value when a stored entry matches.
            double key = yield;

            // This branch removes the entry only from the dictionary; the table, the changed flag
            // and CanRunRecharacterize are left as they are.
            if (_AddedDistYieldDic.ContainsKey(sYield) && sYield.StartsWith(AddRowMarker) )
            {
                _AddedDistYieldDic.Remove(sYield);
            }
            else
            {
                if (!isNotNumber)
                {
                    string findkey = string.Empty;
                    // ADD keys are skipped, and the first stored yield within
                    // VALVARIAPreDefineValue.TOL of the given yield is taken.
                    foreach (string strkey in _AddedDistYieldDic.Keys)
                    {
                        if (strkey.StartsWith(AddRowMarker))
                            continue;
                        else
                        {
                            // For example, with a stored value of 50.0 and a given yield of 50,
                            // the difference is 0, which is below TOL, so that entry's key is
                            // found.
                            if (Math.Abs(_AddedDistYieldDic[strkey] - yield) < VALVARIAPreDefineValue.TOL)
                            {
                                findkey = strkey;
                                break;
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(findkey))
                    {
                        // If no stored yield matches, key stays the given yield, so the loops
                        // below remove only the instances at that yield.
                        key = _AddedDistYieldDic[findkey];
                        _AddedDistYieldDic.Remove(findkey);
                    }
                }
                else
                    return;

                // Both mass and volume distillation instances are searched, so a yield present on
                // both bases is removed from each.
                var massInstances = Assay.FlashAssay.DistillationTable.Properties.PropertyInstancesForProperty(MassDistillationProperty);
                var volInstances = Assay.FlashAssay.DistillationTable.Properties.PropertyInstancesForProperty(VolumeDistillationProperty);

                // Matches are gathered first and deleted afterwards, so the instance sets being
                // walked are not changed during the loops.
                List<IValvariaPropertyInstance> foundInstanceList = new List<IValvariaPropertyInstance>();
                foreach (IValvariaPropertyInstance pi in massInstances)
                {
                    // A fixed tolerance of 0.0001 is used here rather than TOL, compared against
                    // the value in current units. For key 50, an instance at 50.00005 is removed
                    // and one at 50.001 stays.
                    if (Math.Abs(key - pi.Parameter.ValueInCurrentUnits) < 0.0001)
                    {
                        foundInstanceList.Add(pi);
                    }
                }
                foreach (IValvariaPropertyInstance pi in volInstances)
                {
                    if (Math.Abs(key - pi.Parameter.ValueInCurrentUnits) < 0.0001)
                    {
                        foundInstanceList.Add(pi);
                    }
                }
                foreach (IValvariaPropertyInstance pi in foundInstanceList)
                {
                    // The index is looked up by uuid just before each removal, because each
                    // removal shifts the positions of the instances after it.
                    int instanceindex = Assay.FlashAssay.DistillationTable.Properties.PropertyInstanceIndexForUUID(pi.uuid);
                    Assay.FlashAssay.DistillationTable.Properties.RemovePropertyInstanceAt(instanceindex);
                }

                // The ability to recharacterize is checked again after the removal, since fewer
                // points can fall below the four needed. The removal is an edit that Cancel undoes.
                _DistillationTableChanged = true;
                CanRunRecharacterize = CanRecharacterizeWithFlashAssay();
            }
        }

        /// <summary>
        /// Runs the characterization of the flash assay. The status bar and a progress window are
        /// set up, and FlashAssay runs on the work thread that the helper starts. An assay-changed
        /// event of type Characterize is then published for this assay and case. When the flash
        /// data still allow a recharacterization, the assay's input view model is asked to enable
        /// editing. Any exception is shown through the message service, and the status text is
        /// cleared in every case.
        /// </summary>
        public void ReCharacterizeAssayWithFlashData()
        {
            try
            {
                
                ShowStatusMessage(VALVARIAShellResource.Status_Characterzing);
                string titledisplay = VALVARIABasicScreensResource.MessageRunCharacterization;
                // The helper is set up in this order: initialize, create the window with its
                // title, start the worker, hide the stop button, then show the window. FlashAssay
                // closes the window itself when it ends.
                VALVARIAProgressWindowHelp.Initialize(null);
                VALVARIAProgressWindowHelp.InitializeProgressWindow(titledisplay);
                VALVARIAProgressWindowHelp.StartWorkThread(new ThreadStart(FlashAssay));
                VALVARIAProgressWindowHelp.ShowStopButton(false);
                VALVARIAProgressWindowHelp.ShowProgressWindow();

                // The event carries the assay's uuid in a list and the case uuid, or Guid.Empty
                // when there is no case, and names this view model as its sender.
                var myevent = new VALVARIAAssayChangeEventArgs(VALVARIAAssayChangedType.Characterize,
                new List<Guid>() { Assay.uuid }, Case == null ? Guid.Empty : Case.uuid);
                myevent.Sender = this;
                EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Publish(myevent);


                if (CanRecharacterizeWithFlashAssay())
                {
                    var doc = UnityContainer.Resolve<IValvariaDocument>();
                    var assayVM = doc.GetAssayViewModelByUUID(Assay.uuid);
                    // The input view model is matched by the exact type string. FirstOrDefault
                    // returns null when no child matches.
                    var inputVM = assayVM.Children.FirstOrDefault(vm => string.Equals("VALVARIAInputViewModel", vm.Type));
                    inputVM.RunCommand("EnableEdit", null);
                }

            }
            catch(Exception ex)
            {
                // Failures in the setup, the publish or the edit step are reported as a message
                // and are not rethrown.
                VALVARIAMessageService.HandleMessage(ex.Message);
            }
            finally
            {
                ShowStatusMessage(string.Empty);
            }
        }

        /// <summary>
        /// Body of the worker thread. It reports progress with the assay's name, resolves the
        /// calculation service from the container, flashes the assay, then reports completion and
        /// closes the progress window.
        /// </summary>
        private void FlashAssay()
        {
            string labelStr = VALVARIABasicScreensResource.MessageCharacterizingAssay + " " + Assay.Name + " ... ";
            VALVARIAProgressWindowHelp.RefreshProgress(labelStr, 0);
            var calService = _container.Resolve<IValvariaCalculateAssay>();
            calService.FlashAssay(Assay);
           
            
            // Progress is reported only at the start (0) and at the end (1), with no steps in
            // between.
            VALVARIAProgressWindowHelp.RefreshProgress("Characterization finished ...", 1);
            VALVARIAProgressWindowHelp.CloseProgressWindow();

        }
                
        /// <summary>
        /// Publishes the text as status through UpdateStatusTextEvent, in blue. Passing
        /// string.Empty clears it, as ReCharacterizeAssayWithFlashData does in its finally block.
        /// </summary>
        public  void ShowStatusMessage(string message)
        {
            EventAggregator.GetEvent<UpdateStatusTextEvent>().Publish(new UpdateStatusTextEventArgs { Text = message, TextForeground = Brushes.Blue });
        }

        /// <summary>
        /// Returns true only when the first cut of the distillation table holds at least four
        /// Measured values. Values of other types and null cells are not counted. It returns false
        /// when the table has no cuts. Counting stops at four, so ten measured points cost no more
        /// than four.
        /// </summary>
        public bool IsDistillationTableChanged()
        {               
            int CountCut = 0;// must be at least 4 distillation data points
            IValvariaCutDescription cutMass = null;// mass flash distillation
            // Only the first cut is examined, and each property instance contributes at most one
            // value from it.
            if (Assay.FlashAssay.DistillationTable.Cuts.Cuts != null && Assay.FlashAssay.DistillationTable.Cuts.Cuts.Count() > 0)
                cutMass = Assay.FlashAssay.DistillationTable.Cuts.Cuts.First();

            if (cutMass != null)
            {
                foreach (IValvariaPropertyInstance propin in Assay.FlashAssay.DistillationTable.Properties.PropertyInstances)
                {
                    if (Assay.FlashAssay.DistillationTable[cutMass, propin] == null)
                        continue;
                    if (Assay.FlashAssay.DistillationTable[cutMass, propin].VType == ValvariaValueType.Measured)
                    {
                        CountCut++;
                        if (CountCut >= 4)
                            break;
                    }
                }
            }

            if(CountCut< 4 )
               return false;
            return true;
        }

        /// <summary>
        /// Makes a decision like CanRecharacterizeWithFlashAssay's, but from the rows shown in the
        /// view (DistillationRawData and BulkPropertyRawData), reading the text in column
        /// _newValueCol. A distillation row counts only when its tag has a customized object, it is
        /// not an AddRowMarker row, and its new value parses. A bulk row counts unless it has no
        /// tag or is Calculated. For example, 0 distillation points with one numeric bulk value
        /// pass, while 2 distillation points fail whatever the bulk rows hold.
        /// </summary>
        private bool CanRecharacterizeWithFlashAssay2()
        {
            int CountCut = 0;// must be at least 4 distillation data points

            int i = -1;
            foreach (VALVARIADataRecord r in this.DistillationRawData.DataRecords)
            {
                i++;
                var tag = r.Tag as VALVARIADataTag;
                if (tag != null && tag.CustomizedObject != null)
                {
                    if  (string.Equals(AddRowMarker, tag.CustomizedObject.ToString()))
                    {
                        continue;
                    }
                    if (r[_newValueCol] != null)
                    {
                        double dvalue;
                        if (Double.TryParse(r[_newValueCol].ToString(), out dvalue))
                        {
                            CountCut++;
                            if (CountCut >= 4)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            // A count of zero is allowed here; only a partial set of one to three points rules
            // recharacterization out.
            if (CountCut > 0 && CountCut < 4)
            {
                return false;
            }

            int countBulk = 0;  //must have some measured data in bulk table
            i = -1;
            foreach (VALVARIADataRecord r in this.BulkPropertyRawData.DataRecords)
            {
                i++;
                var tag = r.Tag as VALVARIADataTag;
                if (tag == null)
                    continue;
                if (tag.DataType == VALVARIADataColumnType.Calculated)
                    continue;

                if (r[_newValueCol] != null)
                {
                    double dvalue;
                    if (Double.TryParse(r[_newValueCol].ToString(), out dvalue))
                    {
                        countBulk++;
                        // countBulk is already positive after the increment, so the loop ends at
                        // the first numeric bulk value; one value is enough.
                        if (countBulk > 0)
                        {
                            break;
                        }
                    }
                }
            }

            if (countBulk == 0 && CountCut == 0)
                return false;

            return true;
        }

        /// <summary>
        /// Decides from the assay model whether recharacterization may run. The result feeds
        /// CanRunRecharacterize and the EnableEdit step in ReCharacterizeAssayWithFlashData. The
        /// bulk table must have at least one property instance. The first distillation cut must
        /// hold either no Measured values or at least four. The result is true only if that cut
        /// holds some Measured values, or the first bulk cut holds a value that is neither null nor
        /// Empty. For example, 5 measured points with an all-Empty bulk table pass, 0 points with
        /// one bulk value pass, and 3 points always fail.
        /// </summary>
        private bool CanRecharacterizeWithFlashAssay()
        {
            //must have some measured data in bulk table
            if (Assay.FlashAssay.BulkTable.Properties.PropertyInstances == null || Assay.FlashAssay.BulkTable.Properties.PropertyInstances.Count() == 0)
                return false;

           
            int CountCut = 0;// must be at least 4 distillation data points
            IValvariaCutDescription cutMass = null;// mass flash distillation
            if (Assay.FlashAssay.DistillationTable.Cuts.Cuts != null && Assay.FlashAssay.DistillationTable.Cuts.Cuts.Count() > 0)
                cutMass = Assay.FlashAssay.DistillationTable.Cuts.Cuts.First();

            

            if (cutMass != null)
            {
                foreach (IValvariaPropertyInstance propin in Assay.FlashAssay.DistillationTable.Properties.PropertyInstances)
                {
                    if (Assay.FlashAssay.DistillationTable[cutMass, propin] == null)
                        continue;
                    // Only Measured values count toward the four; other value types in the cut are
                    // ignored.
                    if (Assay.FlashAssay.DistillationTable[cutMass, propin].VType == ValvariaValueType.Measured)
                    {
                        CountCut++;
                        if (CountCut >= 4)
                            break;
                    }
                }
            }
            
            // Zero distillation points fall through, so a bulk-only assay can still qualify below.
            if (CountCut > 0 && CountCut < 4)
            {
                return false;
            }

            int CountBulk = 0;// must have more than 0 bulk property and bulk have valid data

            IValvariaCutDescription  bulkCut = null;// mass flash bulk

            if (Assay.FlashAssay.BulkTable.Cuts.Cuts != null && Assay.FlashAssay.BulkTable.Cuts.Cuts.Count() > 0)
                bulkCut = Assay.FlashAssay.BulkTable.Cuts.Cuts.First();


            if (bulkCut != null)
            {
                foreach (IValvariaPropertyInstance propin in Assay.FlashAssay.BulkTable.Properties.PropertyInstances)
                {
                    if (Assay.FlashAssay.BulkTable[bulkCut, propin] == null)
                        continue;

                    // Unlike the distillation count, any type other than Empty counts here, not
                    // just Measured.
                    if (Assay.FlashAssay.BulkTable[bulkCut, propin].VType == ValvariaValueType.Empty)
                        continue;
                    
                    CountBulk++;
                    // The increment already makes CountBulk positive, so the loop stops at the
                    // first usable bulk value.
                    if (CountBulk > 0)
                        break;
                    
                }
            }
           
            if (CountBulk == 0 && CountCut == 0)
                return false;
           
            return true;
        }
        #region FlashAssayBackup
        /// <summary>
        /// Takes the snapshot that RestoreFlashData rolls back to. The first cut of each table is
        /// stored as a reference, then each table's instances and values are copied into the backup
        /// dictionaries. The cut fields are set before the Backup*Table calls, because those calls
        /// read them to decide whether to store values. When a table has no cut, its cut field is
        /// not reset here and keeps its earlier content.
        /// </summary>
        private void BackupFlashAssayData()
        {
            if (Assay.FlashAssay.BulkTable != null && Assay.FlashAssay.BulkTable.Cuts != null
            && Assay.FlashAssay.BulkTable.Cuts.Cuts != null && Assay.FlashAssay.BulkTable.Cuts.Cuts.Count() > 0)
                _backupFlashBulkTableCut = Assay.FlashAssay.BulkTable.Cuts.Cuts.First();

            BackupBulkTable();
            if (Assay.FlashAssay.DistillationTable != null && Assay.FlashAssay.DistillationTable.Cuts != null
            && Assay.FlashAssay.DistillationTable.Cuts.Cuts != null && Assay.FlashAssay.DistillationTable.Cuts.Cuts.Count() > 0)
                _backupFlashDistillationTableCut = Assay.FlashAssay.DistillationTable.Cuts.Cuts.First();
            BackupDistillationTable();
        }

        /// <summary>
        /// Values are saved in the instance's own unit, or in SI when it has none. Null stands for
        /// a missing or Empty value. With no bulk instances the backup is left empty.
        /// </summary>
        private void BackupBulkTable()
        {
            // The dictionary is cleared first, so a second backup replaces the first instead of
            // adding to it.
            _backupFlashBulkTableData.Clear();
            if (Assay.FlashAssay.BulkTable.Properties == null
            || Assay.FlashAssay.BulkTable.Properties.PropertyInstances == null
            || Assay.FlashAssay.BulkTable.Properties.PropertyInstances.Count() == 0)
                return;

            foreach (IValvariaPropertyInstance pi in Assay.FlashAssay.BulkTable.Properties.PropertyInstances)
            {
                // Each key is a new instance created by the case and filled from the table's
                // instance through CopyPropertyInstance; it is not the table's instance itself.
                IValvariaPropertyInstance tmp = Case.CreatePropertyInstance(pi.Property.Name);
                VALVARIAUtility.CopyPropertyInstance(UnitTable, pi, tmp);
                                                
                // With no cut there are no values to read, so each instance is kept with a null
                // value and only its properties are restored later.
                if (_backupFlashBulkTableCut == null)
                {
                    _backupFlashBulkTableData.Add(tmp, null);
                }
                else
                {
                    IValvariaPropertyValue pv = Assay.FlashAssay.BulkTable[_backupFlashBulkTableCut, pi];
                    double? dtemp = null;
                    if (pv != null && pv.VType != ValvariaValueType.Empty)
                    {
                        if (pi.UnitValue != null)
                            dtemp = pv.GetValueInUnits(pi.UnitValue);
                        else
                            dtemp = pv.ValueSI;
                    }

                    _backupFlashBulkTableData.Add(tmp, dtemp);
                }
            }
           

        }

        /// <summary>
        /// Takes the same snapshot as BackupBulkTable, for the distillation table. Values are
        /// stored in the instance's unit, or in SI when it has none; null marks a missing or Empty
        /// cell. Nothing is saved when there are no instances.
        /// </summary>
        private void BackupDistillationTable()
        {
            _backupFlashDistillationTableData.Clear();
            if (Assay.FlashAssay.DistillationTable.Properties == null
            || Assay.FlashAssay.DistillationTable.Properties.PropertyInstances == null
            || Assay.FlashAssay.DistillationTable.Properties.PropertyInstances.Count() == 0)
                return;

            foreach (IValvariaPropertyInstance pi in Assay.FlashAssay.DistillationTable.Properties.PropertyInstances)
            {
                IValvariaPropertyInstance tmp = Case.CreatePropertyInstance(pi.Property.Name);
                VALVARIAUtility.CopyPropertyInstance(UnitTable, pi, tmp);

                if (_backupFlashDistillationTableCut == null)
                {
                    _backupFlashDistillationTableData.Add(tmp, null);
                }
                else
                {
                    IValvariaPropertyValue pv = Assay.FlashAssay.DistillationTable[_backupFlashDistillationTableCut, pi];
                    double? dtemp = null;
                    if (pv != null && pv.VType != ValvariaValueType.Empty)
                    {
                        if (pi.UnitValue != null)
                            dtemp = pv.GetValueInUnits(pi.UnitValue);
                        else
                            dtemp = pv.ValueSI;
                    }
                    _backupFlashDistillationTableData.Add(tmp, dtemp);
                }
            }
           
        }

        /// <summary>
        /// Rolls both tables back to the last backup. Each part returns at once unless its own
        /// changed flag is set, so an unedited table is left as it is.
        /// </summary>
        public void RestoreFlashData()
        {
            RestoreBulkTable();
            RestoreDistillationTable();
        }

        /// <summary>
        /// Rebuilds the bulk table from the snapshot. The first cut and every property instance are
        /// removed. A new cut is made with the saved name and temperature range, and one new
        /// instance per backup key is given its saved value.
        /// </summary>
        private void RestoreBulkTable()
        {
            if (_BulkTableChanged == false)
                return;
           
            //remove the flash data in the bulk table window
            if (Assay.FlashAssay.BulkTable.Cuts != null && Assay.FlashAssay.BulkTable.Cuts.Cuts != null
               && Assay.FlashAssay.BulkTable.Cuts.Cuts.Count() > 0)
                Assay.FlashAssay.BulkTable.Cuts.RemoveCut(Assay.FlashAssay.BulkTable.Cuts.Cuts.First());

            if (Assay.FlashAssay.BulkTable.Properties != null
               && Assay.FlashAssay.BulkTable.Properties.PropertyInstances != null
               && Assay.FlashAssay.BulkTable.Properties.PropertyInstances.Count() > 0)
            {
                List<IValvariaPropertyInstance> piRemoveList=new List<IValvariaPropertyInstance>();

                // Instances are copied to a list before removal, so the collection being
                // enumerated is not changed during the loop.
                foreach (IValvariaPropertyInstance pi in Assay.FlashAssay.BulkTable.Properties.PropertyInstances)
                    piRemoveList.Add(pi);

                foreach (IValvariaPropertyInstance pi in piRemoveList)
                    Assay.FlashAssay.BulkTable.Properties.RemovePropertyInstance(pi);
            }

            //recognize the data in the bulk table
            IValvariaCutDescription bulkcut = null;
            if (_backupFlashBulkTableCut != null)
            {
                bulkcut = Assay.FlashAssay.BulkTable.Cuts.CreateCut();
                bulkcut.Name = _backupFlashBulkTableCut.Name;
                // The new cut takes its name and temperature bounds from the cut object stored at
                // backup time. That object was removed from the table above but can still be read
                // here.
                bulkcut.LowerTemperature.SetValueInUnits(_backupFlashBulkTableCut.LowerTemperature.ValueInCurrentUnits, _backupFlashBulkTableCut.TemperatureUnit);
                bulkcut.UpperTemperature.SetValueInUnits(_backupFlashBulkTableCut.UpperTemperature.ValueInCurrentUnits, _backupFlashBulkTableCut.TemperatureUnit);
            }

            foreach (IValvariaPropertyInstance pi in _backupFlashBulkTableData.Keys)
            {
                IValvariaPropertyInstance tmp = Assay.FlashAssay.BulkTable.Properties.CreatePropertyInstance(pi.Property.Name);
                VALVARIAUtility.CopyPropertyInstance(UnitTable, pi, tmp);
                

                // When no cut was saved, the instances are rebuilt without any values.
                if (bulkcut != null)
                {
                    IValvariaPropertyValue pv = Assay.FlashAssay.BulkTable.CreateAt(bulkcut, tmp);
                    // A saved value is written in the saved instance's unit, or as SI when it has
                    // none, mirroring how BackupBulkTable read it. A null saved value sets the
                    // cell made by CreateAt back to null.
                    if (_backupFlashBulkTableData[pi].HasValue)
                    {
                        if (pi.UnitValue != null)
                        {
                            pv.SetValueInUnits(_backupFlashBulkTableData[pi].Value, pi.UnitValue);
                        }
                        else
                        {
                            pv.ValueSI = _backupFlashBulkTableData[pi].Value;
                        }
                    }
                    else
                    {                        
                        Assay.FlashAssay.BulkTable[bulkcut, tmp] = null;                        
                    }
                }
            }
           
            // The flag is cleared so that a second RestoreFlashData without new edits leaves the
            // table alone.
            _BulkTableChanged = false;

        }

        /// <summary>
        /// Performs the same rebuild as RestoreBulkTable, for the distillation table. It is guarded
        /// by _DistillationTableChanged, which RemoveDistillationYield sets, and it ends by
        /// clearing that flag.
        /// </summary>
        private void RestoreDistillationTable()
        {
            if (_DistillationTableChanged == false)
                return;
            if (Assay.FlashAssay.DistillationTable.Cuts != null && Assay.FlashAssay.DistillationTable.Cuts.Cuts != null
               && Assay.FlashAssay.DistillationTable.Cuts.Cuts.Count() > 0)
                Assay.FlashAssay.DistillationTable.Cuts.RemoveCut(Assay.FlashAssay.DistillationTable.Cuts.Cuts.First());

            if (Assay.FlashAssay.DistillationTable.Properties != null
               && Assay.FlashAssay.DistillationTable.Properties.PropertyInstances != null
               && Assay.FlashAssay.DistillationTable.Properties.PropertyInstances.Count() > 0)
            {
                List<IValvariaPropertyInstance> piRemoveList = new List<IValvariaPropertyInstance>();

                foreach (IValvariaPropertyInstance pi in Assay.FlashAssay.DistillationTable.Properties.PropertyInstances)
                    piRemoveList.Add(pi);

                foreach (IValvariaPropertyInstance pi in piRemoveList)
                    Assay.FlashAssay.DistillationTable.Properties.RemovePropertyInstance(pi);
            }


            IValvariaCutDescription distilcut = null;
            if (_backupFlashDistillationTableCut != null)
            {
                distilcut = Assay.FlashAssay.DistillationTable.Cuts.CreateCut();
                distilcut.Name = _backupFlashDistillationTableCut.Name;
                distilcut.LowerTemperature.SetValueInUnits(_backupFlashDistillationTableCut.LowerTemperature.ValueInCurrentUnits, _backupFlashDistillationTableCut.TemperatureUnit);
                distilcut.UpperTemperature.SetValueInUnits(_backupFlashDistillationTableCut.UpperTemperature.ValueInCurrentUnits, _backupFlashDistillationTableCut.TemperatureUnit);
            }

            foreach (IValvariaPropertyInstance pi in _backupFlashDistillationTableData.Keys)
            {
                IValvariaPropertyInstance tmp = Assay.FlashAssay.DistillationTable.Properties.CreatePropertyInstance(pi.Property.Name);
                VALVARIAUtility.CopyPropertyInstance(UnitTable, pi, tmp);


                if (distilcut != null)
                {
                    IValvariaPropertyValue pv = Assay.FlashAssay.DistillationTable.CreateAt(distilcut, tmp);
                    // Saved values go back in the same unit they were read in; a null saved value
                    // leaves the cell null.
                    if (_backupFlashDistillationTableData[pi].HasValue)
                    {
                        if (pi.UnitValue != null)
                        {
                            pv.SetValueInUnits(_backupFlashDistillationTableData[pi].Value, pi.UnitValue);
                        }
                        else
                        {
                            pv.ValueSI = _backupFlashDistillationTableData[pi].Value;
                        }
                    }
                    else
                    {
                        Assay.FlashAssay.DistillationTable[distilcut, tmp] = null;
                    }
                }
            }
            

            _DistillationTableChanged = false;
        }

        #endregion
        #region INotifyPropertyChanged
        /// <summary>
        /// Raised through OnPropertyChanged with the property's name; nothing is raised when no
        /// handler is attached.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(property));
        }

        #endregion
    }
}
