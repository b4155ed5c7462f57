// Stand-in for the host's case interface: the members the module calls.
using System;
using System.Collections.Generic;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A case: the assays the user works on.
    /// </summary>
    public interface IValvariaCase
    {
        /// <summary>
        /// The case's identity.
        /// </summary>
        Guid uuid { get; }

        /// <summary>
        /// The assays of the case, in order.
        /// </summary>
        IList<IValvariaAssay> Assays { get; }

        /// <summary>
        /// Adds a new, empty assay of that name to the case and returns it.
        /// </summary>
        IValvariaAssay CreateAssay(string name);

        /// <summary>
        /// Removes the assay from the case.
        /// </summary>
        void RemoveAssay(IValvariaAssay assay);

        /// <summary>
        /// The units the case shows values in.
        /// </summary>
        IValvariaUnitSet CurrentUnits { get; set; }

        /// <summary>
        /// A new instance of the named property, or null when the case knows no such property.
        /// </summary>
        IValvariaPropertyInstance CreatePropertyInstance(string propertyName);

        /// <summary>
        /// The case's first assay of that name, or null.
        /// </summary>
        IValvariaAssay FindAssay(string name);

        /// <summary>
        /// A new, empty blend of the case; it joins the case's assays when saved as an assay.
        /// </summary>
        IValvariaBlend CreateBlend();

        /// <summary>
        /// The case's own (user defined) properties.
        /// </summary>
        IValvariaPropertyGroup CaseProps { get; }
    
        /// <summary>
        /// The case's name: the path of its file once saved.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// The case's fluid packages.
        /// </summary>
        IList<IValvariaAssayRefsys> FluidPackages { get; }

        /// <summary>
        /// The name of the fluid package new assays get.
        /// </summary>
        string DefaultRefsysFP { get; set; }

        /// <summary>
        /// The fluid package of that id, or null.
        /// </summary>
        IValvariaAssayRefsys FindFluidPackage(Guid id);

        /// <summary>
        /// The fluid package of that name, or null.
        /// </summary>
        IValvariaAssayRefsys FindFluidPackage(string name);

        /// <summary>
        /// The assays summary: the assays and the property columns added to it.
        /// </summary>
        IValvariaAssaySummaryTable SummaryTable { get; }

        /// <summary>
        /// Adds a copy of the assay under the new name and returns it.
        /// </summary>
        IValvariaAssay CopyAssay(IValvariaAssay source, string newName);
    }
}
