namespace BelneLia.TorroRex.BasicScreens
{
    using System.Collections.Generic;
    using BelneLia.TorroRex.Infrastructure;
    using BelneLia.TorroRex.Localization;

    /// <summary>
    /// A column of an assay library grid: like VALVARIACutPropertyVM, limited to whole-crude
    /// properties (the library keeps no cuts to choose).
    /// </summary>
    public class VALVARIALimitedCutPropertyVM : VALVARIACutPropertyVM
    {
        /// <summary>
        /// Initializes a new instance of the VALVARIALimitedCutPropertyVM class.
        /// </summary>
        /// <param name="propertyGroups">The property definitions by group name.</param>
        /// <param name="currentUnits">The unit set giving each dimension's default unit.</param>
        /// <param name="compList">The component names offered for component properties.</param>
        /// <param name="bindColumnIndex">The data column the property is shown in.</param>
        public VALVARIALimitedCutPropertyVM(Dictionary<string, List<IValvariaProperty>> propertyGroups, IValvariaUnitSet currentUnits, List<string> compList, int bindColumnIndex)
            : base(propertyGroups, currentUnits, compList, false, bindColumnIndex, null)
        {
            this.CutName = VALVARIABasicScreensResource.TextCutNameWholeCrude;
            this.CutIBPString = VALVARIABasicScreensResource.TextIBP;
            this.CutFBPString = VALVARIABasicScreensResource.TextFBP;
        }

        /// <summary>
        /// Makes a description column of a library grid.
        /// </summary>
        /// <param name="descriptionType">The description item.</param>
        /// <param name="displayName">The column header.</param>
        /// <param name="bindColumnIndex">The data column.</param>
        /// <returns>The column's view model.</returns>
        public static VALVARIALimitedCutPropertyVM CreateLimitedDescription(ValvariaDescriptionItemType descriptionType, string displayName, int bindColumnIndex)
        {
            VALVARIALimitedCutPropertyVM vm = new VALVARIALimitedCutPropertyVM(null, null, null, bindColumnIndex);
            vm.InitializeDescription(descriptionType, displayName);
            return vm;
        }
    }
}
