// Stand-in for the host's assay calculation engine. The host fits curves with its distillation
// calculator and runs the molecular characterization with its molecular engine; this stand-in
// does the plainest real thing its callers need:
// - GenerateCurve interpolates linearly between the given points (and extends the end segments);
// - RunRegression compares, for each property in MolChar.ListRegData, the input cut values with
//   an estimate, the mean of those values over the cuts (the stand-in has no molecular model, so
//   no parameter moves), fills RegressionExp, RegressionEst and RegressionErr, and sets the
//   residual (the sum of squared errors, each error in standard deviations), the iteration
//   count and the status;
// - a profile is a text file of "ClassWeight|Viscosity<TAB>name<TAB>value" lines; a built-in
//   profile is accepted by name.
// - FlashAssay writes the flash bulk values and distillation points onto the assay's whole crude
//   characterization (no recalculation of the other cuts) and marks the assay characterized.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A plain assay calculation engine.
    /// </summary>
    public class VALVARIACalculateAssay : IValvariaCalculateAssay
    {
        /// <summary>
        /// Interpolates linearly through the points, sorted by x; false with fewer than two points.
        /// </summary>
        public bool GenerateCurve(List<double> x, List<double> y, List<double> workingX, out List<double> result)
        {
            result = new List<double>();
            if (x == null || y == null || workingX == null || x.Count < 2 || x.Count != y.Count)
            {
                return false;
            }
            List<KeyValuePair<double, double>> points = x.Select((xi, i) => new KeyValuePair<double, double>(xi, y[i])).OrderBy(p => p.Key).ToList();
            foreach (double w in workingX)
            {
                int upper = 1;
                while (upper < points.Count - 1 && points[upper].Key < w)
                {
                    upper++;
                }
                KeyValuePair<double, double> a = points[upper - 1];
                KeyValuePair<double, double> b = points[upper];
                double slope = b.Key == a.Key ? 0.0 : (b.Value - a.Value) / (b.Key - a.Key);
                result.Add(a.Value + slope * (w - a.Key));
            }
            return true;
        }

        /// <summary>
        /// Evaluates (or, with EnableRegression, regresses) the assay as the header describes.
        /// </summary>
        public void RunRegression(IValvariaAssay assay)
        {
            IValvariaAssayMolChar molChar = assay.MolChar;
            if (!molChar.InputComplete)
            {
                molChar.RegStatusFlag = 0;
                molChar.NumberOfIteration = 0;
                molChar.RegStatusText = "Input incomplete";
                assay.Description.Status = ValvariaAssayStatus.Raw;
                return;
            }
            VALVARIAPropertiesForCutsTable exp = (VALVARIAPropertiesForCutsTable)assay.RegressionExp;
            VALVARIAPropertiesForCutsTable est = (VALVARIAPropertiesForCutsTable)assay.RegressionEst;
            VALVARIAPropertiesForCutsTable err = (VALVARIAPropertiesForCutsTable)assay.RegressionErr;
            exp.Clear();
            est.Clear();
            err.Clear();
            IValvariaPropertiesForCutsTable input = null;
            assay.namedRawDataCuts.TryGetValue("Input", out input);
            double residual = 0.0;
            if (input != null)
            {
                foreach (IValvariaAssayMCRegData regData in molChar.ListRegData.Values)
                {
                    IValvariaPropertyInstance instance = input.Properties.PropertyInstancesForProperty(regData.MCRegDataName).FirstOrDefault();
                    if (instance == null)
                    {
                        continue;
                    }
                    List<KeyValuePair<IValvariaCutDescription, IValvariaPropertyValue>> values = input.ValuesForProperty(instance)
                        .Where(v => v.Value != null && v.Value.VType == ValvariaValueType.Real && !BelneLia.TorroRex.Utility.VALVARIAUtility.IsWholeCrudeCut(v.Key)).ToList();
                    if (values.Count == 0)
                    {
                        continue;
                    }
                    double mean = values.Average(v => v.Value.ValueSI);
                    foreach (KeyValuePair<IValvariaCutDescription, IValvariaPropertyValue> v in values)
                    {
                        double deviation = Math.Abs(v.Value.ValueSI) * regData.MCRegStdDev / 100.0;
                        double error = deviation > 0.0 ? (mean - v.Value.ValueSI) / deviation : 0.0;
                        exp.CreateAt(v.Key, instance).ValueSI = v.Value.ValueSI;
                        est.CreateAt(v.Key, instance).ValueSI = mean;
                        err.CreateAt(v.Key, instance).ValueSI = error;
                        residual += error * error;
                    }
                }
            }
            molChar.Residual = residual;
            molChar.ObjectiveFunction = "Weighted sum of squares";
            molChar.NumberOfIteration = molChar.EnableRegression ? 1 : 0;
            molChar.RegStatusFlag = 1;
            molChar.RegStatusText = molChar.EnableRegression ? "Regression converged" : "Evaluation done";
            assay.Description.Status = molChar.EnableRegression ? ValvariaAssayStatus.Regressed : ValvariaAssayStatus.Evaluated;
            assay.Description.MCStatus = ValvariaAssayStatus.Pass;
        }

        /// <summary>
        /// Accepts a built-in profile by name, or a user profile file it can read; the profile's
        /// values replace the assay's class weights and viscosity parameters of the same names.
        /// </summary>
        public bool SetSelectedMolecularProfile(IValvariaAssay assay, string profile, bool isBuiltIn)
        {
            if (string.IsNullOrEmpty(profile))
            {
                return false;
            }
            if (isBuiltIn)
            {
                assay.Description.ProfileName = profile;
                return true;
            }
            if (!File.Exists(profile))
            {
                return false;
            }
            List<string[]> entries = new List<string[]>();
            foreach (string line in File.ReadAllLines(profile))
            {
                if (line.Length == 0)
                {
                    continue;
                }
                string[] parts = line.Split('\t');
                double value;
                if (parts.Length != 3 || (parts[0] != "ClassWeight" && parts[0] != "Viscosity")
                    || !double.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                {
                    return false;
                }
                entries.Add(parts);
            }
            foreach (string[] parts in entries)
            {
                List<IValvariaAssayMCParamBase> list = parts[0] == "ClassWeight" ? assay.MolChar.ListClassWeight : assay.MolChar.ListViscosity;
                IValvariaAssayMCParamBase param = list.FirstOrDefault(p => p.MCParamName == parts[1]);
                if (param != null)
                {
                    param.MCParamValue = double.Parse(parts[2], CultureInfo.InvariantCulture);
                }
            }
            assay.Description.ProfileName = Path.GetFileName(profile);
            return true;
        }

        /// <summary>
        /// Writes the class weights and viscosity parameters to the file.
        /// </summary>
        public void SaveSelectedMolecularProfile(IValvariaAssay assay, string fileName)
        {
            List<string> lines = new List<string>();
            foreach (IValvariaAssayMCParamBase param in assay.MolChar.ListClassWeight)
            {
                lines.Add("ClassWeight\t" + param.MCParamName + "\t" + param.MCParamValue.ToString("R", CultureInfo.InvariantCulture));
            }
            foreach (IValvariaAssayMCParamBase param in assay.MolChar.ListViscosity)
            {
                lines.Add("Viscosity\t" + param.MCParamName + "\t" + param.MCParamValue.ToString("R", CultureInfo.InvariantCulture));
            }
            File.WriteAllLines(fileName, lines);
        }

        /// <summary>
        /// Recharacterizes the assay with its flash data, the plainest way: each flash bulk value
        /// and distillation point (on the flash table's first cut) is written onto the assay's
        /// characterization at its whole crude cut (made when missing), into the instance of the
        /// same property, method and parameter (made when missing).
        /// </summary>
        public void FlashAssay(IValvariaAssay assay)
        {
            IValvariaPropertiesForCutsTable target = assay.Characterization;
            IValvariaCutDescription wholeCrude = target.Cuts.Cuts.FirstOrDefault(BelneLia.TorroRex.Utility.VALVARIAUtility.IsWholeCrudeCut);
            if (wholeCrude == null)
            {
                wholeCrude = target.Cuts.CreateCut();
                wholeCrude.Name = "Whole Crude";
                wholeCrude.LowerTemperature.ValueSI = UI.Infrastructure.VALVARIAPreDefineValue.IBP;
                wholeCrude.UpperTemperature.ValueSI = UI.Infrastructure.VALVARIAPreDefineValue.FBP;
            }
            foreach (IValvariaPropertiesForCutsTable flash in new[] { assay.FlashAssay.BulkTable, assay.FlashAssay.DistillationTable })
            {
                IValvariaCutDescription cut = flash.Cuts.Cuts.FirstOrDefault();
                if (cut == null)
                {
                    continue;
                }
                foreach (IValvariaPropertyInstance source in flash.Properties.PropertyInstances)
                {
                    IValvariaPropertyValue value = flash[cut, source];
                    if (value == null || value.VType == ValvariaValueType.Empty || source.Property == null)
                    {
                        continue;
                    }
                    IValvariaPropertyInstance instance = target.Properties.PropertyInstancesForProperty(source.Property.Name)
                        .FirstOrDefault(i => i.Method == source.Method && Math.Abs(i.Parameter.ValueSI - source.Parameter.ValueSI) < 1.0e-6);
                    if (instance == null)
                    {
                        instance = target.Properties.CreatePropertyInstance(source.Property.Name, source.Method);
                        if (source.Parameter.VType != ValvariaValueType.Empty)
                        {
                            instance.Parameter.ValueSI = source.Parameter.ValueSI;
                        }
                    }
                    target.CreateAt(wholeCrude, instance).ValueSI = value.ValueSI;
                }
            }
            assay.Description.Status = ValvariaAssayStatus.ValvariaAssayCharacterized;
        }

        /// <summary>
        /// The host matches the assay against its library of profiles; the stand-in knows one
        /// built-in profile, "Default", and loads it.
        /// </summary>
        public void FindProfforAssay(IValvariaAssay assay)
        {
            if (assay != null)
            {
                SetSelectedMolecularProfile(assay, "Default", true);
            }
        }
    }
}
