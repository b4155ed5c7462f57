/*
 * Wraps assay molecular-distribution rows and regression-data rows as grid cell objects that raise
 * property-change notifications. Most properties read and write straight through to the wrapped
 * assay object. Along the way they translate class names and distribution function codes to and
 * from display strings, and they raise a change event only when a written value differs. Nested
 * parameter objects are created lazily from the wrapped row, and their own change events are
 * re-raised under the parent property's name so the grid refreshes the owning cell. Average carbon
 * number, boiling point and density are held locally and filled by InitializeExtraProperties from
 * the assay, which needs UnitSet set first. Decorator and title subclasses override these
 * properties to give blank values or a plain class label for rows that are not data rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Base for every cell-value class here; subclasses call OnPropertyChanged after writing a
    /// value so bound grid cells refresh.
    /// </summary>
    public class MCCellValueBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string PropName)
        {
            // With no subscribers the event field is null, so raising is skipped rather than
            // throwing.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(PropName));
            }
        }
    }

    // Molecular Distribution data for each row in the grid
    public class MCMolDistCellValue : MCCellValueBase
    {
        /// <summary>
        /// Parameter object shown in the class column; while it is assigned, its own change events
        /// are relayed as ClassObject changes.
        /// </summary>
        private MCParamBaseCellValue _ClassObject;
        #region Fields
        /// <summary>
        /// Cached wrapper for MolDist.Parameter1, created on first read by the Parameter1 getter
        /// and cleared when the function type has no first parameter.
        /// </summary>
        private MCParamBaseCellValue _Parameter1 = null;
        /// <summary>
        /// Cached wrapper for MolDist.Parameter2; the Parameter2 getter keeps it only for Gamma
        /// rows.
        /// </summary>
        private MCParamBaseCellValue _Parameter2 = null;
        /// <summary>
        /// The averages are held here, not in MolDist; InitializeExtraProperties fills them from
        /// the assay's per-class average property list.
        /// </summary>
        private double? _avgCN = null;
        private double? _avgCBP = null;
        private double? _avgDensity = null;
        #endregion
        /// <summary>
        /// molDist may be null, as the title row passes null; most pass-through properties then
        /// read null and ignore writes.
        /// </summary>
        public MCMolDistCellValue(IValvariaAssayMCMolDist molDist)
        {
            MolDist = molDist;
        }

        public IValvariaAssayMCMolDist MolDist { get; set; }
        /// <summary>
        /// Must be set before InitializeExtraProperties, which returns early without it and takes
        /// its temperature and standard density units from it.
        /// </summary>
        public IValvariaUnitSet UnitSet { get; set; }

        public virtual string DistributionName
        {
            get
            {
                return MolDist != null ? MolDist.DistributionName : null;
            }
            set
            {
                // Writes only when the name differs, so reassigning the same text raises no change
                // event.
                if (MolDist!= null && value != MolDist.DistributionName)
                {
                    MolDist.DistributionName = value;
                    OnPropertyChanged("DistributionName");
                }
            }
        }

        public virtual string BelongToClass
        {
            get
            {
                if (MolDist != null)
                {
                    // The wrapped row stores an internal class name; the grid shows its display
                    // string, and the setter maps back the other way.
                    return AFAMMCClassNameUtility.GetDisplayStringByClass(MolDist.BelongToClass);
                }
                return null;
            }
            set
            {
                // Compares against the current display string, so the value is mapped back to an
                // internal class name only on a real change.
                if (MolDist != null && value != BelongToClass)
                {
                    MolDist.BelongToClass = AFAMMCClassNameUtility.GetClassNameByDisplayString(value);
                    OnPropertyChanged("BelongToClass");
                }
            }
        }

        public virtual MCParamBaseCellValue ClassObject
        {
            get
            {
                return _ClassObject;
            }
            set
            {
                if (_ClassObject != value)
                {
                    // Unsubscribe the old object before replacing it so it no longer raises
                    // ClassObject changes on this row after being swapped out.
                    if (_ClassObject != null) _ClassObject.PropertyChanged -= _ClassObject_PropertyChanged;
                    _ClassObject = value;
                    if (value != null) _ClassObject.PropertyChanged += _ClassObject_PropertyChanged;
                    OnPropertyChanged("ClassObject");
                }
            }
        }

        /// <summary>
        /// Relays any property change inside the class object as a change of ClassObject itself, so
        /// bindings on that column re-read it.
        /// </summary>
        private void _ClassObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("ClassObject");
        }
        public virtual string StructureName
        {
            get
            {
                return MolDist != null ? MolDist.StructureName : null;
            }
            set
            {
                if (MolDist != null && value != MolDist.StructureName)
                {
                    MolDist.StructureName = value;
                    OnPropertyChanged("StructureName");
                }
            }
        }
        /// <summary>
        /// The segment structure and the three image slots are held only on this object and raise
        /// no change notification when set.
        /// </summary>
        public virtual string SegStructure { get; set; }
        public virtual object Param1Image { get; set; }
        public virtual object Param2Image { get; set; }
        public virtual object WeightImage { get; set; }
        public virtual string FunctionType
        {
            get
            {
                if (MolDist != null)
                {
                    // MolDist stores the function as an integer code; GetFunctionName turns it
                    // into the text shown in the grid.
                    return GetFunctionName(MolDist.FunctionType);
                }
                return null;
            }
            set
            {
                // Null is ignored; the new text is compared with the displayed name and converted
                // to a code by GetFunctionValue before it is stored.
                if (MolDist != null && value != null && value != FunctionType)
                {
                    MolDist.FunctionType = GetFunctionValue(value);
                    OnPropertyChanged("FunctionType");
                }
            }
        }

        /// <summary>
        /// Maps a display name to its enum code; any unlisted text gives -1.
        /// </summary>
        private int GetFunctionValue(string function)
        {
            switch (function)
            {
                case "Gamma": return (int)ValvariaMCDistributionFunctionType.Gamma;
                case "Uniform": return (int)ValvariaMCDistributionFunctionType.Uniform;
                case "Constant": return (int)ValvariaMCDistributionFunctionType.Constant;
                case "Aspen": return (int)ValvariaMCDistributionFunctionType.Aspen;
                default: return -1;
            }
        }

        /// <summary>
        /// Display direction of GetFunctionValue: Gamma, Uniform and Aspen get their names, while
        /// -1, Constant and any unlisted code show as an empty string.
        /// </summary>
        private string GetFunctionName(int iType)
        {
            switch (iType)
            {
                case -1:
                    return string.Empty;
                case (int)ValvariaMCDistributionFunctionType.Gamma:
                    return "Gamma";
                case (int)ValvariaMCDistributionFunctionType.Uniform:
                    return "Uniform";
                case (int)ValvariaMCDistributionFunctionType.Constant:
                    return string.Empty;
                case (int)ValvariaMCDistributionFunctionType.Aspen:
                    return "Aspen";
                default:
                    return string.Empty;
            }
        }

        // Get and set the function constant for the class
        public virtual double? MCConstant
        {
            get
            {
                if(MolDist != null)
                    return MolDist.MCConstant;
                return null;
            }
            set
            {
                // Clearing the cell (null) leaves the stored constant unchanged; only a differing
                // value is written and announced.
                if (MolDist != null && value.HasValue && value != MolDist.MCConstant)
                {
                    MolDist.MCConstant = value.Value;
                    OnPropertyChanged("MCConstant");
                }
            }
        }

        public virtual MCParamBaseCellValue Parameter1
        {
            get
            {
                // No first parameter is exposed when MolDist or its Parameter1 is missing or the
                // function type is Uniform or Aspen; the cache is dropped then, so a later type
                // change builds a fresh wrapper.
                if (MolDist == null || MolDist.Parameter1 == null || MolDist.FunctionType == (int)ValvariaMCDistributionFunctionType.Uniform || MolDist.FunctionType == (int)ValvariaMCDistributionFunctionType.Aspen)
                    _Parameter1 = null;
                else if (MolDist.Parameter1 != null)
                {
                    // Created once and reused on later reads, so listeners attached to it stay
                    // attached and its changes bubble up as Parameter1.
                    if (_Parameter1 == null)
                    {
                        _Parameter1 = new MCParamBaseCellValue(MolDist.Parameter1);
                        _Parameter1.PropertyChanged += _Parameter1_PropertyChanged;
                    }
                }

                return _Parameter1;
            }
            set
            {
                if (_Parameter1 != value)
                {
                    // Detach from the previous wrapper so only the current one relays changes.
                    if (_Parameter1 != null) _Parameter1.PropertyChanged -= _Parameter1_PropertyChanged;
                    _Parameter1 = value;
                    if (value != null) _Parameter1.PropertyChanged += _Parameter1_PropertyChanged;
                    OnPropertyChanged("Parameter1");
                }
            }
        }

        private void _Parameter1_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("Parameter1");
        }

        public virtual MCParamBaseCellValue Parameter2
        {
            get
            {
                // Only Gamma keeps a second parameter; any other type, or a missing Parameter2,
                // drops the cache. With MolDist null neither branch runs and the cached wrapper,
                // if any, is returned as is.
                if (MolDist != null && (MolDist.Parameter2 == null || MolDist.FunctionType != (int)ValvariaMCDistributionFunctionType.Gamma))
                {
                    _Parameter2 = null;
                }

                else if (MolDist != null && MolDist.Parameter2 != null)
                {
                    if (_Parameter2 == null)
                    {
                        // Built lazily and cached like Parameter1, with its change events relayed
                        // as Parameter2.
                        _Parameter2 = new MCParamBaseCellValue(MolDist.Parameter2);
                        _Parameter2.PropertyChanged += _Parameter2_PropertyChanged;
                    }
                }

                return _Parameter2;
            }
            set
            {
                if (_Parameter2 != value)
                {
                    if (_Parameter2 != null) _Parameter2.PropertyChanged -= _Parameter2_PropertyChanged;
                    _Parameter2 = value;
                    if (value != null) _Parameter2.PropertyChanged += _Parameter2_PropertyChanged;
                    OnPropertyChanged("Parameter2");
                }
            }
        }

        private void _Parameter2_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("Parameter2");
        }

        public virtual double? AvgCN
        {
            get
            {
                // The FEMPTY marker reads as 0.0 for carbon number, while AvgCBP and AvgDensity
                // turn it into null.
                if (_avgCN == VALVARIAPreDefineValue.FEMPTY)
                    _avgCN = 0.0;
                return _avgCN;
            }
            set
            {
                // object.Equals compares the nullables by value, so null against null counts as
                // equal and raises nothing; the marker is replaced before the event, so readers
                // see the replaced value.
                if (!object.Equals(_avgCN, value))
                {
                    _avgCN = value;
                    if (_avgCN == VALVARIAPreDefineValue.FEMPTY)
                        _avgCN = 0.0;
                    OnPropertyChanged("AvgCN");
                }
            }
        }

        public virtual double? AvgCBP
        {
            get
            {
                // Unlike AvgCN, the marker becomes null here, leaving the cell blank.
                if (_avgCBP == VALVARIAPreDefineValue.FEMPTY)
                    _avgCBP = null;
                return _avgCBP;
            }
            set
            {
                if (!object.Equals(_avgCBP, value))
                {
                    _avgCBP = value;
                    if (_avgCBP == VALVARIAPreDefineValue.FEMPTY)
                        _avgCBP = null;
                    OnPropertyChanged("AvgCBP");
                }
            }
        }

        public virtual double? AvgDensity
        {
            get
            {
                if (_avgDensity == VALVARIAPreDefineValue.FEMPTY)
                    _avgDensity = null;
                return _avgDensity;
            }
            set
            {
                if (!object.Equals(_avgDensity, value))
                {
                    _avgDensity = value;
                    // Replaced with null before the change is raised, so a bound cell reads a
                    // blank instead of the marker.
                    if (_avgDensity == VALVARIAPreDefineValue.FEMPTY)
                        _avgDensity = null;
                    OnPropertyChanged("AvgDensity");
                }
            }
        }

        /// <summary>
        /// Fills the three averages from assay.MolChar.DicAvgProperty, keyed by this row's internal
        /// class name; MolDist must be non-null because its class is read without a check.
        /// </summary>
        public void InitializeExtraProperties(IValvariaAssay assay)
        {
            // A missing assay, MolChar or UnitSet leaves the averages at their current values.
            if (assay == null || assay.MolChar == null || UnitSet == null) return;
            IValvariaUnitValue cpBoilPropUnit = UnitSet.GetUnitValueForDimension("Temperature");
            IValvariaUnitValue densityPropUnit = UnitSet.GetUnitValueForDimension("Standard Density");

            // No entry for this class clears all three averages.
            if (assay.MolChar.DicAvgProperty == null || !assay.MolChar.DicAvgProperty.ContainsKey(MolDist.BelongToClass))
            {
                AvgCN = null;
                AvgCBP = null;
                AvgDensity = null;
            }
            else
            {
                List<IValvariaPropertyValue> tmpPropValue = assay.MolChar.DicAvgProperty[MolDist.BelongToClass];
                if (tmpPropValue != null)
                {
                    // Positions are fixed: index 0 is carbon number, 1 boiling point, 2 density. A
                    // shorter list leaves the later averages untouched, and a null or non-REAL
                    // entry sets that average to null.
                    if (tmpPropValue.Count >= 1)
                        AvgCN = tmpPropValue[0] == null || tmpPropValue[0].VType != ValvariaValueType.REAL ? (double?)null : tmpPropValue[0].ValueSI;
                    // Boiling point is converted from SI into the unit set's Temperature unit for
                    // display.
                    if (tmpPropValue.Count >= 2)
                        AvgCBP = tmpPropValue[1] == null || tmpPropValue[1].VType != ValvariaValueType.REAL ? (double?)null : cpBoilPropUnit.ConvertSIToThis(tmpPropValue[1].ValueSI);
                    // Density is converted from SI into the unit set's Standard Density unit.
                    if (tmpPropValue.Count >= 3)
                        AvgDensity = tmpPropValue[2] == null || tmpPropValue[2].VType != ValvariaValueType.REAL ? (double?)null : densityPropUnit.ConvertSIToThis(tmpPropValue[2].ValueSI);
                }
            }
        }
    }

    // Molecular Distribution data for each row in the grid
    public class MCMolDistCellValueDecorator : MCMolDistCellValue
    {
        #region Constructors
        /// <summary>
        /// Wraps a decoration row in the grid: class and averages display blank, while the other
        /// pass-through properties still come from the base class.
        /// </summary>
        public MCMolDistCellValueDecorator(IValvariaAssayMCMolDist molDist)
            : base(molDist)
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// Belong to class is empty for decorate
        /// </summary>
        public override string BelongToClass
        {
            get
            {
                return string.Empty;
            }
            set
            {
                // Writes the value to MolDist as given, without the display-name mapping the base
                // setter applies; MolDist must be non-null here.
                if (value != MolDist.BelongToClass)
                {
                    MolDist.BelongToClass = value;
                    OnPropertyChanged("BelongToClass");
                }
            }
        }

        /// <summary>
        /// Average molecular carbon atom number, all these decorate values are null
        /// </summary>
        public override double? AvgCN
        {
            // Always null, and the setters discard any value, so InitializeExtraProperties has no
            // effect on this row.
            get
            {
                return null;
            }
            set { }
        }

        public override double? AvgCBP
        {
            get
            {
                return null;
            }
            set { }
        }

        /// <summary>
        /// Average standard density of this decorate
        /// </summary>
        public override double? AvgDensity
        {
            get
            {
                return null;
            }
            set { }
        }
        #endregion
    }

    /// <summary>
    /// The description of the title or bracket of the mol dist data
    /// </summary>
    public class MCMolDistCellValueTitle : MCMolDistCellValue
    {
        #region Constructors
        /// <summary>
        /// Passes null to the base, so MolDist is null and the inherited pass-through properties
        /// read null; the class name is kept as plain text in the overriding auto-property.
        /// </summary>
        public MCMolDistCellValueTitle(string classname) : base(null) { BelongToClass = classname; }
        #endregion

        #region Properties
        /// <summary>
        /// Auto-property: stores the text as given and raises no change notification, unlike the
        /// base version.
        /// </summary>
        public override string BelongToClass { get; set; }

        private bool? _isExpand;
        /// <summary>
        /// Get and set the value of IsExpand
        /// </summary>
        public bool? IsExpand
        {
            get { return _isExpand; }
            set
            {
                // Nullable, so null is a third state distinct from true and false; only a change
                // raises IsExpand.
                if (value != _isExpand)
                {
                    _isExpand = value;
                    OnPropertyChanged("IsExpand");
                }
            }
        }
        #endregion
    }

    public class MCRegDataCellValue : MCCellValueBase
    {
        #region Constructors
        /// <summary>
        /// mcRegData may be null; the properties then read null and ignore writes.
        /// </summary>
        public MCRegDataCellValue(IValvariaAssayMCRegData mcRegData)
        {
            MCRegData = mcRegData;
        }

        public IValvariaAssayMCRegData MCRegData { get; set; }
        #endregion

        #region Properties
        /// <summary>
        /// Get and set the name of regression data
        /// </summary>
        public virtual string MCRegDataName
        {
            get
            {
                if (MCRegData == null) return null;
                return MCRegData.MCRegDataName;
            }
            set
            {
                // A null name is ignored, and an equal name is not rewritten or announced.
                if (MCRegData != null && value != null && value != MCRegData.MCRegDataName)
                {
                    MCRegData.MCRegDataName = value;
                    OnPropertyChanged("MCRegDataName");
                }
            }
        }

        /// <summary>
        /// Get and set the standard deviation of regression data
        /// </summary>
        public virtual double? MCRegStdDev
        {
            get
            {
                if (MCRegData == null) return null;
                return MCRegData.MCRegStdDev;
            }
            set
            {
                // Clearing the cell (null) leaves the stored deviation unchanged.
                if (MCRegData != null && value.HasValue && value.Value != MCRegData.MCRegStdDev)
                {
                    MCRegData.MCRegStdDev = value.Value;
                    OnPropertyChanged("MCRegStdDev");
                }
            }
        }
        #endregion
    }
}
