// Stand-in for the host's states of a value.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// The state of a value.
    /// </summary>
    public enum ValvariaValueState
    {
        ValvariaValueStateEmpty,
        ValvariaValueStateData
    }
}
