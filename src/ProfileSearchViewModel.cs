using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// The profile search: the molecular profiles of the built-in library (one per library assay:
    /// profile name, region, country, oil and field) filtered by the conditions the search dialog
    /// sets (text fields, and properties by the assays' whole crude values).
    /// </summary>
    public class ProfileSearchViewModel : VALVARIABasicViewModel
    {
        private readonly List<KeyValuePair<VALVARIADataRecord, IValvariaAssay>> _profiles = new List<KeyValuePair<VALVARIADataRecord, IValvariaAssay>>();
        private readonly ObservableCollection<VALVARIADataRecord> _shownProfiles = new ObservableCollection<VALVARIADataRecord>();
        private readonly List<VALVARIAItemFilterCondition> _conditions = new List<VALVARIAItemFilterCondition>();
        private DataTable _table;

        /// <summary>
        /// Creates the view model.
        /// </summary>
        public ProfileSearchViewModel(IUnityContainer container)
        {
            UnityContainer = container;
            Type = "ProfileSearchViewModel";
        }

        /// <summary>
        /// The profiles shown: [0] profile name, [1] region, [2] country, [3] oil, [4] field.
        /// </summary>
        public DataTable Table
        {
            get { return _table; }
            private set
            {
                _table = value;
                OnPropertyChanged("Table");
            }
        }

        /// <summary>
        /// The conditions a profile must meet to be shown.
        /// </summary>
        public List<VALVARIAItemFilterCondition> Conditions
        {
            get { return _conditions; }
        }

        /// <summary>
        /// The units the property conditions are given in; null means SI.
        /// </summary>
        public IValvariaUnitSet DisplayUnits { get; set; }

        /// <summary>
        /// The regions to choose from: "all regions" and the profiles' regions.
        /// </summary>
        public List<string> RegionList
        {
            get { return WithAll(VALVARIAShellResource.TextAllRegions, _profiles.Select(p => p.Key[1] as string)); }
        }

        /// <summary>
        /// The countries to choose from: "all countries" and the countries of the chosen region's
        /// profiles (of every profile while all regions are chosen).
        /// </summary>
        public List<string> CountryList
        {
            get
            {
                IEnumerable<KeyValuePair<VALVARIADataRecord, IValvariaAssay>> profiles = _profiles;
                if (!string.IsNullOrEmpty(RegionFilterItem) && RegionFilterItem != VALVARIAShellResource.TextAllRegions)
                {
                    profiles = profiles.Where(p => p.Key[1] as string == RegionFilterItem);
                }
                return WithAll(VALVARIAShellResource.TextAllCountries, profiles.Select(p => p.Key[2] as string));
            }
        }

        private string _regionFilterItem;

        /// <summary>
        /// The region chosen, as shown (the "all regions" text included).
        /// </summary>
        public string RegionFilterItem
        {
            get { return _regionFilterItem; }
            set
            {
                _regionFilterItem = value;
                OnPropertyChanged("RegionFilterItem");
                OnPropertyChanged("CountryList");
            }
        }

        /// <summary>
        /// The country chosen, as shown.
        /// </summary>
        public string CountryFilterItem { get; set; }

        /// <summary>
        /// Set when the dialog closes with a profile to use.
        /// </summary>
        public bool bUseProfile { get; set; }

        /// <summary>
        /// Reads the profiles of the first built-in library and shows those meeting the conditions.
        /// </summary>
        public override void BuildData()
        {
            _profiles.Clear();
            IValvariaAssayLibraryManager manager = UnityContainer.Resolve<IValvariaAssayLibraryManager>();
            string libraryName = VALVARIALibraryConfiguration.GetBuildInLibraryNames().FirstOrDefault();
            IValvariaAssayLibrary library = libraryName == null ? null : VALVARIALibraryConfiguration.GetEngineLibraryObjectByLibraryName(manager, libraryName);
            if (library != null)
            {
                foreach (string assayName in library.AssayNames)
                {
                    IValvariaAssay assay = library[assayName];
                    if (assay == null)
                    {
                        continue;
                    }
                    VALVARIADataRecord record = new VALVARIADataRecord();
                    record.DataColumns.Add(assay.Name);
                    record.DataColumns.Add(assay.Description.Region);
                    record.DataColumns.Add(assay.Description.Country);
                    record.DataColumns.Add(assay.Description.Name);
                    record.DataColumns.Add(assay.Description.Well);
                    _profiles.Add(new KeyValuePair<VALVARIADataRecord, IValvariaAssay>(record, assay));
                }
            }
            BindingDataTable table = new BindingDataTable(new List<BindingDataColumn>
            {
                new BindingDataColumn("[0]") { Header = "Profile Name", DefaultDataType = DataRow.StringType, IsReadOnly = true },
                new BindingDataColumn("[1]") { Header = "Region", DefaultDataType = DataRow.StringType, IsReadOnly = true },
                new BindingDataColumn("[2]") { Header = "Country", DefaultDataType = DataRow.StringType, IsReadOnly = true },
                new BindingDataColumn("[3]") { Header = "Oil", DefaultDataType = DataRow.StringType, IsReadOnly = true },
                new BindingDataColumn("[4]") { Header = "Field", DefaultDataType = DataRow.StringType, IsReadOnly = true }
            });
            table.ItemsSource = _shownProfiles;
            Table = table;
            OnPropertyChanged("RegionList");
            OnPropertyChanged("CountryList");
            ApplyFilter();
        }

        /// <summary>
        /// Shows the profiles meeting every condition.
        /// </summary>
        public void ApplyFilter()
        {
            _shownProfiles.Clear();
            foreach (KeyValuePair<VALVARIADataRecord, IValvariaAssay> profile in _profiles)
            {
                if (_conditions.All(c => c.IsMatch(GetFieldValue(profile, c.FieldName))))
                {
                    _shownProfiles.Add(profile.Key);
                }
            }
        }

        /// <summary>
        /// "GetFilterItemsInfo" (args: a VALVARIACommandGeneralResult) gives, as Result, the names
        /// of the properties the profiles have whole crude values of.
        /// </summary>
        public override void RunCommand(string commandname, object args)
        {
            if (commandname == "GetFilterItemsInfo")
            {
                VALVARIACommandGeneralResult result = args as VALVARIACommandGeneralResult;
                if (result != null)
                {
                    List<string> names = new List<string>();
                    foreach (KeyValuePair<VALVARIADataRecord, IValvariaAssay> profile in _profiles)
                    {
                        IValvariaPropertyInstanceList properties = profile.Value.Description.DetailProperties;
                        if (properties == null)
                        {
                            continue;
                        }
                        foreach (IValvariaPropertyInstance instance in properties.PropertyInstances)
                        {
                            if (!names.Contains(instance.Property.Name))
                            {
                                names.Add(instance.Property.Name);
                            }
                        }
                    }
                    names.Sort();
                    result.Result = names;
                }
                return;
            }
            base.RunCommand(commandname, args);
        }

        /// <summary>
        /// A profile's value of a field: a text field of its row, or the whole crude value of the
        /// property of that name in the display units (SI without them); null when it has none.
        /// </summary>
        private object GetFieldValue(KeyValuePair<VALVARIADataRecord, IValvariaAssay> profile, string fieldName)
        {
            switch (fieldName)
            {
                case "ProfileName":
                    return profile.Key[0];
                case "Region":
                    return profile.Key[1];
                case "Country":
                    return profile.Key[2];
                case "Oil":
                    return profile.Key[3];
                case "Field":
                    return profile.Key[4];
            }
            IValvariaAssayDescription description = profile.Value.Description;
            if (description.DetailProperties == null)
            {
                return null;
            }
            IValvariaPropertyInstance instance = description.DetailProperties.PropertyInstancesForProperty(fieldName).FirstOrDefault();
            IValvariaPropertyValue value = instance == null ? null : description.DetailBulkValue(instance);
            if (value == null || value.VType != ValvariaValueType.Value)
            {
                return null;
            }
            IValvariaUnitValue unit = DisplayUnits == null ? null : DisplayUnits.GetUnitValueForDimension(instance.UnitDimensionName);
            return unit == null ? value.ValueSI : value.GetValueInUnits(unit);
        }

        /// <summary>
        /// The "all" entry followed by the distinct non-empty values, sorted.
        /// </summary>
        private static List<string> WithAll(string allText, IEnumerable<string> values)
        {
            List<string> result = values.Where(v => !string.IsNullOrEmpty(v)).Distinct().OrderBy(v => v).ToList();
            result.Insert(0, allText);
            return result;
        }
    }
}
