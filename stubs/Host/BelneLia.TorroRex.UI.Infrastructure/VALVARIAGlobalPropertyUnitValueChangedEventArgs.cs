// Stand-in for the arguments of the host's event: when a property's unit changed for the whole program.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The arguments of the event published when a property's unit changed for the whole program.
    /// </summary>
    public class VALVARIAGlobalPropertyUnitValueChangedEventArgs
    {
        /// <summary>
        /// The property whose unit changed.
        /// </summary>
        public string PropertyName { get; set; }

        /// <summary>
        /// The new unit.
        /// </summary>
        public string UnitName { get; set; }
    }
}
