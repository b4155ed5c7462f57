// Stand-in for the host's entry to the molecular characterization screen, which the module
// implements and registers.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Opens the molecular characterization screen.
    /// </summary>
    public interface IValvariaMolecularCharacterizationEntrance
    {
        /// <summary>
        /// Shows the molecular characterization screen.
        /// </summary>
        void ShowMolecularCharacterizationScreen();
    }
}
