/*
 * Runs a blend screen. It keeps a set of characterized source assays, each with a fraction, and
 * shows them in an editable grid with whole-crude property columns and a one-row total grid. When
 * the fractions sum to one, it creates the blend assay. BlendSourceAssays is the shared state.
 * InitializeBlendData, the AddAssayFraction command and the blank bottom row add to it; edits in
 * the active weight or volume column update it through RawData_PropertyChanged;
 * RemoveAssayFromBlend and screen activation remove from it. BuildData rebuilds both grids and the
 * choice lists from that dictionary, and must run before the methods that read Table. Assay change
 * events received while the screen is open are queued and applied when this view model next
 * becomes the active screen.
 */
namespace BelneLia.TorroRex.BasicScreens
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using BelneLia.TorroRex.GridControls;
    using BelneLia.TorroRex.UI.Infrastructure;
    using BelneLia.TorroRex.Utility;
    using BelneLia.TorroRex.Infrastructure;
    using BelneLia.TorroRex.GridControls.Bindings;
    using BelneLia.TorroRex.Localization;
    using BelneLia.Visualisation.CommonShell;
    using Microsoft.Practices.Composite.Events;
    using Microsoft.Practices.Unity;

    /// <summary>
    /// ViewModel class for the Blend screen.
    /// </summary>
    public class VALVARIABlendsViewModel : VALVARIABasicViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Text for Totsl summary grid. It must be less than screen wide.
        /// </summary>
        private string _FractionTotal = "";

        /// <summary>
        /// Can create assay indicator
        /// </summary>
        private bool _CanCreate;

        /// <summary>
        /// TextBox is bound to this property to hold get or set the blend name.
        /// </summary>
        private string _BlendName = BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.TextFirstBlendName;

        /// <summary>
        /// TextBox is bound to this property to hold get or set the blend name.
        /// </summary>
        private string _pimsCode = string.Empty;

        /// <summary>
        /// Indicates whether blend fractions are by weight basis.
        /// </summary>
        private bool _BlendBasisIsWeight = true;
        /// <summary>
        /// Re-entry guards for the paired basis setters. Each setter raises its own flag before it
        /// sets the other basis, so the nested call only updates its field and notification, and
        /// the grid refresh runs once, in the outer setter.
        /// </summary>
        private bool _ChangeFromVolumeBasis = false;
        private bool _ChangeFromWeightBasis = false;

        /// <summary>
        /// Indicates whether blend fractions are by volume basis.
        /// </summary>
        private bool _BlendBasisIsVolume = false;

        /// <summary>
        /// Lists properties shown in the data table.
        /// </summary>
        private Dictionary<int, string> _PropertyNames = new Dictionary<int, string>();

        /// <summary>
        /// The IValvariaUnitSet object.
        /// </summary>
        private IValvariaUnitSet _CurrentUnits = null;

        /// <summary>
        /// Event aggregator
        /// </summary>
        private IEventAggregator _eventAggregator;

        /// <summary>
        /// FillAssayGuidListInput sets this to false each time it runs, whether or not it finds
        /// characterized assays.
        /// </summary>
        public bool SelectAllAvailableAssaysByDefault = false;

        /// <summary>
        /// Store the selected assay list.
        /// </summary>
        public List<string> SelectedAssays = new List<string>();

        /// <summary>
        /// Store blend source assays and corresponding fractions.
        /// </summary>
        private Dictionary<IValvariaAssay, double> _BlendSourceAssays = new Dictionary<IValvariaAssay, double>();
        /// <summary>
        /// InitializeBlendData sets this to the dictionary held in BlendSourceAssays at that
        /// moment, as a reference rather than a copy, so later additions to the sources show here
        /// as well.
        /// </summary>
        public Dictionary<IValvariaAssay, double> oldBlendSourceAssays = new Dictionary<IValvariaAssay, double>();

        /// <summary>
        /// contains raw data of each data entry in blend data table
        /// </summary>
        private VALVARIADataCollection _rawData = new VALVARIADataCollection();

        /// <summary>
        /// Default data table
        /// </summary>
        private DataTable _table = null;
        /// <summary>
        /// Set to true after CreateBlendAssay saves the blend successfully.
        /// </summary>
        public bool IstheBlendAlreadyCreated = false;

        /// <summary>
        /// Backing field of Fraction Sum
        /// </summary>
        private double _SumFraction = 0;

        /// <summary>
        /// contains raw data of each data entry in summary grid
        /// </summary>
        private VALVARIADataCollection _TotalRawData = new VALVARIADataCollection();
        /// <summary>
        /// Table bound to the one-row total grid; BuildDataSummary replaces it on each rebuild.
        /// </summary>
        private DataTable _TotalTable = null;
        /// <summary>
        /// Pending assay ids queued by OnHandleAssayChangedEvent, like the three lists below;
        /// OnHandleActiveScreenChanged consumes and clears all four together.
        /// </summary>
        private List<Guid> renameAssays = new List<Guid>();

        /// <summary>
        /// Store the deleted assays
        /// </summary>
        private List<Guid> deleteAssays = new List<Guid>();

        /// <summary>
        /// Store the recharaterized assays
        /// </summary>
        private List<Guid> reCharAssays = new List<Guid>();

        /// <summary>
        /// Store the assays whose inputs have bee changed
        /// </summary>
        private List<Guid> inputChangedAssays = new List<Guid>();

        /// <summary>
        /// Initializes a new instance of the VALVARIABlendsViewModel class.
        /// </summary>
        public VALVARIABlendsViewModel(IUnityContainer container, IEventAggregator eventAggregator)
        {
            // Assigning through the property subscribes to the assay-change, active-screen and
            // unit-set events. A later injection of the same aggregator is ignored by the setter's
            // equality check.
            this.EventAggregator = eventAggregator;
            this.UnityContainer = container;
            this.Type = "VALVARIABlendsViewModel";
            // RawData_PropertyChanged handles edits to the grid records. BuildBindingData clears
            // and refills this collection in place, so the subscription stays attached.
            this.RawData.PropertyChanged += new PropertyChangedEventHandler(this.RawData_PropertyChanged);
        }

        /// <summary>
        /// Gets the FractionTotal.
        /// </summary>
        /// <value>The FractionTotal.</value>
        public string FractionTotal
        {
            get
            {
                return this._FractionTotal;
            }

            set
            {
                if (this._FractionTotal != value)
                {
                    this._FractionTotal = value;
                    this.OnPropertyChanged("FractionTotal");
                }
            }
        }

        /// <summary>
        /// Gets the CanCreate Indicator.
        /// </summary>
        /// <value>The CanCrrate Indicator.</value>
        public bool CanCreate
        {
            get
            {
                return this._CanCreate;
            }

            set
            {
                if (value != this._CanCreate)
                {
                    this._CanCreate = value;
                    // Also set as a side effect of every read of SumFraction, so bindings to
                    // CanCreate refresh whenever the total is computed.
                    this.OnPropertyChanged("CanCreate");
                }
            }
        }

        /// <summary>
        /// Gets or sets blend display name.
        /// </summary>
        /// <value>The blend name.</value>
        public string BlendName
        {
            get
            {
                return this._BlendName;
            }

            set
            {
                if (this._BlendName != value)
                {
                    this._BlendName = value;
                    // BuildData can overwrite this with the next free "Blend N" name, and the
                    // CreateBlendAssay command can set it from its parameter.
                    this.OnPropertyChanged("BlendName");
                }
            }
        }

        /// <summary>
        /// Gets or sets blend display name.
        /// </summary>
        /// <value>The blend name.</value>
        public string PimsCode
        {
            get
            {
                return this._pimsCode;
            }

            set
            {
                if (this._pimsCode != value)
                {
                    this._pimsCode = value;
                    // When non-empty, CreateBlendAssay copies this value into the new blend's
                    // PIMSTag.
                    this.OnPropertyChanged("PimsCode");
                }
            }
        }

        /// <summary>
        /// Gets or sets the value indicating whether the blend basis is weight.
        /// </summary>
        /// <value>The value indicating whether the basis is weight.</value>
        public bool BlendBasisIsWeight
        {
            get
            {
                return this._BlendBasisIsWeight;
            }

            set
            {
                if (value != this._BlendBasisIsWeight)
                {
                    this._BlendBasisIsWeight = value;
                    this.OnPropertyChanged("BlendBasisIsWeight");
                    this._ChangeFromWeightBasis = true;

                    // Example: the basis is weight and the user picks volume, so this setter runs
                    // with false. The nested BlendBasisIsVolume = true sees _ChangeFromWeightBasis
                    // set and only updates its field. This setter then refreshes the fraction
                    // cells and the total text, once.
                    if (!this._ChangeFromVolumeBasis)
                    {
                        this.BlendBasisIsVolume = !value;
                        this.RefreshGridByBlendBasisChanged(true);
                        this.RefreshSummaryGridByBlendBasisChanged();
                    }

                    // Cleared after the nested call as well, so the next user change is handled by
                    // whichever setter it reaches first.
                    this._ChangeFromWeightBasis = false;
                }
            }
        }

        /// <summary>
        /// Gets or sets the value indicating whether the blend basis is volume.
        /// </summary>
        /// <value>The value indicating whether the basis is volume.</value>
        public bool BlendBasisIsVolume
        {
            get
            {
                return this._BlendBasisIsVolume;
            }

            set
            {
                if (value != this._BlendBasisIsVolume)
                {
                    this._BlendBasisIsVolume = value;
                    this.OnPropertyChanged("BlendBasisIsVolume");
                    this._ChangeFromVolumeBasis = true;

                    // Mirror of the weight setter: the setter that is called first does the
                    // refresh, and the nested one only flips its field and notifies.
                    if (!this._ChangeFromWeightBasis)
                    {
                        this.BlendBasisIsWeight = !value;
                        this.RefreshGridByBlendBasisChanged(false);
                        this.RefreshSummaryGridByBlendBasisChanged();
                    }

                    this._ChangeFromVolumeBasis = false;
                }
            }
        }

        /// <summary>
        /// Gets the PropertyNames.
        /// </summary>
        /// <value>The PropertyNames.</value>
        public Dictionary<int, string> PropertyNames
        {
            get
            {
                return this._PropertyNames;
            }

            private set
            {
                this._PropertyNames = value;
            }
        }

        /// <summary>
        /// Gets or sets the IValvariaCase object.
        /// </summary>
        /// <value>The CurrentCase.</value>
        public IValvariaCase Case
        {
            get
            {
                // The document is resolved on every read, so each use of Case reflects the
                // document's current case; loops that call Case repeat the lookup.
                IValvariaDocument doc = this.UnityContainer.Resolve<IValvariaDocument>();
                return doc.GetCurrentCase();
            }

            set
            {
            }
        }

        /// <summary>
        /// Gets or sets IValvariaUnitSet object.
        /// </summary>
        /// <value>The CurrentUnits.</value>
        public IValvariaUnitSet CurrentUnits
        {
            get
            {
                // The unit set is cached on first read. OnHandleGlobalUnitSetChangedEvent
                // reassigns it when the case's units change, because this getter only reads the
                // case while the cache is null.
                if (null == this._CurrentUnits)
                {
                    this._CurrentUnits = this.Case.CurrentUnits;
                }
                
                return this._CurrentUnits;
            }

            set
            {
                this._CurrentUnits = value;
            }
        }

        public List<Guid> AssayGuidListInput {get; set;}
        /// <summary>
        /// Collects the ids of characterized assays in case order. AssayGuidListInput is replaced
        /// only when at least one is found; otherwise it keeps its previous value, which may be
        /// null.
        /// </summary>
        public void FillAssayGuidListInput()
        {
            List<Guid> list = new List<Guid>();
            foreach(IValvariaAssay assay in this.Case.Assays)
            {
                if (assay != null && assay.Description.Status == ValvariaAssayStatus.ValvariaAssayCharacterized)
                {
                    list.Add(assay.uuid);
                }
            }
            if (list == null || list.Count == 0)
            {
                SelectAllAvailableAssaysByDefault = false;
            }
            else
            {
                SelectAllAvailableAssaysByDefault = false;
                AssayGuidListInput = list;
            }
        }

        /// <summary>
        /// Gets or sets blend source assays and corresponding fractions.
        /// </summary>
        /// <value>The BlendSourceAssays.</value>
        public Dictionary<IValvariaAssay, double> BlendSourceAssays
        {
            get
            {
                return this._BlendSourceAssays;
            }

            set
            {
                this._BlendSourceAssays = value;
            }
        }

        /// <summary>
        /// Gets or sets contains raw data of each data entry in table
        /// </summary>
        /// <value>The Raw data generated in screen.</value>
        public VALVARIADataCollection RawData
        {
            get
            {
                return this._rawData;
            }

            private set
            {
                this._rawData = value;
                this.OnPropertyChanged("RawData");
            }
        }

        /// <summary>
        /// Gets or sets the displayed data table in screen.
        /// </summary>
        /// <value>The data table.</value>
        public DataTable Table
        {
            get
            {
                return this._table;
            }

            private set
            {
                this._table = value;
                this.OnPropertyChanged("Table");
            }
        }

        /// <summary>
        /// Generate data, e.g. data table and summary grid.
        /// </summary>
        public override void BuildData()
        {
            // Order matters. The name is fixed up first; Table is assigned before FormatGrid and
            // AddComboBoxForAssaySelection read it; listeners of RebuildDataTableEvent hear last,
            // after both grids exist. Example: after "Blend 2" is created, the next rebuild finds
            // that name taken and moves to the next free one, such as "Blend 3".
            this.ValidateBlendName(true);
            this.Table = this.BuildBindingData();
            this.BuildDataSummary();
            this.FormatGrid();
            this.AddComboBoxForAssaySelection();
            FillAssayGuidListInput();

            if (this.RebuildDataTableEvent != null)
            {
                this.RebuildDataTableEvent(this, new System.EventArgs());
            }
        }

        /// <summary>
        /// Used to notify UIControlle to refresh UI.
        /// </summary>
        public event EventHandler<System.EventArgs> RebuildDataTableEvent;

        /// <summary>
        /// Validate whether or not the blend name is unique
        /// </summary>
        /// <param name="AutoChanged">Whether handle the errors silently: if true, adjust the name automatically; if false, prompt users</param>
        /// <returns>True, the name is unique; false, the name is not unique</returns>
        private bool ValidateBlendName(bool AutoChanged)
        {
            // A name that no assay in the case uses passes unchanged in both modes.
            if (this.IsUniqueName(this.BlendName))
            {
                return true;
            }

            bool ResultValue = true;
            if (true == AutoChanged)
            {
                // Silent mode searches upward from 2 for the first free "Blend N". With "Blend 2"
                // and "Blend 3" taken, the name becomes "Blend 4". The loop ends because the case
                // holds finitely many names.
                int i = 2;
                string blendName = "Blend";
                while (!this.IsUniqueName(blendName + " " + i.ToString()))
                {
                    i++;
                }

                this.BlendName = blendName + " " + i.ToString();
            }
            else
            {
                // Prompt mode keeps the name as typed, shows an error box and records the same
                // text in the message buffer for the command result.
                string message = String.Format(BelneLia.TorroRex.Localization.VALVARIAShellResource.Message_FailedCreateBlendWithSameAssayNameExists, this.BlendName);
                                
                VALVARIAMessageService.HandleMessageWithVALVARIAStyle(message,
                    VALVARIAMessageBoxWindowButton.OK, VALVARIAMessageBoxWindowImage.Error);
                MessageBufferService.InsertMessage(this.DataId, message);
                ResultValue = false;
            }

            return ResultValue;
        }

        /// <summary>
        /// Check wether the record in the Assay Table with the same name exist
        /// </summary>
        /// <param name="name">The name to be check</param>
        /// <returns>True, the name is not occupied; false, the name has been occupied</returns>
        private bool IsUniqueName(string name)
        {
            // Compares against every assay name in the case, characterized or not, with
            // case-sensitive equality, so "blend 2" does not clash with "Blend 2".
            List<string> Names = new List<string>();
            foreach (IValvariaAssay assay in this.Case.Assays)
            {
                Names.Add(assay.Name);
            }

            return !Names.Contains(name);
        }

        /// <summary>
        /// Build the table to display blend information
        /// </summary>
        /// <returns>The displayed data table</returns>
        private DataTable BuildBindingData()
        {
            // Builds the blend grid over RawData.DataRecords: one record per characterized source,
            // in dictionary order, then one blank row for picking the next source. Record layout:
            // [0] assay name, [1] weight fraction, [2] volume fraction, [3] to [7] density,
            // sulfur, viscosity, Watson K and acid number.
            BindingDataTable table = new BindingDataTable(this.CreateBindingFields());

            this.RawData.Clear();

            // Shared by all rows and keyed by grid column index 3 to 7. The first property
            // instance registered for a column, from whichever assay comes first, supplies that
            // column's display mask below.
            Dictionary<int, IValvariaPropertyInstance> PropertyInstancesForWholeCrude = new Dictionary<int, IValvariaPropertyInstance>();

            #region Fill the table with data
            foreach (IValvariaAssay assay in this.BlendSourceAssays.Keys)
            {
                // Uncharacterized sources get no row but stay in BlendSourceAssays. Their
                // fractions still count in SumFraction, and a positive one blocks
                // CreateBlendAssay.
                if (assay.Description.Status != ValvariaAssayStatus.ValvariaAssayCharacterized)
                {
                    continue;
                }

                VALVARIADataRecord record = new VALVARIADataRecord();
                record.DataColumns.Add(assay.Name);                
                record.Tag = assay;
                // Only the active basis column carries the fraction; the other column holds null.
                if (this.BlendBasisIsWeight)
                {
                    record.DataColumns.Add(this.BlendSourceAssays[assay]);
                    record.DataColumns.Add(null);
                }
                else
                {
                    record.DataColumns.Add(null);
                    record.DataColumns.Add(this.BlendSourceAssays[assay]);
                }

                double? Density = null;
                double? Sulfur = null;
                double? Viscosity = null;
                double? WatsonK = null;
                double? Acidity = null;

                // Uses the first instance of each property that yields a value. The HasValue tests
                // let a later instance of the same property be tried only when an earlier one gave
                // null. The column key, however, keeps the first instance registered.
                foreach (IValvariaPropertyInstance pro in assay.Description.DetailProperties.PropertyInstances)
                {
                    if (pro.Property.Name == "StdLiquidDensity" && !Density.HasValue)
                    {
                        Density = this.GetWholeCutPropertyValue(assay, pro);
                        if(!PropertyInstancesForWholeCrude.ContainsKey(3)) PropertyInstancesForWholeCrude.Add(3, pro);
                    }
                    else if (pro.Property.Name == "SulfurByWt" && !Sulfur.HasValue)
                    {
                        Sulfur = this.GetWholeCutPropertyValue(assay, pro);
                        if (!PropertyInstancesForWholeCrude.ContainsKey(4)) PropertyInstancesForWholeCrude.Add(4, pro);
                    }
                    else if (pro.Property.Name == "KinematicViscosity" && !Viscosity.HasValue)
                    {
                        Viscosity = this.GetWholeCutPropertyValue(assay, pro);
                        if (!PropertyInstancesForWholeCrude.ContainsKey(5)) PropertyInstancesForWholeCrude.Add(5, pro);
                    }
                    else if (pro.Property.Name == "Watson K" && !WatsonK.HasValue)
                    {
                        WatsonK = this.GetWholeCutPropertyValue(assay, pro);
                        if (!PropertyInstancesForWholeCrude.ContainsKey(6)) PropertyInstancesForWholeCrude.Add(6, pro);
                    }                    
                    else if (pro.Property.Name == "TotalAcidNumber" && !Acidity.HasValue)
                    {
                        Acidity = this.GetWholeCutPropertyValue(assay, pro);
                        if (!PropertyInstancesForWholeCrude.ContainsKey(7)) PropertyInstancesForWholeCrude.Add(7, pro);
                    }
                }

                // Any property still without a value is computed by recutting the assay into one
                // whole-crude cut; see GetWholeCutPropertyValueByRecut.
                if(!Density.HasValue)
                {                    
                    Density = this.GetWholeCutPropertyValueByRecut(assay, "StdLiquidDensity", ref PropertyInstancesForWholeCrude);
                }

                if (!Sulfur.HasValue)
                {
                    Sulfur = GetWholeCutPropertyValueByRecut(assay, "SulfurByWt", ref PropertyInstancesForWholeCrude);
                }

                if (!Viscosity.HasValue)
                {
                    Viscosity = GetWholeCutPropertyValueByRecut(assay, "KinematicViscosity", ref PropertyInstancesForWholeCrude);
                }

                if (!WatsonK.HasValue)
                {
                    WatsonK = GetWholeCutPropertyValueByRecut(assay, "Watson K", ref PropertyInstancesForWholeCrude);
                }

                if (!Acidity.HasValue)
                {
                    Acidity = GetWholeCutPropertyValueByRecut(assay, "TotalAcidNumber", ref PropertyInstancesForWholeCrude);
                }
                       
                // Added in the same order as the property headers from CreateBindingFields, so the
                // value for PropertyNames key k lands at record index k + 3.
                record.DataColumns.Add(Density);
                record.DataColumns.Add(Sulfur);
                record.DataColumns.Add(Viscosity);
                record.DataColumns.Add(WatsonK);
                record.DataColumns.Add(Acidity);
                this.RawData.DataRecords.Add(record);
            }            
            #endregion

            #region Adding an empty row for future selecting assays
            VALVARIADataRecord row = new VALVARIADataRecord();
            row.DataColumns.Add(string.Empty);
            // Choosing an assay in this row's combo box raises Blankrow_PropertyChanged. That
            // handler turns the row into a source row and appends a fresh blank row.
            row.PropertyChanged += new PropertyChangedEventHandler(this.Blankrow_PropertyChanged);
            this.RawData.DataRecords.Add(row);
            #endregion
            
            table.ItemsSource = this.RawData.DataRecords;

            #region Refresh grid format
            // i walks the columns in creation order, so it equals the record index used as a key
            // in PropertyInstancesForWholeCrude.
            int i = 0;
            foreach (DataColumn column in table.Columns)
            {
                if (PropertyInstancesForWholeCrude.ContainsKey(i))
                {
                    column.IsReadOnly = true; // Column Properties are read-only for now.
                    foreach (DataRow drow in table.Rows)
                    {
                        // A registered instance can be null when a recut could not create it. Such
                        // a column is still made read-only but keeps its default cell masks.
                        if(PropertyInstancesForWholeCrude[i] != null && PropertyInstancesForWholeCrude[i].Property != null)
                            drow[column].Mask = VALVARIAUtility.ConvertFormat(PropertyInstancesForWholeCrude[i].Property.OutputFormat);
                    }
                    
                }
                else if (column.Header.Equals(VALVARIABasicScreensResource.TextWeightFraction))
                {
                    // These set read-only on the whole column of the inactive basis, as FormatGrid
                    // does for each fraction cell.
                    if (!this.BlendBasisIsWeight)
                    {
                        column.IsReadOnly = true;
                    }
                }
                else if (column.Header.Equals(VALVARIABasicScreensResource.TextVolumeFraction))
                {
                    if (this.BlendBasisIsWeight)
                    {
                        column.IsReadOnly = true;
                    }
                }
                else if (column.Header.Equals(VALVARIABasicScreensResource.TextAssay))
                {
                    column.IsReadOnly = true;
                }


                i++;
            }
            #endregion
            return table;
        }

        /// <summary>
        /// Refresh blend grid when blend basis is changed
        /// </summary>
        /// <param name="byWt">If blendbasis is weight, refresh the weight/volume columns correspoondingly </param>
        private void RefreshGridByBlendBasisChanged(bool byWt)
        {
            // Called from the basis setters, which can run before BuildData has created a table.
            if (null == this.Table)
            {
                return;
            }

            foreach (DataColumn column in this.Table.Columns)
            {
                if (!column.Header.Equals(VALVARIABasicScreensResource.TextVolumeFraction) &&
                    !column.Header.Equals(VALVARIABasicScreensResource.TextWeightFraction))
                {
                    continue;
                }

                foreach (DataRow row in this.Table.Rows)
                {
                    if (null == row[column])
                    {
                        continue;
                    }

                    // Reads the current basis properties. In the active column, cells become
                    // editable and are reloaded from BlendSourceAssays by the row's assay name; in
                    // the other column, cells are emptied and locked. Example: switching to volume
                    // with A at 0.6 moves 0.6 from A's weight cell to its volume cell. The blank
                    // row's empty name matches no source and gets null.
                    if (this.BlendBasisIsWeight)
                    {
                        if (column.Header.Equals(VALVARIABasicScreensResource.TextVolumeFraction))
                        {
                            row[column].Value = null;
                            row[column].IsReadOnly = true;
                        }
                        else
                        {
                            row[column].IsReadOnly = false;
                            row[column].Value = this.GetAssayFractionValue(((DataCellText)row[0]).Value);
                        }
                    }
                    else
                    {
                        if (column.Header.Equals(VALVARIABasicScreensResource.TextWeightFraction))
                        {
                            row[column].Value = null;
                            row[column].IsReadOnly = true;
                        }
                        else
                        {
                            row[column].IsReadOnly = false;
                            row[column].Value = this.GetAssayFractionValue(((DataCellText)row[0]).Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Refresh summary grid when blend basis is changed
        /// </summary>
        private void RefreshSummaryGridByBlendBasisChanged()
        {
            // Within TOL of one the text is "1". Otherwise the raw sum is shown in the current
            // culture, for example "0.9".
            if (Math.Abs(this.SumFraction - 1) < VALVARIAPreDefineValue.TOL)
            {
                this.FractionTotal = "1";
            }
            else
            {
                this.FractionTotal = this.SumFraction.ToString();
            }
        }

        /// <summary>
        /// Get assay fraction value by name
        /// </summary>
        /// <param name="assayName">Assay name</param>
        /// <returns>Assay fraction value</returns>
        private double? GetAssayFractionValue(string assayName)
        {
            // Linear scan by name; returns null when no source has that name, as for the blank
            // row.
            double? Value = null;
            foreach (IValvariaAssay assay in this.BlendSourceAssays.Keys)
            {
                if (!assay.Name.Equals(assayName))
                {
                    continue;
                }

                Value = this.BlendSourceAssays[assay];
                break;
            }

            return Value;
        }

        /// <summary>
        /// Refresh blend grid format after the addition removal of assay, or change in blend basis
        /// </summary>
        private void FormatGrid()
        {
            // Sets only the cells' read-only flags and leaves values alone, unlike
            // RefreshGridByBlendBasisChanged. It reads Table, so it must run after
            // BuildBindingData.
            foreach (DataColumn column in this.Table.Columns)
            {
                if (!column.Header.Equals(VALVARIABasicScreensResource.TextVolumeFraction) &&
                    !column.Header.Equals(VALVARIABasicScreensResource.TextWeightFraction))
                {
                    continue;
                }

                foreach (DataRow row in this.Table.Rows)
                {
                    if (null == row[column])
                    {
                        continue;
                    }

                    if (this.BlendBasisIsWeight)
                    {
                        if (column.Header.Equals(VALVARIABasicScreensResource.TextVolumeFraction))
                        {
                            row[column].IsReadOnly = true;
                        }
                        else
                        {
                            row[column].IsReadOnly = false;
                        }
                    }
                    else
                    {
                        if (column.Header.Equals(VALVARIABasicScreensResource.TextWeightFraction))
                        {
                            row[column].IsReadOnly = true;
                        }
                        else
                        {
                            row[column].IsReadOnly = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Add a combo box to display all available assays
        /// </summary>
        private void AddComboBoxForAssaySelection()
        {
            // Example: the case has characterized A, B and C, and the grid holds A plus the blank
            // row. A's list becomes [A, B, C], with its own name first; the blank row offers [B,
            // C], so no assay can be picked twice.
            List<string> AvailableAssays = new List<string>();
            foreach (IValvariaAssay assay in this.Case.Assays)
            {
                if (assay.Description.Status != ValvariaAssayStatus.ValvariaAssayCharacterized)
                {
                    continue;
                }

                AvailableAssays.Add(assay.Name);
            }

            List<string> AddedAssays = new List<string>();
            foreach (DataRow row in this.Table.Rows)
            {
                DataCellText cell = row[0] as DataCellText;
                if (cell == null || string.IsNullOrEmpty(cell.ValueAsString))
                {
                    continue;
                }

                AddedAssays.Add(row[0].ValueAsString);
            }

            foreach (DataRow row in this.Table.Rows)
            {
                // A fresh list is built for each row because the Insert below changes it.
                List<string> ToBeCheckedAssays = this.GetAvailableAssays(AvailableAssays, AddedAssays);
                if(!(row[0] is DataCellText))
                {
                    continue;
                }
                string assay = ((DataCellText)row[0]).Value;
                if (!string.IsNullOrEmpty(assay))
                {
                    ToBeCheckedAssays.Insert(0, assay);
                }
                DataCellText row0 = row[0] as DataCellText;
                if (row0 != null)
                {
                    row0.UIType = CellUIType.ComboBox;

                    row0.ItemsSource = ToBeCheckedAssays;

                    if (!string.IsNullOrEmpty(assay))
                    {
                        // Setting the value again after the new ItemsSource keeps the row's
                        // existing selection displayed.
                        row0.Value = assay;
                    }
                }
            }           
        }

        /// <summary>
        /// Get the remaining assay list for assay selection
        /// </summary>
        /// <param name="AllCharacterizedAssays">All charaterized assays in the case</param>
        /// <param name="AddedAssays">Assays in the current blend list</param>
        /// <returns></returns>
        private List<string> GetAvailableAssays(List<string> AllCharacterizedAssays, List<string> AddedAssays)
        {
            // Keeps the order of AllCharacterizedAssays and drops names already shown in the grid.
            List<string> ToBeCheckedAssays = new List<string>();

            foreach (string name in AllCharacterizedAssays)
            {
                if (AddedAssays.Contains(name))
                {
                    continue;
                }

                ToBeCheckedAssays.Add(name);
            }

            return ToBeCheckedAssays;
        }

        /// <summary>
        /// Initialize the blend data.
        /// </summary>
        /// <param name="IDList">The list of IDs</param>
        /// <param name="KeepFractionValue">KeepFractionValue</param>
        public void InitializeBlendData(List<Guid> IDList, bool KeepFractionValue)
        {
            // A null or empty id list leaves the sources unchanged.
            if (IDList == null || IDList.Count == 0)
            {
                return;
            }
            else
            {
                // Second time, use the default source assay, check charactered assay
                List<IValvariaAssay> validIValvariaAssayList = new List<IValvariaAssay>();
                // Only case assays whose id is listed and that are characterized qualify; ids that
                // match no case assay are ignored.
                foreach (IValvariaAssay assay in this.Case.Assays)
                {
                    if (!IDList.Contains(assay.uuid))
                    {
                        continue;
                    }

                    if(assay!=null && assay.Description.Status != ValvariaAssayStatus.ValvariaAssayCharacterized)
                    {
                        continue;
                    }

                    validIValvariaAssayList.Add(assay);
                }

                if (validIValvariaAssayList.Count == 0)
                    return;

                // Equal default share over the qualifying assays: three assays give 1/3 each.
                double DefaultFractionValuePercentage = 1.0 / validIValvariaAssayList.Count;                
                
                // Without KeepFractionValue, new assays get the default share and existing sources
                // keep theirs, so the total can differ from one. Example: {A: 1.0} with ids [A, B]
                // gives a default of 0.5; B is added at 0.5 and the sum is 1.5.
                if(!KeepFractionValue)
                {
                    foreach (IValvariaAssay assay in validIValvariaAssayList)
                    {
                        if (!BlendSourceAssays.Keys.Contains(assay))
                        {
                            this.BlendSourceAssays.Add(assay, DefaultFractionValuePercentage);
                        }
                    }                    
                }
                else
                {
                    foreach (IValvariaAssay assay in validIValvariaAssayList)
                    {
                        // With KeepFractionValue and no recorded sources, every qualifying assay
                        // gets the default share, and Dictionary.Add throws if one is already a
                        // source. Once sources are recorded, only assays not among them are added,
                        // at 0, so the recorded fractions stay as they are.
                        if (oldBlendSourceAssays.Count == 0)
                        {
                            this.BlendSourceAssays.Add(assay, DefaultFractionValuePercentage);
                        }
                        else
                        {
                            if (!oldBlendSourceAssays.Keys.Contains(assay))
                            {
                                this.BlendSourceAssays.Add(assay, 0);
                            }
                        }
                    }
                }

                // Assigns the reference, so from here both fields name the same dictionary.
                oldBlendSourceAssays = BlendSourceAssays;
            }
        }

        /// <summary>
        /// Bind columns with the underlying grid control.
        /// </summary>
        /// <returns>The binding data</returns>
        private IEnumerable<BindingDataColumn> CreateBindingFields()
        {
            // Builds eight column definitions. Each binding path such as "[3]" indexes the
            // record's DataColumns, so the layout must match BuildBindingData and
            // AddNewSourceAssay.
            List<BindingDataColumn> fields = new List<BindingDataColumn>();

            // Filled once. Keys 0 to 4 follow the record order: density, sulfur, viscosity, Watson
            // K, acidity.
            if (this._PropertyNames.Count == 0)            
            {
                this._PropertyNames.Add(this._PropertyNames.Count, VALVARIABasicScreensResource.TextDensity);
                this._PropertyNames.Add(this._PropertyNames.Count, VALVARIABasicScreensResource.TextSulfur);
                this._PropertyNames.Add(this._PropertyNames.Count, VALVARIABasicScreensResource.TextViscosity);
                this._PropertyNames.Add(this._PropertyNames.Count, VALVARIABasicScreensResource.TextWatsonK);
                this._PropertyNames.Add(this._PropertyNames.Count, VALVARIABasicScreensResource.TextAcidity);
            }
            
            // Frozen, so the assay name stays in view while the property columns scroll.
            BindingDataColumn column = new BindingDataColumn("[0]")
            {
                Header = VALVARIABasicScreensResource.TextAssay,
                DefaultDataType = DataRow.StringType,
                Width = 200,
                Tag = null,
                IsColumnSelected = true,
                            BindingMode = System.Windows.Data.BindingMode.TwoWay,
                IsFrozen = true
            };
            fields.Add(column);
                        
            column = new BindingDataColumn("[1]")
            {
                Header = VALVARIABasicScreensResource.TextWeightFraction,
                DefaultDataType = DataRow.DoubleType,
                Width = 150,
                Tag = this,
                IsColumnSelected = true,
                BindingMode = System.Windows.Data.BindingMode.TwoWay
            };
            fields.Add(column);

            column = new BindingDataColumn("[2]")
            {
                Header = VALVARIABasicScreensResource.TextVolumeFraction,
                DefaultDataType = DataRow.DoubleType,
                Width = 150,
                Tag = this,
                IsColumnSelected = true,
                BindingMode = System.Windows.Data.BindingMode.TwoWay
            };
            fields.Add(column);

            foreach (KeyValuePair<int, string> pro in this._PropertyNames)
            {                               
                double width = 100;
                string headname = this.GetPropHeadName(pro.Value);
                if (pro.Value.Equals(VALVARIABasicScreensResource.TextViscosity))
                {
                    // The viscosity header carries a unit and a temperature, so its width grows
                    // with the text: a 30-character header gets 120.
                    width = headname.ToArray().Count() * 4;
                }
                else if (pro.Value.Equals(VALVARIABasicScreensResource.TextAcidity))
                {
                    width = 120;
                }

                // Key k binds to "[k + 3]", after the name column and the two fraction columns.
                column = new BindingDataColumn("[" + (pro.Key + 3).ToString() + "]")
                {
                    Header = headname,
                    DefaultDataType = DataRow.DoubleType,
                    Width = width,
                    Tag = null,
                };
                fields.Add(column);
            }

            return fields;
        }

        /// <summary>
        /// Get the property header name
        /// </summary>
        /// <param name="propName">The internal name of the furst row in property pop-up 
        /// windows for each blend property in blend tab</param>
        /// <returns>The property header name</returns>
        private string GetPropHeadName(string propName)
        {
            // Maps a localized display name to the internal property name and builds the header
            // with the current units. Names it does not recognize are returned as given.
            IValvariaPropertyList propList = this.UnityContainer.Resolve<IValvariaPropertyList>();

            if (propName.Equals(VALVARIABasicScreensResource.TextDensity))
            {
                return VALVARIAUtility.GetPropertyHeaderName("StdLiquidDensity", propName, propList.GroupList.Groups, this.CurrentUnits);
            }
            else if (propName.Equals(VALVARIABasicScreensResource.TextSulfur))
            {
                return VALVARIAUtility.GetPropertyHeaderName("SulfurByWt", propName, propList.GroupList.Groups, this.CurrentUnits);
            }
            else if(propName.Equals(VALVARIABasicScreensResource.TextAcidity))
            {
                return VALVARIAUtility.GetPropertyHeaderName("TotalAcidNumber", propName, propList.GroupList.Groups, this.CurrentUnits);
            }
            else if (propName.Equals(VALVARIABasicScreensResource.TextViscosity))
            {
                string name = VALVARIAUtility.GetPropertyHeaderName("KinematicViscosity", propName, propList.GroupList.Groups, this.CurrentUnits);
                // The temperature unit comes from the current unit set, unless the Temperature
                // property defines a default unit, which then takes precedence.
                IValvariaProperty prop = VALVARIAUtility.GetPropertyByName("Temperature", propList.GroupList.Groups);
                string TempUnitName = this.CurrentUnits.GetUnitValueForDimension("Temperature").Name;
                if (prop != null && prop.DefaultUnit != null)
                {
                    TempUnitName = prop.DefaultUnit.Name;
                }

                // The suffix states the 100 F point at which viscosity is evaluated, written in
                // that unit. An unrecognized unit name gets no suffix.
                switch (TempUnitName)
                {
                    case "F":
                        name += " @ 100F";
                        break;
                    case "C":
                        name += " @ 37.78C";
                        break;
                    case "K":
                        name += " @ 310.93K";
                        break;
                    case "R":
                        name += " @ 559.67R";
                        break;
                    default:
                        break;
                }

                return name;
            }
            else
            {
                return propName;
            }
        }
        
        /// <summary>
        /// Get the whole cut property value of a blend or assay
        /// </summary>
        /// <param name="assay">Blend or assay object</param>
        /// <param name="propIns">Property instance object</param>
        /// <returns>Whole cut property value</returns>
        private double? GetWholeCutPropertyValue(IValvariaAssay assay, IValvariaPropertyInstance propIns)
        {
            // Reads the assay's stored whole-cut value for the instance and converts it. A missing
            // value or an unhandled property name yields null, which BuildBindingData and
            // AddNewSourceAssay answer with a recut.
            IValvariaUnitTable unitTable = this.UnityContainer.Resolve<IValvariaUnitTable>();
            double? ResultValue = null;

            #region Get the whole cut property value of corresponding properties in the defined units.
            if (propIns.Property.Name == "StdLiquidDensity")
            {
                if(assay.Description.DetailBulkValue(propIns) != null)
                {
                    // Density, sulfur and viscosity are converted against the SI unit set; Watson
                    // K and acid number are converted against CurrentUnits.
                    ResultValue=VALVARIAUtility.GetValidateValue(assay.Description.DetailBulkValue(propIns), propIns, unitTable.SISet);
                }
            }
            else if (propIns.Property.Name == "SulfurByWt")
            {
                if(assay.Description.DetailBulkValue(propIns) != null)
                {
                    ResultValue = VALVARIAUtility.GetValidateValue(assay.Description.DetailBulkValue(propIns), propIns, unitTable.SISet);
                }
            }
            else if (propIns.Property.Name == "KinematicViscosity")
            {
                if (propIns == null || propIns.Parameter == null)
                {
                    return null;
                }

                // The instance's temperature parameter is read in F, and only a viscosity taken
                // within 0.1 of 100 F is used. Example: 100.05 F is accepted, while 122 F yields
                // null and leads to the recut at 100 F.
                double tem = VALVARIAUtility.getValueWithSpecificUnit(this.UnityContainer.Resolve<IValvariaUnitTable>(),
                            propIns.Parameter, "Temperature", "F");

                if (Math.Abs(tem - 100) < 0.1)
                {
                    if(assay.Description.DetailBulkValue(propIns) != null)
                    {
                        ResultValue = VALVARIAUtility.GetValidateValue(assay.Description.DetailBulkValue(propIns), propIns, unitTable.SISet);
                    }
                }
            }
            else if (propIns.Property.Name == "Watson K")
            {
                if(assay.Description.DetailBulkValue(propIns) != null)
                {
                    ResultValue = VALVARIAUtility.GetValidateValue(assay.Description.DetailBulkValue(propIns), propIns, CurrentUnits);
                }
            }
            else if (propIns.Property.Name == "TotalAcidNumber")
            {
                if (assay.Description.DetailBulkValue(propIns) != null)
                {
                    ResultValue = VALVARIAUtility.GetValidateValue(assay.Description.DetailBulkValue(propIns), propIns, CurrentUnits);
                }
            }
            #endregion

            return ResultValue;
        }

        /// <summary>
        /// Get whole cut property value by recut
        /// </summary>
        /// <param name="assay">Assay</param>
        /// <param name="propName">Property name</param>
        /// <param name="propInsDic">Property instances by column index</param>
        /// <returns>Property value</returns>
        private double? GetWholeCutPropertyValueByRecut(IValvariaAssay assay, string propName, ref Dictionary<int, IValvariaPropertyInstance> propInsDic)
        {
            // Builds a separate cut table holding a single cut from IBP to FBP, recuts the assay
            // into it and reads the requested property for that cut. It also registers the created
            // instance for the column's mask.
            double? ResultValue = null;
            IValvariaPropertiesForCutsTable PropertiesForCutsTable = assay.CreatePropertiesForCutsTable("ReCutTable");
            IValvariaCutDescription InfoWholeCrude = PropertiesForCutsTable.Cuts.CreateCut();
            InfoWholeCrude.Name = VALVARIABasicScreensResource.TextWholeCrude.ToUpperInvariant();
            // The cut bounds use the case's current temperature unit, read directly from the case
            // rather than from the cached CurrentUnits.
            IValvariaUnitValue tem = this.Case.CurrentUnits.GetUnitValueForDimension("Temperature");
            InfoWholeCrude.LowerTemperature.SetValueInUnits(VALVARIAPreDefineValue.IBP, tem);
            InfoWholeCrude.UpperTemperature.SetValueInUnits(VALVARIAPreDefineValue.FBP, tem);
            IValvariaPropertyInstance PropertyInstance = null;

            if (propName.Equals("KinematicViscosity"))
            {
                // Viscosity needs its temperature parameter fixed at 100 F, the same point
                // GetWholeCutPropertyValue accepts and the header names.
                PropertyInstance = PropertiesForCutsTable.Properties.CreatePropertyInstance(propName);
                if (PropertyInstance == null || PropertyInstance.Parameter == null)
                {
                    return null;
                }

                IValvariaUnitTable tbUnit = this.UnityContainer.Resolve<IValvariaUnitTable>();
                // F is looked up in the unit table directly, so it does not depend on the case's
                // current units.
                IValvariaUnitValue UnitValue = tbUnit.FindDimension("Temperature").FindValue("F");
                
                PropertyInstance.Parameter.SetValueInUnits(100, UnitValue);
                // Registered only if no earlier instance already holds column 5.
                if(!propInsDic.ContainsKey(5)) propInsDic.Add(5, PropertyInstance);
            }
            else
            {
                // For the other properties, the instance is registered before the null test below,
                // so a null instance can reach the mask loop in BuildBindingData.
                PropertyInstance = PropertiesForCutsTable.Properties.CreatePropertyInstance(propName);
                if (propName.Equals("StdLiquidDensity"))
                {
                    if (!propInsDic.ContainsKey(3)) propInsDic.Add(3, PropertyInstance);
                }
                else if (propName.Equals("SulfurByWt"))
                {
                    if (!propInsDic.ContainsKey(4)) propInsDic.Add(4, PropertyInstance);
                }                    
                else if(propName.Equals("Watson K"))
                {
                    if (!propInsDic.ContainsKey(6)) propInsDic.Add(6, PropertyInstance);
                }                    
                else if (propName.Equals("TotalAcidNumber"))
                {
                    if (!propInsDic.ContainsKey(7)) propInsDic.Add(7, PropertyInstance);
                }
            }

            if (PropertyInstance == null)
            {
                return null;
            }

            // ReCut fills the table, so it must follow the setup of the cut and the property
            // above.
            assay.ReCut(PropertiesForCutsTable);

            IValvariaPropertyValue PropertyValues = null;

            PropertyValues = PropertiesForCutsTable[InfoWholeCrude, PropertyInstance];

            if (PropertyValues != null)
            {
                // A missing value leaves the result null and the grid cell empty.
                ResultValue = VALVARIAUtility.GetValidateValue(PropertyValues, PropertyInstance, this.CurrentUnits);
            }

            return ResultValue;
        }

        /// <summary>
        /// Create blend asset.
        /// </summary>
        /// <returns>Whether the blend is created</returns>
        public Guid CreateBlendAssay()
        {
            // Guid.Empty is returned on every failure path, and each failure leaves a message in
            // the message buffer.
            Guid EntityID = Guid.Empty;

            // A taken name shows an error and buffers two messages: the localized text from
            // ValidateBlendName and this one.
            if (!this.ValidateBlendName(false))
            {
                MessageBufferService.InsertMessage(this.DataId, "Wrong Blend Name");

                return Guid.Empty;
            }

            // Only uncharacterized sources with a positive fraction block creation. One at 0
            // passes here and is later left out of the blend.
            foreach (IValvariaAssay assay in this.BlendSourceAssays.Keys)
            {
                if (assay.Description.Status != ValvariaAssayStatus.ValvariaAssayCharacterized && this.BlendSourceAssays[assay] > 0)
                {
                    string Message = string.Format(BelneLia.TorroRex.Localization.VALVARIAShellResource.Message_SourceAssayMustBeRecharacterized, assay.Name);
                    VALVARIAMessageService.HandleMessageWithVALVARIAStyle(Message,
                        VALVARIAMessageBoxWindowButton.OK, VALVARIAMessageBoxWindowImage.Error);

                    MessageBufferService.InsertMessage(this.DataId, Message);
                    return Guid.Empty;
                }
            }

            // The fractions must sum to one (CanCreate, set by SumFraction), as the Create button
            // requires on screen.
            double sum = this.SumFraction;
            // sum appears in the message: for example, 0.9 when two sources hold 0.5 and 0.4.
            if (!this.CanCreate)
            {
                string Message = string.Format(VALVARIABasicScreensResource.Message_BlendFractionSumNotOne, sum);
                VALVARIAMessageService.HandleMessageWithVALVARIAStyle(Message,
                    VALVARIAMessageBoxWindowButton.OK, VALVARIAMessageBoxWindowImage.Error);
                MessageBufferService.InsertMessage(this.DataId, Message);
                return Guid.Empty;
            }

            IValvariaBlend blend = this.Case.CreateBlend();
            IValvariaAssay tempAssay = blend;
                        
            // An empty PIMS code leaves the new blend's tag untouched.
            if (!string.IsNullOrEmpty(PimsCode))
            {
                tempAssay.Description.PIMSTag = PimsCode;
            }

            // A Dictionary enumerates Keys and Values in the same order, so fractionList[k]
            // belongs to assayList[k].
            List<IValvariaAssay> assayList = this.BlendSourceAssays.Keys.ToList<IValvariaAssay>();
            List<double> fractionList = this.BlendSourceAssays.Values.ToList<double>();
            int assaySequence = 0;
            blend.IsByWeight = this.BlendBasisIsWeight ? true : false;
            // BlendMC is used only when every source has molecular characterization, including
            // sources left out for a zero fraction. Example: A with it at 1.0 and B without it at
            // 0 gives the ordinary Blend.
            bool mcFlagCheck = true;
            foreach (IValvariaAssay assay in assayList)
            {
                // Zero fractions are skipped, so the blend contains only the sources that
                // contribute.
                if(fractionList[assaySequence] > 0)
                    blend.AddAssay(assay, fractionList[assaySequence]);

                assaySequence++;

                if (!assay.MolecularCharacterization)
                    mcFlagCheck = false;
            }

            if (tempAssay != null)
            {
                bool blendIsSuccessful = false;
                if(!mcFlagCheck)
                    blendIsSuccessful = blend.Blend();
                else
                    blendIsSuccessful = blend.BlendMC();

                // IndexBlend 0 marks success. A failed blend buffers "Blend Failed" and leaves
                // EntityID as Guid.Empty.
                int IndexBlend = -1;

                if (blendIsSuccessful)
                {
                    IndexBlend = 0;
                }
                else
                {
                    MessageBufferService.InsertMessage(this.DataId, "Blend Failed");
                }

                IValvariaDocument document = this.UnityContainer.Resolve<IValvariaDocument>();
                
                if (document == null)
                {
                    MessageBufferService.InsertMessage(this.DataId, "No Document");
                    return Guid.Empty;
                }

                if (0 == IndexBlend)
                {
                    // The blend is saved under BlendName, then a view is added for it and the
                    // change is published. This view model is itself subscribed, so with the
                    // screen open it queues the blend's id as recharacterized.
                    blend.SaveAsAssay(BlendName);

                    document.AddEmptyAssay(tempAssay.Description.Name, "VALVARIABlendAssayViewModel", null);
                    
                    VALVARIAAssayChangedType type = VALVARIAAssayChangedType.Charactered;
                    List<Guid> ids = new List<Guid>();
                    ids.Add(blend.uuid);
                    VALVARIAAssayChangeEventArgs args = new VALVARIAAssayChangeEventArgs(type, ids, this.Case.uuid);
                    this.EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Publish(args);
                    
                    this.ShowStatusMessage(BelneLia.TorroRex.Localization.VALVARIAShellResource.Status_CreateBlendCompleted);

                    this.IstheBlendAlreadyCreated = true;

                    // The returned id is the DataId of the blend's view model, after navigating to
                    // that view model's first child node. When no view model is found, EntityID
                    // stays Guid.Empty.
                    IValvariaViewModel BlendAssayViewModel = document.GetAssayViewModelByUUID(blend.uuid);
                    if (BlendAssayViewModel != null)
                    {
                        this.BrowseToBlendCharacterizeNode(BlendAssayViewModel);
                        
                        EntityID = BlendAssayViewModel.DataId;
                    }                    
                }
            }

            return EntityID;
        }

        /// <summary>
        /// Browse to the blend chracterize node
        /// </summary>
        /// <param name="viewModel">Assay view model</param>
        private void BrowseToBlendCharacterizeNode(IValvariaViewModel viewModel)
        {
            // The path holds one element, the DataId of the view model's first child, so the view
            // model must have at least one child.
            VALVARIANavigatorToEventArgs args = new VALVARIANavigatorToEventArgs();
            args.Path.Add(viewModel.Children[0].DataId.ToString());            
            this.EventAggregator.GetEvent<VALVARIANavigatorToEvent>().Publish(args);
        }

        /// <summary>
        /// Handler of property changed event of the blank row in data table.
        /// </summary>
        /// <param name="sender">event sourec</param>
        /// <param name="e">event data</param>
        public void Blankrow_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Detached first, so the record no longer acts as the blank row while it is filled in
            // as a source.
            VALVARIADataRecord blankRow = sender as VALVARIADataRecord;
            if (blankRow != null)
            {
                blankRow.PropertyChanged -= new PropertyChangedEventHandler(this.Blankrow_PropertyChanged);
            }

            VALVARIADataRecord row = this.AddNewSourceAssay(blankRow);
            // An unknown or uncharacterized choice reattaches the handler, so the same row can
            // still take the next choice.
            if (null == row)
            {
                blankRow.PropertyChanged += new PropertyChangedEventHandler(this.Blankrow_PropertyChanged);
                return;
            }

            // The handler moves to the new blank row that AddNewSourceAssay returns, so one row at
            // a time adds sources.
            row.PropertyChanged += new PropertyChangedEventHandler(this.Blankrow_PropertyChanged);
        }

        /// <summary>
        /// Add new assay
        /// </summary>
        /// <param name="record">Data record</param>
        /// <returns>Blend assay record</returns>
        public VALVARIADataRecord AddNewSourceAssay(VALVARIADataRecord record)
        {
            // record[0] holds the chosen assay name. The record receives the same columns that
            // BuildBindingData gives a source row.
            IValvariaAssay assay = this.Case.FindAssay(record[0].ToString());
            if (assay == null || assay.Description.Status != ValvariaAssayStatus.ValvariaAssayCharacterized)
            {
                return null;
            }

            double? Density = null;
            double? Sulfur = null;
            double? Viscosity = null;
            double? WatsonK = null;
            double? Acidity = null;           

            // Same lookup as in BuildBindingData, but with a local dictionary, so this row gets no
            // column masks until the next rebuild.
            Dictionary<int, IValvariaPropertyInstance> PropertyInstancesForWholeCrude = new Dictionary<int, IValvariaPropertyInstance>();

            foreach (IValvariaPropertyInstance pro in assay.Description.DetailProperties.PropertyInstances)
            {
                if (pro.Property.Name == "StdLiquidDensity" && !Density.HasValue)
                {
                    Density = this.GetWholeCutPropertyValue(assay, pro);
                    if (!PropertyInstancesForWholeCrude.ContainsKey(3)) PropertyInstancesForWholeCrude.Add(3, pro);
                }
                else if (pro.Property.Name == "SulfurByWt" && !Sulfur.HasValue)
                {
                    Sulfur = this.GetWholeCutPropertyValue(assay, pro);
                    if (!PropertyInstancesForWholeCrude.ContainsKey(4)) PropertyInstancesForWholeCrude.Add(4, pro);
                }
                else if (pro.Property.Name == "KinematicViscosity" && !Viscosity.HasValue)
                {
                    Viscosity = this.GetWholeCutPropertyValue(assay, pro);
                    if (!PropertyInstancesForWholeCrude.ContainsKey(5)) PropertyInstancesForWholeCrude.Add(5, pro);
                }
                else if (pro.Property.Name == "Watson K" && !WatsonK.HasValue)
                {
                    WatsonK = this.GetWholeCutPropertyValue(assay, pro);
                    if (!PropertyInstancesForWholeCrude.ContainsKey(6)) PropertyInstancesForWholeCrude.Add(6, pro);
                }                
                else if (pro.Property.Name == "TotalAcidNumber" && !Acidity.HasValue)
                {
                    Acidity = this.GetWholeCutPropertyValue(assay, pro);
                    if (!PropertyInstancesForWholeCrude.ContainsKey(7)) PropertyInstancesForWholeCrude.Add(7, pro);
                }
            }

            if(!Density.HasValue)
            {                
                Density = this.GetWholeCutPropertyValueByRecut(assay, "StdLiquidDensity", ref PropertyInstancesForWholeCrude);
            }

            if (!Sulfur.HasValue)
            {
                Sulfur = GetWholeCutPropertyValueByRecut(assay, "SulfurByWt", ref PropertyInstancesForWholeCrude);
            }

            if (!Viscosity.HasValue)
            {
                Viscosity = GetWholeCutPropertyValueByRecut(assay, "KinematicViscosity", ref PropertyInstancesForWholeCrude);
            }

            if (!WatsonK.HasValue)
            {
                WatsonK = GetWholeCutPropertyValueByRecut(assay, "Watson K", ref PropertyInstancesForWholeCrude);
            }

            if (!Acidity.HasValue)
            {
                Acidity = GetWholeCutPropertyValueByRecut(assay, "TotalAcidNumber", ref PropertyInstancesForWholeCrude);
            }

            // The new source starts at 0 in the active basis column; the properties follow in
            // columns 3 to 7.
            this.BlendSourceAssays.Add(assay, 0);
            // Dictionary.Add just above throws if the assay is already a source; the combo lists
            // offer only assays not yet in the grid.
            record.Tag = assay;
            // The active basis cell starts at 0.0, cast to object so the conditional can mix it
            // with null.
            record.DataColumns.Add(this.BlendBasisIsWeight ? (object)0.0 : null);
            record.DataColumns.Add(this.BlendBasisIsWeight ? null : (object)0.0);
            record.DataColumns.Add(Density);
            record.DataColumns.Add(Sulfur);
            record.DataColumns.Add(Viscosity);
            record.DataColumns.Add(WatsonK);
            record.DataColumns.Add(Acidity);

            BindingDataTable table = this.Table as BindingDataTable;

            // The new blank row goes into the collection the grid displays, so it appears at the
            // bottom; Blankrow_PropertyChanged attaches its handler.
            ObservableCollection<VALVARIADataRecord> collection = table.ItemsSource as ObservableCollection<VALVARIADataRecord>;

            VALVARIADataRecord row = new VALVARIADataRecord();
            row.DataColumns.Add(string.Empty);

            collection.Add(row);

            // Resets the read-only flags and rebuilds every row's choice list, so the newly added
            // assay drops out of the other lists.
            this.FormatGrid();
            this.AddComboBoxForAssaySelection();

            return row;
        }

        /// <summary>
        ///  Update the normalized fraction value
        /// </summary>
        public void UpdateNormalizeFraction()
        {
            // Rewrites the active basis column from BlendSourceAssays and returns after that
            // column, so the inactive column is left as it is.
            foreach (DataColumn column in this.Table.Columns)
            {
                if (this._BlendBasisIsWeight)
                {
                    if (!column.Header.Equals(VALVARIABasicScreensResource.TextWeightFraction))
                    {
                        continue;
                    }

                    foreach (DataRow row in this.Table.Rows)
                    {
                        if (null == row[column])
                        {
                            continue;
                        }
                        if (string.IsNullOrEmpty(row[0].ValueAsString))
                        {
                            continue;
                        }

                        // NaN means the row's name is not a case assay or not a source, and the
                        // cell is cleared.
                        double FractionValue = this.GetAssayFractionByName(row[0].ValueAsString);
                        if (double.IsNaN(FractionValue))
                        {
                            row[column].Value = null;
                            continue;
                        }

                        row[column].Value = FractionValue;
                    }

                    return;
                }
                else
                {
                    if (!column.Header.Equals(VALVARIABasicScreensResource.TextVolumeFraction))
                    {
                        continue;
                    }

                    foreach (DataRow row in this.Table.Rows)
                    {
                        if (null == row[column])
                        {
                            continue;
                        }
                        if(string.IsNullOrEmpty(row[0].ValueAsString))
                        {
                            continue;
                        }
                        
                        double FractionValue = this.GetAssayFractionByName(row[0].ValueAsString);

                        if (double.IsNaN(FractionValue))
                        {
                            row[column].Value = null;
                            continue;
                        }

                        row[column].Value = FractionValue;

                    }

                    return;
                }
            }
        }

        /// <summary>
        /// Get the assay fraction by the assay's name
        /// </summary>
        /// <param name="sName">Assay name</param>
        /// <returns>Assay fraction value</returns>
        private double GetAssayFractionByName(string sName)
        {
            // NaN rather than 0 separates an unknown name from a source whose fraction is 0.
            double FractionValue = double.NaN;

            IValvariaAssay assay = this.Case.FindAssay(sName);
            if (assay == null)
                return double.NaN;

            if (this.BlendSourceAssays.ContainsKey(assay))
            {
                FractionValue = this.BlendSourceAssays[assay];
            }

            return FractionValue;
        }

        /// <summary>
        /// Handler of raw data property changed event
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event data</param>
        public void RawData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Treats sender as the edited record and checks, in order: a non-empty name, a number
            // in the active basis cell, a known source assay and a non-negative value. Any failed
            // check leaves BlendSourceAssays unchanged.
            VALVARIADataRecord Row = sender as VALVARIADataRecord;

            #region Validation
            if(string.IsNullOrEmpty(Row[0].ToString()))
                return;

            // get value.
            double FractionValue = double.NaN;
            if (this.BlendBasisIsWeight)
            {
                // The text is parsed with the current culture; a non-numeric entry such as "abc"
                // is ignored without a message.
                if (Row[1] == null || !double.TryParse(Row[1].ToString(), out FractionValue))
                {
                    return;
                }
            }
            else
            {
                if (Row[2] == null || !double.TryParse(Row[2].ToString(), out FractionValue))
                {
                    return;
                }
            }

            if (double.IsNaN(FractionValue))
                return;

            IValvariaAssay Assay = this.Case.FindAssay(Row[0].ToString());
            if(Assay == null)
                return;
            
            if(!this.BlendSourceAssays.ContainsKey(Assay))
                return;

            // A negative value gets a message box and is not stored, and the cell is not redrawn
            // from the dictionary.
            if(FractionValue < 0)
            {
                System.Windows.MessageBox.Show(BelneLia.TorroRex.Localization.VALVARIAShellResource.Message_PositiveValueNeeded,
                    BelneLia.TorroRex.Localization.VALVARIAShellResource.Shell_ProductName);
                return;
            }
            #endregion

            // Example: typing 0.25 for A while B holds 0.5 stores 0.25, redraws the active column
            // and sets the total text to the sum, 0.75.
            this.BlendSourceAssays[Assay] = FractionValue;

            this.UpdateNormalizeFraction();
            this.UpdateNormalizeFractionSummary();
        }

        /// <summary>
        /// Remove assay
        /// </summary>
        public void RemoveAssayFromBlend()
        {
            // Names in SelectedAssays that are not case assays or not sources are skipped.
            if (this.SelectedAssays.Count == 0)
            {
                return;
            }

            foreach (string names in this.SelectedAssays)
            {
                IValvariaAssay assay = this.Case.FindAssay(names);
                if (null == assay)
                {
                    continue;
                }

                if (this._BlendSourceAssays.ContainsKey(assay))
                {
                    this._BlendSourceAssays.Remove(assay);
                }
            }

            // Rows, masks and choice lists all depend on the remaining sources, so a full rebuild
            // follows; it also reruns the silent name check.
            this.BuildData();
            this.UpdateNormalizeFractionSummary();
        }

        #region Summary Grid

        /// <summary>
        /// Gets or sets the total fraction
        /// </summary>
        /// <value>The total fraction</value>
        public double SumFraction
        {
            // Reading this property also sets CanCreate. Every display of the total therefore
            // updates the create flag. The sum covers every source, including uncharacterized ones
            // hidden from the grid. With a tolerance of TOL, three shares of 1/3 count as one,
            // while 0.5 + 0.4 = 0.9 leaves CanCreate false.
            get
            {
                double sum = 0;
                foreach (double fraction in this.BlendSourceAssays.Values)
                {
                    sum += fraction;
                }

                if(Math.Abs(sum - 1) > VALVARIAPreDefineValue.TOL)
                {
                    this.CanCreate = false;
                }
                else
                {
                    this.CanCreate = true;
                }

                this._SumFraction = sum;
                return this._SumFraction;
            }
        }

        /// <summary>
        /// Gets or sets fraction total data record
        /// </summary>
        /// <value>Fraction total data record</value>
        public VALVARIADataCollection TotalRawData
        {
            get
            {
                return this._TotalRawData;
            }

            private set
            {
                this._TotalRawData = value;
                this.OnPropertyChanged("TotalRawData");
            }
        }

        /// <summary>
        /// Gets or sets the data table for fraction total grid
        /// </summary>
        /// <value>The data table</value>
        public DataTable TotalTable
        {
            get
            {
                return this._TotalTable;
            }

            private set
            {
                this._TotalTable = value;
                this.OnPropertyChanged("TotalTable");
            }
        }

        /// <summary>
        /// Build data for fraction total grid
        /// </summary>
        public void BuildDataSummary()
        {
            // Assigning TotalTable raises its change notification, so the total grid rebinds to
            // the new table.
            this.TotalTable = this.BuildBindingDataSummary();
        }

        /// <summary>
        /// Build data for fraction total grid
        /// </summary>
        /// <returns>The data table</returns>
        private DataTable BuildBindingDataSummary()
        {
            // Builds the one-row total grid: a "Total" label and the current sum in the active
            // basis column, with every column read-only.
            BindingDataTable table = new BindingDataTable(this.CreateBindingFieldsSummary());

            this.TotalRawData.Clear();

            VALVARIADataRecord record = new VALVARIADataRecord();
            record.DataColumns.Add("Total");
            if (this._BlendBasisIsWeight)
            {
                record.DataColumns.Add(this.SumFraction);
                record.DataColumns.Add(null);
            }
            else
            {
                record.DataColumns.Add(null);
                record.DataColumns.Add(this.SumFraction);
            }

            // Also refreshes the FractionTotal text, which shows "1" within TOL instead of the raw
            // sum.
            this.UpdateNormalizeFractionSummary();

            this.TotalRawData.DataRecords.Add(record);
            
            table.ItemsSource = this.TotalRawData.DataRecords;

            foreach (DataColumn column in table.Columns)
            {
                column.IsReadOnly = true;
            }

            return table;
        }

        /// <summary>
        /// Bind columns with the underlying total grid control.
        /// </summary>
        /// <returns>The binding data</returns>
        private IEnumerable<BindingDataColumn> CreateBindingFieldsSummary()
        {
            // Uses the same three leading columns and widths as the blend grid, so the total sits
            // under the fraction columns.
            List<BindingDataColumn> fields = new List<BindingDataColumn>();

            BindingDataColumn column = new BindingDataColumn("[0]")
            {
                Header = string.Empty,
                DefaultDataType = DataRow.StringType,
                Width = 200,
                Tag = null,
                IsColumnSelected = true,
                BindingMode = System.Windows.Data.BindingMode.TwoWay,
                IsFrozen = true
            };
            fields.Add(column);

            column = new BindingDataColumn("[1]")
            {
                Header = VALVARIABasicScreensResource.TextWeightFraction,
                DefaultDataType = DataRow.DoubleType,
                Width = 150,
                Tag = null,
                IsColumnSelected = true,
                BindingMode = System.Windows.Data.BindingMode.TwoWay
            };
            fields.Add(column);

            column = new BindingDataColumn("[2]")
            {
                Header = VALVARIABasicScreensResource.TextVolumeFraction,
                DefaultDataType = DataRow.DoubleType,
                Width = 150,
                Tag = null,
                IsColumnSelected = true,
                BindingMode = System.Windows.Data.BindingMode.TwoWay
            };
            fields.Add(column);

            return fields;
        }

        /// <summary>
        /// Update the normalized fraction value of fraction total grid
        /// </summary>
        public void UpdateNormalizeFractionSummary()
        {            
            // Same rule as RefreshSummaryGridByBlendBasisChanged. Each read of SumFraction here
            // also refreshes CanCreate.
            if (Math.Abs(this.SumFraction - 1) < VALVARIAPreDefineValue.TOL)
            {
                this.FractionTotal = "1";
            }
            else
            {
                this.FractionTotal = this.SumFraction.ToString();
            }
        }

        #endregion

        #region Others

        public bool CanEnableCreateAssaybtn()
        {
            if (Math.Abs(this.SumFraction - 1) < VALVARIAPreDefineValue.TOL || this.BlendName != "")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Display the status message in VALVARIA main window.
        /// </summary>
        /// <param name="message">The status to be displayed</param>
        public void ShowStatusMessage(string message)
        {
            // Publishes the text for the main window's status line, shown in blue.
            this.EventAggregator.GetEvent<UpdateStatusTextEvent>().Publish(new UpdateStatusTextEventArgs() { Text = message, TextForeground = System.Windows.Media.Brushes.Blue });
        }

        /// <summary>
        /// Handle the assay changed event
        /// </summary>
        /// <param name="args">Assay change event argumentss</param>
        private void OnHandleAssayChangedEvent(VALVARIAAssayChangeEventArgs args)
        {
            // Events that arrive while the screen is closed are dropped, not queued.
            if (!base.ScreenOpened)
            {
                return;
            }

            List<Guid> assaysID = args.AssaysID;
            if (assaysID.Count == 0)
            {
                return;
            }

            // Charactered and Changed replace each other for an id, so the latest kind wins.
            // Example: an assay changed and then recharacterized before the screen is shown only
            // causes the recharacterized rebuild.
            if (args.ChangedType == VALVARIAAssayChangedType.Charactered)
            {
                foreach (Guid assayId in assaysID)
                {                    
                    if (!this.reCharAssays.Contains(assayId))
                    {
                        this.reCharAssays.Add(assayId);
                    }

                    if (this.inputChangedAssays.Contains(assayId))
                    {
                        this.inputChangedAssays.Remove(assayId);
                    }
                }
            }
            else if(args.ChangedType == VALVARIAAssayChangedType.Changed)
            {
                foreach (Guid assayId in assaysID)
                {
                    if (this.reCharAssays.Contains(assayId))
                    {
                        this.reCharAssays.Remove(assayId);
                    }

                    if (!this.inputChangedAssays.Contains(assayId))
                    {
                        this.inputChangedAssays.Add(assayId);
                    }
                }
            }
            else if (args.ChangedType == VALVARIAAssayChangedType.Delete)
            {
                // Delete removes the id from every other pending list.
                foreach (Guid assayId in assaysID)
                {
                    if (!this.deleteAssays.Contains(assayId))
                    {
                        this.deleteAssays.Add(assayId);
                    }

                    if (this.reCharAssays.Contains(assayId))
                    {
                        this.reCharAssays.Remove(assayId);
                    }

                    if (this.inputChangedAssays.Contains(assayId))
                    {
                        this.inputChangedAssays.Remove(assayId);
                    }

                    if(this.renameAssays.Contains(assayId))
                    {
                        this.renameAssays.Remove(assayId);
                    }
                }
            }
            else if (args.ChangedType == VALVARIAAssayChangedType.Rename)
            {
                // Rename is kept alongside other kinds and only takes effect when no delete or
                // recharacterization is pending.
                foreach (Guid assayId in assaysID)
                {
                    if (!this.renameAssays.Contains(assayId))
                    {
                        this.renameAssays.Add(assayId);
                    }
                }
            }
        }

        /// <summary>
        /// Find the assay in the source assay list
        /// </summary>
        /// <param name="assayID">Assay ID</param>
        /// <returns>The IValvariaAssay object</returns>
        private IValvariaAssay FindAssayInBlendSource(Guid assayID)
        {
            // Matches by uuid because events carry ids; returns null for assays that are not
            // sources.
            foreach (IValvariaAssay assay in this._BlendSourceAssays.Keys)
            {
                if (assay.uuid == assayID)
                {
                    return assay;
                }
            }

            return null;
        }

        /// <summary>
        /// Update assay name if assay is renamed
        /// </summary>
        /// <param name="assayID">Assay ID</param>
        private void UpdateRenameAssays(Guid assayID)
        {
            IValvariaAssay assay = this.FindAssayInBlendSource(assayID);

            if(null == assay)
            {
                return;
            }

            // The grid row is the record tagged with the assay; sources skipped as
            // uncharacterized have no row.
            int index = this.RawData.DataRecords.IndexOf(this.RawData.DataRecords.FirstOrDefault(r => r.Tag == assay));
            if (index < 0)
            {
                return;
            }

            // Detached while writing, so the rename is not handled as a fraction edit. The record
            // and the table row at the same index are both updated, relying on the table's
            // ItemsSource being RawData.DataRecords.
            this.RawData.PropertyChanged -= new PropertyChangedEventHandler(this.RawData_PropertyChanged);
            this.RawData.DataRecords[index][0] = assay.Name;
            this.Table.Rows[index][0].Value = assay.Name;
            this.RawData.PropertyChanged += new PropertyChangedEventHandler(this.RawData_PropertyChanged);
        }

        /// <summary>
        ///  Update input changed assay
        /// </summary>
        /// <param name="assayID">Assay ID</param>
        private void UpdateInputChangedAssay(Guid assayID)
        {
            IValvariaAssay assay = this.FindAssayInBlendSource(assayID);

            if (null == assay)
            {
                return;
            }

            int index = this.RawData.DataRecords.IndexOf(this.RawData.DataRecords.FirstOrDefault(r => r.Tag == assay));
            if (index < 0)
            {
                return;
            }

            // The property columns [3] to [7] are emptied because the source's inputs changed
            // after those values were computed; the fraction cells stay.
            this.RawData.PropertyChanged -= new PropertyChangedEventHandler(this.RawData_PropertyChanged);
            
            // display input changed prop values as null.
            this.RawData.DataRecords[index][3] = null;
            this.Table.Rows[index][3].Value = null;

            this.RawData.DataRecords[index][4] = null;
            this.Table.Rows[index][4].Value = null;

            this.RawData.DataRecords[index][5] = null;
            this.Table.Rows[index][5].Value = null;

            this.RawData.DataRecords[index][6] = null;            
            this.Table.Rows[index][6].Value = null;

            this.RawData.DataRecords[index][7] = null;
            this.Table.Rows[index][7].Value = null;

            this.RawData.PropertyChanged += new PropertyChangedEventHandler(this.RawData_PropertyChanged);
        }

        /// <summary>
        /// Handling the active screen change envet
        /// </summary>
        /// <param name="args">Screen change event arguments</param>
        private void OnHandleActiveScreenChanged(VALVARIAActiveScreenChangedEventArgs args)
        {
            // Acts only when this very view model becomes the active screen; queued changes are
            // applied at that point.
            if(args.ScreenVM == null)
            {
                return;
            }

            if(!(args.ScreenVM is VALVARIABlendsViewModel))
            {
                return;
            }

            if (!this.Equals(args.ScreenVM))
            {
                return;
            }

            // Each input-changed source prompts a yes/no question. Yes queues it for removal from
            // the blend. No keeps it, and if nothing forces a rebuild, its property cells are
            // blanked.
            if (this.inputChangedAssays.Count > 0)
            {
                foreach (Guid assayId in this.inputChangedAssays)
                {
                    IValvariaAssay delAssay = this.FindAssayInBlendSource(assayId);
                    if (null == delAssay)
                    {
                        continue;
                    }

                    MessageBoxResult result = MessageBox.Show(
                        string.Format(BelneLia.TorroRex.Localization.VALVARIAShellResource.Message_SourceAssayHasBeingChanged, delAssay.Name),
                         BelneLia.TorroRex.Localization.VALVARIAShellResource.Shell_ProductName,
                         MessageBoxButton.YesNo,
                         MessageBoxImage.Question);

                    if (result == MessageBoxResult.Yes)
                    {
                        this.deleteAssays.Add(assayId);
                    }
                }
            }

            // Removals come first, then recharacterizations, and each causes a full rebuild.
            // Renames and input changes are patched in place only when neither is pending, since a
            // rebuild already reads current names and values.
            if (this.deleteAssays.Count > 0)
            {
                foreach (Guid assayId in this.deleteAssays)
                {
                    IValvariaAssay delAssay = this.FindAssayInBlendSource(assayId);

                    if (null == delAssay)
                    {
                        continue;
                    }

                    if (!this._BlendSourceAssays.ContainsKey(delAssay))
                    {
                        continue;
                    }

                    this._BlendSourceAssays.Remove(delAssay);
                }

                this.BuildData();
                this.BuildDataSummary();
            }
            else if (this.reCharAssays.Count > 0)
            {
                this.BuildData();
            }
            else
            {
                if (this.renameAssays.Count > 0)
                {
                    foreach (Guid assayId in this.renameAssays)
                    {
                        this.UpdateRenameAssays(assayId);
                    }
                }

                if (this.inputChangedAssays.Count > 0)
                {
                    foreach (Guid assayId in this.inputChangedAssays)
                    {
                        this.UpdateInputChangedAssay(assayId);
                    }
                }
            }
            
            // All four lists are cleared whichever branch ran, so each queued change is applied at
            // most once.
            this.renameAssays.Clear();
            this.deleteAssays.Clear();
            this.reCharAssays.Clear();
            this.inputChangedAssays.Clear();
        }

        /// <summary>
        /// Handle the global unit set changed event
        /// </summary>
        /// <param name="args">Event arguments</param>
        private void OnHandleGlobalUnitSetChangedEvent(VALVARIAGlobalUnitSetChangedEventArgs args)
        {   
            // Events for other cases are ignored; with no current case, the id compared is
            // Guid.Empty.
            Guid caseID = this.Case == null ? Guid.Empty : this.Case.uuid;
            if (!object.Equals(args.CaseId, caseID))
            {
                return;
            }

            // The cached unit set is refreshed for every event of this case. The grid, whose
            // headers and some values depend on CurrentUnits, is rebuilt only for case-level
            // changes while the screen is open.
            this.CurrentUnits = this.Case.CurrentUnits;

            if (args.ChangeFromCase)
            {
                if (this.ScreenOpened)
                {
                    this.BuildData();
                }
            }
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string property)
        {
            if (this.PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        #region Event registration, unregistration with the event agregator and event handlers.

        /// <summary>
        /// a property to hold the EventAggregator used for sending/receiving commands
        /// </summary>
        [Dependency]
        public IEventAggregator EventAggregator
        {
            get { return _eventAggregator; }
            set
            {
                // Unity injects this property after construction. The equality check keeps the
                // aggregator assigned in the constructor from being subscribed twice; a different
                // aggregator first drops the old subscriptions.
                if (_eventAggregator != value)
                {
                    if (_eventAggregator != null)
                        UnregisterEvents(_eventAggregator);

                    _eventAggregator = value;

                    if (_eventAggregator != null)
                        RegisterEvents(_eventAggregator);
                }
            }
        }

        /// <summary>
        /// unsubscribes from any events not wired up via MVVM binding or marked as weak references
        /// </summary>
        /// <param name="aggregator">The event aggregator</param>
        private void UnregisterEvents(IEventAggregator aggregator)
        {
            aggregator.GetEvent<VALVARIAAssayChangeEvent>().Unsubscribe(this.OnHandleAssayChangedEvent);
            aggregator.GetEvent<VALVARIAActiveScreenChangedEvent>().Unsubscribe(this.OnHandleActiveScreenChanged);
            aggregator.GetEvent<VALVARIAGlobalUnitSetChangedEvent>().Unsubscribe(this.OnHandleGlobalUnitSetChangedEvent);
        }

        /// <summary>
        /// subscribes to any events not wired up via MVVM binding
        /// </summary>
        /// <param name="aggregator">The event aggregator</param>
        private void RegisterEvents(IEventAggregator aggregator)
        {
            aggregator.GetEvent<VALVARIAAssayChangeEvent>().Subscribe(this.OnHandleAssayChangedEvent);
            aggregator.GetEvent<VALVARIAActiveScreenChangedEvent>().Subscribe(this.OnHandleActiveScreenChanged);
            aggregator.GetEvent<VALVARIAGlobalUnitSetChangedEvent>().Subscribe(this.OnHandleGlobalUnitSetChangedEvent);
        }
        #endregion

        /// <summary>
        /// Run the command
        /// </summary>
        /// <param name="commandname">Command name</param>
        /// <param name="args">Command arguments</param>
        public override void RunCommand(string commandname, object args)
        {
            // Unknown command names fall through the switch and do nothing.
            if (commandname == null)
            {
                return;
            }
            else if (string.IsNullOrEmpty(commandname))
            {
                return;
            }
            
            switch (commandname)
            {
                case "AddAssayFraction":
                    {
                        // Scans the parameters: the last assay and the last boxed double win, and
                        // the fraction defaults to 0. Dictionary.Add throws if that assay is
                        // already a source.
                        VALVARIACommandComplexResult complexResult = args as VALVARIACommandComplexResult;
                        IValvariaAssay assayToBlend = null;
                        double sourceValue = 0;
                        foreach (object arg in complexResult.Parameters)
                        {
                            IValvariaAssay assay = arg as IValvariaAssay;
                            if (assay == null)
                            {
                                double? db = arg as double?;
                                if (db.HasValue)
                                    sourceValue = db.Value;
                            }
                            else
                            {
                                assayToBlend = assay;
                            }
                        }

                        if (assayToBlend != null)
                        {
                            this.BlendSourceAssays.Add(assayToBlend, sourceValue);
                        }
                    }
                    break;

                case "SetFractionType":
                    {
                        // Goes through the BlendBasisIsWeight setter, so the volume flag, the
                        // fraction cells and the total text follow.
                        bool? flag = args as bool?;
                        if (flag.HasValue)
                        {
                            this.BlendBasisIsWeight = flag.Value;
                        }
                    }
                    break;

                case "CreateBlendAssay":
                    {
                        // An optional parameter replaces BlendName before the prompt-mode name
                        // check in CreateBlendAssay.
                        VALVARIACommandGeneralResult result = args as VALVARIACommandGeneralResult;
                        if (result.Parameter != null)
                            this.BlendName = result.Parameter.ToString();
                        Guid dataId = this.CreateBlendAssay();

                        // Added code to enable Accept/Ok button only when no update screen and message failure happen.
                        List<string> messageBuffer = MessageBufferService.GetMessage(this.DataId);
                        string strReturnMessage = string.Empty;
                        // Any buffered message counts as failure: a taken name buffers two
                        // messages and yields a false result. An empty buffer yields true, with
                        // the returned id as its only entry.
                        if (messageBuffer.Count > 0)
                            strReturnMessage = JsonResultStringCreator.ResultLastString(false, messageBuffer);
                        else
                        {
                            messageBuffer.Add(dataId.ToString());
                            strReturnMessage = JsonResultStringCreator.ResultLastString(true, messageBuffer);
                        }

                        result.Result = strReturnMessage;
                        // Clearing afterwards keeps this run's messages out of the next command's
                        // result.
                        MessageBufferService.ClearMessage(this.DataId);
                    }
                    break;
            }

            return;
        }
    }
}
