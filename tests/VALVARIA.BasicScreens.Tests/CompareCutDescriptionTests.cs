/*
 * Checks CompareCutDescription, which orders cuts by upper temperature. When an assay is set, ties
 * are broken by the cut's weight or volume yield, read from the assay's characterization table,
 * and a missing yield counts as zero. Without an assay, equal upper temperatures compare as 0, and
 * otherwise the comparer returns exactly -1 or 1.
 */
using System.Collections.Generic;
using BelneLia.TorroRex.BasicScreens;
using BelneLia.TorroRex.Infrastructure;

namespace VALVARIA.BasicScreens.Tests
{
    public class CompareCutDescriptionTests
    {
        /// <summary>
        /// Only the name and the upper temperature in current units are set, since those plus the
        /// yield are what the comparer reads.
        /// </summary>
        private static VALVARIACutDescription Cut(string name, double upper)
        {
            VALVARIACutDescription cut = new VALVARIACutDescription { Name = name };
            cut.UpperTemperature.ValueInCurrentUnits = upper;
            return cut;
        }

        [Fact]
        public void SortsByUpperTemperatureThenByTheChosenYieldWithAMissingYieldAsZero()
        {
            VALVARIAAssay assay = new VALVARIAAssay("A");
            // Casts to the concrete table to use its indexer setter and store the values directly.
            VALVARIAPropertiesForCutsTable table = (VALVARIAPropertiesForCutsTable)assay.Characterization;
            VALVARIAPropertyInstance byWt = new VALVARIAPropertyInstance(new VALVARIAProperty("CutYieldByWt"));
            VALVARIAPropertyInstance byVol = new VALVARIAPropertyInstance(new VALVARIAProperty("CutYieldByVol"));
            VALVARIACutDescription hot = Cut("hot", 400);
            VALVARIACutDescription fiveWt = Cut("fiveWt", 200);
            VALVARIACutDescription noYield = Cut("noYield", 200);
            VALVARIACutDescription twoWt = Cut("twoWt", 200);
            // By weight: noYield reads 0, twoWt 2 and fiveWt 5, and hot sorts last on 400. That
            // gives noYield, twoWt, fiveWt, hot.
            table[fiveWt, byWt] = new VALVARIAPropertyValue(5);
            table[fiveWt, byVol] = new VALVARIAPropertyValue(1);
            table[twoWt, byWt] = new VALVARIAPropertyValue(2);
            table[twoWt, byVol] = new VALVARIAPropertyValue(9);
            // An explicit null cell is treated the same as a missing one, so it counts as a yield
            // of 0.
            table[noYield, byWt] = null;

            List<IValvariaCutDescription> cuts = new List<IValvariaCutDescription> { hot, fiveWt, noYield, twoWt };
            cuts.Sort(new CompareCutDescription { Assay = assay, ByWt = true });
            Assert.Equal(new IValvariaCutDescription[] { noYield, twoWt, fiveWt, hot }, cuts);

            // By volume: noYield has no volume cell (0), fiveWt has 1 and twoWt has 9, so the two
            // swap places.
            cuts.Sort(new CompareCutDescription { Assay = assay, ByWt = false });
            Assert.Equal(new IValvariaCutDescription[] { noYield, fiveWt, twoWt, hot }, cuts);
        }

        [Fact]
        public void WithoutAnAssayEqualUpperTemperaturesCompareEqual()
        {
            CompareCutDescription compare = new CompareCutDescription();
            Assert.Equal(0, compare.Compare(Cut("a", 300), Cut("b", 300)));
            // The comparer returns exactly -1 and 1, not just any negative or positive number.
            Assert.Equal(-1, compare.Compare(Cut("a", 100), Cut("b", 300)));
            Assert.Equal(1, compare.Compare(Cut("a", 500), Cut("b", 300)));
        }
    }
}
