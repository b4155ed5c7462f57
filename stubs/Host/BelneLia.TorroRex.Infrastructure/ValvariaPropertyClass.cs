// Stand-in for the host's classes of properties.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// What kind of property a property definition is.
    /// </summary>
    public enum ValvariaPropertyClass
    {
        NA,
        OilProperty,
        Measured
    }
}
