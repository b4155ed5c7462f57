namespace BelneLia.TorroRex.BasicScreens
{
    using BelneLia.TorroRex.Infrastructure;
    using BelneLia.TorroRex.UI.Infrastructure;
    using BelneLia.TorroRex.Utility;
    using Microsoft.Practices.Composite.Events;
    using Microsoft.Practices.Unity;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Fills an assay from a parsed CRU file. Each property of a datum gets a
    /// <see cref="VALVARIACruMappingInfo"/>: Control and General blocks are excluded; WholeCrude,
    /// Distillate and Residue properties map their code through <see cref="AFAMCRUPropertyMap"/>
    /// into the assay's "Input" cut table; LightEnds and GasChromatography properties map their
    /// description through <see cref="AFAMCRUComponentMap"/> to a component whose composition
    /// goes into the assay's component table. Whole-crude, light-ends and GC values are the first
    /// pair's Y on the whole-crude cut. A Distillate pair's X is its cut's upper temperature (the
    /// cut starts where the next lower distillate ends, the first at IBP); a Residue pair's X is
    /// its cut's lower temperature (it ends at FBP). What cannot be imported is noted in a
    /// <see cref="VALVARIAImportAssayStatus"/> that <see cref="Report"/> shows.
    /// </summary>
    public class VALVARIACruAssayCreator
    {
        #region Constants

        private const string InputTableName = "Input";

        private const string WholeCrudeCutName = "Whole crude";

        private const string TemperatureDimension = "Temperature";

        #endregion

        #region Private fields

        private IUnityContainer _container = null;
        private IEventAggregator _eventAggregator = null;
        private AFAMCRUPropertyMap _propertyMap = new AFAMCRUPropertyMap();
        private AFAMCRUComponentMap _componentMap = new AFAMCRUComponentMap();
        private VALVARIAImportAssayStatus _status = new VALVARIAImportAssayStatus();
        private string _assayName = string.Empty;
        private IValvariaUnitTable _unitTable = null;
        private IValvariaComponentList _componentList = null;

        /// <summary>
        /// The distillate and residue cuts by their X ("180|C"), filled by BuildCuts.
        /// </summary>
        private Dictionary<string, VALVARIACruLtUtCut> _distillateCuts = new Dictionary<string, VALVARIACruLtUtCut>();
        private Dictionary<string, VALVARIACruLtUtCut> _residueCuts = new Dictionary<string, VALVARIACruLtUtCut>();

        /// <summary>
        /// The property instances made so far, per table, by property name and parameter, so a
        /// property given in several blocks is one row of its table.
        /// </summary>
        private Dictionary<string, IValvariaPropertyInstance> _inputInstances = new Dictionary<string, IValvariaPropertyInstance>();
        private Dictionary<string, IValvariaPropertyInstance> _componentInstances = new Dictionary<string, IValvariaPropertyInstance>();

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the class <see cref="VALVARIACruAssayCreator"/>.
        /// </summary>
        /// <param name="container">Resolves the unit table and the component list.</param>
        /// <param name="eventAggregator">The event manager that publishes all the events.</param>
        public VALVARIACruAssayCreator(IUnityContainer container, IEventAggregator eventAggregator)
        {
            this._container = container;
            this._eventAggregator = eventAggregator;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Fills the assay from the parsed file. Each call starts a new status and mapping, so
        /// Report tells of the last build only.
        /// </summary>
        /// <param name="valvariaCase">The case that holds the assay.</param>
        /// <param name="assay">The assay to fill, null when none could be created.</param>
        /// <param name="cruData">The parsed CRU file.</param>
        public void BuildAssayFromCru(IValvariaCase valvariaCase, IValvariaAssay assay, VALVARIACruData cruData)
        {
            this._status = new VALVARIAImportAssayStatus();
            this._distillateCuts.Clear();
            this._residueCuts.Clear();
            this._inputInstances.Clear();
            this._componentInstances.Clear();

            if (assay == null)
            {
                this._assayName = string.Empty;
                this._status.InputSummary.PropertyMessageList.AddMessage(string.Empty, "No assay could be created in the case.", VALVARIAImportMessageType.Errorneous);
                return;
            }

            this._assayName = assay.Name;
            this._unitTable = this._container.Resolve<IValvariaUnitTable>();
            this._componentList = this._container.Resolve<IValvariaComponentList>();

            IValvariaPropertiesForCutsTable inputTable = assay.namedRawDataCuts[InputTableName];
            IValvariaCutDescription wholeCrude = CreateWholeCrudeCut(inputTable);
            IValvariaCutDescription componentWholeCrude = null;
            this.BuildCuts(cruData, inputTable);

            foreach (VALVARIACruDatum datum in cruData.Data)
            {
                VALVARIAImportAssayElementStatusBase section = GetStatusSection(datum.ValueType);
                foreach (VALVARIACruProperty property in datum.Properties)
                {
                    VALVARIACruMappingInfo info = this.CreateMappingInfo(datum.ValueType, property);
                    if (info.MappingType == VALVARIACruMappingType.Excluded)
                    {
                        continue;
                    }

                    if (info.MappingType == VALVARIACruMappingType.Unmapped)
                    {
                        section.PropertyMessageList.AddMessage(property.Code,
                            string.Format("{0} ({1}) in {2} is not mapped and was not imported.", property.Code, property.Description, datum.ValueType),
                            VALVARIAImportMessageType.Warning);
                        continue;
                    }

                    switch (datum.ValueType)
                    {
                        case VALVARIACruDatumType.WholeCrude:
                            this.SetPropertyValue(inputTable, this._inputInstances, wholeCrude, info, property,
                                property.GetPropertyValueYForOnePair(), section);
                            break;
                        case VALVARIACruDatumType.LightEnds:
                        case VALVARIACruDatumType.GasChromatography:
                            IValvariaComponent component = this._componentList.FindComponent(info.ComponentName);
                            if (component == null)
                            {
                                section.PropertyMessageList.AddMessage(property.Description,
                                    string.Format("Component {0} is not in the component list and was not imported.", info.ComponentName),
                                    VALVARIAImportMessageType.Warning);
                                break;
                            }

                            if (componentWholeCrude == null)
                            {
                                componentWholeCrude = CreateWholeCrudeCut(assay.ComponentData);
                            }

                            this.SetPropertyValue(assay.ComponentData, this._componentInstances, componentWholeCrude, info, property,
                                property.GetPropertyValueYForOnePair(), section);
                            break;
                        case VALVARIACruDatumType.Distillate:
                        case VALVARIACruDatumType.Residue:
                            foreach (VALVARIACruPropertyValuePair pair in property.PropertyValuePairs)
                            {
                                VALVARIACruLtUtCut cut = this.FindCut(datum.ValueType, pair.X);
                                if (cut == null)
                                {
                                    section.CutMessageList.AddMessage(property.Code,
                                        string.Format("A value of {0} has no cut temperature and was not imported.", property.Code),
                                        VALVARIAImportMessageType.Errorneous);
                                    continue;
                                }

                                this.SetPropertyValue(inputTable, this._inputInstances, cut.Cut, info, property, pair.Y, section);
                            }

                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Shows what could not be imported, section by section, or that the import was complete.
        /// </summary>
        public void Report()
        {
            VALVARIAMessageService.HandleMessage(this.GetReportText());
        }

        #endregion

        #region Mapping

        /// <summary>
        /// The mapping of one property. A property code is looked up as it is, then as code and
        /// percent unit without the "%" ("N-PARAFFINS" with LV% gives "N-PARAFFINS LV"). A
        /// component's composition property follows its percent unit: WT% and PPM by mass, LV% by
        /// volume; any other unit leaves it unmapped.
        /// </summary>
        private VALVARIACruMappingInfo CreateMappingInfo(VALVARIACruDatumType datumType, VALVARIACruProperty property)
        {
            VALVARIACruPropertyValue y = property.GetPropertyValueYForOnePair();
            VALVARIACruMappingInfo info = new VALVARIACruMappingInfo()
            {
                DatumType = datumType,
                Code = property.Code,
                MappingType = VALVARIACruMappingType.Unmapped,
                PropertyUnit = y != null ? y.Unit : null,
                ParameterValue = double.IsNaN(property.ParameterValue)
                    ? property.ParameterStringValue
                    : property.ParameterValue.ToString("R", CultureInfo.InvariantCulture),
                ParameterUnit = property.ParameterUnit,
            };

            switch (datumType)
            {
                case VALVARIACruDatumType.Control:
                case VALVARIACruDatumType.General:
                    info.MappingType = VALVARIACruMappingType.Excluded;
                    break;
                case VALVARIACruDatumType.LightEnds:
                case VALVARIACruDatumType.GasChromatography:
                    info.ComponentName = this._componentMap.GetVALVARIAComponentName(property.Description ?? string.Empty);
                    string percentUnit = property.GetPercentUnit();
                    if (percentUnit == "WT%" || percentUnit == "PPM")
                    {
                        info.PropertyName = VALVARIAPropertyDisplayName.GetDisplayNameFromPropName("MassComposition");
                    }
                    else if (percentUnit == "LV%")
                    {
                        info.PropertyName = VALVARIAPropertyDisplayName.GetDisplayNameFromPropName("VolumeComposition");
                    }

                    // The component is the parameter of its composition property.
                    info.ParameterValue = info.ComponentName;
                    info.ParameterUnit = null;
                    if (!string.IsNullOrEmpty(info.ComponentName) && !string.IsNullOrEmpty(info.PropertyName))
                    {
                        info.MappingType = VALVARIACruMappingType.Mapped;
                    }

                    break;
                default:
                    info.PropertyName = this._propertyMap.GetVALVARIAPropertyName(property.Code ?? string.Empty);
                    if (string.IsNullOrEmpty(info.PropertyName))
                    {
                        info.PropertyName = this._propertyMap.GetVALVARIAPropertyName(property.GetCodeUnit().TrimEnd('%'));
                    }

                    if (!string.IsNullOrEmpty(info.PropertyName))
                    {
                        info.MappingType = VALVARIACruMappingType.Mapped;
                    }

                    break;
            }

            return info;
        }

        /// <summary>
        /// The section of the import status that a datum's messages go to.
        /// </summary>
        private VALVARIAImportAssayElementStatusBase GetStatusSection(VALVARIACruDatumType datumType)
        {
            switch (datumType)
            {
                case VALVARIACruDatumType.LightEnds:
                case VALVARIACruDatumType.GasChromatography:
                    return this._status.PureComponent;
                case VALVARIACruDatumType.Distillate:
                case VALVARIACruDatumType.Residue:
                    return this._status.Distillation;
                default:
                    return this._status.InputSummary;
            }
        }

        #endregion

        #region Cuts

        /// <summary>
        /// A cut from IBP to FBP.
        /// </summary>
        private static IValvariaCutDescription CreateWholeCrudeCut(IValvariaPropertiesForCutsTable table)
        {
            IValvariaCutDescription cut = table.Cuts.CreateCut();
            cut.Name = WholeCrudeCutName;
            cut.LowerTemperature.ValueSI = VALVARIAPreDefineValue.IBP;
            cut.UpperTemperature.ValueSI = VALVARIAPreDefineValue.FBP;
            return cut;
        }

        /// <summary>
        /// Creates a cut per distinct X of the Distillate and Residue blocks, in the order first
        /// seen. Distillates, ordered by upper temperature, each start where the one before ends.
        /// </summary>
        private void BuildCuts(VALVARIACruData cruData, IValvariaPropertiesForCutsTable table)
        {
            List<VALVARIACruLtUtCut> distillates = new List<VALVARIACruLtUtCut>();
            Dictionary<VALVARIACruLtUtCut, string> units = new Dictionary<VALVARIACruLtUtCut, string>();
            foreach (VALVARIACruDatum datum in cruData.Data)
            {
                bool isDistillate = datum.ValueType == VALVARIACruDatumType.Distillate;
                if (!isDistillate && datum.ValueType != VALVARIACruDatumType.Residue)
                {
                    continue;
                }

                Dictionary<string, VALVARIACruLtUtCut> cuts = isDistillate ? this._distillateCuts : this._residueCuts;
                foreach (VALVARIACruProperty property in datum.Properties)
                {
                    foreach (VALVARIACruPropertyValuePair pair in property.PropertyValuePairs)
                    {
                        string key = GetCutKey(pair.X);
                        if (key == null || cuts.ContainsKey(key))
                        {
                            continue;
                        }

                        double temperature = (double)pair.X.Value;
                        IValvariaCutDescription cut = table.Cuts.CreateCut();
                        VALVARIACruLtUtCut ltUtCut = new VALVARIACruLtUtCut() { Cut = cut };
                        if (isDistillate)
                        {
                            this.SetTemperature(cut.UpperTemperature, temperature, pair.X.Unit);
                            ltUtCut.UpperTemperature = cut.UpperTemperature.ValueSI;
                            ltUtCut.ActualUpperTemperature = temperature;
                            distillates.Add(ltUtCut);
                            units.Add(ltUtCut, pair.X.Unit);
                        }
                        else
                        {
                            this.SetTemperature(cut.LowerTemperature, temperature, pair.X.Unit);
                            cut.UpperTemperature.ValueSI = VALVARIAPreDefineValue.FBP;
                            cut.Name = string.Format(CultureInfo.InvariantCulture, "{0}+ {1}", temperature, pair.X.Unit).Trim();
                            ltUtCut.LowerTemperature = cut.LowerTemperature.ValueSI;
                            ltUtCut.UpperTemperature = VALVARIAPreDefineValue.FBP;
                            ltUtCut.ActualUpperTemperature = VALVARIAPreDefineValue.FBP;
                        }

                        cuts.Add(key, ltUtCut);
                    }
                }
            }

            VALVARIACruLtUtCut previous = null;
            foreach (VALVARIACruLtUtCut ltUtCut in distillates.OrderBy(c => c.UpperTemperature))
            {
                ltUtCut.LowerTemperature = previous == null ? VALVARIAPreDefineValue.IBP : previous.UpperTemperature;
                ltUtCut.Cut.LowerTemperature.ValueSI = ltUtCut.LowerTemperature;
                string lower = previous == null ? "IBP" : previous.ActualUpperTemperature.ToString(CultureInfo.InvariantCulture);
                ltUtCut.Cut.Name = string.Format(CultureInfo.InvariantCulture, "{0}-{1} {2}", lower, ltUtCut.ActualUpperTemperature, units[ltUtCut]).Trim();
                previous = ltUtCut;
            }
        }

        /// <summary>
        /// The cut of a Distillate or Residue pair's X, null when X is no number.
        /// </summary>
        private VALVARIACruLtUtCut FindCut(VALVARIACruDatumType datumType, VALVARIACruPropertyValue x)
        {
            string key = GetCutKey(x);
            Dictionary<string, VALVARIACruLtUtCut> cuts = datumType == VALVARIACruDatumType.Distillate ? this._distillateCuts : this._residueCuts;
            VALVARIACruLtUtCut cut = null;
            if (key != null)
            {
                cuts.TryGetValue(key, out cut);
            }

            return cut;
        }

        /// <summary>
        /// A cut's key from its X value and unit ("180|C"), null when X is not a number.
        /// </summary>
        private static string GetCutKey(VALVARIACruPropertyValue x)
        {
            if (x == null || x.ValueType != VALVARIACruPropertyValueType.Double || x.Value == null)
            {
                return null;
            }

            return string.Format(CultureInfo.InvariantCulture, "{0:R}|{1}", x.Value, (x.Unit ?? string.Empty).ToUpperInvariant());
        }

        /// <summary>
        /// Sets a temperature given in the file's unit; a unit the unit table does not know is
        /// noted and the number taken as SI.
        /// </summary>
        private void SetTemperature(VALVARIATemperature temperature, double value, string unitName)
        {
            IValvariaUnitValue unit = VALVARIAUtility.GetUnitValueFromDimensionAndUnit(this._unitTable, TemperatureDimension, unitName);
            if (unit != null)
            {
                temperature.SetValueInUnits(value, unit);
            }
            else
            {
                this._status.Distillation.CutMessageList.AddMessage(unitName,
                    string.Format("Temperature unit \"{0}\" is not known; {1} was taken in SI units.", unitName, value),
                    VALVARIAImportMessageType.Warning);
                temperature.ValueSI = value;
            }
        }

        #endregion

        #region Values

        /// <summary>
        /// Stores a pair's Y in the cut of the mapped property. A Y that is no number is noted and
        /// skipped; a unit the property's dimension does not know stores the number as SI.
        /// </summary>
        private void SetPropertyValue(IValvariaPropertiesForCutsTable table, Dictionary<string, IValvariaPropertyInstance> instances,
            IValvariaCutDescription cut, VALVARIACruMappingInfo info, VALVARIACruProperty property, VALVARIACruPropertyValue y,
            VALVARIAImportAssayElementStatusBase section)
        {
            IValvariaPropertyInstance instance = this.GetPropertyInstance(table, instances, info, property, section);
            if (instance == null)
            {
                return;
            }

            if (y == null || y.ValueType != VALVARIACruPropertyValueType.Double || y.Value == null)
            {
                section.ValueMessageList.AddMessage(property.Code,
                    string.Format("{0} has no numeric value for {1} and was not imported.", property.Code, cut.Name),
                    VALVARIAImportMessageType.Warning);
                return;
            }

            double number = (double)y.Value;
            IValvariaPropertyValue value = table.CreateAt(cut, instance);
            IValvariaUnitValue unit = VALVARIAUtility.GetUnitValueFromDimensionAndUnit(this._unitTable, instance.UnitDimensionName, y.Unit);
            if (unit != null)
            {
                value.SetValueInUnits(number, unit);
            }
            else
            {
                if (!string.IsNullOrEmpty(y.Unit) && !string.IsNullOrEmpty(instance.UnitDimensionName))
                {
                    section.ValueMessageList.AddMessage(property.Code,
                        string.Format("Unit \"{0}\" of {1} is not known; {2} was taken in SI units.", y.Unit, property.Code, number),
                        VALVARIAImportMessageType.Warning);
                }

                value.ValueSI = number;
            }
        }

        /// <summary>
        /// The table's instance of the mapped property with the property's parameter, made on first
        /// use. Null, noted as an error, when the table cannot make the property.
        /// </summary>
        private IValvariaPropertyInstance GetPropertyInstance(IValvariaPropertiesForCutsTable table, Dictionary<string, IValvariaPropertyInstance> instances,
            VALVARIACruMappingInfo info, VALVARIACruProperty property, VALVARIAImportAssayElementStatusBase section)
        {
            string key = string.Format("{0}|{1}|{2}", info.PropertyName, info.ParameterValue, info.ParameterUnit);
            IValvariaPropertyInstance instance = null;
            if (instances.TryGetValue(key, out instance))
            {
                return instance;
            }

            instance = table.Properties.CreatePropertyInstance(info.PropertyName);
            if (instance == null)
            {
                section.PropertyMessageList.AddMessage(property.Code,
                    string.Format("Property {0} for {1} is not known and was not imported.", info.PropertyName, property.Code),
                    VALVARIAImportMessageType.Errorneous);
                return null;
            }

            if (!string.IsNullOrEmpty(info.ComponentName))
            {
                instance.Parameter.StringValue = info.ComponentName;
            }
            else if (!double.IsNaN(property.ParameterValue))
            {
                IValvariaUnitValue unit = VALVARIAUtility.GetUnitValueFromDimensionAndUnit(this._unitTable,
                    instance.Property.ParameterUnitDimensionName, property.ParameterUnit);
                if (unit != null)
                {
                    instance.Parameter.SetValueInUnits(property.ParameterValue, unit);
                }
                else
                {
                    instance.Parameter.ValueSI = property.ParameterValue;
                }
            }
            else if (!string.IsNullOrEmpty(property.ParameterStringValue))
            {
                instance.Parameter.StringValue = property.ParameterStringValue;
            }

            instances.Add(key, instance);
            return instance;
        }

        #endregion

        #region Report

        /// <summary>
        /// One line per section with its worst message type, then each warning and error.
        /// </summary>
        private string GetReportText()
        {
            StringBuilder text = new StringBuilder();
            text.AppendLine(string.Format("CRU import into assay \"{0}\":", this._assayName));
            AppendSection(text, "Input summary", this._status.InputSummary);
            AppendSection(text, "Pure components", this._status.PureComponent);
            AppendSection(text, "Distillation", this._status.Distillation);
            return text.ToString();
        }

        /// <summary>
        /// Appends a section's overall result and its messages other than the successful ones.
        /// </summary>
        private static void AppendSection(StringBuilder text, string title, VALVARIAImportAssayElementStatusBase section)
        {
            VALVARIAImportMessageList[] lists = new VALVARIAImportMessageList[] { section.CutMessageList, section.PropertyMessageList, section.ValueMessageList };
            VALVARIAImportMessageType total = VALVARIAImportMessageType.Successful;
            foreach (VALVARIAImportMessageList list in lists)
            {
                if (list.TotalType > total)
                {
                    total = list.TotalType;
                }
            }

            text.AppendLine(string.Format("{0}: {1}", title, total));
            foreach (VALVARIAImportMessageList list in lists)
            {
                foreach (VALVARIAImportMessage message in list.Messages)
                {
                    if (message.Type != VALVARIAImportMessageType.Successful)
                    {
                        text.AppendLine(string.Format("  {0}: {1}", message.Type, message.MessageText));
                    }
                }
            }
        }

        #endregion
    }
}
