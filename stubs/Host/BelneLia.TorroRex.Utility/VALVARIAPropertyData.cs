// Stand-in for the host's saved property settings record: a plain serializable holder. The
// property manager shows one per property definition: its name, group, unit dimension, methods and
// whether it is a user (formula) property.
using System;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// One property's saved settings.
    /// </summary>
    [Serializable]
    public class VALVARIAPropertyData
    {
        /// <summary>
        /// An empty record.
        /// </summary>
        public VALVARIAPropertyData()
        {
        }

        /// <summary>
        /// The record of a property definition in a group.
        /// </summary>
        public VALVARIAPropertyData(BelneLia.TorroRex.Infrastructure.IValvariaProperty property, string groupDisplayName)
        {
            _property = property;
            Name = property.Name;
            GroupDisplayName = groupDisplayName;
            UnitDimensionName = property.UnitDimensionName;
            PIMSTag = property.PIMSTag;
            IsFormulaProp = property.IsFormula;
        }

        [NonSerialized]
        private BelneLia.TorroRex.Infrastructure.IValvariaProperty _property;

        /// <summary>
        /// The property's name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The name of the property's group as shown.
        /// </summary>
        public string GroupDisplayName { get; set; }

        /// <summary>
        /// The property's unit dimension.
        /// </summary>
        public string UnitDimensionName { get; set; }

        /// <summary>
        /// The property's PIMS tag.
        /// </summary>
        public string PIMSTag { get; set; }

        /// <summary>
        /// True for a user property computed by a formula (the only kind that may be deleted).
        /// </summary>
        public bool IsFormulaProp { get; set; }

        /// <summary>
        /// The methods the property can be worked out by (index properties).
        /// </summary>
        public System.Collections.Generic.List<string> Methods { get; set; } = new System.Collections.Generic.List<string>();

        /// <summary>
        /// The method in use.
        /// </summary>
        public string Method { get; set; }

        /// <summary>
        /// True when the detail editor saved a change.
        /// </summary>
        public bool SaveChange { get; set; }

        /// <summary>
        /// The property definition the record shows.
        /// </summary>
        public BelneLia.TorroRex.Infrastructure.IValvariaProperty GetCurrentProperty()
        {
            return _property;
        }

        /// <summary>
        /// The unit the property's values are shown in; at first the definition's default unit.
        /// </summary>
        public string UnitName
        {
            get
            {
                if (_unitName == null && _property != null && _property.DefaultUnit != null)
                {
                    _unitName = _property.DefaultUnit.Name;
                }
                return _unitName;
            }
            set { _unitName = value; }
        }

        private string _unitName;

        /// <summary>
        /// The number of decimals the values are shown with, as typed.
        /// </summary>
        public string Precision { get; set; }

        /// <summary>
        /// The lowest boiling temperature the property applies from, as typed (or IBP).
        /// </summary>
        public string MinTemp { get; set; }

        /// <summary>
        /// The highest boiling temperature the property applies to, as typed (or FBP).
        /// </summary>
        public string MaxTemp { get; set; }

        /// <summary>
        /// Set by the detail editor: the changed units are to be written over the assays' values.
        /// </summary>
        public bool OverwriteWithChangedUnits { get; set; }

        /// <summary>
        /// Set by the detail editor: the change is to reach the assays of the case.
        /// </summary>
        public bool UpdateAssays { get; set; }

        /// <summary>
        /// Set by the detail editor: the property is to be reset to the program's definition.
        /// </summary>
        public bool ResetProperty { get; set; }

        /// <summary>
        /// Whether the unit shown differs from the definition's default unit.
        /// </summary>
        public bool UnitsChanged()
        {
            string initial = (_property == null || _property.DefaultUnit == null) ? null : _property.DefaultUnit.Name;
            return _unitName != null && !string.Equals(_unitName, initial);
        }

        /// <summary>
        /// Puts back what the editor changed: the tag and unit of the definition, and no typed
        /// precision or range.
        /// </summary>
        public void RestoreInitialData()
        {
            if (_property != null)
            {
                PIMSTag = _property.PIMSTag;
                _unitName = _property.DefaultUnit == null ? null : _property.DefaultUnit.Name;
            }
            Precision = null;
            MinTemp = null;
            MaxTemp = null;
        }
    }
}
