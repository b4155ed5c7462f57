// Stand-in for the host's kinds of stream of a back blending.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// The stream a cut of a back blending belongs to.
    /// </summary>
    public enum ValvariaStreamType
    {
        /// <summary>The light stream (light ends, components).</summary>
        valvariaStreamType_Light,

        /// <summary>The heavy stream (distillation and properties).</summary>
        valvariaStreamType_Heavy
    }
}
