/*
 * Plain info objects describe an assay cuts table before it is built in the Valvaria model: cut
 * descriptions, property instances, and a grid of optional values between them. The grid class
 * keeps its cut list, property list and value dictionary in step, so every listed cut has a slot
 * for every listed property, and adds and removes update all three together. Each info type also
 * carries a link to the model object made from it; other code sets that link and later uses it to
 * place values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Lookups use the info classes' default equality. Neither class overrides Equals, so that is
    /// reference equality, and two infos with identical names are distinct rows or columns.
    /// </summary>
    public class VALVARIAPropertiesForCutsTableInfo
    {
        public IEnumerable<VALVARIACutDescInfo> CutInfos { get { return _cutInfos; } }
        public IEnumerable<VALVARIAPropInsInfo> PropertyInfos { get { return _propertyInfos; } }
        /// <summary>
        /// Returns null both for a cell that was never set and for a cut or property that is not in
        /// the grid. Example: after adding cut A and property P, [A, P] is null until
        /// SetCutPropValue(A, P, 1.5) makes it 1.5.
        /// </summary>
        public double? this[VALVARIACutDescInfo cutInfo, VALVARIAPropInsInfo propInfo]
        { 
            get   
            {
                if (_cutPropertyValues.ContainsKey(cutInfo) && _cutPropertyValues[cutInfo].ContainsKey(propInfo))
                {
                    return _cutPropertyValues[cutInfo][propInfo];
                }
                return null;
            } 
        }

        List<VALVARIACutDescInfo> _cutInfos = new List<VALVARIACutDescInfo>();
        List<VALVARIAPropInsInfo> _propertyInfos = new List<VALVARIAPropInsInfo>();
        Dictionary<VALVARIACutDescInfo, Dictionary<VALVARIAPropInsInfo, double?>> _cutPropertyValues = new Dictionary<VALVARIACutDescInfo, Dictionary<VALVARIAPropInsInfo, double?>>();

        /// <summary>
        /// A cut already in the list is ignored, so its existing row of values is kept.
        /// </summary>
        public void AddCutDescInfo(VALVARIACutDescInfo cutInfo)
        {
            if (!_cutInfos.Contains(cutInfo))
            {
                _cutInfos.Add(cutInfo);
                UpdateCutPropertyValuesOnAdd(cutInfo);
            }
        }

        public void AddPropInsInfo(VALVARIAPropInsInfo propInfo)
        {
            if (!_propertyInfos.Contains(propInfo))
            {
                _propertyInfos.Add(propInfo);
                UpdateCutPropertyValuesOnAdd(propInfo);
            }
        }

        /// <summary>
        /// A new cut gets a row with a null slot for each current property. A new property gets a
        /// null slot added to every existing row. Either way, a slot already present keeps its
        /// value, which lets the indexer and setter rely on presence checks alone.
        /// </summary>
        void UpdateCutPropertyValuesOnAdd(object item)
        {
            if (item == null) return;
            if (item is VALVARIACutDescInfo)
            {
                VALVARIACutDescInfo cutInfo = item as VALVARIACutDescInfo;
                if (!_cutPropertyValues.ContainsKey(cutInfo))
                {
                    _cutPropertyValues.Add(cutInfo, new Dictionary<VALVARIAPropInsInfo, double?>());
                    foreach (VALVARIAPropInsInfo propInfo in _propertyInfos)
                    {
                        _cutPropertyValues[cutInfo].Add(propInfo, null);
                    }
                }
            }
            else if (item is VALVARIAPropInsInfo)
            {
                VALVARIAPropInsInfo propInfo = item as VALVARIAPropInsInfo;
                foreach (KeyValuePair<VALVARIACutDescInfo, Dictionary<VALVARIAPropInsInfo, double?>> pair in _cutPropertyValues)
                {
                    if (!pair.Value.ContainsKey(propInfo))
                    {
                        pair.Value.Add(propInfo, null);
                    }
                }
            }
        }

        /// <summary>
        /// Removing a cut drops its whole row of values, so re-adding it starts from all nulls.
        /// </summary>
        public void RemoveCutInfo(VALVARIACutDescInfo cutInfo)
        {
            if (_cutInfos.Contains(cutInfo))
            {
                _cutInfos.Remove(cutInfo);                
                UpdateCutPropertyValuesOnRemove(cutInfo);
            }
        }

        public void RemovePropInsInfo(VALVARIAPropInsInfo propInfo)
        {
            if (_propertyInfos.Contains(propInfo))
            {
                _propertyInfos.Remove(propInfo);                
                UpdateCutPropertyValuesOnRemove(propInfo);
            }
        }

        /// <summary>
        /// Removing a property drops that column from every row; other columns are untouched.
        /// </summary>
        void UpdateCutPropertyValuesOnRemove(object item)
        {
            if (item == null) return;
            if (item is VALVARIACutDescInfo)
            {
                VALVARIACutDescInfo cutInfo = item as VALVARIACutDescInfo;
                if (_cutPropertyValues.ContainsKey(cutInfo))
                {
                    _cutPropertyValues.Remove(cutInfo);
                }
            }
            else if (item is VALVARIAPropInsInfo)
            {
                VALVARIAPropInsInfo propInfo = item as VALVARIAPropInsInfo;
                foreach (KeyValuePair<VALVARIACutDescInfo, Dictionary<VALVARIAPropInsInfo, double?>> pair in _cutPropertyValues)
                {
                    if (pair.Value.ContainsKey(propInfo))
                    {
                        pair.Value.Remove(propInfo);
                    }
                }
            }
        }

        /// <summary>
        /// Pairs that were never added are ignored rather than created. The method takes a non-null
        /// double, so it cannot clear a cell back to null.
        /// </summary>
        public void SetCutPropValue(VALVARIACutDescInfo cutInfo, VALVARIAPropInsInfo propInfo, double value)
        {
            if (_cutPropertyValues.ContainsKey(cutInfo) && _cutPropertyValues[cutInfo].ContainsKey(propInfo))
            {
                _cutPropertyValues[cutInfo][propInfo] = value;
            }
        }
    }

    /// <summary>
    /// A hypothetical cut is defined by its temperature range in Unit; otherwise ComponentName
    /// names a pure component. ValvariaCutDesc is set to the model cut once that cut is created.
    /// </summary>
    public class VALVARIACutDescInfo
    {
        public string CutName { get; set; }
        public bool IsHypo { get; set; }
        public double LowerTemperature { get; set; }
        public double UpperTemperature { get; set; }
        public string Unit { get; set; }
        public string ComponentName { get; set; }
        public IValvariaCutDescription ValvariaCutDesc { get; set; }
    }

  
    /// <summary>
    /// ParameterValue is used both as the label for finding a component and as the parameter text.
    /// ValvariaPropIns is set to the table's instance once that instance is built.
    /// IsCurrentForComponent decides whether this column's values are written.
    /// </summary>
    public class VALVARIAPropInsInfo
    {
        // The Property Name
        public string PropertyName { get; set; } 

        public string PropertyUnit { get; set; } 

        public string ParameterValue { get; set; } 

        public string ParameterUnit { get; set; }

        public string PimsTag { get; set; }
        public string Method { get; set; }
        public IValvariaPropertyInstance ValvariaPropIns { get; set; }
        public bool IsCurrentForComponent { get; set; }
    }
}
