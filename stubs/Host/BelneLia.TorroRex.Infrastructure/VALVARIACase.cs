// Stand-in for the host's case: a plain list of assays, and the property definitions it creates
// property instances from.
using System;
using System.Collections.Generic;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A plain case.
    /// </summary>
    public class VALVARIACase : IValvariaCase
    {
        private readonly Guid _uuid = Guid.NewGuid();
        private readonly List<IValvariaAssay> _assays = new List<IValvariaAssay>();

        /// <summary>
        /// The case's identity, new for each case.
        /// </summary>
        public Guid uuid
        {
            get { return _uuid; }
        }

        /// <summary>
        /// The property definitions the case knows; none when null.
        /// </summary>
        public IValvariaPropertyList PropertyList { get; set; }

        /// <summary>
        /// The assays of the case, in order.
        /// </summary>
        public IList<IValvariaAssay> Assays
        {
            get { return _assays; }
        }

        /// <summary>
        /// Adds a new, empty assay of that name (its description's name too) to the case and
        /// returns it.
        /// </summary>
        public IValvariaAssay CreateAssay(string name)
        {
            VALVARIAAssay assay = new VALVARIAAssay(name);
            assay.Description.Name = name;
            _assays.Add(assay);
            return assay;
        }

        /// <summary>
        /// Removes the assay from the case.
        /// </summary>
        public void RemoveAssay(IValvariaAssay assay)
        {
            _assays.Remove(assay);
        }

        /// <summary>
        /// The units the case shows values in.
        /// </summary>
        public IValvariaUnitSet CurrentUnits { get; set; }

        /// <summary>
        /// A new instance of the named property of PropertyList, or null when it has none.
        /// </summary>
        public IValvariaPropertyInstance CreatePropertyInstance(string propertyName)
        {
            IValvariaProperty property = PropertyList == null ? null : PropertyList.Find(propertyName);
            return property == null ? null : new VALVARIAPropertyInstance(property);
        }

        /// <summary>
        /// The case's first assay of that name (exact match), or null.
        /// </summary>
        public IValvariaAssay FindAssay(string name)
        {
            return _assays.Find(a => a != null && string.Equals(a.Name, name, StringComparison.Ordinal));
        }

        /// <summary>
        /// A new, empty blend of the case; it joins the case's assays when saved as an assay.
        /// </summary>
        public IValvariaBlend CreateBlend()
        {
            return new VALVARIABlend(this);
        }

        /// <summary>
        /// The case's own (user defined) properties; empty until the caller sets them.
        /// </summary>
        public IValvariaPropertyGroup CaseProps { get; set; } = new VALVARIAPropertyGroup("User Defined", new List<IValvariaProperty>());
    
        private readonly List<IValvariaAssayRefsys> _fluidPackages = new List<IValvariaAssayRefsys>();
        private VALVARIAAssaySummaryTable _summaryTable;

        /// <summary>
        /// The case's name: the path of its file once saved.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The case's fluid packages.
        /// </summary>
        public IList<IValvariaAssayRefsys> FluidPackages
        {
            get { return _fluidPackages; }
        }

        /// <summary>
        /// The name of the fluid package new assays get.
        /// </summary>
        public string DefaultRefsysFP { get; set; }

        /// <summary>
        /// The fluid package of that id, or null.
        /// </summary>
        public IValvariaAssayRefsys FindFluidPackage(Guid id)
        {
            return _fluidPackages.Find(p => p.uuid == id);
        }

        /// <summary>
        /// The fluid package of that name, or null.
        /// </summary>
        public IValvariaAssayRefsys FindFluidPackage(string name)
        {
            return _fluidPackages.Find(p => string.Equals(p.FluidPackageName, name));
        }

        /// <summary>
        /// The assays summary: the case's assays and the property columns added to it.
        /// </summary>
        public IValvariaAssaySummaryTable SummaryTable
        {
            get
            {
                if (_summaryTable == null)
                {
                    _summaryTable = new VALVARIAAssaySummaryTable(this);
                }
                return _summaryTable;
            }
        }

        /// <summary>
        /// Adds a copy of the assay under the new name: its kind, method, fluid package,
        /// description (with its whole crude values, copied) and tables.
        /// </summary>
        public IValvariaAssay CopyAssay(IValvariaAssay source, string newName)
        {
            VALVARIAAssay copy = (VALVARIAAssay)CreateAssay(newName);
            copy.AssayType = source.AssayType;
            copy.MolecularCharacterization = source.MolecularCharacterization;
            copy.AdjustBulk = source.AdjustBulk;
            copy.IsFromLibrary = source.IsFromLibrary;
            copy.IsEditInput = source.IsEditInput;
            copy.RefsysFluidPkg = source.RefsysFluidPkg;
            IValvariaAssayDescription from = source.Description;
            IValvariaAssayDescription to = copy.Description;
            to.Name = newName;
            to.Status = from.Status;
            to.Description = from.Description;
            to.SampleId = from.SampleId;
            to.PIMSTag = from.PIMSTag;
            to.Well = from.Well;
            to.Country = from.Country;
            to.Region = from.Region;
            to.SourceReference = from.SourceReference;
            to.AssayDateAsString = from.AssayDateAsString;
            to.CharacterizationNotes = from.CharacterizationNotes;
            to.LaboratoryName = from.LaboratoryName;
            to.SampleDateAsString = from.SampleDateAsString;
            to.FromSource = from.FromSource;
            to.CharacterizedBy = from.CharacterizedBy;
            to.CharacterizationDateAsString = from.CharacterizationDateAsString;
            foreach (IValvariaPropertyInstance instance in from.DetailProperties.PropertyInstances)
            {
                IValvariaPropertyValue value = from.DetailBulkValue(instance);
                VALVARIAPropertyValue bulk = value == null ? null : new VALVARIAPropertyValue(value.ValueSI) { VType = value.VType };
                ((VALVARIAAssayDescription)to).SetDetailBulkValue(instance, bulk);
            }
            copy.Characterization.MergeAndOverwrite(source.Characterization);
            copy.ComponentData.MergeAndOverwrite(source.ComponentData);
            copy.DistillationData.MergeAndOverwrite(source.DistillationData);
            foreach (KeyValuePair<string, IValvariaPropertiesForCutsTable> pair in source.namedRawDataCuts)
            {
                IValvariaPropertiesForCutsTable table;
                if (!copy.namedRawDataCuts.TryGetValue(pair.Key, out table))
                {
                    table = copy.CreateRawDataTable(pair.Key);
                }
                table.MergeAndOverwrite(pair.Value);
            }
            return copy;
        }
    }
}
