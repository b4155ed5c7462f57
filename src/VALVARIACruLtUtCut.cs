/*
 * Pairs a cut description with lower and upper temperatures and a separately stored actual upper
 * temperature. It is plain settable data, with no checks on the order of the temperatures.
 */
namespace BelneLia.TorroRex.BasicScreens
{
    using BelneLia.TorroRex.Infrastructure;

    public class VALVARIACruLtUtCut
    {
        public double LowerTemperature
        {
            get;
            set;
        }

        public double UpperTemperature
        {
            get;
            set;
        }

        public IValvariaCutDescription Cut
        {
            get;
            set;
        }

        public double ActualUpperTemperature
        {
            get;
            set;
        }
    }
}
