// Stand-in for the host's assay: a plain holder of what callers set and read.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A plain assay.
    /// </summary>
    public class VALVARIAAssay : IValvariaAssay
    {
        private readonly VALVARIAPropertiesForCutsTable _characterization = new VALVARIAPropertiesForCutsTable();
        private readonly VALVARIAAssayMolChar _molChar = new VALVARIAAssayMolChar();

        /// <summary>
        /// Creates an assay with the given name.
        /// </summary>
        public VALVARIAAssay(string name)
        {
            Name = name;
        }

        /// <summary>
        /// The assay's name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The cut property values of the assay.
        /// </summary>
        public IValvariaPropertiesForCutsTable Characterization
        {
            get { return _characterization; }
        }

        /// <summary>
        /// The molecular characterization data of the assay.
        /// </summary>
        public IValvariaAssayMolChar MolChar
        {
            get { return _molChar; }
        }

        private readonly System.Guid _uuid = System.Guid.NewGuid();
        private readonly VALVARIAAssayDescription _description = new VALVARIAAssayDescription();
        private readonly System.Collections.Generic.Dictionary<string, IValvariaPropertiesForCutsTable> _namedRawDataCuts = new System.Collections.Generic.Dictionary<string, IValvariaPropertiesForCutsTable>
        {
            { "Input", new VALVARIAPropertiesForCutsTable() }
        };
        private readonly VALVARIAPropertiesForCutsTable _componentData = new VALVARIAPropertiesForCutsTable();
        private readonly VALVARIAPropertiesForCutsTable _distillationData = new VALVARIAPropertiesForCutsTable();

        /// <summary>
        /// The assay's identity, new for each assay.
        /// </summary>
        public System.Guid uuid
        {
            get { return _uuid; }
        }

        /// <summary>
        /// The assay's descriptive data.
        /// </summary>
        public IValvariaAssayDescription Description
        {
            get { return _description; }
        }

        /// <summary>
        /// Whether the assay is characterized by molecular methods.
        /// </summary>
        public bool MolecularCharacterization { get; set; }

        /// <summary>
        /// Whether the characterization adjusts to the whole crude bulk properties.
        /// </summary>
        public bool AdjustBulk { get; set; }

        /// <summary>
        /// The input tables by name; "Input" exists from the start.
        /// </summary>
        public System.Collections.Generic.IDictionary<string, IValvariaPropertiesForCutsTable> namedRawDataCuts
        {
            get { return _namedRawDataCuts; }
        }

        /// <summary>
        /// The pure component (GC) input table.
        /// </summary>
        public IValvariaPropertiesForCutsTable ComponentData
        {
            get { return _componentData; }
        }

        /// <summary>
        /// The distillation input table.
        /// </summary>
        public IValvariaPropertiesForCutsTable DistillationData
        {
            get { return _distillationData; }
        }

        private readonly VALVARIAPropertiesForCutsTable _mergedRawData = new VALVARIAPropertiesForCutsTable();
        private readonly VALVARIAPropertiesForCutsTable _microCuts = new VALVARIAPropertiesForCutsTable();

        /// <summary>
        /// The merged raw data table: whole crude and cut properties as entered.
        /// </summary>
        public IValvariaPropertiesForCutsTable MergedRawData
        {
            get { return _mergedRawData; }
        }

        /// <summary>
        /// The micro cuts table: yields and properties by narrow cut.
        /// </summary>
        public IValvariaPropertiesForCutsTable MicroCuts
        {
            get { return _microCuts; }
        }

        /// <summary>
        /// Whether the assay's input may be edited.
        /// </summary>
        public bool IsEditInput { get; set; } = true;

        /// <summary>
        /// The host derives the engine's data of a converted assay here; the stand-in keeps the
        /// tables as they were read, so there is nothing to prepare.
        /// </summary>
        public void PrepareChevronAssay()
        {
        }

        /// <summary>
        /// Stores the amount in ComponentData at its first cut (a whole-crude cut from IBP to FBP
        /// is made when it has none), converted from the instance's unit. The host's meaning of
        /// <paramref name="flag"/> is not modelled: the stand-in ignores it.
        /// </summary>
        public void ChevronSetPureComponent(IValvariaPropertyInstance instance, IValvariaComponent component, double value, bool flag)
        {
            IValvariaCutDescription wholeCrude = _componentData.Cuts.Length > 0 ? _componentData.Cuts[0] : null;
            if (wholeCrude == null)
            {
                wholeCrude = _componentData.Cuts.CreateCut();
                wholeCrude.Name = "WholeCrude";
                wholeCrude.LowerTemperature.ValueSI = UI.Infrastructure.VALVARIAPreDefineValue.IBP;
                wholeCrude.UpperTemperature.ValueSI = UI.Infrastructure.VALVARIAPreDefineValue.FBP;
            }
            IValvariaPropertyValue propertyValue = _componentData[wholeCrude, instance] ?? _componentData.CreateAt(wholeCrude, instance);
            propertyValue.SetValueInUnits(value, instance.UnitValue);
        }

        /// <summary>
        /// The kind of the assay, such as a blend.
        /// </summary>
        public ValvariaAssayType AssayType { get; set; }

        /// <summary>
        /// A new, empty table of property values by cut, for ReCut to fill; the stand-in keeps no
        /// name.
        /// </summary>
        public IValvariaPropertiesForCutsTable CreatePropertiesForCutsTable(string name)
        {
            return new VALVARIAPropertiesForCutsTable();
        }

        /// <summary>
        /// The host recuts its characterization curves into the table's cuts. The stand-in copies,
        /// for each of the table's cuts and property instances, the value of the same property and
        /// parameter (VALVARIAUtility.IsSameParameter) at a cut of Characterization with the same
        /// bounds; a cut from IBP to FBP (the whole crude) without one takes the assay's whole
        /// crude value of that property and parameter (Description.DetailBulkValue, then
        /// BulkProperty, then for a distillation point the percent off at its temperature).
        /// </summary>
        public void ReCut(IValvariaPropertiesForCutsTable table)
        {
            foreach (IValvariaCutDescription cut in table.Cuts.Cuts)
            {
                foreach (IValvariaPropertyInstance instance in table.Properties.PropertyInstances)
                {
                    IValvariaPropertyValue source = FindCharacterizationValue(cut, instance);
                    if (source == null && BelneLia.TorroRex.Utility.VALVARIAUtility.IsWholeCrudeCut(cut))
                    {
                        source = DescriptionBulkValue(instance);
                        // Then the whole-crude values the assay holds (compositions by component),
                        // and the distillation points worked out from the cut yields.
                        if (source == null)
                        {
                            source = BulkProperty(instance) ?? DistillationAt(instance);
                        }
                    }
                    if (source != null)
                    {
                        table.CreateAt(cut, instance).ValueSI = source.ValueSI;
                    }
                }
            }
        }

        /// <summary>
        /// For "Distillation Mass @ Temp" and "Distillation Vol @ Temp": the percent of the crude
        /// (by CutYieldByWt or CutYieldByVol of the characterization's cuts) boiling below the
        /// instance's parameter temperature, a cut straddling it counted in proportion; null for
        /// other properties or without yields.
        /// </summary>
        private IValvariaPropertyValue DistillationAt(IValvariaPropertyInstance instance)
        {
            string yieldName = instance.Property.Name == "Distillation Mass @ Temp" ? "CutYieldByWt"
                : instance.Property.Name == "Distillation Vol @ Temp" ? "CutYieldByVol" : null;
            IValvariaPropertyInstance yield = yieldName == null ? null : System.Linq.Enumerable.FirstOrDefault(_characterization.Properties.PropertyInstancesForProperty(yieldName));
            if (yield == null)
            {
                return null;
            }
            double temperature = instance.Parameter.ValueSI;
            double percent = 0;
            foreach (IValvariaCutDescription cut in _characterization.Cuts.Cuts)
            {
                IValvariaPropertyValue value = _characterization[cut, yield];
                double lower = cut.LowerTemperature.ValueSI;
                double upper = cut.UpperTemperature.ValueSI;
                if (value == null || BelneLia.TorroRex.Utility.VALVARIAUtility.IsWholeCrudeCut(cut))
                {
                    continue;
                }
                if (upper <= temperature)
                {
                    percent += value.ValueSI;
                }
                else if (lower < temperature && lower > UI.Infrastructure.VALVARIAPreDefineValue.IBP && upper < UI.Infrastructure.VALVARIAPreDefineValue.FBP)
                {
                    percent += value.ValueSI * (temperature - lower) / (upper - lower);
                }
            }
            return new VALVARIAPropertyValue(percent);
        }

        private IValvariaPropertyValue FindCharacterizationValue(IValvariaCutDescription cut, IValvariaPropertyInstance property)
        {
            foreach (IValvariaCutDescription own in _characterization.Cuts.Cuts)
            {
                if (own.LowerTemperature.ValueSI != cut.LowerTemperature.ValueSI || own.UpperTemperature.ValueSI != cut.UpperTemperature.ValueSI)
                {
                    continue;
                }
                foreach (IValvariaPropertyInstance instance in _characterization.Properties.PropertyInstancesForProperty(property.Property.Name))
                {
                    IValvariaPropertyValue value = _characterization[own, instance];
                    if (value != null && BelneLia.TorroRex.Utility.VALVARIAUtility.IsSameParameter(instance, property))
                    {
                        return value;
                    }
                }
            }
            return null;
        }

        private readonly VALVARIAPropertiesForCutsTable _regressionExp = new VALVARIAPropertiesForCutsTable();
        private readonly VALVARIAPropertiesForCutsTable _regressionEst = new VALVARIAPropertiesForCutsTable();
        private readonly VALVARIAPropertiesForCutsTable _regressionErr = new VALVARIAPropertiesForCutsTable();

        /// <summary>
        /// The regression's experimental values; the engine (VALVARIACalculateAssay) fills them.
        /// </summary>
        public IValvariaPropertiesForCutsTable RegressionExp
        {
            get { return _regressionExp; }
        }

        /// <summary>
        /// The regression's estimated values.
        /// </summary>
        public IValvariaPropertiesForCutsTable RegressionEst
        {
            get { return _regressionEst; }
        }

        /// <summary>
        /// The regression's errors.
        /// </summary>
        public IValvariaPropertiesForCutsTable RegressionErr
        {
            get { return _regressionErr; }
        }

        /// <summary>
        /// Whether the molecular characterization fine-tunes the profile.
        /// </summary>
        public bool MCFineTune { get; set; }

        /// <summary>
        /// Creates an empty input table under the name and keeps it in namedRawDataCuts.
        /// </summary>
        public IValvariaPropertiesForCutsTable CreateRawDataTable(string name)
        {
            VALVARIAPropertiesForCutsTable table = new VALVARIAPropertiesForCutsTable();
            namedRawDataCuts[name] = table;
            return table;
        }

        private readonly VALVARIAPropertyBulkOptions _propertyBulkOptions = new VALVARIAPropertyBulkOptions();

        /// <summary>
        /// How each of the assay's properties is matched in characterization.
        /// </summary>
        public IValvariaPropertyBulkOptions PropertyBulkOptions
        {
            get { return _propertyBulkOptions; }
        }

        private readonly VALVARIATemperature _initialBoilingPoint = new VALVARIATemperature();
        private readonly VALVARIATemperature _finalBoilingPoint = new VALVARIATemperature();
        private readonly VALVARIAPropertiesForCutsTable _characterizedDistillation = new VALVARIAPropertiesForCutsTable();
        private readonly VALVARIAPropertiesForCutsTable _characterizedComponents = new VALVARIAPropertiesForCutsTable();
        private readonly VALVARIAPropertiesForCutsTable _refSYSPropertyTable = new VALVARIAPropertiesForCutsTable();

        /// <summary>
        /// The assay's initial boiling point.
        /// </summary>
        public IValvariaPropertyValue InitialBoilingPoint
        {
            get { return _initialBoilingPoint; }
        }

        /// <summary>
        /// The assay's final boiling point.
        /// </summary>
        public IValvariaPropertyValue FinalBoilingPoint
        {
            get { return _finalBoilingPoint; }
        }

        /// <summary>
        /// A new instance of the named property, in no table.
        /// </summary>
        public IValvariaPropertyInstance CreatePropertyInstance(string propertyName)
        {
            return new VALVARIAPropertyInstance(new VALVARIAProperty(propertyName));
        }

        /// <summary>
        /// The whole-crude value of the instance's property and parameter (such as a component or
        /// a temperature): from the characterization, then the component data, then the
        /// description's bulk values; null when none holds it.
        /// </summary>
        public IValvariaPropertyValue BulkProperty(IValvariaPropertyInstance instance)
        {
            if (instance == null || instance.Property == null)
            {
                return null;
            }
            foreach (IValvariaPropertiesForCutsTable table in new IValvariaPropertiesForCutsTable[] { _characterization, _componentData })
            {
                foreach (IValvariaCutDescription cut in table.Cuts.Cuts)
                {
                    if (!BelneLia.TorroRex.Utility.VALVARIAUtility.IsWholeCrudeCut(cut))
                    {
                        continue;
                    }
                    foreach (IValvariaPropertyInstance own in table.Properties.PropertyInstancesForProperty(instance.Property.Name))
                    {
                        if (!BelneLia.TorroRex.Utility.VALVARIAUtility.IsSameParameter(own, instance))
                        {
                            continue;
                        }
                        IValvariaPropertyValue value = table[cut, own];
                        if (value != null)
                        {
                            return value;
                        }
                    }
                }
            }
            return DescriptionBulkValue(instance);
        }

        /// <summary>
        /// The description's whole-crude value of the instance's property and parameter, or null.
        /// </summary>
        private IValvariaPropertyValue DescriptionBulkValue(IValvariaPropertyInstance instance)
        {
            foreach (IValvariaPropertyInstance bulk in _description.DetailProperties.PropertyInstancesForProperty(instance.Property.Name))
            {
                IValvariaPropertyValue value = BelneLia.TorroRex.Utility.VALVARIAUtility.IsSameParameter(bulk, instance) ? _description.DetailBulkValue(bulk) : null;
                if (value != null)
                {
                    return value;
                }
            }
            return null;
        }

        /// <summary>
        /// How the assay was overwritten; -1 (not overwritten) by default.
        /// </summary>
        public int OverWriteType { get; set; } = -1;

        /// <summary>
        /// The host's engine fits curves to the input and works out every cut's properties; the
        /// stand-in does the plainest thing: the input tables (the merged cut and whole crude data,
        /// the distillation and the pure components) are taken over as they were entered, the
        /// characterization messages are cleared, a warning ("Warning@...") is kept for cut
        /// yields (CutYieldByWt or CutYieldByVol) adding up past 100 %, and the status becomes
        /// characterized (None).
        /// </summary>
        public void Characterize()
        {
            _characterization.MergeAndOverwrite(_mergedRawData);
            IValvariaPropertiesForCutsTable input;
            if (_namedRawDataCuts.TryGetValue("Input", out input) && input != null && !object.ReferenceEquals(input, _mergedRawData))
            {
                _characterization.MergeAndOverwrite(input);
            }
            _characterizedDistillation.MergeAndOverwrite(_distillationData);
            _characterizedComponents.MergeAndOverwrite(_componentData);
            Errors.Clear();
            foreach (string yieldName in new string[] { "CutYieldByWt", "CutYieldByVol" })
            {
                foreach (IValvariaPropertyInstance yield in _characterization.Properties.PropertyInstancesForProperty(yieldName))
                {
                    double total = 0;
                    foreach (System.Collections.Generic.KeyValuePair<IValvariaCutDescription, IValvariaPropertyValue> pair in _characterization.ValuesForProperty(yield))
                    {
                        if (pair.Value != null && pair.Value.VType != ValvariaValueType.Empty && !BelneLia.TorroRex.Utility.VALVARIAUtility.IsWholeCrudeCut(pair.Key))
                        {
                            total += pair.Value.ValueSI;
                        }
                    }
                    if (total > 100 + UI.Infrastructure.VALVARIAPreDefineValue.TOL)
                    {
                        Errors.Add(string.Format("Warning@The cut yields ({0}) add up to {1} %, past 100 %.", yieldName, total));
                    }
                }
            }
            _description.Status = ValvariaAssayStatus.None;
        }

        /// <summary>
        /// The characterized distillation by cut.
        /// </summary>
        public IValvariaPropertiesForCutsTable CharacterizedDistillation
        {
            get { return _characterizedDistillation; }
        }

        /// <summary>
        /// The characterized components by cut.
        /// </summary>
        public IValvariaPropertiesForCutsTable CharacterizedComponents
        {
            get { return _characterizedComponents; }
        }

        /// <summary>
        /// Whether the assay is a single stream.
        /// </summary>
        public bool IsSingleStream { get; set; }

        /// <summary>
        /// The host works the simulator's property table out of the characterization; the
        /// stand-in gives a copy of the characterization table.
        /// </summary>
        public IValvariaPropertiesForCutsTable GetAspenPlusPropertyTable()
        {
            return _characterization.CopyTable();
        }

        /// <summary>
        /// The cut's mid-point on the distillation curve: the yields (CutYieldByVol or
        /// CutYieldByWt, in percent) of the characterization's cuts ending at or below the cut's
        /// start, plus half the cut's own yield; NaN when the cut has no yield.
        /// </summary>
        public double GetCentroidPercent(IValvariaCutDescription cut, bool isVolume)
        {
            string yieldName = isVolume ? "CutYieldByVol" : "CutYieldByWt";
            double below = 0;
            double own = double.NaN;
            foreach (IValvariaPropertyInstance yield in _characterization.Properties.PropertyInstancesForProperty(yieldName))
            {
                foreach (IValvariaCutDescription other in _characterization.Cuts.Cuts)
                {
                    IValvariaPropertyValue value = _characterization[other, yield];
                    if (value == null || BelneLia.TorroRex.Utility.VALVARIAUtility.IsWholeCrudeCut(other))
                    {
                        continue;
                    }
                    if (System.Math.Abs(other.LowerTemperature.ValueSI - cut.LowerTemperature.ValueSI) < 1e-6
                        && System.Math.Abs(other.UpperTemperature.ValueSI - cut.UpperTemperature.ValueSI) < 1e-6)
                    {
                        own = value.ValueSI;
                    }
                    else if (other.UpperTemperature.ValueSI <= cut.LowerTemperature.ValueSI + 1e-6)
                    {
                        below += value.ValueSI;
                    }
                }
                break;
            }
            return below + own / 2;
        }

        /// <summary>
        /// Whether the assay was read from a raw CSV file.
        /// </summary>
        public bool FromRawCSV { get; set; }

        /// <summary>
        /// Whether the assay was read from a raw CSV file.
        /// </summary>
        public bool IsFromRawCSV()
        {
            return FromRawCSV;
        }

        private readonly VALVARIAFlashAssay _flashAssay = new VALVARIAFlashAssay();

        /// <summary>
        /// The assay's flash data, empty at first.
        /// </summary>
        public IValvariaFlashAssay FlashAssay
        {
            get { return _flashAssay; }
        }

        /// <summary>
        /// Whether the assay was taken from an assay library.
        /// </summary>
        public bool IsFromLibrary { get; set; }

        /// <summary>
        /// The assay's properties by the cuts of its fluid package's hypothetical components.
        /// </summary>
        public IValvariaPropertiesForCutsTable RefSYSPropertyTable
        {
            get { return _refSYSPropertyTable; }
        }

        /// <summary>
        /// The fluid package the assay is represented by (set by the caller).
        /// </summary>
        public IRefsysFluidPackage RefsysFluidPkg { get; set; }

        /// <summary>
        /// The assay's advanced settings.
        /// </summary>
        public VALVARIAAssayAdvSetting AdvSetting { get; } = new VALVARIAAssayAdvSetting();

        /// <summary>
        /// Whether the assay characterizes itself after each change.
        /// </summary>
        public bool IsAutoCharacterize { get; set; }

        /// <summary>
        /// The messages of the last characterization.
        /// </summary>
        public System.Collections.Generic.IList<string> Errors { get; } = new System.Collections.Generic.List<string>();
    
        /// <summary>
        /// Whether the assay lives in a reference simulation environment.
        /// </summary>
        public bool IsRefSYSSimEnv { get; set; }

        /// <summary>
        /// Whether the assay is the result of a back blending.
        /// </summary>
        public bool IsBackBlend { get; set; }

        /// <summary>
        /// The streams of a back blending assay.
        /// </summary>
        public IValvariaBackBlend BackBlend { get; } = new VALVARIABackBlend();
    }
}
