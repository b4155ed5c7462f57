namespace BelneLia.TorroRex.BasicScreens
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;

    /// <summary>
    /// Reads a CRU file into a <see cref="VALVARIACruData"/>. The layout, line by line (blank lines
    /// are skipped, fields are separated by ';' and trimmed):
    /// <code>
    /// 2024-05-01 08:00          the timestamp, the first line
    /// $WholeCrude               a block header: "$" and a VALVARIACruDatumType name
    /// SULFUR;Sulfur;            a property line: code;description;parameter
    /// ;1.9 WT%                  an X/Y pair of the property above: X;Y
    /// VIS;Viscosity;40 C        a parameter is a number with its unit, or text
    /// ;12.1 CST
    /// </code>
    /// A value ("1.9 WT%", "180 C", "Arab Light") is a Double with the unit that follows the number,
    /// or a String when it does not start with a number; an empty side of a pair is null.
    /// </summary>
    public static class VALVARIACruParser
    {
        #region Constants

        /// <summary>
        /// The code of the General block's property whose first Y value is the assay's name.
        /// </summary>
        private const string NameCode = "NAME";

        private const char FieldSeparator = ';';

        private const string BlockMarker = "$";

        #endregion

        #region Public methods

        /// <summary>
        /// Parses the file. Returns null when the file is not CRU: the first line is no timestamp,
        /// a header names no datum type, a property line comes before any header, a pair line
        /// before any property line, or a line has neither two nor three fields.
        /// </summary>
        /// <param name="path">The CRU file's path.</param>
        public static VALVARIACruData ParseCRUFile(string path)
        {
            VALVARIACruData data = null;
            VALVARIACruDatum datum = null;
            VALVARIACruProperty property = null;

            foreach (string rawLine in File.ReadAllLines(path))
            {
                string line = rawLine.Trim();
                if (line.Length == 0)
                {
                    continue;
                }

                if (data == null)
                {
                    DateTime timestamp;
                    if (!DateTime.TryParse(line, CultureInfo.InvariantCulture, DateTimeStyles.None, out timestamp))
                    {
                        return null;
                    }

                    data = new VALVARIACruData() { DateTime = timestamp, Data = new List<VALVARIACruDatum>() };
                    continue;
                }

                if (line.StartsWith(BlockMarker, StringComparison.Ordinal))
                {
                    VALVARIACruDatumType datumType;
                    if (!TryParseDatumType(line.Substring(BlockMarker.Length).Trim(), out datumType))
                    {
                        return null;
                    }

                    datum = new VALVARIACruDatum() { ValueType = datumType, Properties = new List<VALVARIACruProperty>() };
                    data.Data.Add(datum);
                    property = null;
                    continue;
                }

                string[] fields = line.Split(FieldSeparator);
                if (fields.Length == 3 && datum != null)
                {
                    property = ParseProperty(fields);
                    datum.Properties.Add(property);
                }
                else if (fields.Length == 2 && property != null)
                {
                    property.PropertyValuePairs.Add(new VALVARIACruPropertyValuePair()
                    {
                        X = ParseValue(fields[0]),
                        Y = ParseValue(fields[1])
                    });
                }
                else
                {
                    return null;
                }
            }

            return data;
        }

        /// <summary>
        /// The assay's name: the first Y value of the General block's NAME property, as text.
        /// Empty when the file gives none.
        /// </summary>
        /// <param name="cruData">The parsed file.</param>
        public static string GetAssayName(VALVARIACruData cruData)
        {
            foreach (VALVARIACruDatum datum in cruData.Data)
            {
                if (datum.ValueType != VALVARIACruDatumType.General)
                {
                    continue;
                }

                foreach (VALVARIACruProperty property in datum.Properties)
                {
                    if (!string.Equals(property.Code, NameCode, StringComparison.Ordinal))
                    {
                        continue;
                    }

                    VALVARIACruPropertyValue name = property.GetPropertyValueYForOnePair();
                    if (name != null && name.Value != null)
                    {
                        return Convert.ToString(name.Value, CultureInfo.InvariantCulture).Trim();
                    }
                }
            }

            return string.Empty;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Only a datum type's exact name is accepted, so "$3" or "$wholecrude" are not headers.
        /// </summary>
        private static bool TryParseDatumType(string name, out VALVARIACruDatumType datumType)
        {
            datumType = VALVARIACruDatumType.Control;
            foreach (VALVARIACruDatumType type in Enum.GetValues(typeof(VALVARIACruDatumType)))
            {
                if (string.Equals(type.ToString(), name, StringComparison.Ordinal))
                {
                    datumType = type;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A property from its three fields. A numeric parameter fills ParameterValue and
        /// ParameterUnit, a text one ParameterStringValue; ParameterValue is NaN when there is no
        /// numeric parameter.
        /// </summary>
        private static VALVARIACruProperty ParseProperty(string[] fields)
        {
            VALVARIACruProperty property = new VALVARIACruProperty()
            {
                Code = fields[0].Trim(),
                Description = fields[1].Trim(),
                ParameterValue = double.NaN,
                PropertyValuePairs = new List<VALVARIACruPropertyValuePair>()
            };

            VALVARIACruPropertyValue parameter = ParseValue(fields[2]);
            if (parameter != null)
            {
                if (parameter.ValueType == VALVARIACruPropertyValueType.Double)
                {
                    property.ParameterValue = (double)parameter.Value;
                    property.ParameterUnit = parameter.Unit;
                }
                else
                {
                    property.ParameterStringValue = (string)parameter.Value;
                }
            }

            return property;
        }

        /// <summary>
        /// "1.9 WT%" gives Double 1.9 with unit "WT%", "180" gives Double 180 with no unit, "Arab
        /// Light" gives that String; an empty field gives null.
        /// </summary>
        private static VALVARIACruPropertyValue ParseValue(string field)
        {
            string text = field.Trim();
            if (text.Length == 0)
            {
                return null;
            }

            int space = text.IndexOfAny(new char[] { ' ', '\t' });
            string number = space < 0 ? text : text.Substring(0, space);
            double value;
            if (double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                string unit = space < 0 ? null : text.Substring(space).Trim();
                return new VALVARIACruPropertyValue()
                {
                    Value = value,
                    Unit = unit,
                    ValueType = VALVARIACruPropertyValueType.Double
                };
            }

            return new VALVARIACruPropertyValue()
            {
                Value = text,
                ValueType = VALVARIACruPropertyValueType.String
            };
        }

        #endregion
    }
}
