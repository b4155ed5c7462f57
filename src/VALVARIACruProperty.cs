/*
 * Represents one property entry parsed from a CRU file: its code, descriptive fields, a parameter
 * and a list of X/Y value pairs. The pair helpers read the first or last pair and return null
 * instead of throwing when the list is null or empty, or when the chosen pair is null.
 * GetPercentUnit and GetCodeUnit both work from the first pair's Y value and recognise only the
 * units "LV%", "WT%" and "PPM".
 */
namespace BelneLia.TorroRex.BasicScreens
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using BelneLia.TorroRex.Infrastructure;

    public class VALVARIACruProperty
    {
        public string Code { get; set; }

        public double GCYield { get; set; }

        public string Digit { get; set; }
        
        public string Description { get; set; }

        public double ParameterValue { get; set; }

        public string ParameterStringValue { get; set; }

        public string ParameterUnit { get; set; }

        public string DefaultPropertyUnit
        { 
            get; 
            set; 
        }    
              
        public List<VALVARIACruPropertyValuePair> PropertyValuePairs { get; set; }

        /// <summary>
        /// Returns X of the first pair. The result is null when the list is null or empty, when the
        /// first pair is null, or when that pair's X is null.
        /// </summary>
        public VALVARIACruPropertyValue GetPropertyValueXForOnePair()
        {
            VALVARIACruPropertyValue xPropertyValue = null;
            if (this.PropertyValuePairs != null)
            {
                if (this.PropertyValuePairs.Count > 0)
                {
                    VALVARIACruPropertyValuePair pair = this.PropertyValuePairs[0];
                    if (pair != null)
                    {
                        xPropertyValue = pair.X;
                    }
                }
            }

            return xPropertyValue;
        }

        /// <summary>
        /// Same checks as the X helper, but returns Y of the first pair. Both unit methods below
        /// rely on it.
        /// </summary>
        public VALVARIACruPropertyValue GetPropertyValueYForOnePair()
        {
            VALVARIACruPropertyValue yPropertyValue = null;
            if (this.PropertyValuePairs != null)
            {
                if (this.PropertyValuePairs.Count > 0)
                {
                    VALVARIACruPropertyValuePair pair = this.PropertyValuePairs[0];
                    if (pair != null)
                    {
                        yPropertyValue = pair.Y;
                    }
                }
            }

            return yPropertyValue;
        }

        public VALVARIACruPropertyValue GetPropertyValueXForLastPair()
        {
            VALVARIACruPropertyValue xPropertyValue = null;
            if (this.PropertyValuePairs != null)
            {
                if (this.PropertyValuePairs.Count > 0)
                {
                    // Last() comes from LINQ and throws InvalidOperationException on an empty
                    // list. The Count check above keeps it from being reached in that case.
                    VALVARIACruPropertyValuePair pair = this.PropertyValuePairs.Last();
                    if (pair != null)
                    {
                        xPropertyValue = pair.X;
                    }
                }
            }

            return xPropertyValue;
        }

        /// <summary>
        /// Example: a first-pair Y of type Double with a non-null value and unit "WT%" gives "WT%".
        /// With unit "DEGF" the method returns Code. With no Y value it returns
        /// DefaultPropertyUnit.
        /// </summary>
        public string GetPercentUnit()
        {
            string unit = string.Empty;
            VALVARIACruPropertyValue yPropertyValue = this.GetPropertyValueYForOnePair();
            if (yPropertyValue == null)
            {
                return this.DefaultPropertyUnit;
            }

            // The unit is read only for a Double value that is present. Any other Y type leaves
            // unit empty, which leads to the Code fallback.
            if (yPropertyValue.ValueType == VALVARIACruPropertyValueType.Double
                && yPropertyValue.Value != null)
            {
                unit = yPropertyValue.Unit;
            }

            // string.Equals here is ordinal and case-sensitive, so "wt%" is not recognised.
            if (!string.IsNullOrEmpty(unit)
                && (unit.Equals("LV%")
                || unit.Equals("WT%")
                || unit.Equals("PPM")))
            {
                return unit;
            }

            return this.Code;
        }

        /// <summary>
        /// Differs from GetPercentUnit when there is no Y value: it returns string.Empty, not
        /// DefaultPropertyUnit. Example: Code "SULFUR" with Y unit "WT%" gives "SULFUR WT%"; any
        /// other unit gives "SULFUR".
        /// </summary>
        public string GetCodeUnit()
        {
            string unit = string.Empty;
            VALVARIACruPropertyValue yPropertyValue = this.GetPropertyValueYForOnePair();

            if (yPropertyValue == null)
            {
                return string.Empty;
            }

            if (yPropertyValue.ValueType == VALVARIACruPropertyValueType.Double
                && yPropertyValue.Value != null)
            {
                unit = yPropertyValue.Unit;
            }

            if (!string.IsNullOrEmpty(unit)
                && (unit.Equals("LV%")
                || unit.Equals("WT%")
                || unit.Equals("PPM")))
            {
                return this.Code + " " + unit;
            }

            return this.Code;
        }
    }
}
