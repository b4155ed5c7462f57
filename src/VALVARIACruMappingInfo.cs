/*
 * Describes how one CRU entry maps to a target: datum type, code, mapping type, property name and
 * unit, parameter value and unit, and component name. All of these are plain settable properties.
 */
namespace BelneLia.TorroRex.BasicScreens
{
    using BelneLia.TorroRex.Infrastructure;
    using BelneLia.TorroRex.UI.Infrastructure;

    public class VALVARIACruMappingInfo
    {
        public VALVARIACruDatumType DatumType
        {
            get;
            set;
        }

        public string Code
        {
            get;
            set;
        }

        public VALVARIACruMappingType MappingType
        {
            get;
            set;
        }

        public string PropertyName
        {
            get;
            set;
        }

        public string PropertyUnit
        {
            get;
            set;
        }

        public string ParameterValue
        {
            get;
            set;
        }

        public string ParameterUnit
        {
            get;
            set;
        }

        public string ComponentName
        {
            get;
            set;
        }

        /// <summary>
        /// Builds a new instance with every property copied. Each one is a string or an enum value,
        /// so changing the copy never changes the original.
        /// </summary>
        public VALVARIACruMappingInfo Copy()
        {
            return new VALVARIACruMappingInfo()
            {
                DatumType = this.DatumType,
                Code = this.Code,
                MappingType = this.MappingType,
                PropertyName = this.PropertyName,
                PropertyUnit = this.PropertyUnit,
                ParameterValue = this.ParameterValue,
                ParameterUnit = this.ParameterUnit,
                ComponentName = this.ComponentName,
            };
        }
    }
}
