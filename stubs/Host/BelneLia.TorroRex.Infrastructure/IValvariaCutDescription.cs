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

        /// <summary>
        /// The basis of the cut's distillation curve: the engine's name of mass or volume.
        /// </summary>
        string LightBasis { get; set; }

        /// <summary>
        /// The engine's code of the cut's distillation curve type, such as "TBP".
        /// </summary>
        string CurveType { get; set; }

        /// <summary>
        /// Which stream of a back blending the cut belongs to, light or heavy.
        /// </summary>
        ValvariaStreamType StreamType { get; set; }

        /// <summary>
        /// The cut's class, as the engine names it.
        /// </summary>
        string Class { get; set; }

        /// <summary>
        /// The unit the cut's temperatures are shown in; null for the case's unit.
        /// </summary>
        IValvariaUnitValue TemperatureUnit { get; set; }

        /// <summary>
        /// The cut's id.
        /// </summary>
        System.Guid uuid { get; }
    }
}
