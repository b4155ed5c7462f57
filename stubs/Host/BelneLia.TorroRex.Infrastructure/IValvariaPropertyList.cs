// Stand-in for the host's list of property definitions: the members the module calls.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// The property definitions known to the program.
    /// </summary>
    public interface IValvariaPropertyList
    {
        /// <summary>
        /// The property of that name, or null.
        /// </summary>
        IValvariaProperty Find(string name);

        /// <summary>
        /// The property definitions by group.
        /// </summary>
        IValvariaPropertyGroupList GroupList { get; }

        /// <summary>
        /// Removes a user (formula) property definition.
        /// </summary>
        bool RemoveProperty(IValvariaProperty property);

        /// <summary>
        /// Every property of the program.
        /// </summary>
        System.Collections.Generic.IEnumerable<IValvariaProperty> Properties { get; }
    }
}
