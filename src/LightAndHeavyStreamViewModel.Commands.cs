/*
 * Routes string-named commands from the grid and its host to handlers and keeps dragged
 * light-stream and heavy-stream cut columns inside their own column bands. It also checks
 * heavy-stream cuts for duplicate temperature ranges and builds the component composition rows for
 * light-stream cuts. Column order is shared state: each tagged column stores its display index in
 * its tag's CustomizedObject. BuildDataByCuts matches or creates cuts, settles
 * DefaultComponentBasis, and then fills each cut's LightBasis through the basis helpers. After
 * that it appends a header row, a basis row, component rows and a blank row to RawData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.GridControls;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// View-Model functions for light and heavy streams
    /// </summary>
    public partial class LightAndHeavyStreamViewModel : VALVARIABasicViewModel, IValvariaPlotData, IItemFilter
    {
        #region IValvariaPlotData implementation

        /// <summary>
        /// Implement generic interface, can inherited by derived class if needed
        /// </summary>
        /// <param name="commandname"></param>
        /// <param name="args"></param>
        public override void RunCommand(string commandname, object args)
        {

            // Query commands write their answer into the Result of a VALVARIACommandGeneralResult
            // argument. If the argument or its Parameter has the wrong type, the case does nothing
            // and Result keeps whatever the caller put there. Command names not listed here are
            // ignored.
            switch (commandname)
            {
                // Property selection belongs to the parent view-model, so this case only forwards
                // the request and does nothing when there is no parent.
                case "SelectProperty":
                    if (Parent == null)
                        return;
                    Parent.RunCommand("SelectProperty", args);
                    return;

                case "ClearSelectProperty":
                    if (Parent != null)
                        Parent.RunCommand("ClearSelectProperty", args);
                    return;

                // HasCut is accepted but does nothing in this class.
                case "HasCut":
                    return;

                case "DistillationSyncCut":
                    DistillationSyncCut();
                    break;

                case "GetComponentList":
                    if (args is VALVARIACommandGeneralResult r1)
                    {
                        r1.Result = base.GetComponentList();
                    }
                    break;

                case "GetCase":
                    if (args is VALVARIACommandGeneralResult r2)
                    {
                        r2.Result = Case;
                    }
                    break;

                case "GetPropFilter":
                    if (args is VALVARIACommandGeneralResult r3)
                    {
                        r3.Result = PropFilter;
                    }
                    break;

                case "GetDispContext":
                    if (args is VALVARIACommandGeneralResult r4)
                    {
                        r4.Result = DispContext;
                    }
                    break;

                case "AvailableProperties":
                    if (args is VALVARIACommandGeneralResult r5)
                    {
                        r5.Result = GetAvailableProperties();
                    }
                    break;

                case "GetPropertyGroup":
                    if (args is VALVARIACommandGeneralResult r7)
                    {
                        r7.Result = GetPropertyGroup();
                    }
                    break;

                // Result is set only when the parameter is a VALVARIADataTag. Any other parameter
                // leaves the caller's default in Result.
                case "IsDuplicateProperty":
                    if (args is VALVARIACommandGeneralResult r8 && r8.Parameter is VALVARIADataTag)
                    {
                        r8.Result = IsDuplicateProperty(r8.Parameter as VALVARIADataTag);
                    }
                    break;

                case "UpdateCutData":
                    if (args is IValvariaCutDescription cd)
                    {
                        UpdateCutData(cd);
                    }
                    break;

                case "GetLUTempUnit":
                    if (args is VALVARIACommandGeneralResult r10)
                    {
                        r10.Result = GetLUTempUnit();
                    }
                    break;

                case "GetTemperatureProperty":
                    if (args is VALVARIACommandGeneralResult r11)
                    {
                        r11.Result = GetTemperatureProperty();
                    }
                    break;

                case "UpdateLUTempUnit":
                    if (args is VALVARIACommandGeneralResult r12 && r12.Parameter is IValvariaUnitValue)
                    {
                        UpdateLUTempUnit(r12.Parameter as IValvariaUnitValue);
                    }
                    break;

                case "InsertBlankRow":
                    if (args is VALVARIACommandGeneralResult r14 && r14.Parameter is string)
                    {
                        InsertBlankRow(r14.Parameter as string);
                    }
                    break;
                // At least one yield property must stay. A Yields-group property is refused, with
                // a message, when it is the only Yields instance in the light-stream table and a
                // property of the same name exists there. For example, with only CutYieldByWt
                // present, removing it shows the message and returns. With CutYieldByWt and
                // CutYieldByVol present, the removal goes ahead.
                case "RemoveProperty":
                    if (args is VALVARIACommandGeneralResult r15 && r15.Parameter is IValvariaPropertyInstance)
                    {
                        var prop = r15.Parameter as IValvariaPropertyInstance;
                        if (string.Equals(prop.Property.GroupName, "Yields"))
                        {
                            var yields = LightStreamTable.Properties.PropertyInstances.Where(ele => string.Equals(ele.Property.GroupName, prop.Property.GroupName));
                            var existedyield = LightStreamTable.Properties.PropertyInstances.FirstOrDefault(ele => string.Equals(ele.Property.Name, prop.Property.Name));
                            if (existedyield != null && yields.Count() == 1)
                            {
                                VALVARIAMessageService.HandleMessage(VALVARIABasicScreensResource.MessageRemoveYieldProperty);
                                return;
                            }
                        }

                        RemoveProperty(prop);
                    }

                    break;
                case "AddNewCut":
                    if (args is VALVARIACommandGeneralResult r18 && r18.Parameter is string)
                    {
                        AddNewCut(r18.Parameter as string);
                    }
                    break;
                case "RemoveCut":
                    if (args is IValvariaCutDescription r19)
                    {
                        RemoveCut(r19);
                    }
                    break;
                // Positional parameters are the data tag, the lower temperature text and the upper
                // temperature text, in that order. The answer is appended to Results rather than
                // assigned. If fewer than three parameters are given, nothing is added.
                case "HasDuplicatedCut":
                    if (args is VALVARIACommandComplexResult r20 && r20.Parameters.Count >= 3)
                    {
                        var tag = r20.Parameters[0] as VALVARIADataTag;
                        var lt = r20.Parameters[1] as string;
                        var ut = r20.Parameters[2] as string;
                        r20.Results.Add(HasDuplicatedCut(tag, lt, ut));
                    }
                    break;
                // The dictionary object passed in becomes the setting itself, so later changes the
                // caller makes to that dictionary are visible here.
                case "SetColumnWidthSetting":
                    if (args is VALVARIACommandGeneralResult r21 && r21.Parameter is Dictionary<int, double>)
                    {
                        ColumnWidthSetting = r21.Parameter as Dictionary<int, double>;
                    }
                    break;
                // The argument is cast with as, so an argument of any other type reaches
                // RemoveComponent as null.
                case "RemoveComponent":
                    RemoveComponent(args as IValvariaPropertyInstance);
                    break;
                case "RemoveDistillationYield":
                    if (args is VALVARIACommandGeneralResult r26 && r26.Parameter is string)
                    {
                        RemoveDistillationYield(r26.Parameter as string);
                    }
                    break;
                case "IsDuplicateComponent":
                    if (args is VALVARIACommandGeneralResult r28 && r28.Parameter is VALVARIADataRecord)
                    {
                        r28.Result = IsDuplicateComponent(r28.Parameter as VALVARIADataRecord);
                    }
                    break;

                case "GetGroupByComponentName":
                    if (args is VALVARIACommandGeneralResult r30 && r30.Parameter is string)
                    {
                        r30.Result = GetGroupByComponentName(r30.Parameter.ToString());
                    }
                    break;

                case "GetComponent":
                    if (args is VALVARIACommandGeneralResult r32 && r32.Parameter is string)
                    {
                        r32.Result = GetComponent(r32.Parameter.ToString());
                    }
                    break;

                // Only a boxed true turns pasting on. Null, false or any non-bool argument sets
                // IsPasting to false.
                case "SetPasteStatus":
                    var paste = args as bool?;
                    IsPasting = paste.HasValue && paste.Value;
                    break;

                // This case can only set Result to true, when the parameter's string form is a key
                // of _AddedDistYieldDic. It never writes false, so the caller's initial Result is
                // the answer for unknown names.
                case "IsDuplicateDistillationProperty":
                    var res = args as VALVARIACommandGeneralResult;
                    if (res != null && res.Parameter != null)
                    {
                        if (_AddedDistYieldDic.ContainsKey(res.Parameter.ToString())) res.Result = true;
                    }
                    break;

                // The argument is the number of rows to add, and each row is appended to RawData.
                // Each row gets one null cell per displayed cut after its own first column, so it
                // lines up with the cut columns. A count of zero or less adds nothing, and a
                // non-int argument is ignored.
                case "InsertComponentBlankRow":
                    int? inscount = args as int?;
                    if (inscount.HasValue)
                    {
                        for (int i = 0; i < inscount; i++)
                        {
                            VALVARIADataRecord blankcomponentrow = GenerateComponentBlankRow();
                            var allcut = GetAllDisplayCut();
                            for (int j = 0; j < allcut.Count; j++) blankcomponentrow.DataColumns.Add(null);
                            this.RawData.DataRecords.Add(blankcomponentrow);
                        }
                    }
                    break;
                case "OnColumnDragCompleted":

                    var dataColumn = args as DataColumn;
                    if (null != dataColumn)
                    {
                        OnColumnDragCompleted(dataColumn);
                    }

                    break;
            }
        }
        #endregion

        #region DataColumn Position

        /// <summary>
        /// Only columns whose tag carries both a cut description and a stored index are checked. A
        /// light cut dropped outside the light band, or a heavy cut dropped outside the heavy band,
        /// goes back to its stored index. Any accepted drop re-records the indices of every tagged
        /// column, because the drop can shift its neighbours. For example, with 3 light cuts and 8
        /// columns, light cuts may sit at 1 to 3 and heavy cuts at 4 to 6.
        /// </summary>
        private void OnColumnDragCompleted(DataColumn column)
        {
            var tag = VALVARIAGridCellHelp.GetTagFromColumn(column);
            if((tag != null) && (tag.CutDescription != null) && (tag.CustomizedObject != null))
            {
                if (IsLightStream(tag.CutDescription))
                {
                    if (IsInLightStreamColumnsRange(column.DisplayIndex))
                    {
                        UpdateColumnDisplayIndexInTag();
                    }
                    else
                    {
                        RestoreColumnDisplayIndex(column);
                    }
                }
                else
                {
                    if (IsInHeavyStreamColumnsRange(column.DisplayIndex))
                    {
                        UpdateColumnDisplayIndexInTag();
                    }
                    else
                    {
                        RestoreColumnDisplayIndex(column);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the index stored in the tag by parsing the string form of CustomizedObject. It
        /// returns -1 when the tag or object is null or the text is not an integer, and callers use
        /// this as "no stored index".
        /// </summary>
        private int GetColumnDisplayIndexInTag(VALVARIADataTag tag)
        {
            if (int.TryParse(tag?.CustomizedObject?.ToString(), out var index))
            {
                return index;
            }

            return -1;

        }

        //为了记录每一列新的DisplayIndex，每次拖拽结束后需要更新Tag.CustomizedObject
        private void UpdateColumnDisplayIndexInTag()
        {
            // Only columns that already hold a non-negative stored index are updated. Columns with
            // no tag or no index, such as the label column, stay unrecorded.
            foreach (DataColumn column in this.Table.Columns)
            {
                var tag = VALVARIAGridCellHelp.GetTagFromColumn(column);
                if (GetColumnDisplayIndexInTag(tag) >= 0)
                {
                    tag.CustomizedObject = column.DisplayIndex;
                }
            }
        }

        //恢复列的DisplayIndex，从Tag.CustomizedObject中得到
        private void RestoreColumnDisplayIndex(DataColumn column)
        {
            // The stored index is applied only when it is greater than 0. A column whose stored
            // index is 0 or missing keeps the display index the drag gave it.
            var tag = VALVARIAGridCellHelp.GetTagFromColumn(column);
            if (GetColumnDisplayIndexInTag(tag) > 0)
            {
                column.DisplayIndex = GetColumnDisplayIndexInTag(tag);
            }
        }

        private int GetLightStreamCount()
        {
            // The width of the light band is the number of light-stream cuts in the light table,
            // as judged by IsLightStream.
            return LightStreamTable.Cuts.Cuts.Count(IsLightStream);
        }

        private bool IsInLightStreamColumnsRange(int displayIndex)
        {
            // Display index 0 is outside the light band, which runs from 1 to the light-cut count
            // inclusive.
            return displayIndex > 0 && displayIndex <= GetLightStreamCount();
        }

        private bool IsInHeavyStreamColumnsRange(int displayIndex)
        {
            // The heavy band starts right after the light band and stops before the last column,
            // so the final column belongs to neither band.
            return displayIndex > GetLightStreamCount() && displayIndex < this.Table.Columns.Count - 1;
        }
        #endregion
        /// <summary>
        /// Checks whether another heavy stream cut has the same lower and upper temperature
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="lt"></param>
        /// <param name="ut"></param>
        /// <returns></returns>
        public bool HasDuplicatedCut(VALVARIADataTag tag, string lt, string ut)
        {
            UnityContainer.Resolve<IValvariaPropertyList>().Find("Temperature");
            IValvariaUnitValue uv = null;
            // All cut temperatures are converted into one unit so they can be compared with the lt
            // and ut texts. That unit is the first heavy cut's temperature unit, or the case's
            // current temperature unit when that is null.
            if (this.HeavyStreamTable.Cuts[0].TemperatureUnit != null)
            {
                uv = this.HeavyStreamTable.Cuts[0].TemperatureUnit;
            }
            else
            {
                uv = this.Case.CurrentUnits.GetUnitValueForDimension("Temperature");
            }

            // The cut being edited is skipped by matching uuid. A duplicate needs both the lower
            // and the upper temperature to match the same other cut. Each bound is passed to
            // EqualsCutTemp both as a number and as its special-value text.
            foreach (var c in this.HeavyStreamTable.Cuts.Cuts)
            {
                if (tag.CutDescription.uuid.Equals(c.uuid))
                    continue;
                var value = c.LowerTemperature.GetValueInUnits(uv);
                var svalue = VALVARIAUtility.ConvertSpecialValueToString(value);
                var value2 = c.UpperTemperature.GetValueInUnits(uv);
                var svalue2 = VALVARIAUtility.ConvertSpecialValueToString(value2);
                var equalslt = VALVARIAUtility.EqualsCutTemp(lt, value, svalue);
                var equalsut = VALVARIAUtility.EqualsCutTemp(ut, value2, svalue2);
                if (equalslt && equalsut)
                    return true;

            }
            return false;
        }

        /// <summary>
        /// Filled at most once, by InitializeDefaultComponentBasis. GetDefaultComponentBasis uses
        /// it as the fallback when neither the cut values nor the input table decide the basis.
        /// </summary>
        protected string DefaultComponentBasis { get; set; }

        public IValvariaComponentList ComponentList => _container.Resolve<IValvariaComponentList>();

        /// <summary>
        /// Runs only while DefaultComponentBasis is empty, so the first call fixes the value for
        /// later builds. The mass text is the default, and it switches to the volume text if any
        /// light-stream property is named CutYieldByVol.
        /// </summary>
        private void InitializeDefaultComponentBasis()
        {
            if (string.IsNullOrEmpty(DefaultComponentBasis))
            {
                DefaultComponentBasis = VALVARIABasicScreensResource.TextMassBasis;
                if (this.LightStreamTable != null && this.LightStreamTable.Properties != null)
                {
                    bool countByVol = false;
                    foreach (var c in this.LightStreamTable.Properties.PropertyInstances)
                    {
                        if (c.Property.Name.Equals("CutYieldByVol"))
                        {
                            countByVol = true;
                            break;
                        }
                    }
                    if (countByVol)
                    {
                        DefaultComponentBasis = VALVARIABasicScreensResource.TextVolumeBasis;
                    }

                }
            }
        }

        /// <summary>
        /// For each valid cut, reuses the light-stream cut with the same name or creates one that
        /// copies the name, stream type, class and temperature unit. The result follows the order
        /// of validcuts, and every row built below has one cell per entry. The rows are appended to
        /// RawData, which is not cleared first.
        /// </summary>
        public void BuildDataByCuts(List<IValvariaCutDescription> validcuts)
        {
            var currentlightstreamcuts = new List<IValvariaCutDescription>();
            //将原油截取断点转换成馏分切割断点
            foreach (var cut in validcuts)
            {
                var matchcut = LightStreamTable.Cuts.Cuts.FirstOrDefault(c => string.Equals(c.Name, cut.Name));

                if(matchcut != null)
                    currentlightstreamcuts.Add(matchcut);               
                else
                {
                    var newcut = LightStreamTable.Cuts.CreateCut();
                    newcut.Name = cut.Name;
                    newcut.StreamType = cut.StreamType;
                    newcut.Class = cut.Class;
                    newcut.TemperatureUnit = cut.TemperatureUnit;
                    currentlightstreamcuts.Add(newcut);
                }
            }

            // This call must come before ResetBasis, which reads DefaultComponentBasis through
            // GetDefaultComponentBasis.
            InitializeDefaultComponentBasis();
            // Each cut's LightBasis must be settled before InitMethodRow, because the basis row
            // shows those values.
            ResetBasis(currentlightstreamcuts);
            var componentNames = GetGCComponentsList();
            var map = new VALVARIAComponentMap(UnityContainer);
            
            
            var componentsHeaderRow = new VALVARIADataRecord();
            componentsHeaderRow.Tag = null;
            componentsHeaderRow.DataColumns.Add(VALVARIABasicScreensResource.TextComponents + ":");
            this.RawData.DataRecords.Add(componentsHeaderRow);

            var methods = InitMethodRow(currentlightstreamcuts);
            if (methods != null)
            {
                this.RawData.DataRecords.Add(methods);
                // The tag marks this record with the Basis data type. The components header row
                // keeps a null tag.
                methods.Tag = new VALVARIADataTag() { DataType = VALVARIADataColumnType.Basis };
            }
            InitComponentsRows(componentNames, map, currentlightstreamcuts, this.RawData);

            //add blank row
            var blankcomponentrow = GenerateComponentBlankRow();
            // The trailing blank row is padded with one null per cut, the same shape
            // InsertComponentBlankRow produces.
            for (int j = 0; j < currentlightstreamcuts.Count; j++) blankcomponentrow.DataColumns.Add(null);
            this.RawData.DataRecords.Add(blankcomponentrow);
        }

        /// <summary>
        /// Redefine cut data without reloading case
        /// </summary>
        /// <param name="cuts"></param>
        private void ResetBasis(List<IValvariaCutDescription> cuts)
        {
            // A cut with an empty LightBasis gets the lowercase key ("volume", "mass" or "mole")
            // for the display text returned by GetDefaultComponentBasis. If the result is still
            // none of the three keys, it is worked out from the cut's stored values.
            foreach (var cut in cuts)
            {
                if (string.IsNullOrEmpty(cut.LightBasis))
                {
                    var basis = GetDefaultComponentBasis(cut);
                    if (string.Equals(basis, VALVARIABasicScreensResource.TextVolumeBasis))
                    {
                        cut.LightBasis = "volume";
                    }
                    else if (string.Equals(basis, VALVARIABasicScreensResource.TextMassBasis))
                    {
                        cut.LightBasis = "mass";
                    }
                    else if (string.Equals(basis, VALVARIABasicScreensResource.TextMoleBasis))
                    {
                        cut.LightBasis = "mole";
                    }
                }

                if (!string.Equals(cut.LightBasis, "mole") &&
                     !string.Equals(cut.LightBasis, "mass") &&
                     !string.Equals(cut.LightBasis, "volume"))
                {

                    //预处理，如果存在Mass Fraction，将basis设置为Mass
                    var vv = LightStreamTable.ValuesForCut(cut);
                    // There is no break, so the last value decides. For example, values described
                    // as "MassComposition" and then "Density" leave "volume", because "Density"
                    // holds neither Mole nor Mass. A cut with no values keeps its previous
                    // LightBasis.
                    foreach (var v in vv)
                    {
                        if (v.Key.Description.Contains("Mole"))//Composition
                        {
                            cut.LightBasis = "mole";
                        }
                        else if (v.Key.Description.Contains("Mass"))//Composition
                        {
                            cut.LightBasis = "mass";
                        }
                        else
                        {
                            cut.LightBasis = "volume";
                        }

                    }
                }

            }

        }

        /// <summary>
        /// Returns one of the resource display texts, not the lowercase keys that ResetBasis
        /// stores. For example, a cut with no composition values in a table holding only
        /// CutYieldByVol gives the volume text. With both yield properties present, the input table
        /// gives empty text, so DefaultComponentBasis is used.
        /// </summary>
        public string GetDefaultComponentBasis(IValvariaCutDescription cut)
        {
            //default weight basis
            string basis = VALVARIABasicScreensResource.TextMassBasis;
            if (!string.IsNullOrEmpty(DefaultComponentBasis))
                basis = DefaultComponentBasis;
            // Precedence is cut values, then input table, then DefaultComponentBasis, then mass.
            // Once the cut has no composition value, the input-table result is taken unless it
            // is empty. The earlier fallback also survives if a call throws, for example when
            // there is no parent.
            try
            {
                var cutbasis = GetDefaultBasisByCutValue(cut);
                if (string.IsNullOrEmpty(cutbasis))
                    cutbasis = GetDefaultBasisByInputTable();
                if (!string.IsNullOrEmpty(cutbasis))
                    basis = cutbasis;
            }
            catch (Exception)
            {
            }
            return basis;

        }

        /// <summary>
        /// Values whose key description names none of the three composition kinds are skipped. The
        /// first matching value decides the basis, checking Mass, then Volume, then Mole. The
        /// result is empty text when the cut has no values or none of them match.
        /// </summary>
        public string GetDefaultBasisByCutValue(IValvariaCutDescription cut)
        {
            var basis = string.Empty;
            var cutdata = LightStreamTable.ValuesForCut(cut);
            if (cutdata.Count() > 0)
            {
                foreach (var v in cutdata)
                {
                    if (!v.Key.Description.Contains("MassComposition") &&
                        !v.Key.Description.Contains("VolumeComposition") && !v.Key.Description.Contains("MoleComposition"))
                        continue;
                    if (v.Key.Description.Contains("MassComposition"))
                        basis = VALVARIABasicScreensResource.TextMassBasis;
                    else if (v.Key.Description.Contains("VolumeComposition"))
                        basis = VALVARIABasicScreensResource.TextVolumeBasis;
                    else if (v.Key.Description.Contains("MoleComposition"))
                        basis = VALVARIABasicScreensResource.TextMoleBasis;
                    return basis;
                }
            }
            return basis;

        }

        /// <summary>
        /// Empty text means the input table does not decide. That happens when the parent's data
        /// object is not an IValvariaAssay, when the assay is of the Interconvert type, or when
        /// both or neither of CutYieldByWt and CutYieldByVol are present. Only one yield property
        /// alone picks its basis.
        /// </summary>
        public string GetDefaultBasisByInputTable()
        {
            string basis = string.Empty;
            var assay = this.Parent.GetDataObject() as IValvariaAssay;
            if (assay == null)
                return basis;

            if (assay.AssayType == ValvariaAssayType.Interconvert) return string.Empty;//内插也不做转换
            var haswt = false;
            var hasvol = false;
            foreach (var temp in this.LightStreamTable.Properties.PropertyInstances)
            {
                if (temp.Property.Name.Equals("CutYieldByVol")) hasvol = true;
                if (temp.Property.Name.Equals("CutYieldByWt")) haswt = true;
                if (hasvol && haswt) break;
            }
            if (!haswt & hasvol)
            {
                basis = VALVARIABasicScreensResource.TextVolumeBasis;
            }
            else if (haswt && !hasvol)
            {
                basis = VALVARIABasicScreensResource.TextMassBasis;
            }
            return basis;
        }
        /// <summary>
        /// Get Component list from the same streams
        /// It actually define what components and basis in GC Table
        /// </summary>
        /// <returns></returns>
        private List<string> GetGCComponentsList()
        {
            // Component names come from composition property instances whose parameter is not
            // empty. They are upper-cased with the invariant culture and deduplicated in
            // first-seen order. For example, "c1", "C1" and "nC4" give C1 and NC4, and this list
            // decides which component rows are built.
            var compNames = new List<string>();

            foreach (var v in LightStreamTable.Properties.PropertyInstances)
            {
                if (!v.Description.Contains("MassComposition") &&
                    !v.Description.Contains("VolumeComposition") && !v.Description.Contains("MoleComposition"))
                    continue;
                if (v.Parameter.VType == ValvariaValueType.Empty)
                {
                    continue;
                }
                var name = v.Parameter.StringValue.ToUpperInvariant();
                if (!string.IsNullOrEmpty(name) && !compNames.Contains(name))
                {
                    compNames.Add(name);
                }
            }
            return compNames;
        }
        /// <summary>
        /// Insert methods row, which used to show composition basis and unit
        /// </summary>
        /// <param name="cuts"></param>
        /// <returns></returns>
        private VALVARIADataRecord InitMethodRow(List<IValvariaCutDescription> cuts)
        {
            // The first cell reads "Basis (unit)". The unit is the first light-stream property's
            // unit when it has one, else the case's current Percent unit. One cell follows per cut
            // in list order, showing the display text of that cut's LightBasis, so the row lines
            // up with the cut columns.
            VALVARIADataRecord r = new VALVARIADataRecord();
            r.Tag = null;

            var unit = this.Case.CurrentUnits.GetUnitValueForDimension("Percent").Name;
            if (this.LightStreamTable.Properties != null && this.LightStreamTable.Properties.PropertyInstances != null && this.LightStreamTable.Properties.PropertyInstances.Count() > 0)
            {
                if (this.LightStreamTable.Properties.PropertyInstances.First().UnitValue != null)
                {
                    unit = this.LightStreamTable.Properties.PropertyInstances.First().UnitValue.Name;
                }
            }

            r.DataColumns.Add(VALVARIABasicScreensResource.TextBasis + " (" + unit + ")");
            foreach (var c in cuts)
            {
                r.DataColumns.Add(Basis.BasisToDisplayText(c.LightBasis));
            }
            return r;
        }
    }
}
