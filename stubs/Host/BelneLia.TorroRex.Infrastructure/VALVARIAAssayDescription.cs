// Stand-in for the host's assay description: a plain holder of what callers set and read.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A plain assay description; a new assay is input only.
    /// </summary>
    public class VALVARIAAssayDescription : IValvariaAssayDescription
    {
        /// <summary>
        /// The state of the assay's characterization.
        /// </summary>
        public ValvariaAssayStatus Status { get; set; } = ValvariaAssayStatus.ValvariaAssayInputOnly;

        /// <summary>
        /// The assay's name as its source gives it.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Free text describing the assay.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// The sample's identifier.
        /// </summary>
        public string SampleId { get; set; }

        /// <summary>
        /// The assay's PIMS tag.
        /// </summary>
        public string PIMSTag { get; set; }

        /// <summary>
        /// The well or field the crude comes from.
        /// </summary>
        public string Well { get; set; }

        /// <summary>
        /// The country the crude comes from; it joins the countries assays can be given.
        /// </summary>
        public string Country
        {
            get { return _country; }
            set
            {
                _country = value;
                AddName(_countriesGiven, value);
            }
        }

        /// <summary>
        /// The region the crude comes from; it joins the regions assays can be given.
        /// </summary>
        public string Region
        {
            get { return _region; }
            set
            {
                _region = value;
                AddName(_regionsGiven, value);
            }
        }

        private string _country;
        private string _region;

        /// <summary>
        /// The host's lists of regions and countries; the stand-in's lists are those that assays
        /// were given, shared by every description.
        /// </summary>
        private static readonly System.Collections.Generic.SortedSet<string> _regionsGiven = new System.Collections.Generic.SortedSet<string>();
        private static readonly System.Collections.Generic.SortedSet<string> _countriesGiven = new System.Collections.Generic.SortedSet<string>();

        /// <summary>
        /// Adds a name that is not empty to the list.
        /// </summary>
        private static void AddName(System.Collections.Generic.SortedSet<string> names, string name)
        {
            if (!string.IsNullOrEmpty(name))
            {
                lock (names)
                {
                    names.Add(name);
                }
            }
        }

        /// <summary>
        /// The names of the list, in order.
        /// </summary>
        private static System.Collections.Generic.List<string> Names(System.Collections.Generic.SortedSet<string> names)
        {
            lock (names)
            {
                return new System.Collections.Generic.List<string>(names);
            }
        }

        /// <summary>
        /// The source the data were taken from.
        /// </summary>
        public string SourceReference { get; set; }

        /// <summary>
        /// The assay's date, as text.
        /// </summary>
        public string AssayDateAsString { get; set; }

        /// <summary>
        /// Notes on the assay.
        /// </summary>
        public string CharacterizationNotes { get; set; }

        /// <summary>
        /// The laboratory that analysed the sample.
        /// </summary>
        public string LaboratoryName { get; set; }

        /// <summary>
        /// The sample's date, as text.
        /// </summary>
        public string SampleDateAsString { get; set; }

        private readonly VALVARIAPropertyInstanceList _detailProperties = new VALVARIAPropertyInstanceList();
        private readonly System.Collections.Generic.Dictionary<IValvariaPropertyInstance, IValvariaPropertyValue> _detailBulkValues =
            new System.Collections.Generic.Dictionary<IValvariaPropertyInstance, IValvariaPropertyValue>();

        /// <summary>
        /// The property instances of the assay's whole crude (bulk) values.
        /// </summary>
        public IValvariaPropertyInstanceList DetailProperties
        {
            get { return _detailProperties; }
        }

        /// <summary>
        /// The whole crude value of the instance, or null when the assay has none.
        /// </summary>
        public IValvariaPropertyValue DetailBulkValue(IValvariaPropertyInstance instance)
        {
            IValvariaPropertyValue value;
            return instance != null && _detailBulkValues.TryGetValue(instance, out value) ? value : null;
        }

        /// <summary>
        /// Sets the whole crude value of the instance, adding the instance to DetailProperties.
        /// </summary>
        public void SetDetailBulkValue(IValvariaPropertyInstance instance, IValvariaPropertyValue value)
        {
            _detailProperties.Add(instance);
            _detailBulkValues[instance] = value;
        }

        /// <summary>
        /// The state of the molecular characterization; not analyzed at first.
        /// </summary>
        public ValvariaAssayStatus MCStatus { get; set; } = ValvariaAssayStatus.NotAnalyzed;

        /// <summary>
        /// The molecular profile the assay uses.
        /// </summary>
        public string ProfileName { get; set; }

        private readonly System.Collections.Generic.Dictionary<ValvariaDescriptionItemType, string> _itemTexts = new System.Collections.Generic.Dictionary<ValvariaDescriptionItemType, string>();

        /// <summary>
        /// The text of a description item: the matching member for the items held as members, the
        /// text given to SetDescriptionItemText for the others.
        /// </summary>
        public string GetDescriptionItemText(ValvariaDescriptionItemType item)
        {
            string text;
            switch (item)
            {
                case ValvariaDescriptionItemType.Description: return Description ?? string.Empty;
                case ValvariaDescriptionItemType.SampleID: return SampleId ?? string.Empty;
                case ValvariaDescriptionItemType.PIMSTag: return PIMSTag ?? string.Empty;
                case ValvariaDescriptionItemType.Well: return Well ?? string.Empty;
                case ValvariaDescriptionItemType.Country: return Country ?? string.Empty;
                case ValvariaDescriptionItemType.Region: return Region ?? string.Empty;
                case ValvariaDescriptionItemType.SourceRefNo: return SourceReference ?? string.Empty;
                case ValvariaDescriptionItemType.AssayDate: return AssayDateAsString ?? string.Empty;
                case ValvariaDescriptionItemType.CharacterizationNote: return CharacterizationNotes ?? string.Empty;
                case ValvariaDescriptionItemType.Laboratory: return LaboratoryName ?? string.Empty;
                case ValvariaDescriptionItemType.SampleDate: return SampleDateAsString ?? string.Empty;
                default: return _itemTexts.TryGetValue(item, out text) ? text : string.Empty;
            }
        }

        /// <summary>
        /// Sets the text of a description item not held as a member (such as UOPK or the value
        /// basis).
        /// </summary>
        public void SetDescriptionItemText(ValvariaDescriptionItemType item, string text)
        {
            _itemTexts[item] = text;
        }

        /// <summary>
        /// Removes the instance and its whole crude value from the assay.
        /// </summary>
        public void RemoveDetailProperty(IValvariaPropertyInstance instance)
        {
            _detailProperties.Remove(instance);
            _detailBulkValues.Remove(instance);
        }

        /// <summary>
        /// Where the assay's data came from.
        /// </summary>
        public string FromSource { get; set; }

        /// <summary>
        /// Who characterized the assay.
        /// </summary>
        public string CharacterizedBy { get; set; }

        /// <summary>
        /// When the assay was last characterized, as text.
        /// </summary>
        public string CharacterizationDateAsString { get; set; }
    
        private readonly System.Collections.Generic.Dictionary<IValvariaPropertyInstance, int> _detailNumberOfPoints =
            new System.Collections.Generic.Dictionary<IValvariaPropertyInstance, int>();

        /// <summary>
        /// The regions an assay can be given: every region an assay was given.
        /// </summary>
        public System.Collections.Generic.IEnumerable<string> Regions
        {
            get { return Names(_regionsGiven); }
        }

        /// <summary>
        /// The countries an assay can be given: every country an assay was given.
        /// </summary>
        public System.Collections.Generic.IEnumerable<string> Countries
        {
            get { return Names(_countriesGiven); }
        }

        /// <summary>
        /// The blend details of a back blend assay.
        /// </summary>
        public string BlendDetails { get; set; }

        /// <summary>
        /// The number of measured points behind the instance's whole crude value; 0 when unknown.
        /// </summary>
        public int DetailNumberOfPoints(IValvariaPropertyInstance instance)
        {
            int count;
            return instance != null && _detailNumberOfPoints.TryGetValue(instance, out count) ? count : 0;
        }

        /// <summary>
        /// Counts, for each whole crude property, the cuts of the assay's "Input" data that hold a
        /// value of the same property.
        /// </summary>
        public void UpdateDetailNPoints(IValvariaAssay assay)
        {
            _detailNumberOfPoints.Clear();
            IValvariaPropertiesForCutsTable input;
            if (assay == null || !assay.namedRawDataCuts.TryGetValue("Input", out input) || input == null)
            {
                return;
            }
            foreach (IValvariaPropertyInstance detail in _detailProperties.PropertyInstances)
            {
                int count = 0;
                foreach (IValvariaPropertyInstance inst in input.Properties.PropertyInstances)
                {
                    if (inst.Property == null || detail.Property == null || inst.Property.Name != detail.Property.Name)
                    {
                        continue;
                    }
                    foreach (System.Collections.Generic.KeyValuePair<IValvariaCutDescription, IValvariaPropertyValue> pair in input.ValuesForProperty(inst))
                    {
                        if (pair.Value != null && pair.Value.VType != ValvariaValueType.Empty)
                        {
                            count++;
                        }
                    }
                }
                _detailNumberOfPoints[detail] = count;
            }
        }
    }
}
