// Stand-in for the host's utility functions: the members the module calls.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using BelneLia.TorroRex.Infrastructure;
using Microsoft.Practices.Composite.Events;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Helpers shared by the screens.
    /// </summary>
    public static class VALVARIAUtility
    {
        /// <summary>
        /// The nearest visual or logical parent of the given type, or null.
        /// </summary>
        public static DependencyObject GetParentByType(DependencyObject child, Type type)
        {
            DependencyObject current = child;
            while (current != null)
            {
                DependencyObject parent = (current is Visual) ? VisualTreeHelper.GetParent(current) : null;
                if (parent == null)
                {
                    parent = LogicalTreeHelper.GetParent(current);
                }
                if (parent != null && type.IsInstanceOfType(parent))
                {
                    return parent;
                }
                current = parent;
            }
            return null;
        }

        /// <summary>
        /// Turns a property's output format (such as "0.00" or "F2") into a cell mask, a .NET
        /// format with that many decimals ("F2"); an empty format gives null.
        /// </summary>
        public static string ConvertFormat(string outputFormat)
        {
            if (string.IsNullOrEmpty(outputFormat))
            {
                return null;
            }
            int decimals = 0;
            int dot = outputFormat.IndexOf('.');
            if (dot >= 0)
            {
                decimals = outputFormat.Length - dot - 1;
            }
            else if (outputFormat.Length > 1 && char.IsLetter(outputFormat[0]))
            {
                int.TryParse(outputFormat.Substring(1), out decimals);
            }
            return "F" + decimals;
        }

        /// <summary>
        /// The unit of that name in the named dimension of the unit table, or null when the table,
        /// the dimension or the unit is missing.
        /// </summary>
        public static IValvariaUnitValue GetUnitValueFromDimensionAndUnit(IValvariaUnitTable unitTable, string dimensionName, string unitName)
        {
            if (unitTable == null || string.IsNullOrEmpty(dimensionName) || string.IsNullOrEmpty(unitName))
            {
                return null;
            }
            IValvariaUnitDimension dimension = unitTable.FindDimension(dimensionName);
            return dimension == null ? null : dimension.FindValue(unitName);
        }

        /// <summary>
        /// The name, or when the case has an assay of that name already, the name with the first
        /// free " (n)" suffix.
        /// </summary>
        public static string GetUnrepeatedAssayName(IValvariaCase valvariaCase, string assayName)
        {
            string name = assayName;
            int count = 1;
            while (valvariaCase != null && valvariaCase.Assays.Any(a => string.Equals(a.Name, name)))
            {
                name = string.Format("{0} ({1})", assayName, count);
                count++;
            }
            return name;
        }

        /// <summary>
        /// Shows the assays summary screen: asks the shell to show the assays node of the
        /// document's case tree, when there is one.
        /// </summary>
        public static void NavigateToAssaysSummary(IUnityContainer container, IEventAggregator eventAggregator)
        {
            UI.Infrastructure.IValvariaViewModel caseModel = container.IsRegistered<UI.Infrastructure.IValvariaDocument>() ? container.Resolve<UI.Infrastructure.IValvariaDocument>().GetCurrentCaseModel() : null;
            UI.Infrastructure.IValvariaViewModel assays = caseModel == null ? null : caseModel.Children.FirstOrDefault(child => child.Type == "VALVARIAAssaysViewModel");
            if (assays != null)
            {
                eventAggregator.GetEvent<BelneLia.Visualisation.CommonShell.ShowScreenEvent>().Publish(new BelneLia.Visualisation.CommonShell.ShowScreenEventArgs { ScreenFactoryKey = UI.Infrastructure.VALVARIAScreenFactoryKeys.AssaysScreenFactory, ScreenSubject = new UI.Infrastructure.VALVARIAScreenSubject { ViewModel = assays } });
            }
        }

        /// <summary>
        /// The information of a property instance.
        /// </summary>
        public static VALVARIAPropertyInstanceInformation GetPropertyInstanceInformation(IValvariaPropertyInstance ins)
        {
            return new VALVARIAPropertyInstanceInformation(ins);
        }

        /// <summary>
        /// The property of that name in the container's property list, or null.
        /// </summary>
        public static IValvariaProperty GetValvariaProperty(IUnityContainer container, string propertyName)
        {
            return container.Resolve<IValvariaPropertyList>().Find(propertyName);
        }

        /// <summary>
        /// The parameter describing a property instance: its property, the dimension and the unit
        /// of the set for its values, and its parameter (a number in the instance's parameter unit,
        /// or the text, such as a component's name). The host's parameter is the instance's own;
        /// this stand-in reads it from the plain model.
        /// </summary>
        public static VALVARIAPropertyParameter GetPropertyParameterFromInstance(IValvariaPropertyInstance instance, IValvariaUnitSet unitSet)
        {
            if (instance == null || instance.Property == null)
            {
                // A blank row's parameter: nothing chosen yet.
                return new VALVARIAPropertyParameter();
            }
            IValvariaUnitValue unitValue = unitSet == null || instance.UnitDimensionName == null ? null : unitSet.GetUnitValueForDimension(instance.UnitDimensionName);
            IValvariaPropertyValue parameter = instance.Parameter;
            bool hasNumber = parameter != null && parameter.VType == ValvariaValueType.Real;
            return new VALVARIAPropertyParameter
            {
                PropertyName = instance.Property.Name,
                DimensionName = instance.UnitDimensionName,
                UnitValue = unitValue == null ? null : unitValue.Name,
                ParameterUnit = instance.Property.ParameterUnitDimensionName,
                ParameterUnitValue = instance.ParameterUnitValue == null ? null : instance.ParameterUnitValue.Name,
                ParameterValue = hasNumber ? parameter.GetValueInUnits(instance.ParameterUnitValue) : (double?)null,
                ParameterObjectValue = parameter == null ? null : parameter.StringValue
            };
        }

        /// <summary>
        /// Whether two parameters describe the same property instance: the same property and
        /// dimension, the same text parameter, and parameter numbers equal within
        /// VALVARIAPreDefineValue.TOL. The host converts the parameter units before comparing; this
        /// stand-in compares the numbers as given.
        /// </summary>
        public static bool IsTheSameProperty(VALVARIAPropertyParameter parameter1, VALVARIAPropertyParameter parameter2)
        {
            if (parameter1 == null || parameter2 == null)
            {
                return false;
            }
            if (!string.Equals(parameter1.PropertyName, parameter2.PropertyName, StringComparison.OrdinalIgnoreCase)
                || !string.Equals(parameter1.DimensionName ?? string.Empty, parameter2.DimensionName ?? string.Empty, StringComparison.OrdinalIgnoreCase)
                || !string.Equals(parameter1.ParameterObjectValue as string ?? string.Empty, parameter2.ParameterObjectValue as string ?? string.Empty, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (parameter1.ParameterValue.HasValue != parameter2.ParameterValue.HasValue)
            {
                return false;
            }
            return !parameter1.ParameterValue.HasValue
                || Math.Abs(parameter1.ParameterValue.Value - parameter2.ParameterValue.Value) < BelneLia.TorroRex.UI.Infrastructure.VALVARIAPreDefineValue.TOL;
        }

        /// <summary>
        /// Adds to the list an instance of the parameter's property: values of the named dimension
        /// in the named unit, and the parameter (a number in its unit, or a text such as a
        /// component's name). The host takes the property's definition from its property list;
        /// this stand-in gives the plain property the list makes the parameter's dimensions.
        /// </summary>
        public static IValvariaPropertyInstance CreatePropertyInstanceFromPropertyParameter(IValvariaPropertyInstanceList list, IValvariaUnitTable unitTable, VALVARIAPropertyParameter parameter)
        {
            IValvariaPropertyInstance instance = list.CreatePropertyInstance(parameter.PropertyName);
            IValvariaUnitDimension dimension = string.IsNullOrEmpty(parameter.DimensionName) ? null : unitTable.FindDimension(parameter.DimensionName);
            IValvariaUnitDimension parameterDimension = string.IsNullOrEmpty(parameter.ParameterUnit) ? null : unitTable.FindDimension(parameter.ParameterUnit);
            VALVARIAProperty property = instance.Property as VALVARIAProperty;
            if (property != null)
            {
                property.UnitDimension = dimension;
                property.ParameterUnitDimensionName = parameterDimension == null ? null : parameterDimension.Name;
            }
            instance.UnitValue = dimension == null || parameter.UnitValue == null ? null : dimension.FindValue(parameter.UnitValue);
            instance.ParameterUnitValue = parameterDimension == null || parameter.ParameterUnitValue == null ? null : parameterDimension.FindValue(parameter.ParameterUnitValue);
            if (parameter.ParameterValue.HasValue)
            {
                instance.Parameter.SetValueInUnits(parameter.ParameterValue.Value, instance.ParameterUnitValue);
            }
            if (parameter.ParameterObjectValue != null)
            {
                instance.Parameter.StringValue = parameter.ParameterObjectValue.ToString();
            }
            return instance;
        }

        /// <summary>
        /// The value in the unit the unit set gives the instance's dimension (in SI when the set
        /// has none); null when there is no value, it holds no data, or it is not a number.
        /// </summary>
        public static double? GetValidateValue(IValvariaPropertyValue value, IValvariaPropertyInstance instance, IValvariaUnitSet unitSet)
        {
            if (value == null || value.State == ValvariaValueState.ValvariaValueStateEmpty)
            {
                return null;
            }
            IValvariaUnitValue unit = null;
            if (unitSet != null && instance != null && !string.IsNullOrEmpty(instance.UnitDimensionName))
            {
                unit = unitSet.GetUnitValueForDimension(instance.UnitDimensionName);
            }
            return GetFiniteValueInUnit(value, unit);
        }

        /// <summary>
        /// The value in <paramref name="unit"/> (in SI without one); null when that is not a
        /// finite number.
        /// </summary>
        private static double? GetFiniteValueInUnit(IValvariaPropertyValue value, IValvariaUnitValue unit)
        {
            double result = unit == null ? value.ValueSI : value.GetValueInUnits(unit);
            if (double.IsNaN(result) || double.IsInfinity(result))
            {
                return null;
            }
            return result;
        }

        /// <summary>
        /// The first property of that name in the groups, or null.
        /// </summary>
        public static IValvariaProperty GetPropertyByName(string propertyName, System.Collections.Generic.IEnumerable<IValvariaPropertyGroup> groups)
        {
            if (groups == null)
            {
                return null;
            }
            foreach (IValvariaPropertyGroup group in groups)
            {
                foreach (IValvariaProperty property in group.Properties)
                {
                    if (string.Equals(property.Name, propertyName, StringComparison.Ordinal))
                    {
                        return property;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// A column header for the property: the display name followed by the unit, in brackets,
        /// the unit set gives the property's dimension; the display name alone when the property
        /// or its unit is not found.
        /// </summary>
        public static string GetPropertyHeaderName(string propertyName, string displayName, System.Collections.Generic.IEnumerable<IValvariaPropertyGroup> groups, IValvariaUnitSet unitSet)
        {
            IValvariaProperty property = GetPropertyByName(propertyName, groups);
            if (property == null || unitSet == null || string.IsNullOrEmpty(property.UnitDimensionName))
            {
                return displayName;
            }
            IValvariaUnitValue unit = unitSet.GetUnitValueForDimension(property.UnitDimensionName);
            return unit == null || string.IsNullOrEmpty(unit.Name) ? displayName : displayName + " (" + unit.Name + ")";
        }

        /// <summary>
        /// The value in the named unit of the named dimension of the unit table (in SI when the
        /// table has no such unit).
        /// </summary>
        public static double getValueWithSpecificUnit(IValvariaUnitTable unitTable, IValvariaPropertyValue value, string dimensionName, string unitName)
        {
            IValvariaUnitValue unit = GetUnitValueFromDimensionAndUnit(unitTable, dimensionName, unitName);
            return unit == null ? value.ValueSI : value.GetValueInUnits(unit);
        }

        /// <summary>
        /// The case of the view model: the data object of the nearest view model up the tree,
        /// starting with the view model itself, that works on a case; null when there is none.
        /// </summary>
        public static IValvariaCase GetParentCase(UI.Infrastructure.IValvariaViewModel viewModel)
        {
            return GetDataObjectUpTheTree<IValvariaCase>(viewModel);
        }

        /// <summary>
        /// The data object of type T of the nearest view model up the tree, starting with the view
        /// model itself; null when there is none.
        /// </summary>
        private static T GetDataObjectUpTheTree<T>(UI.Infrastructure.IValvariaViewModel viewModel) where T : class
        {
            UI.Infrastructure.IValvariaViewModel current = viewModel;
            while (current != null)
            {
                T dataObject = current.GetDataObject() as T;
                if (dataObject != null)
                {
                    return dataObject;
                }
                current = current.Parent;
            }
            return null;
        }

        /// <summary>
        /// Whether the text is a PIMS crude tag: one to three letters or digits, and exactly three
        /// when <paramref name="complete"/> is true.
        /// </summary>
        public static bool isValidCrudePIMSCode(string code, bool complete)
        {
            if (string.IsNullOrEmpty(code) || code.Length > 3 || (complete && code.Length != 3))
            {
                return false;
            }
            return code.All(char.IsLetterOrDigit);
        }

        /// <summary>
        /// Whether the text is a PIMS property tag: one to three letters or digits, and exactly
        /// three when <paramref name="complete"/> is true (typing is done).
        /// </summary>
        public static bool isValidPropertyPIMSCode(string code, bool complete)
        {
            return isValidCrudePIMSCode(code, complete);
        }

        /// <summary>
        /// Whether fewer than <paramref name="maxCount"/> of the properties carry the tag (compared
        /// without case), so it may be given to one more.
        /// </summary>
        public static bool isPIMSPropertyCodeNotUsedByOtherProperty(System.Collections.Generic.IEnumerable<IValvariaProperty> properties, string code, int maxCount)
        {
            if (properties == null || string.IsNullOrEmpty(code))
            {
                return true;
            }
            int count = properties.Count(p => p != null && string.Equals(p.PIMSTag, code, StringComparison.OrdinalIgnoreCase));
            return count < maxCount;
        }

        /// <summary>
        /// Whether the cut is the whole crude: from the IBP marker to the FBP marker.
        /// </summary>
        public static bool IsWholeCrudeCut(IValvariaCutDescription cut)
        {
            return cut != null
                && cut.LowerTemperature.ValueSI <= UI.Infrastructure.VALVARIAPreDefineValue.IBP
                && cut.UpperTemperature.ValueSI >= UI.Infrastructure.VALVARIAPreDefineValue.FBP;
        }

        /// <summary>
        /// The column index of a binding path such as "[3]", or -1 when the text is no such path.
        /// </summary>
        public static int GetDataIndexFromString(string path)
        {
            int index;
            if (string.IsNullOrEmpty(path) || path.Length < 3 || path[0] != '[' || path[path.Length - 1] != ']'
                || !int.TryParse(path.Substring(1, path.Length - 2), out index))
            {
                return -1;
            }
            return index;
        }
        /// <summary>
        /// The instance a template parameter stands for, made in a list of its own from the
        /// parameter (property, units, parameter value); null without a property name. The host
        /// looks the property up in the case; this stand-in takes the property the list makes,
        /// given the parameter's group.
        /// </summary>
        public static IValvariaPropertyInstance GetPropertyInstanceFromPropertyParameter(IValvariaCase valvariaCase, IValvariaUnitTable unitTable, VALVARIAPropertyParameter parameter)
        {
            if (parameter == null || string.IsNullOrEmpty(parameter.PropertyName) || unitTable == null)
            {
                return null;
            }
            IValvariaPropertyInstance instance = CreatePropertyInstanceFromPropertyParameter(new VALVARIAPropertyInstanceList(), unitTable, parameter);
            VALVARIAProperty property = instance.Property as VALVARIAProperty;
            if (property != null && string.IsNullOrEmpty(property.GroupName))
            {
                property.GroupName = parameter.Group;
            }
            if (!string.IsNullOrEmpty(parameter.Method))
            {
                instance.Method = parameter.Method;
            }
            return instance;
        }

        /// <summary>
        /// The text a property parameter is shown by: the property's name, then its component or
        /// text parameter, or "@ value unit" for a number parameter, then its unit in brackets
        /// (the parameter's own, or the unit set's for its dimension).
        /// </summary>
        public static string GetDescriptionStringFromParameter(VALVARIAPropertyParameter parameter, IValvariaUnitSet unitSet)
        {
            System.Text.StringBuilder text = new System.Text.StringBuilder(parameter.PropertyName);
            string textParameter = parameter.ParameterObjectValue as string;
            if (!string.IsNullOrEmpty(textParameter))
            {
                text.Append(" ").Append(textParameter);
            }
            else if (parameter.ParameterValue.HasValue)
            {
                text.Append(" @ ").Append(parameter.ParameterValue.Value.ToString("G", System.Globalization.CultureInfo.CurrentCulture));
                if (!string.IsNullOrEmpty(parameter.ParameterUnitValue))
                {
                    text.Append(" ").Append(parameter.ParameterUnitValue);
                }
            }
            string unit = parameter.UnitValue;
            if (string.IsNullOrEmpty(unit) && unitSet != null && !string.IsNullOrEmpty(parameter.DimensionName))
            {
                IValvariaUnitValue unitValue = unitSet.GetUnitValueForDimension(parameter.DimensionName);
                unit = unitValue == null ? null : unitValue.Name;
            }
            if (!string.IsNullOrEmpty(unit))
            {
                text.Append(" (").Append(unit).Append(")");
            }
            return text.ToString();
        }

        /// <summary>
        /// The object as indented JSON, its public properties by name. Object-typed values (such
        /// as a parameter's text) are written as what they hold.
        /// </summary>
        public static string GetJsonByObject(object value, Type type)
        {
            return System.Text.Json.JsonSerializer.Serialize(value, type, JsonOptions);
        }

        /// <summary>
        /// The object of <paramref name="type"/> read from a JSON file written by GetJsonByObject;
        /// object-typed values come back as text, numbers or booleans.
        /// </summary>
        public static object GenerateObjectByJsonFile(string path, Type type)
        {
            return System.Text.Json.JsonSerializer.Deserialize(System.IO.File.ReadAllText(path), type, JsonOptions);
        }

        /// <summary>
        /// The named unit of the named dimension, or null.
        /// </summary>
        public static IValvariaUnitValue GetUnitValue(IValvariaUnitTable unitTable, string dimensionName, string unitName)
        {
            return GetUnitValueFromDimensionAndUnit(unitTable, dimensionName, unitName);
        }

        /// <summary>
        /// The value in <paramref name="unit"/> (in SI without one); null when there is no value,
        /// it holds no data, or it is not a number.
        /// </summary>
        public static double? GetValidateValueByUnit(IValvariaPropertyValue value, IValvariaPropertyInstance instance, IValvariaUnitValue unit)
        {
            if (value == null || value.VType == ValvariaValueType.Empty || value.VType == ValvariaValueType.Invalid)
            {
                return null;
            }
            return GetFiniteValueInUnit(value, unit);
        }

        /// <summary>
        /// The JSON settings of templates: indented, object values read back as plain values.
        /// </summary>
        private static readonly System.Text.Json.JsonSerializerOptions JsonOptions = new System.Text.Json.JsonSerializerOptions
        {
            WriteIndented = true,
            Converters = { new PlainObjectConverter() }
        };

        /// <summary>
        /// Reads an object-typed JSON value as text, a number or a boolean (null for anything else)
        /// and writes it as what it holds.
        /// </summary>
        private class PlainObjectConverter : System.Text.Json.Serialization.JsonConverter<object>
        {
            public override object Read(ref System.Text.Json.Utf8JsonReader reader, Type typeToConvert, System.Text.Json.JsonSerializerOptions options)
            {
                switch (reader.TokenType)
                {
                    case System.Text.Json.JsonTokenType.String:
                        return reader.GetString();
                    case System.Text.Json.JsonTokenType.Number:
                        return reader.GetDouble();
                    case System.Text.Json.JsonTokenType.True:
                        return true;
                    case System.Text.Json.JsonTokenType.False:
                        return false;
                    default:
                        reader.Skip();
                        return null;
                }
            }

            public override void Write(System.Text.Json.Utf8JsonWriter writer, object value, System.Text.Json.JsonSerializerOptions options)
            {
                System.Text.Json.JsonSerializer.Serialize(writer, value, value.GetType(), options);
            }
        }

        /// <summary>
        /// The table's first instance of the named property, or null.
        /// </summary>
        public static IValvariaPropertyInstance GetPropertyInstance(string propertyName, IValvariaPropertiesForCutsTable table)
        {
            if (table == null || table.Properties == null)
            {
                return null;
            }
            return table.Properties.PropertyInstancesForProperty(propertyName).FirstOrDefault();
        }

        /// <summary>
        /// Whether the cut is the whole crude; the unit table is not needed for the IBP and FBP
        /// markers, which no unit changes.
        /// </summary>
        public static bool IsWholeCrudeCut(IValvariaCutDescription cut, IValvariaUnitTable unitTable)
        {
            return IsWholeCrudeCut(cut);
        }

        /// <summary>
        /// A temperature as text: the IBP and FBP markers as "IBP" and "FBP", other values as
        /// numbers.
        /// </summary>
        public static string ConvertSpecialValueToString(double value)
        {
            if (value <= UI.Infrastructure.VALVARIAPreDefineValue.IBP)
            {
                return "IBP";
            }
            if (value >= UI.Infrastructure.VALVARIAPreDefineValue.FBP)
            {
                return "FBP";
            }
            return value.ToString(System.Globalization.CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Whether the assay has a valid fluid package. The host checks the assay's HYSYS fluid
        /// package; the stand-in takes the package's IsValid flag, and an assay given no package
        /// counts as having a valid one.
        /// </summary>
        public static bool IsWithValidFp(IUnityContainer container, IValvariaAssay assay)
        {
            return assay != null && (assay.RefsysFluidPkg == null || assay.RefsysFluidPkg.IsValid);
        }

        /// <summary>
        /// Copies the source instance's definition into the target: the property, method, units and
        /// parameter (in SI). The unit table is the host's for converting units; the stand-in's
        /// values are copied in SI, so it is not needed.
        /// </summary>
        public static void CopyPropertyInstance(IValvariaUnitTable unitTable, IValvariaPropertyInstance source, IValvariaPropertyInstance target)
        {
            if (source == null || target == null)
            {
                return;
            }
            if (source.Property != null)
            {
                target.Property = source.Property;
            }
            target.Method = source.Method;
            target.UnitValue = source.UnitValue;
            target.ParameterUnitValue = source.ParameterUnitValue;
            if (source.Parameter != null && target.Parameter != null && source.Parameter.VType != ValvariaValueType.Empty)
            {
                target.Parameter.ValueSI = source.Parameter.ValueSI;
                target.Parameter.VType = source.Parameter.VType;
                target.Parameter.StringValue = source.Parameter.StringValue;
            }
        }

        /// <summary>
        /// The case's current unit of the named dimension; null without a case or dimension.
        /// </summary>
        public static IValvariaUnitValue GetCurrentUnitFromCase(IValvariaCase valvariaCase, string dimensionName)
        {
            if (valvariaCase == null || valvariaCase.CurrentUnits == null || string.IsNullOrEmpty(dimensionName))
            {
                return null;
            }
            return valvariaCase.CurrentUnits.GetUnitValueForDimension(dimensionName);
        }

        /// <summary>
        /// The value given in one unit, in the other (through SI).
        /// </summary>
        public static double ConvertValueBetweenUnits(IValvariaUnitValue fromUnit, IValvariaUnitValue toUnit, double value)
        {
            double valueSI = fromUnit == null ? value : fromUnit.ConvertToSI(value);
            return toUnit == null ? valueSI : toUnit.ConvertSIToThis(valueSI);
        }

        /// <summary>
        /// Whether two instances stand for the same measurement: the same property and method,
        /// and the same parameter (IsSameParameter).
        /// </summary>
        public static bool ComparePropertyInstance(IValvariaPropertyInstance first, IValvariaPropertyInstance second)
        {
            if (first == null || second == null || first.Property == null || second.Property == null)
            {
                return false;
            }
            if (!string.Equals(first.Property.Name, second.Property.Name, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (!string.Equals(string.IsNullOrEmpty(first.Method) ? null : first.Method, string.IsNullOrEmpty(second.Method) ? null : second.Method))
            {
                return false;
            }
            return IsSameParameter(first, second);
        }

        /// <summary>
        /// Whether two instances have the same parameter: the same text (a component, case
        /// ignored) and numbers equal within VALVARIAPreDefineValue.TOL (or both without a number).
        /// </summary>
        public static bool IsSameParameter(IValvariaPropertyInstance first, IValvariaPropertyInstance second)
        {
            string firstText = first.Parameter == null ? null : first.Parameter.StringValue;
            string secondText = second.Parameter == null ? null : second.Parameter.StringValue;
            if (!string.Equals(firstText ?? string.Empty, secondText ?? string.Empty, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            bool firstHas = first.Parameter != null && first.Parameter.VType != ValvariaValueType.Empty && first.Parameter.VType != ValvariaValueType.ValvariaValueNone;
            bool secondHas = second.Parameter != null && second.Parameter.VType != ValvariaValueType.Empty && second.Parameter.VType != ValvariaValueType.ValvariaValueNone;
            if (firstHas != secondHas)
            {
                return false;
            }
            return !firstHas || Math.Abs(first.Parameter.ValueSI - second.Parameter.ValueSI) < UI.Infrastructure.VALVARIAPreDefineValue.TOL;
        }

        /// <summary>
        /// Whether the assay's molecular characterization result comes from an older version of
        /// the engine that the flash assay cannot use; the stand-in has no such results.
        /// </summary>
        public static bool IsOldMCResult(IValvariaAssay assay)
        {
            return false;
        }

        /// <summary>
        /// The parameter of "remove row" in a distillation grid: for each row chosen (the selected
        /// rows, else the rows of the selected cells, else the row of the cell the menu opened on),
        /// its property instance, or the text of its first value (the yield) without one; false when
        /// nothing is chosen.
        /// </summary>
        public static bool GetCmdParamForRemoveEntireRowFuncInDistillationGrid(object sender, GridControls.EventArgs.DefaultContextMenuEventArgs e, out object param)
        {
            param = null;
            GridControls.GridControl grid = sender as GridControls.GridControl;
            if (grid == null)
            {
                return false;
            }
            System.Collections.Generic.List<object> items = new System.Collections.Generic.List<object>();
            foreach (UI.Infrastructure.VALVARIADataRecord record in GetChosenRecords(grid, e))
            {
                VALVARIADataTag tag = record.Tag as VALVARIADataTag;
                if (tag != null && tag.PropertyInstance != null)
                {
                    items.Add(tag.PropertyInstance);
                }
                else if (record.DataColumns.Count > 0 && record.DataColumns[0] != null)
                {
                    items.Add(record.DataColumns[0].ToString());
                }
            }
            if (items.Count == 0)
            {
                return false;
            }
            param = items;
            return true;
        }

        /// <summary>
        /// Whether a typed cut temperature equals a cut's temperature: a number within the
        /// predefined tolerance, else the same text as the temperature's text (such as "IBP").
        /// </summary>
        public static bool EqualsCutTemp(string text, double value, string valueText)
        {
            double number;
            if (double.TryParse(text, out number))
            {
                return Math.Abs(number - value) <= UI.Infrastructure.VALVARIAPreDefineValue.TOL;
            }
            return string.Equals((text ?? string.Empty).Trim(), (valueText ?? string.Empty).Trim(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The first element of that type in the visual tree under the element, the element
        /// itself included; null when there is none.
        /// </summary>
        public static DependencyObject GetChildByType(DependencyObject element, Type type)
        {
            if (element == null)
            {
                return null;
            }
            if (type.IsInstanceOfType(element))
            {
                return element;
            }
            int count = element is Visual ? VisualTreeHelper.GetChildrenCount(element) : 0;
            for (int i = 0; i < count; i++)
            {
                DependencyObject found = GetChildByType(VisualTreeHelper.GetChild(element, i), type);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// The parameter of "remove row": the property instance of each chosen row (the selected
        /// rows, else the rows of the selected cells, else the row the menu opened on), as a list;
        /// false when no chosen row has one.
        /// </summary>
        public static bool GetCmdParamForRemoveEntireRowFunc(object sender, GridControls.EventArgs.DefaultContextMenuEventArgs e, out object param)
        {
            param = null;
            GridControls.GridControl grid = sender as GridControls.GridControl;
            if (grid == null)
            {
                return false;
            }
            System.Collections.Generic.List<object> items = new System.Collections.Generic.List<object>();
            foreach (UI.Infrastructure.VALVARIADataRecord record in GetChosenRecords(grid, e))
            {
                VALVARIADataTag tag = record.Tag as VALVARIADataTag;
                if (tag != null && tag.PropertyInstance != null && !items.Contains(tag.PropertyInstance))
                {
                    items.Add(tag.PropertyInstance);
                }
            }
            if (items.Count == 0)
            {
                return false;
            }
            param = items;
            return true;
        }

        /// <summary>
        /// The data records of the rows a "remove row" command works on: the selected rows, else
        /// the rows of the selected cells, else the row of the cell the menu opened on.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<UI.Infrastructure.VALVARIADataRecord> GetChosenRecords(GridControls.GridControl grid, GridControls.EventArgs.DefaultContextMenuEventArgs e)
        {
            System.Collections.Generic.List<GridControls.DataRow> rows = grid.SelectedRows.ToList();
            if (rows.Count == 0)
            {
                rows = grid.SelectedCells.Where(c => c.Row != null).Select(c => c.Row).Distinct().ToList();
            }
            if (rows.Count == 0 && e != null && e.SourceCell != null && e.SourceCell.Row != null)
            {
                rows.Add(e.SourceCell.Row);
            }
            return rows.Select(row => row as GridControls.Bindings.BindingDataRow)
                .Select(bound => bound == null ? null : bound.DataItem as UI.Infrastructure.VALVARIADataRecord)
                .Where(record => record != null);
        }

        /// <summary>
        /// The parameter of "remove column": the cut of each chosen column (the selected columns,
        /// else the columns of the selected cells, else the column the menu opened on), as a list;
        /// false when no chosen column shows a cut.
        /// </summary>
        public static bool GetCmdParamForRemoveEntireClmFunc(object sender, GridControls.EventArgs.DefaultContextMenuEventArgs e, out object param)
        {
            param = null;
            GridControls.GridControl grid = sender as GridControls.GridControl;
            if (grid == null)
            {
                return false;
            }
            System.Collections.Generic.List<GridControls.DataColumn> columns = grid.SelectedColumns.ToList();
            if (columns.Count == 0)
            {
                columns = grid.SelectedCells.Where(c => c.Column != null).Select(c => c.Column).Distinct().ToList();
            }
            if (columns.Count == 0 && e != null && e.SourceCell != null && e.SourceCell.Cell != null && e.SourceCell.Cell.Column != null)
            {
                columns.Add(e.SourceCell.Cell.Column);
            }
            System.Collections.Generic.List<object> items = new System.Collections.Generic.List<object>();
            foreach (GridControls.DataColumn column in columns)
            {
                VALVARIADataTag tag = column.Tag as VALVARIADataTag;
                if (tag != null && tag.CutDescription != null && !items.Contains(tag.CutDescription))
                {
                    items.Add(tag.CutDescription);
                }
            }
            if (items.Count == 0)
            {
                return false;
            }
            param = items;
            return true;
        }

        /// <summary>
        /// The assay of the view model: the data object of the nearest view model up the tree,
        /// starting with the view model itself, that works on an assay; null when there is none.
        /// </summary>
        public static IValvariaAssay GetCurrentAssay(UI.Infrastructure.IValvariaViewModel viewModel)
        {
            return GetDataObjectUpTheTree<IValvariaAssay>(viewModel);
        }

        /// <summary>
        /// The unit an instance's values are shown in: its own unit, else the unit set's unit of
        /// its dimension.
        /// </summary>
        public static IValvariaUnitValue GetDisplayUnitValue(IValvariaPropertyInstance instance, IValvariaUnitSet unitSet)
        {
            if (instance == null)
            {
                return null;
            }
            if (instance.UnitValue != null)
            {
                return instance.UnitValue;
            }
            return unitSet == null ? null : unitSet.GetUnitValueForDimension(instance.UnitDimensionName);
        }

        /// <summary>
        /// Whether two cuts are the same: the same cut, or the same name and bounds (in SI,
        /// within the predefined tolerance).
        /// </summary>
        public static bool IsSameCut(IValvariaCutDescription cut1, IValvariaCutDescription cut2)
        {
            if (cut1 == null || cut2 == null)
            {
                return false;
            }
            if (ReferenceEquals(cut1, cut2) || cut1.uuid.Equals(cut2.uuid))
            {
                return true;
            }
            return string.Equals(cut1.Name, cut2.Name)
                && Math.Abs(cut1.LowerTemperature.ValueSI - cut2.LowerTemperature.ValueSI) <= UI.Infrastructure.VALVARIAPreDefineValue.TOL
                && Math.Abs(cut1.UpperTemperature.ValueSI - cut2.UpperTemperature.ValueSI) <= UI.Infrastructure.VALVARIAPreDefineValue.TOL;
        }

        /// <summary>
        /// Shows a cell in the style of values the program gives: black, upright, normal weight.
        /// </summary>
        public static void SetApplicationDefaultFontStyle(GridControls.IDataCell cell)
        {
            if (cell == null)
            {
                return;
            }
            cell.Foreground = Brushes.Black;
            cell.FontStyle = FontStyles.Normal;
            cell.FontWeight = FontWeights.Normal;
        }

        /// <summary>
        /// Shows a cell in the style of values the user may change: blue, upright, normal weight.
        /// </summary>
        public static void SetUserModifiableFontStyle(GridControls.IDataCell cell)
        {
            if (cell == null)
            {
                return;
            }
            cell.Foreground = Brushes.Blue;
            cell.FontStyle = FontStyles.Normal;
            cell.FontWeight = FontWeights.Normal;
        }

        /// <summary>
        /// Shows a control's text in the style of values the user may change: blue, upright,
        /// normal weight.
        /// </summary>
        public static void SetUserModifiableFontStyle(System.Windows.Controls.Control control)
        {
            if (control == null)
            {
                return;
            }
            control.Foreground = Brushes.Blue;
            control.FontStyle = FontStyles.Normal;
            control.FontWeight = FontWeights.Normal;
        }
    
        /// <summary>
        /// Splits the assays into one batch per processor, in turn, keyed by batch number; the
        /// first totalCount assays are taken.
        /// </summary>
        public static void AssignAssayToProcess(System.Collections.Generic.IList<IValvariaAssay> assays, int totalCount, System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<IValvariaAssay>> batches)
        {
            int processes = Math.Max(1, Math.Min(Environment.ProcessorCount, totalCount));
            for (int i = 0; i < totalCount && i < assays.Count; i++)
            {
                int key = i % processes;
                System.Collections.Generic.List<IValvariaAssay> batch;
                if (!batches.TryGetValue(key, out batch))
                {
                    batch = new System.Collections.Generic.List<IValvariaAssay>();
                    batches.Add(key, batch);
                }
                batch.Add(assays[i]);
            }
        }

        /// <summary>
        /// Whether the assay's GC input is whole: every cut of its component data holds at least
        /// one value.
        /// </summary>
        public static bool CheckAssayInput(IValvariaAssay assay)
        {
            if (assay == null || assay.ComponentData == null || assay.ComponentData.Cuts == null)
            {
                return true;
            }
            foreach (IValvariaCutDescription cut in assay.ComponentData.Cuts.Cuts)
            {
                if (!assay.ComponentData.ValuesForCut(cut).Any(v => v.Value != null && v.Value.VType != ValvariaValueType.Empty))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The plots offered for characterized assays: the distillation and property curves,
        /// the comparison when there are several assays, the molecular distribution when one is
        /// a regressed molecular assay.
        /// </summary>
        public static System.Collections.ObjectModel.ObservableCollection<Infragistics.Windows.Ribbon.GalleryItem> ConventionalCharacterizationForAssayNodeOrItsSubNodeGroup(bool hasMoreAssays, bool hasAssaysBlend)
        {
            System.Collections.ObjectModel.ObservableCollection<Infragistics.Windows.Ribbon.GalleryItem> items = new System.Collections.ObjectModel.ObservableCollection<Infragistics.Windows.Ribbon.GalleryItem>();
            items.Add(new Infragistics.Windows.Ribbon.GalleryItem { Key = "TBPCurve", Text = "TBP Curve" });
            items.Add(new Infragistics.Windows.Ribbon.GalleryItem { Key = "PropertyCurve", Text = "Property Curve" });
            if (hasMoreAssays)
            {
                items.Add(new Infragistics.Windows.Ribbon.GalleryItem { Key = "CompareAssays", Text = "Compare Assays" });
            }
            if (hasAssaysBlend)
            {
                items.Add(new Infragistics.Windows.Ribbon.GalleryItem { Key = "MolecularDistribution", Text = "Molecular Distribution" });
            }
            return items;
        }

        /// <summary>
        /// Whether the assay's cut yields are complete: it has input cuts, or complete molecular
        /// input when it uses molecular characterization.
        /// </summary>
        public static bool IsCutYieldCompleted(IUnityContainer container, IValvariaAssay assay)
        {
            if (assay == null)
            {
                return false;
            }
            if (assay.MolecularCharacterization && assay.MolChar != null)
            {
                return assay.MolChar.InputComplete;
            }
            IValvariaPropertiesForCutsTable input;
            return assay.namedRawDataCuts.TryGetValue("Input", out input) && input != null && input.Cuts != null && input.Cuts.Length > 0;
        }

        /// <summary>
        /// Writes the characterized property table of each assay flagged true to a CSV file named
        /// after it in the options' temporary folder, and reports the folder on the status bar.
        /// </summary>
        public static void ExportAssaysToCSVFiles(System.Collections.Generic.Dictionary<string, bool> assays, IUnityContainer container, IEventAggregator eventAggregator)
        {
            UI.Infrastructure.IValvariaOptions options = container.Resolve<UI.Infrastructure.IValvariaOptions>();
            IValvariaCase valvariaCase = container.Resolve<UI.Infrastructure.IValvariaDocument>().GetCurrentCase();
            string folder = options.TempPath;
            foreach (System.Collections.Generic.KeyValuePair<string, bool> pair in assays)
            {
                IValvariaAssay assay = pair.Value ? valvariaCase.FindAssay(pair.Key) : null;
                if (assay == null || assay.Characterization == null)
                {
                    continue;
                }
                System.Text.StringBuilder csv = new System.Text.StringBuilder("Property");
                System.Collections.Generic.List<IValvariaCutDescription> cuts = assay.Characterization.Cuts.Cuts.ToList();
                foreach (IValvariaCutDescription cut in cuts)
                {
                    csv.Append(',').Append(cut.Name);
                }
                csv.AppendLine();
                foreach (IValvariaPropertyInstance inst in assay.Characterization.Properties.PropertyInstances)
                {
                    csv.Append(inst.Property == null ? string.Empty : inst.Property.Name);
                    foreach (IValvariaCutDescription cut in cuts)
                    {
                        IValvariaPropertyValue value = assay.Characterization[cut, inst];
                        csv.Append(',');
                        if (value != null && value.VType != ValvariaValueType.Empty)
                        {
                            csv.Append(value.ValueSI.ToString(System.Globalization.CultureInfo.InvariantCulture));
                        }
                    }
                    csv.AppendLine();
                }
                System.IO.File.WriteAllText(System.IO.Path.Combine(folder, pair.Key + ".csv"), csv.ToString());
            }
            if (eventAggregator != null)
            {
                eventAggregator.GetEvent<BelneLia.Visualisation.CommonShell.UpdateStatusTextEvent>().Publish(new BelneLia.Visualisation.CommonShell.UpdateStatusTextEventArgs { Text = folder });
            }
        }

        /// <summary>
        /// Opens the planning CSV export for the assays, each flagged when selected.
        /// </summary>
        public static void ExportAssaysToPIMSCSVFile(System.Collections.Generic.Dictionary<string, bool> assays, IUnityContainer container)
        {
            UI.Infrastructure.IValvariaViewModel viewModel = container.Resolve<UI.Infrastructure.IValvariaViewModel>("VALVARIAGeneratePIMSCSVFileViewModel");
            viewModel.RunCommand("ShowWizard", assays);
        }

        /// <summary>
        /// The row label of a property: its name with its parameter, as the tag's parameter
        /// describes it; the property's name when the tag has no parameter.
        /// </summary>
        public static string GetDescriptionStringFromTag(VALVARIADataTag tag, IValvariaProperty property)
        {
            if (tag == null || tag.PropertyParameter == null || string.IsNullOrEmpty(tag.PropertyParameter.PropertyName))
            {
                return property == null ? string.Empty : property.Name;
            }
            return GetDescriptionStringFromParameter(tag.PropertyParameter, tag.Case == null ? null : tag.Case.CurrentUnits);
        }
    }
}
