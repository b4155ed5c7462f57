namespace BelneLia.TorroRex.BasicScreens
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Text.Json;
    using System.Windows.Input;
    using BelneLia.TorroRex.Infrastructure;
    using BelneLia.TorroRex.Localization;
    using BelneLia.TorroRex.Utility;
    using Microsoft.Practices.Composite.Presentation.Commands;

    /// <summary>
    /// View model of one column of an assay grid: either a property over a cut (group, property,
    /// unit, cut name and bounds, component for component properties) or an assay description
    /// item. The cut property dialog edits it; SaveProperty turns the choice into CutProperty.
    /// </summary>
    public class VALVARIACutPropertyVM : INotifyPropertyChanged
    {
        /// <summary>
        /// The group whose properties take a component as parameter.
        /// </summary>
        public const string ComponentPropertyGroup = "GC Properties";

        private string _groupSelectItem;
        private string _propSelectItem;
        private string _propUnitSelectItem;
        private string _compNameSelectItem;
        private string _cutName;
        private string _cutIBPString;
        private string _cutFBPString;
        private string _buttonContent;
        private List<string> _propUnitList = new List<string>();
        private Dictionary<string, object> _backup;

        /// <summary>
        /// Initializes a new instance of the VALVARIACutPropertyVM class.
        /// </summary>
        /// <param name="propertyGroups">The property definitions by group name.</param>
        /// <param name="currentUnits">The unit set giving each dimension's default unit.</param>
        /// <param name="compList">The component names offered for component properties.</param>
        /// <param name="isAssayDescriptionProp">True for an assay description column.</param>
        /// <param name="bindColumnIndex">The data column the property is shown in.</param>
        /// <param name="componentMap">The component name map.</param>
        public VALVARIACutPropertyVM(Dictionary<string, List<IValvariaProperty>> propertyGroups, IValvariaUnitSet currentUnits, List<string> compList, bool isAssayDescriptionProp, int bindColumnIndex, VALVARIAComponentMap componentMap)
        {
            this.PropertyGroups = propertyGroups ?? new Dictionary<string, List<IValvariaProperty>>();
            this.CurrentUnits = currentUnits;
            this.CompList = compList ?? new List<string>();
            this.IsAssayDescriptionProp = isAssayDescriptionProp;
            this.BindColumnIndex = bindColumnIndex;
            this.ComponentMap = componentMap;
            this.DescriptionType = ValvariaDescriptionItemType.Property;
            this.SaveCommand = new DelegateCommand<object>(o => this.SaveProperty());
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #region Sources

        /// <summary>
        /// Gets the property definitions by group name.
        /// </summary>
        public Dictionary<string, List<IValvariaProperty>> PropertyGroups { get; private set; }

        /// <summary>
        /// Gets the unit set giving each dimension's default unit.
        /// </summary>
        public IValvariaUnitSet CurrentUnits { get; private set; }

        /// <summary>
        /// Gets the component names offered for component properties.
        /// </summary>
        public List<string> CompList { get; private set; }

        /// <summary>
        /// Gets the component name map.
        /// </summary>
        public VALVARIAComponentMap ComponentMap { get; private set; }

        /// <summary>
        /// Gets the group names.
        /// </summary>
        public List<string> GroupList
        {
            get { return this.PropertyGroups.Keys.ToList(); }
        }

        /// <summary>
        /// Gets the property names of the selected group.
        /// </summary>
        public List<string> PropList
        {
            get
            {
                List<IValvariaProperty> props;
                if (this._groupSelectItem == null || !this.PropertyGroups.TryGetValue(this._groupSelectItem, out props))
                {
                    return new List<string>();
                }

                return props.Select(p => p.Name).ToList();
            }
        }

        #endregion

        #region Selection

        /// <summary>
        /// Gets or sets the selected group; a new group selects its first property.
        /// </summary>
        public string GroupSelectItem
        {
            get
            {
                return this._groupSelectItem;
            }

            set
            {
                if (this._groupSelectItem == value)
                {
                    return;
                }

                this._groupSelectItem = value;
                this.OnPropertyChanged("GroupSelectItem");
                this.OnPropertyChanged("PropList");
                this.OnPropertyChanged("IsComponentProperty");
                List<string> props = this.PropList;
                if (!props.Contains(this._propSelectItem))
                {
                    this.PropSelectItem = props.FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// Gets or sets the selected property; a new property offers its dimension's units and
        /// selects the current unit of that dimension.
        /// </summary>
        public string PropSelectItem
        {
            get
            {
                return this._propSelectItem;
            }

            set
            {
                if (this._propSelectItem == value)
                {
                    return;
                }

                this._propSelectItem = value;
                this.OnPropertyChanged("PropSelectItem");
                this.RefreshUnits();
            }
        }

        /// <summary>
        /// Gets the unit names of the selected property's dimension.
        /// </summary>
        public List<string> PropUnitList
        {
            get { return this._propUnitList; }
        }

        /// <summary>
        /// Gets or sets the selected unit name.
        /// </summary>
        public string PropUnitSelectItem
        {
            get
            {
                return this._propUnitSelectItem;
            }

            set
            {
                this._propUnitSelectItem = value;
                this.OnPropertyChanged("PropUnitSelectItem");
            }
        }

        /// <summary>
        /// Gets or sets the unit the user chose for the column (kept across unit-set changes).
        /// </summary>
        public string PropUnitValueByUser { get; set; }

        /// <summary>
        /// Gets or sets the selected component, for component properties.
        /// </summary>
        public string CompNameSelectItem
        {
            get
            {
                return this._compNameSelectItem;
            }

            set
            {
                this._compNameSelectItem = value;
                this.OnPropertyChanged("CompNameSelectItem");
            }
        }

        /// <summary>
        /// Gets whether the selected group's properties take a component.
        /// </summary>
        public bool IsComponentProperty
        {
            get { return string.Equals(this._groupSelectItem, ComponentPropertyGroup); }
        }

        /// <summary>
        /// Gets or sets the cut name (whole crude or a named cut).
        /// </summary>
        public string CutName
        {
            get
            {
                return this._cutName;
            }

            set
            {
                this._cutName = value;
                this.OnPropertyChanged("CutName");
            }
        }

        /// <summary>
        /// Gets or sets the cut's lower bound (a temperature or IBP).
        /// </summary>
        public string CutIBPString
        {
            get
            {
                return this._cutIBPString;
            }

            set
            {
                this._cutIBPString = value;
                this.OnPropertyChanged("CutIBPString");
            }
        }

        /// <summary>
        /// Gets or sets the cut's upper bound (a temperature or FBP).
        /// </summary>
        public string CutFBPString
        {
            get
            {
                return this._cutFBPString;
            }

            set
            {
                this._cutFBPString = value;
                this.OnPropertyChanged("CutFBPString");
            }
        }

        /// <summary>
        /// Gets whether the cut is the whole crude.
        /// </summary>
        public bool IsWholeCrude
        {
            get
            {
                return string.IsNullOrEmpty(this._cutName)
                    || string.Equals(this._cutName, VALVARIABasicScreensResource.TextCutNameWholeCrude, StringComparison.OrdinalIgnoreCase);
            }
        }

        #endregion

        #region State

        /// <summary>
        /// Gets or sets the text of the dialog's save button.
        /// </summary>
        public string ButtonContent
        {
            get
            {
                return this._buttonContent;
            }

            set
            {
                this._buttonContent = value;
                this.OnPropertyChanged("ButtonContent");
            }
        }

        /// <summary>
        /// Gets or sets whether the last save changed the column.
        /// </summary>
        public bool Changed { get; set; }

        /// <summary>
        /// Gets or sets whether the dialog saved the column.
        /// </summary>
        public bool SaveThisProp { get; set; }

        /// <summary>
        /// Gets or sets the data column the property is shown in.
        /// </summary>
        public int BindColumnIndex { get; set; }

        /// <summary>
        /// Gets or sets whether the column is one of the screen's default columns (not removable).
        /// </summary>
        public bool DefaultProperty { get; set; }

        /// <summary>
        /// Gets or sets whether the column shows an assay description item.
        /// </summary>
        public bool IsAssayDescriptionProp { get; set; }

        /// <summary>
        /// Gets or sets the description item the column shows (Property for a property column).
        /// </summary>
        public ValvariaDescriptionItemType DescriptionType { get; set; }

        /// <summary>
        /// Gets or sets whether the column shows the assay name.
        /// </summary>
        public bool IsAssayName { get; set; }

        /// <summary>
        /// Gets or sets whether the column shows the characterization method.
        /// </summary>
        public bool IsCharacterizationMethod { get; set; }

        /// <summary>
        /// Gets or sets whether the column shows the assay status.
        /// </summary>
        public bool IsAssayStatus { get; set; }

        /// <summary>
        /// Gets or sets whether the column shows the assay's fluid package.
        /// </summary>
        public bool IsAssayFluidPackage { get; set; }

        /// <summary>
        /// Gets or sets whether the column shows where the assay came from.
        /// </summary>
        public bool IsAssayFromSource { get; set; }

        /// <summary>
        /// Gets or sets the cut property built from the choice (null until saved).
        /// </summary>
        public IValvariaCutProperty CutProperty { get; set; }

        /// <summary>
        /// Gets the command of the dialog's save button.
        /// </summary>
        public ICommand SaveCommand { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Makes a description column.
        /// </summary>
        /// <param name="descriptionType">The description item.</param>
        /// <param name="displayName">The column header.</param>
        /// <param name="bindColumnIndex">The data column.</param>
        /// <returns>The column's view model.</returns>
        public static VALVARIACutPropertyVM CreateDescription(ValvariaDescriptionItemType descriptionType, string displayName, int bindColumnIndex)
        {
            VALVARIACutPropertyVM vm = new VALVARIACutPropertyVM(null, null, null, true, bindColumnIndex, null);
            vm.InitializeDescription(descriptionType, displayName);
            return vm;
        }

        /// <summary>
        /// Turns this view model into a description column.
        /// </summary>
        /// <param name="descriptionType">The description item.</param>
        /// <param name="displayName">The column header.</param>
        public void InitializeDescription(ValvariaDescriptionItemType descriptionType, string displayName)
        {
            this.IsAssayDescriptionProp = true;
            this.DescriptionType = descriptionType;
            this._propSelectItem = displayName;
            this.CutProperty = new VALVARIACutProperty { Description = displayName, DescriptionItem = descriptionType };
        }

        /// <summary>
        /// Finds the definition of the selected property.
        /// </summary>
        /// <returns>The definition, or null.</returns>
        public IValvariaProperty GetSelectedProperty()
        {
            IEnumerable<IValvariaProperty> candidates = this._groupSelectItem != null && this.PropertyGroups.ContainsKey(this._groupSelectItem)
                ? this.PropertyGroups[this._groupSelectItem]
                : this.PropertyGroups.Values.SelectMany(v => v);
            return candidates.FirstOrDefault(p => string.Equals(p.Name, this._propSelectItem));
        }

        /// <summary>
        /// The dialog's save: builds CutProperty from the choice and marks the column saved and,
        /// when it differs from the backed-up state, changed.
        /// </summary>
        /// <returns>False when no property is selected.</returns>
        public bool SaveProperty()
        {
            if (this.IsAssayDescriptionProp)
            {
                this.SaveThisProp = true;
                return true;
            }

            IValvariaCutProperty cut = this.BuildCutProperty();
            if (cut == null)
            {
                return false;
            }

            this.Changed = this._backup == null || !this.SameAsBackup();
            this.CutProperty = cut;
            this.SaveThisProp = true;
            return true;
        }

        /// <summary>
        /// Builds the cut property of the current choice.
        /// </summary>
        /// <returns>The cut property, or null when no property is selected.</returns>
        public IValvariaCutProperty BuildCutProperty()
        {
            IValvariaProperty property = this.GetSelectedProperty();
            if (property == null)
            {
                return null;
            }

            VALVARIAPropertyInstance instance = new VALVARIAPropertyInstance(property);
            if (property.UnitDimension != null && !string.IsNullOrEmpty(this._propUnitSelectItem))
            {
                instance.UnitValue = property.UnitDimension.FindValue(this._propUnitSelectItem);
            }

            if (this.IsComponentProperty && !string.IsNullOrEmpty(this._compNameSelectItem))
            {
                instance.Parameter.StringValue = this._compNameSelectItem;
            }

            VALVARIACutProperty cut = new VALVARIACutProperty
            {
                Property = instance,
                DescriptionItem = ValvariaDescriptionItemType.Property,
                WholeCrude = this.IsWholeCrude,
                CutName = this.IsWholeCrude ? VALVARIABasicScreensResource.TextCutNameWholeCrude : this._cutName,
                LowerBound = this._cutIBPString,
                UpperBound = this._cutFBPString
            };
            cut.Description = this.GetDescription();
            return cut;
        }

        /// <summary>
        /// Gets the column's text: "property [cut]", with the component for component properties.
        /// </summary>
        /// <returns>The description.</returns>
        public string GetDescription()
        {
            if (this.IsAssayDescriptionProp)
            {
                return this._propSelectItem;
            }

            string prop = this._propSelectItem;
            if (this.IsComponentProperty && !string.IsNullOrEmpty(this._compNameSelectItem))
            {
                prop = prop + " " + this._compNameSelectItem;
            }

            string cut = this.IsWholeCrude
                ? VALVARIABasicScreensResource.TextCutNameWholeCrude
                : string.Format("{0} ({1}-{2})", this._cutName, this._cutIBPString, this._cutFBPString);
            return prop + " [" + cut + "]";
        }

        /// <summary>
        /// Keeps the current choice so an edit can be undone.
        /// </summary>
        public void BackupInitialData()
        {
            this._backup = new Dictionary<string, object>
            {
                { "Group", this._groupSelectItem },
                { "Prop", this._propSelectItem },
                { "Unit", this._propUnitSelectItem },
                { "Comp", this._compNameSelectItem },
                { "Cut", this._cutName },
                { "IBP", this._cutIBPString },
                { "FBP", this._cutFBPString },
                { "CutProperty", this.CutProperty }
            };
        }

        /// <summary>
        /// Puts back the choice kept by BackupInitialData.
        /// </summary>
        public void RestoreInitialData()
        {
            if (this._backup == null)
            {
                return;
            }

            this.GroupSelectItem = this._backup["Group"] as string;
            this.PropSelectItem = this._backup["Prop"] as string;
            this.PropUnitSelectItem = this._backup["Unit"] as string;
            this.CompNameSelectItem = this._backup["Comp"] as string;
            this.CutName = this._backup["Cut"] as string;
            this.CutIBPString = this._backup["IBP"] as string;
            this.CutFBPString = this._backup["FBP"] as string;
            this.CutProperty = this._backup["CutProperty"] as IValvariaCutProperty;
        }

        /// <summary>
        /// Drops the kept choice and the dialog's flags.
        /// </summary>
        public void ClearTemporaryData()
        {
            this._backup = null;
            this.Changed = false;
            this.SaveThisProp = false;
        }

        /// <summary>
        /// Reads a column setting written as JSON, with the members Group, Property, Unit, Cut,
        /// IBP, FBP and Component, and builds CutProperty from it.
        /// </summary>
        /// <param name="json">The setting.</param>
        /// <returns>True when the property was found.</returns>
        public bool ParseJsonString(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return false;
            }

            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json))
                {
                    JsonElement root = doc.RootElement;
                    string group = ReadString(root, "Group");
                    string prop = ReadString(root, "Property");
                    if (group == null && prop != null)
                    {
                        group = this.PropertyGroups.Where(g => g.Value.Any(p => p.Name == prop)).Select(g => g.Key).FirstOrDefault();
                    }

                    this.GroupSelectItem = group;
                    this.PropSelectItem = prop;
                    string unit = ReadString(root, "Unit");
                    if (unit != null)
                    {
                        this.PropUnitSelectItem = unit;
                        this.PropUnitValueByUser = unit;
                    }

                    this.CutName = ReadString(root, "Cut") ?? VALVARIABasicScreensResource.TextCutNameWholeCrude;
                    this.CutIBPString = ReadString(root, "IBP");
                    this.CutFBPString = ReadString(root, "FBP");
                    this.CompNameSelectItem = ReadString(root, "Component");
                }
            }
            catch (JsonException)
            {
                return false;
            }

            IValvariaCutProperty cut = this.BuildCutProperty();
            if (cut == null)
            {
                return false;
            }

            this.CutProperty = cut;
            return true;
        }

        /// <summary>
        /// Writes the column setting as JSON, as ParseJsonString reads it.
        /// </summary>
        /// <returns>The setting.</returns>
        public string ToJsonString()
        {
            Dictionary<string, string> values = new Dictionary<string, string>
            {
                { "Group", this._groupSelectItem },
                { "Property", this._propSelectItem },
                { "Unit", this._propUnitSelectItem },
                { "Cut", this._cutName },
                { "IBP", this._cutIBPString },
                { "FBP", this._cutFBPString },
                { "Component", this._compNameSelectItem }
            };
            return JsonSerializer.Serialize(values);
        }

        /// <summary>
        /// Selects the unit again after a unit-set change (the user's unit is kept, else the new
        /// set's unit) and rebuilds the cut property in it.
        /// </summary>
        /// <param name="currentUnits">The unit set now in use (null keeps the one held).</param>
        public void RefreshUnit(IValvariaUnitSet currentUnits)
        {
            if (currentUnits != null)
            {
                this.CurrentUnits = currentUnits;
            }

            this.RefreshUnits();
            if (!this.IsAssayDescriptionProp && this.CutProperty != null)
            {
                this.CutProperty = this.BuildCutProperty() ?? this.CutProperty;
            }
        }

        /// <summary>
        /// Offers the units of the selected property's dimension and selects the user's unit when
        /// it is one of them, else the unit set's unit for the dimension.
        /// </summary>
        private void RefreshUnits()
        {
            IValvariaProperty property = this.GetSelectedProperty();
            this._propUnitList = new List<string>();
            string unit = null;
            if (property != null && property.UnitDimension != null)
            {
                this._propUnitList = property.UnitDimension.Values.Select(v => v.Name).ToList();
                if (this.PropUnitValueByUser != null && this._propUnitList.Contains(this.PropUnitValueByUser))
                {
                    unit = this.PropUnitValueByUser;
                }
                else if (this.CurrentUnits != null)
                {
                    IValvariaUnitValue current = this.CurrentUnits.GetUnitValueForDimension(property.UnitDimensionName);
                    unit = current == null ? null : current.Name;
                }

                if (unit == null)
                {
                    unit = this._propUnitList.FirstOrDefault();
                }
            }

            this.OnPropertyChanged("PropUnitList");
            this.PropUnitSelectItem = unit;
        }

        /// <summary>
        /// Tells whether the choice equals the backed-up one.
        /// </summary>
        /// <returns>True when nothing changed.</returns>
        private bool SameAsBackup()
        {
            return string.Equals(this._backup["Group"] as string, this._groupSelectItem)
                && string.Equals(this._backup["Prop"] as string, this._propSelectItem)
                && string.Equals(this._backup["Unit"] as string, this._propUnitSelectItem)
                && string.Equals(this._backup["Comp"] as string, this._compNameSelectItem)
                && string.Equals(this._backup["Cut"] as string, this._cutName)
                && string.Equals(this._backup["IBP"] as string, this._cutIBPString)
                && string.Equals(this._backup["FBP"] as string, this._cutFBPString);
        }

        /// <summary>
        /// Reads a string member of a JSON object.
        /// </summary>
        /// <param name="root">The object.</param>
        /// <param name="name">The member.</param>
        /// <returns>The value, or null.</returns>
        private static string ReadString(JsonElement root, string name)
        {
            JsonElement value;
            if (root.ValueKind == JsonValueKind.Object && root.TryGetProperty(name, out value) && value.ValueKind == JsonValueKind.String)
            {
                return value.GetString();
            }

            return null;
        }

        /// <summary>
        /// Raises PropertyChanged.
        /// </summary>
        /// <param name="name">The property name.</param>
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion
    }
}
