/*
 * Sorts cut descriptions by upper temperature in current units, lowest first. When temperatures
 * are equal, it breaks the tie with each cut's yield from the assay characterization, using weight
 * or volume yield as ByWt selects. With no Assay set, equal temperatures compare as equal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.BasicScreens
{
    public class CompareCutDescription : IComparer<IValvariaCutDescription>
    {
        public bool ByWt { get; set; }
        public IValvariaAssay Assay { get; set; }
        public int Compare(IValvariaCutDescription x, IValvariaCutDescription y)
        {
            if (x.UpperTemperature.ValueInCurrentUnits > y.UpperTemperature.ValueInCurrentUnits)
                return 1;
            else if (x.UpperTemperature.ValueInCurrentUnits == y.UpperTemperature.ValueInCurrentUnits)
            {
                // Yields come from the assay, so without one the tie stays unbroken.
                if (Assay ==null)
                     return 0;

                String propname = String.Empty;
                // The property name chosen here is the key looked up in each cut's
                // characterization values.
                if (ByWt)
                {
                    propname = "CutYieldByWt";
                }
                else
                {
                    propname = "CutYieldByVol";
                }
                double xyield = 0;
                var xkvps = this.Assay.Characterization.ValuesForCut(x);
                var xkvp = xkvps.FirstOrDefault(kvp => kvp.Key.Property.Name.Equals(propname));
                // A cut with no value for the chosen yield property counts as having yield 0.
                if (xkvp.Value == null)
                    xyield = 0;
                else
                    xyield = xkvp.Value.ValueInCurrentUnits;

                double yyield = 0;
                var ykvps = this.Assay.Characterization.ValuesForCut(y);
                var ykvp = ykvps.FirstOrDefault(kvp => kvp.Key.Property.Name.Equals(propname));
                if (ykvp.Value == null)
                    yyield = 0;
                else
                    yyield = ykvp.Value.ValueInCurrentUnits;
                // Higher yield sorts later, e.g. 12.5 against 8.0 returns 1.
                if (xyield > yyield)
                    return 1;
                else if (xyield == yyield)
                    return 0;

                return -1;
            }
            else
                return -1;
        }
    }
}
