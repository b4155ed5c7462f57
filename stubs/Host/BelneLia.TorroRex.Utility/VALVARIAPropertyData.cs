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
    }
}
