// Stand-in for the host's cut description: a plain holder of what callers set and read.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A plain cut description.
    /// </summary>
    public class VALVARIACutDescription : IValvariaCutDescription
    {
        private readonly VALVARIATemperature _lowerTemperature = new VALVARIATemperature();
        private readonly VALVARIATemperature _upperTemperature = new VALVARIATemperature();

        /// <summary>
        /// The cut's name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The cut's lower (initial) temperature.
        /// </summary>
        public VALVARIATemperature LowerTemperature
        {
            get { return _lowerTemperature; }
        }

        /// <summary>
        /// The cut's upper (final) temperature.
        /// </summary>
        public VALVARIATemperature UpperTemperature
        {
            get { return _upperTemperature; }
        }

        /// <summary>
        /// The pure component the cut stands for, if any.
        /// </summary>
        public string ComponentName { get; set; }

        /// <summary>
        /// The basis of the cut's distillation curve.
        /// </summary>
        public string LightBasis { get; set; }

        /// <summary>
        /// The engine's code of the cut's distillation curve type.
        /// </summary>
        public string CurveType { get; set; }

        /// <summary>
        /// Which stream of a back blending the cut belongs to; heavy unless set.
        /// </summary>
        public ValvariaStreamType StreamType { get; set; } = ValvariaStreamType.valvariaStreamType_Heavy;

        /// <summary>
        /// The cut's class, as the engine names it.
        /// </summary>
        public string Class { get; set; }

        /// <summary>
        /// The unit the cut's temperatures are shown in.
        /// </summary>
        public IValvariaUnitValue TemperatureUnit { get; set; }

        /// <summary>
        /// The cut's id, new for each cut.
        /// </summary>
        public System.Guid uuid { get; } = System.Guid.NewGuid();
    }
}
