// Stand-in for the host's cut description interface: the members the module calls.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A cut: its name and its temperature range.
    /// </summary>
    public interface IValvariaCutDescription
    {
        /// <summary>
        /// The cut's name.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// The cut's lower (initial) temperature.
        /// </summary>
        VALVARIATemperature LowerTemperature { get; }

        /// <summary>
        /// The cut's upper (final) temperature.
        /// </summary>
        VALVARIATemperature UpperTemperature { get; }

        /// <summary>
        /// The pure component the cut stands for, if any.
        /// </summary>
        string ComponentName { get; set; }
    }
}
