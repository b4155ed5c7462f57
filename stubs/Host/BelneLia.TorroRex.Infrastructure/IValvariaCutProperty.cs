// Stand-in for the host's cut property (a property of an assay over a cut, or of the whole crude,
// or an assay description item shown as a column): the members the module calls.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A property over a cut of an assay.
    /// </summary>
    public interface IValvariaCutProperty
    {
        /// <summary>
        /// The text describing the cut property, such as "Density [Whole Crude]".
        /// </summary>
        string Description { get; set; }

        /// <summary>
        /// Which kind of item the column shows: a property or an assay description item.
        /// </summary>
        ValvariaDescriptionItemType DescriptionItem { get; set; }

        /// <summary>
        /// The property instance (definition, unit, parameter).
        /// </summary>
        IValvariaPropertyInstance Property { get; set; }

        /// <summary>
        /// True when the property is taken over the whole crude rather than a cut.
        /// </summary>
        bool WholeCrude { get; set; }

        /// <summary>
        /// The cut's name.
        /// </summary>
        string CutName { get; set; }

        /// <summary>
        /// The cut's lower bound as text (a temperature or IBP).
        /// </summary>
        string LowerBound { get; set; }

        /// <summary>
        /// The cut's upper bound as text (a temperature or FBP).
        /// </summary>
        string UpperBound { get; set; }
    }
}
