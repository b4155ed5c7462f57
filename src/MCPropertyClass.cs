namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// The kinds of regression property, by the molecule classes their data points inform.
    /// </summary>
    public enum MCPropertyClass
    {
        /// <summary>
        /// Bulk properties (yields, density, PNA, ...): they inform the hydrocarbon classes.
        /// </summary>
        General,

        /// <summary>
        /// Sulfur contents: the sulfur classes.
        /// </summary>
        Sulfur,

        /// <summary>
        /// Nitrogen contents: the nitrogen classes.
        /// </summary>
        Nitrogen,

        /// <summary>
        /// Acid contents and acid number: the oxygen classes.
        /// </summary>
        Oxygen,

        /// <summary>
        /// Nickel and vanadium contents: the porphyrin classes.
        /// </summary>
        Metal,

        /// <summary>
        /// Viscosities: the viscosity parameters.
        /// </summary>
        Viscosity
    }
}
