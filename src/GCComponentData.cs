/*
 * Carries one component's name, type and four unit-bearing readings: yield, boiling point, and the
 * low and upper cut temperatures.
 */
using System;

namespace BelneLia.TorroRex.BasicScreens
{
    public class GCComponentData
    {
        public string Name { get; set; }
        public DoulbeVariable Yield{ get; set; }
        public DoulbeVariable BoilingPoint { get; set; }
        public string Type { get; set; }
        public DoulbeVariable cutLowTemperature { get; set; }
        public DoulbeVariable cutUppertemperature { get; set; }

        /// <summary>
        /// Stores each argument as given, without null checks; the DoulbeVariable objects are
        /// referenced, not copied, so later changes made through the caller's references show here.
        /// </summary>
        public GCComponentData(string name, string type, DoulbeVariable yield, DoulbeVariable bp, DoulbeVariable lt, DoulbeVariable ut)
        {
            Name = name;
            Type = type;
            Yield = yield;
            BoilingPoint = bp;
            cutLowTemperature = lt;
            cutUppertemperature = ut;

        }

    }
}
