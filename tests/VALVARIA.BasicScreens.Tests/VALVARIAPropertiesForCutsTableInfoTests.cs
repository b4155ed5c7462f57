/*
 * Checks that the table keeps one value slot per cut and property pair, whatever order the cuts
 * and properties are added in. It also checks that removing either side drops its slots, and that
 * reads or writes for pairs not in the table give null or do nothing.
 */
using System.Linq;
using BelneLia.TorroRex.BasicScreens;

namespace VALVARIA.BasicScreens.Tests
{
    public class VALVARIAPropertiesForCutsTableInfoTests
    {
        [Fact]
        public void EveryCutGetsASlotForEveryPropertyWhicheverIsAddedFirst()
        {
            VALVARIAPropertiesForCutsTableInfo table = new VALVARIAPropertiesForCutsTableInfo();
            VALVARIACutDescInfo early = new VALVARIACutDescInfo { CutName = "early" };
            VALVARIAPropInsInfo density = new VALVARIAPropInsInfo { PropertyName = "Density" };
            VALVARIACutDescInfo late = new VALVARIACutDescInfo { CutName = "late" };
            table.AddCutDescInfo(early);
            table.AddPropInsInfo(density);
            table.AddCutDescInfo(late);
            // A second add of the same cut should leave one entry, so the assertion expects
            // exactly early then late.
            table.AddCutDescInfo(early);

            table.SetCutPropValue(early, density, 0.85);
            // Density was added before late, so late's slot has to come from adding late, not from
            // adding density.
            table.SetCutPropValue(late, density, 0.91);

            Assert.Equal(new[] { early, late }, table.CutInfos.ToArray());
            Assert.Equal(0.85, table[early, density]);
            Assert.Equal(0.91, table[late, density]);
        }

        [Fact]
        public void RemovingDropsTheSlotsAndSettingAPairNotAddedIsIgnored()
        {
            VALVARIAPropertiesForCutsTableInfo table = new VALVARIAPropertiesForCutsTableInfo();
            VALVARIACutDescInfo cut = new VALVARIACutDescInfo { CutName = "cut" };
            VALVARIAPropInsInfo sulfur = new VALVARIAPropInsInfo { PropertyName = "Sulfur" };
            VALVARIAPropInsInfo stranger = new VALVARIAPropInsInfo { PropertyName = "Stranger" };
            table.AddCutDescInfo(cut);
            table.AddPropInsInfo(sulfur);
            table.SetCutPropValue(cut, sulfur, 1.5);
            // Stranger was never added, so this write should be dropped.
            table.SetCutPropValue(cut, stranger, 7);

            Assert.Null(table[cut, stranger]);

            table.RemovePropInsInfo(sulfur);
            Assert.Null(table[cut, sulfur]);
            Assert.Empty(table.PropertyInfos);

            table.AddPropInsInfo(sulfur);
            // Re-adding sulfur should give an empty slot, not the 1.5 stored before removal.
            Assert.Null(table[cut, sulfur]);

            table.RemoveCutInfo(cut);
            table.SetCutPropValue(cut, sulfur, 2);
            Assert.Null(table[cut, sulfur]);
            Assert.Empty(table.CutInfos);
        }
    }
}
