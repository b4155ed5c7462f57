// Stand-in for the host's property parameter: a plain holder of what callers set and read.
namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// A property's name with the unit it is shown in.
    /// </summary>
    public class VALVARIAPropertyParameter
    {
        /// <summary>
        /// The property's name.
        /// </summary>
        public string PropertyName { get; set; }

        /// <summary>
        /// The unit the value is shown in.
        /// </summary>
        public string UnitValue { get; set; }

        /// <summary>
        /// The name of the dimension of the property's values.
        /// </summary>
        public string DimensionName { get; set; }

        /// <summary>
        /// The name of the dimension of the property's parameter.
        /// </summary>
        public string ParameterUnit { get; set; }

        /// <summary>
        /// The unit the parameter value is given in.
        /// </summary>
        public string ParameterUnitValue { get; set; }

        /// <summary>
        /// The parameter's number, or null without one.
        /// </summary>
        public double? ParameterValue { get; set; }

        /// <summary>
        /// The parameter as an object, such as a component's name.
        /// </summary>
        public object ParameterObjectValue { get; set; }

        /// <summary>
        /// The name of the property's group, such as "GC Properties" or "User Defined"; null for
        /// a separator.
        /// </summary>
        public string Group { get; set; }

        /// <summary>
        /// The method the property's value is measured with, such as "TBP".
        /// </summary>
        public string Method { get; set; }

        /// <summary>
        /// The parameter's name, such as "Temperature" or a component's name.
        /// </summary>
        public string ParameterName { get; set; }

        /// <summary>
        /// The grid record the parameter is shown in; not saved with a template.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore]
        public BelneLia.TorroRex.UI.Infrastructure.VALVARIADataRecord Record { get; set; }

        /// <summary>
        /// Takes the values of <paramref name="other"/> (all but Record).
        /// </summary>
        public void Copy(VALVARIAPropertyParameter other)
        {
            if (other == null)
            {
                return;
            }
            PropertyName = other.PropertyName;
            UnitValue = other.UnitValue;
            DimensionName = other.DimensionName;
            ParameterUnit = other.ParameterUnit;
            ParameterUnitValue = other.ParameterUnitValue;
            ParameterValue = other.ParameterValue;
            ParameterObjectValue = other.ParameterObjectValue;
            Group = other.Group;
            Method = other.Method;
            ParameterName = other.ParameterName;
        }

        /// <summary>
        /// The parameter's values (all but Record) as a JSON string.
        /// </summary>
        public string ExportJsonDataString()
        {
            return System.Text.Json.JsonSerializer.Serialize(this);
        }

        /// <summary>
        /// The parameter's values (all but Record) as a string for an XML attribute; the same
        /// JSON text.
        /// </summary>
        public string ExportDataString()
        {
            return ExportJsonDataString();
        }

        /// <summary>
        /// Whether the user chose the parameter's unit (rather than the case's unit).
        /// </summary>
        public bool IsCustomizedParameterUnitValue { get; set; }

        /// <summary>
        /// Whether the user chose the unit the value is shown in (rather than the case's unit).
        /// </summary>
        public bool IsCustomizedPropertyUnitValue { get; set; }

        /// <summary>
        /// Takes the values of a JSON object (a System.Json object, read through its JSON text):
        /// either the parameter's values as ExportJsonDataString writes them, or a row tag whose
        /// "DataValue" holds that text. Anything else leaves the parameter as it is.
        /// </summary>
        public void ParseJsonObject(object jsonObject)
        {
            if (jsonObject == null)
            {
                return;
            }
            try
            {
                string text = jsonObject.ToString();
                using (System.Text.Json.JsonDocument document = System.Text.Json.JsonDocument.Parse(text))
                {
                    System.Text.Json.JsonElement dataValue;
                    if (document.RootElement.ValueKind == System.Text.Json.JsonValueKind.Object
                        && document.RootElement.TryGetProperty("DataValue", out dataValue)
                        && dataValue.ValueKind == System.Text.Json.JsonValueKind.String)
                    {
                        text = dataValue.GetString();
                    }
                }
                VALVARIAPropertyParameter read = System.Text.Json.JsonSerializer.Deserialize<VALVARIAPropertyParameter>(text);
                if (read == null)
                {
                    return;
                }
                if (read.ParameterObjectValue is System.Text.Json.JsonElement)
                {
                    System.Text.Json.JsonElement element = (System.Text.Json.JsonElement)read.ParameterObjectValue;
                    read.ParameterObjectValue = element.ValueKind == System.Text.Json.JsonValueKind.Null ? null : (object)element.ToString();
                }
                Copy(read);
                IsCustomizedParameterUnitValue = read.IsCustomizedParameterUnitValue;
                IsCustomizedPropertyUnitValue = read.IsCustomizedPropertyUnitValue;
            }
            catch (System.Text.Json.JsonException)
            {
            }
        }
    }
}
