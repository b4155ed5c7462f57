// Stand-in for the host's base interface of its model objects: the members the module calls.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A model object with an identity.
    /// </summary>
    public interface IValvariaObject
    {
        /// <summary>
        /// The object's identity.
        /// </summary>
        System.Guid uuid { get; }
    }
}
