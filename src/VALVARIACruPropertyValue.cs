/*
 * Holds one parsed value: an untyped Value, its unit, a ValueType tag telling how to read Value,
 * and an actual temperature.
 */
namespace BelneLia.TorroRex.BasicScreens
{
    using BelneLia.TorroRex.Infrastructure;
    using System;

    public class VALVARIACruPropertyValue
    {
        public object Value { get; set; }

        public string Unit { get; set; }

        public VALVARIACruPropertyValueType ValueType { get; set; }
        
        public double ActualTemperature { get; set; }
    }
}
