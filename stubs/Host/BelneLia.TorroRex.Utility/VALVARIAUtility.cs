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
        /// Shows the assays summary screen. The host's shell navigates there; this stand-in has no
        /// shell to navigate.
        /// </summary>
        public static void NavigateToAssaysSummary(IUnityContainer container, IEventAggregator eventAggregator)
        {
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
    }
}
