// Stand-in for Prism v1's ModuleAttribute: names a module class for the host's module catalog.
using System;

namespace Microsoft.Practices.Composite.Modularity
{
    /// <summary>
    /// Marks a class as a module and gives the name the module catalog knows it by.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ModuleAttribute : Attribute
    {
        /// <summary>
        /// The name of the module.
        /// </summary>
        public string ModuleName { get; set; }
    }
}
