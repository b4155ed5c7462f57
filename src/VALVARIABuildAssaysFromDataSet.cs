using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Builds assays into a case from the tables VALVARIAGetAssaysFromExcel reads. Per sheet the
    /// list holds the summary table (the assay name as its TableName, the description values in
    /// its ExtendedProperties, a row per whole crude property), then the pure component table and
    /// the distillation table, either of which may be missing or null.
    /// </summary>
    public class VALVARIABuildAssaysFromDataSet : IValvariaBuildAssaysFromDataSet
    {
        #region Member Variables

        /// <summary>
        /// The name of the cut the summary's properties belong to.
        /// </summary>
        private const string WholeCrudeCutName = "Whole crude";

        /// <summary>
        /// The assay's input table the summary's properties go to.
        /// </summary>
        private const string InputTableName = "Input";

        private IUnityContainer _container = null;

        #endregion

        #region Constructor

        /// <summary>
        /// The builder takes the unit table and the pure components from the container.
        /// </summary>
        public VALVARIABuildAssaysFromDataSet(IUnityContainer container)
        {
            _container = container;
        }

        #endregion

        #region IValvariaBuildAssaysFromDataSet

        /// <summary>
        /// Creates an assay per sheet, in sheet order, named after the summary table (made unique
        /// in the case), with its description, its whole crude properties, its pure components and
        /// its distillation curve. A sheet without a summary table builds nothing. What the
        /// pure component and distillation tables could not place is written to the log.
        /// </summary>
        public List<IValvariaAssay> BuildAssays(IValvariaCase valvariaCase, Dictionary<int, List<DataTable>> assayTables, VALVARIADownloadLog logFile)
        {
            List<IValvariaAssay> assays = new List<IValvariaAssay>();
            IValvariaUnitTable unitTable = _container.Resolve<IValvariaUnitTable>();
            IValvariaComponentList compList = _container.Resolve<IValvariaComponentList>();

            foreach (int sheet in assayTables.Keys.OrderBy(k => k))
            {
                List<DataTable> tables = assayTables[sheet];
                DataTable summaryTable = GetTable(tables, 0);
                if (summaryTable == null)
                {
                    logFile.AddLine(string.Format("\tSheet {0} has no Input Summary section; no assay is built from it.", sheet));
                    continue;
                }

                string assayName = VALVARIAUtility.GetUnrepeatedAssayName(valvariaCase, summaryTable.TableName);
                IValvariaAssay assay = valvariaCase.CreateAssay(assayName);
                SetDescription(assay, summaryTable);
                SetInputSummary(assay.namedRawDataCuts[InputTableName], summaryTable, unitTable);

                DataTable pureTable = GetTable(tables, 1);
                if (pureTable != null)
                {
                    VALVARIAPropertiesForCutsTableInfo gcInfo = GetGCTableInfo(pureTable);
                    VALVARIABasicScreenUtility.SetAssayGCTable(gcInfo, valvariaCase, unitTable, assay.ComponentData, compList);
                    foreach (VALVARIAPropInsInfo propInfo in gcInfo.PropertyInfos.Where(p => p.ValvariaPropIns == null))
                    {
                        logFile.AddLine(string.Format("\t{0}: pure component {1} is not known and is not imported.", assayName, propInfo.ParameterValue));
                    }
                }

                DataTable distillationTable = GetTable(tables, 2);
                if (distillationTable != null)
                {
                    List<string> errors = VALVARIABasicScreenUtility.SetAssayDistillationTable(GetDistillationInfo(distillationTable), assay.DistillationData, unitTable);
                    foreach (string error in errors)
                    {
                        logFile.AddLine("\t" + assayName + ": " + error);
                    }
                }

                logFile.AddLine("\tbuilt " + assayName);
                assays.Add(assay);
            }

            return assays;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The table at that position of the sheet's list, or null.
        /// </summary>
        private static DataTable GetTable(List<DataTable> tables, int index)
        {
            return tables != null && index < tables.Count ? tables[index] : null;
        }

        /// <summary>
        /// Copies the description values of the summary table to the assay's description; the
        /// keys are the labels of the sheet's column A.
        /// </summary>
        private static void SetDescription(IValvariaAssay assay, DataTable summaryTable)
        {
            IValvariaAssayDescription description = assay.Description;
            description.Name = summaryTable.TableName;
            description.Description = GetExtendedProperty(summaryTable, "Loading Systems");
            description.SampleId = GetExtendedProperty(summaryTable, "Assay ID");
            description.PIMSTag = GetExtendedProperty(summaryTable, "PIMSTag");
            description.Well = GetExtendedProperty(summaryTable, "Oil Field");
            description.Country = GetExtendedProperty(summaryTable, "Country");
            description.Region = GetExtendedProperty(summaryTable, "Region");
            description.SourceReference = GetExtendedProperty(summaryTable, "DataSourceName");
            description.AssayDateAsString = GetExtendedProperty(summaryTable, "DataSourceYear");
            description.CharacterizationNotes = GetExtendedProperty(summaryTable, "Notes");
        }

        /// <summary>
        /// The table's extended property of that key as text, or null.
        /// </summary>
        private static string GetExtendedProperty(DataTable table, string key)
        {
            return table.ExtendedProperties.ContainsKey(key) ? table.ExtendedProperties[key] as string : null;
        }

        /// <summary>
        /// Puts the summary's properties (name, unit, value) into the input table, as values of a
        /// whole crude cut spanning IBP to FBP. A row without a value is left out; a unit the
        /// property's dimension does not know leaves the value as given.
        /// </summary>
        private static void SetInputSummary(IValvariaPropertiesForCutsTable inputTable, DataTable summaryTable, IValvariaUnitTable unitTable)
        {
            IValvariaCutDescription wholeCrude = inputTable.Cuts.CreateCut();
            wholeCrude.Name = WholeCrudeCutName;
            wholeCrude.LowerTemperature.ValueSI = VALVARIAPreDefineValue.IBP;
            wholeCrude.UpperTemperature.ValueSI = VALVARIAPreDefineValue.FBP;

            foreach (DataRow row in summaryTable.Rows)
            {
                string propertyName = row[0] as string;
                if (string.IsNullOrEmpty(propertyName) || row[2] == DBNull.Value)
                {
                    continue;
                }

                IValvariaPropertyInstance instance = inputTable.Properties.CreatePropertyInstance(propertyName);
                IValvariaUnitValue unit = VALVARIAUtility.GetUnitValueFromDimensionAndUnit(unitTable, instance.UnitDimensionName, row[1] as string);
                instance.UnitValue = unit;
                inputTable.CreateAt(wholeCrude, instance).SetValueInUnits((double)row[2], unit);
            }
        }

        /// <summary>
        /// The pure component table as cuts (a column each, named by its caption) and property
        /// instances (a row each: component label, property, unit), with the values set.
        /// </summary>
        private static VALVARIAPropertiesForCutsTableInfo GetGCTableInfo(DataTable pureTable)
        {
            const int firstCutColumn = 3;
            VALVARIAPropertiesForCutsTableInfo info = new VALVARIAPropertiesForCutsTableInfo();
            List<VALVARIACutDescInfo> cutInfos = new List<VALVARIACutDescInfo>();
            for (int col = firstCutColumn; col < pureTable.Columns.Count; col++)
            {
                VALVARIACutDescInfo cutInfo = new VALVARIACutDescInfo();
                cutInfo.CutName = pureTable.Columns[col].Caption;
                info.AddCutDescInfo(cutInfo);
                cutInfos.Add(cutInfo);
            }

            foreach (DataRow row in pureTable.Rows)
            {
                VALVARIAPropInsInfo propInfo = new VALVARIAPropInsInfo();
                propInfo.ParameterValue = row[0] as string;
                propInfo.PropertyName = row[1] as string;
                propInfo.PropertyUnit = row[2] as string;
                propInfo.IsCurrentForComponent = true;
                info.AddPropInsInfo(propInfo);

                for (int i = 0; i < cutInfos.Count; i++)
                {
                    if (row[firstCutColumn + i] != DBNull.Value)
                    {
                        info.SetCutPropValue(cutInfos[i], propInfo, (double)row[firstCutColumn + i]);
                    }
                }
            }

            return info;
        }

        /// <summary>
        /// The distillation table as curve settings and a temperature (or none) per percent
        /// distilled; a repeated percent keeps its last temperature.
        /// </summary>
        private static VALVARIAPropertiesForDistillationTableInfo GetDistillationInfo(DataTable distillationTable)
        {
            VALVARIAPropertiesForDistillationTableInfo info = new VALVARIAPropertiesForDistillationTableInfo();
            info.CurveType = GetExtendedProperty(distillationTable, Distillation.CurveTypeLabel);
            info.Basis = GetExtendedProperty(distillationTable, Distillation.BasisLabel);
            info.TemperatureUnits = GetExtendedProperty(distillationTable, Distillation.TemperatureUnitsLabel);

            foreach (DataRow row in distillationTable.Rows)
            {
                info.YieldValues[(double)row[0]] = row[1] == DBNull.Value ? (double?)null : (double)row[1];
            }

            return info;
        }

        #endregion
    }
}
