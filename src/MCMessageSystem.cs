/*
 * Builds the multi-line guide text shown when molecular characterization parameters of an assay
 * cannot be regressed, telling the user which properties need more data, which to check and which
 * flagged parameters to review. GetGuideMessageOfMolecularSpecification and
 * GetGuideMessageOfViscosity are the entry points; each starts from the shared cannot-regress
 * header and appends sections chosen by molecule group and class. Class-specific builders compare
 * data point counts with regressed parameter counts from AFAMMCDataPointsAndRegresseParameterCheck
 * to decide which class weights and distribution parameters of related classes to list. All text
 * comes from VALVARIABasicScreensResource templates filled by string.Format, with the newline
 * passed in as a format argument.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Holds no state: every member is static and reads only the assay it is given plus resource
    /// templates, so the builders can be called in any order.
    /// </summary>
    public class MCMessageSystem
    {
        #region Function
        /// <summary>
        /// Picks the guide sections for one class within a molecule group. Group and class names
        /// must match the literal strings exactly, because both the switch and Equals compare
        /// ordinally and case-sensitively. Any other group or class returns only the cannot-regress
        /// header. isClassWeight is passed on only for the two sulfur classes.
        /// </summary>
        public static string GetGuideMessageOfMolecularSpecification(IValvariaAssay assay, string groupName, string className, bool isClassWeight)
        {
            var guideMessage = GetCannotRegressParameterMessage();
            // Running item number for the hydrocarbon path. It is passed by ref to the
            // unchecked-property section, which bumps it only when it writes a section, so the
            // regressed-parameter item ends up numbered 2 or 3.
            var itemNumber = 2;

            switch (groupName)
            {
                // Hydrocarbon classes get three sections in this order: data-point guidance for
                // the class, then unchecked General properties, then flagged paraffin, naphthene
                // and aromatic parameters. The order matters because the second call may advance
                // itemNumber before the third call reads it.
                case "Hydrocarbons molecules":
                    guideMessage += GetInputPropertyMessage(className);
                    guideMessage += GetUncheckedGeneralPropertyMessage(assay, ref itemNumber, className);
                    guideMessage += GetRegressedParametersMessageForHydrocarbonClasses(assay, itemNumber);
                    break;
                case "Sulfur molecules":
                    // Only these two sulfur classes add text; any other class name in this group
                    // leaves just the header.
                    if (className.Equals("Mercaptans [S1]"))
                    {
                        guideMessage += GetMecaptaneSulfurMessage(assay, isClassWeight);
                    }
                    else if (className.Equals("Thiophene/Sulfide [S1]"))
                    {
                        guideMessage += GetThiopheneMessage(assay, isClassWeight);
                    }
                    break;
                case "Neutral Nitrogen molecules":
                    if (className.Equals("Neutral Nitrogen [N1]"))
                    {
                        guideMessage += GetNeutralNitrogenMessage(assay);
                    }
                    break;
                case "Basic Nitrogen molecules":
                    if (className.Equals("Basic Nitrogen [N1]"))
                    {
                        guideMessage += GetBasicNitrogenMessage(assay);
                    }
                    break;
                case "Oxygen molecules":
                    // The three oxygen classes share one builder, and its output does not depend
                    // on which of them was selected.
                    if (className.Equals("Phenols [O1]") || className.Equals("Paraffinic Acids [O2]") ||
                        className.Equals("Aromatic Acids [O2]"))
                    {
                        guideMessage += GetOtherOxygenClassesMessage(assay);
                    }
                    break;
            }
            return guideMessage;
        }

        /// <summary>
        /// Collects every viscosity parameter flagged for regression into a comma-separated list.
        /// It then appends input-data and check-property guidance for KinematicViscosity and
        /// DynamicViscosity. Last, it adds the checked-parameter item numbered 3, but only when the
        /// list is non-empty.
        /// </summary>
        public static string GetGuideMessageOfViscosity(IValvariaAssay assay)
        {
            var parameters = string.Empty;
            foreach (var viscosityParam in assay.MolChar.ListViscosity)
            {
                if (!viscosityParam.MCToBeRegressed)
                {
                    continue;
                }

                // The first flagged name starts the list with no leading comma, and each later
                // name is prefixed with one. A parameter named C, in any case, is shown as k0, so
                // flagged a, c, b yields a,k0,b.
                if (string.IsNullOrEmpty(parameters))
                {
                    parameters += string.Equals(viscosityParam.MCParamName.ToUpperInvariant(), "C") ? "k0" : viscosityParam.MCParamName;
                }
                else
                {
                    parameters = parameters + "," + (string.Equals(viscosityParam.MCParamName.ToUpperInvariant(), "C") ? "k0" : viscosityParam.MCParamName);
                }
            }

            //Cannot regress on unit message
            var guideMessage = GetCannotRegressParameterMessage();

            //Add on input property viscoity message
            guideMessage += string.Format(VALVARIABasicScreensResource.MessageMCViscosityInputData, "KinematicViscosity", "DynamicViscosity", "\n");

            //Add on check property viscoity message
            guideMessage += string.Format(VALVARIABasicScreensResource.MessageMCViscosityCheckProperty, "KinematicViscosity", "DynamicViscosity", "\n");

            // With no flagged viscosity parameter, the message ends after the check-property
            // section.
            if (!string.IsNullOrEmpty(parameters))
            {
                guideMessage += GetCheckedParametersMessage(3, parameters);
            }

            return guideMessage;
        }

        /// <summary>
        /// Shared header for both entry points. The newline is a format argument, so the resource
        /// template decides where the line break falls.
        /// </summary>
        public static string GetCannotRegressParameterMessage()
        {
            return string.Format(VALVARIABasicScreensResource.MessageMCParameterCannotRegression, "\n");
        }

        /// <summary>
        /// The class name is mapped to its display string before formatting, as in every
        /// class-specific template below.
        /// </summary>
        public static string GetInputPropertyMessage(string className)
        {
            return string.Format(VALVARIABasicScreensResource.MessageMCInputPropertyDataPoint, AFAMMCClassNameUtility.GetDisplayStringByClass(className), "\n");
        }

        /// <summary>
        /// Returns empty for a null or empty parameter string, so callers can append the result
        /// unconditionally. The template arguments are the item number, a newline and then the
        /// accumulated parameter lines.
        /// </summary>
        public static string GetCheckedParametersMessage(int itemNumber, string parameterString)
        {
            if (string.IsNullOrEmpty(parameterString))
                return string.Empty;
            return string.Format(VALVARIABasicScreensResource.MessageMCCheckedParameters, itemNumber, "\n", parameterString);
        }

        public static string GetCheckedClassWeightParametersMessage(string className)
        {
            return string.Format(VALVARIABasicScreensResource.MessageMCCheckedClassWeightParameter, AFAMMCClassNameUtility.GetDisplayStringByClass(className), "\n");
        }

        /// <summary>
        /// The argument order is structure (segment) name, display class name, newline. The Alpha,
        /// Beta and Both variants differ only in the resource template they use.
        /// </summary>
        public static string GetCheckedDistributionParameterAlphaMessage(string className, string segmentName)
        {
            return string.Format(VALVARIABasicScreensResource.MessageMCCheckedDistributionParameterAlpha, segmentName, AFAMMCClassNameUtility.GetDisplayStringByClass(className), "\n");
        }

        public static string GetCheckedDistributionParameterBetaMessage(string className, string segmentName)
        {
            return string.Format(VALVARIABasicScreensResource.MessageMCCheckedDistributionParameterBeta, segmentName, AFAMMCClassNameUtility.GetDisplayStringByClass(className), "\n");
        }

        public static string GetCheckedDistributionParameterBothMessage(string className, string segmentName)
        {
            return string.Format(VALVARIABasicScreensResource.MessageMCCheckedDistributionParameterBoth, segmentName, AFAMMCClassNameUtility.GetDisplayStringByClass(className), "\n");
        }

        /// <summary>
        /// Collects the General-class property names supported for the assay that have no key in
        /// ListRegData. When at least one remains, it writes a header numbered with itemNumber
        /// followed by one indented line per property, then increments itemNumber so the next
        /// section takes the following number. Otherwise it returns empty and leaves itemNumber
        /// unchanged.
        /// </summary>
        public static string GetUncheckedGeneralPropertyMessage(IValvariaAssay assay, ref int itemNumber, string className)
        {
            var guideMsg = string.Empty;
            var allUncheckedProperty = new List<string>();
            foreach (var mcPropertyName in RegressProperty.GetAllSupportedMCPropertyNameList(assay))
            {
                // A property already present as a key in ListRegData counts as checked and is not
                // listed.
                if (assay.MolChar.ListRegData.ContainsKey(mcPropertyName))
                {
                    continue;
                }

                // Guards against a name appearing twice in the supported list, so each property is
                // listed once.
                if (allUncheckedProperty.Contains(mcPropertyName))
                {
                    continue;
                }

                // Only properties whose class is General are reported here; every other property
                // class is skipped.
                if (AFAMMCDataPointsAndRegresseParameterCheck.GetPropertyClass(mcPropertyName) !=
                    MCPropertyClass.General)
                {
                    continue;
                }

                allUncheckedProperty.Add(mcPropertyName);
            }

            if (allUncheckedProperty.Count > 0)
            {
                // Example: with itemNumber 2 and unchecked properties P and Q, the text is the
                // item-2 header, then "      P" and "      Q" on their own lines, and itemNumber
                // becomes 3.
                guideMsg = string.Format(VALVARIABasicScreensResource.MessageMCUncheckGeneralProperty, itemNumber.ToString(), AFAMMCClassNameUtility.GetDisplayStringByClass(className), "\n");

                foreach (var uncheckProperty in allUncheckedProperty)
                {
                    guideMsg = guideMsg + "      " + uncheckProperty + "\n";
                }
                itemNumber++;
            }

            return guideMsg;
        }

        /// <summary>
        /// Builds the checked-parameter item for the three hydrocarbon classes. Flagged class
        /// weight lines come first, then per-structure distribution lines, and the result is empty
        /// when nothing is flagged.
        /// </summary>
        public static string GetRegressedParametersMessageForHydrocarbonClasses(IValvariaAssay assay, int itemNumber)
        {
            var parameters = string.Empty;
            // Class weights count only when flagged for regression. Distributions are taken
            // regardless of flags, because GetMolDistributionParameterMessage checks each
            // parameter's flag and returns empty when neither is set.
            var classWeights = assay.MolChar.ListClassWeight.FindAll(p => (p.MCParamName.Equals("Paraffins [HC]") || p.MCParamName.Equals("Naphthenes [HC]") || p.MCParamName.Equals("Aromatics [HC]")) && p.MCToBeRegressed);
            if (classWeights != null)
            {
                foreach (var param in classWeights)
                {
                    parameters += GetCheckedClassWeightParametersMessage(param.MCParamName);
                }
            }
            
            var molDistributions = assay.MolChar.ListMolDistribution.FindAll(p =>
                p.BelongToClass.Equals("Paraffins [HC]") || p.BelongToClass.Equals("Naphthenes [HC]") ||
                p.BelongToClass.Equals("Aromatics [HC]"));
            if (molDistributions != null)
            {
                foreach (var distParam in molDistributions)
                {
                    parameters += GetMolDistributionParameterMessage(distParam);
                }
            }

            // itemNumber comes from the caller, so this item is numbered 2 or 3 depending on
            // whether the unchecked-property section was written.
            return string.IsNullOrEmpty(parameters) ? string.Empty : GetCheckedParametersMessage(itemNumber, parameters);
        }

        /// <summary>
        /// Sulfide guidance. Class-weight mode names SulfideByWt and SulfurByWt, and it may list
        /// mercaptan and thiophene parameters when those classes lack data points. The other mode
        /// names only SulfideByWt. The parameter item, numbered 3, can appear only in class-weight
        /// mode.
        /// </summary>
        public static string GetSulfideMessage(IValvariaAssay assay, bool isClassWeight)
        {
            var guideMessage = string.Empty;

            var totalParameters = string.Empty;

            if (isClassWeight)
            {
                //More data need message;
                guideMessage += string.Format(VALVARIABasicScreensResource.MessageMCMoreDataForTwoProperty, "SulfideByWt", "SulfurByWt", "\n");

                //Check property message
                guideMessage += string.Format(VALVARIABasicScreensResource.MessageMCCheckTwoProperty, "SulfideByWt", "SulfurByWt", "\n");

                // Mercaptan parameters are appended before thiophene ones, which fixes their order
                // in the listed text.
                totalParameters = mercaptaneSulfurClassWeightParameterUsedForOtherSulfurMessage(assay, totalParameters);
                totalParameters = thiopheneParametersUsedForOtherSulfurMessage(assay, totalParameters);
            }
            else
            {
                //More data need message;
                guideMessage += string.Format(VALVARIABasicScreensResource.MessageMCMoreDataForOneProperty, "SulfideByWt", "\n");

                //Check property message
                guideMessage += string.Format(VALVARIABasicScreensResource.MessageMCCheckOneProperty, "SulfideByWt", "\n");

                AFAMMCDataPointsAndRegresseParameterCheck.GetSulfoxidePropertyDataPoints(assay);
                AFAMMCDataPointsAndRegresseParameterCheck.GetRegressedSulfoxideParametersNumber(assay);
                
            }

            //Add on Checked parameter message
            if (!string.IsNullOrEmpty(totalParameters))
            {
                // The item number is fixed at 3 in every sulfur, nitrogen, oxygen and viscosity
                // builder, unlike the hydrocarbon path.
                guideMessage += GetCheckedParametersMessage(3, totalParameters);
            }

            return guideMessage;
        }

        /// <summary>
        /// Appends thiophene/sulfide parameters only when that class has fewer data points than
        /// regressed parameters. The guideMessage argument is the parameter text built so far,
        /// returned unchanged when the data points suffice. Example: 2 points against 3 parameters
        /// appends lines, while 3 against 3 appends nothing.
        /// </summary>
        private static string thiopheneParametersUsedForOtherSulfurMessage(IValvariaAssay assay, string guideMessage)
        {
            var thioDataPoints = AFAMMCDataPointsAndRegresseParameterCheck.GetThiopheneSulfidePropertyDataPoints(assay);
            var thioParameters = AFAMMCDataPointsAndRegresseParameterCheck.GetRegressedThiopheneSulfideParametersNumber(assay);
            if (thioDataPoints >= thioParameters)
            {
                return guideMessage;
            }
            // Only flagged class weights of this class are listed, unlike the mercaptan and
            // sulfoxide helpers, which ignore the flag.
            var classWeights = assay.MolChar.ListClassWeight.FindAll(p => p.MCParamName.Equals("Thiophene/Sulfide [S1]") && p.MCToBeRegressed);
            if (classWeights != null)
            {
                foreach (var param in classWeights)
                {
                    guideMessage += GetCheckedClassWeightParametersMessage(param.MCParamName);
                }
            }

            // Distributions are taken unfiltered, because GetMolDistributionParameterMessage
            // returns empty for those with no flagged parameter.
            var molDistributions = assay.MolChar.ListMolDistribution.FindAll(p => p.BelongToClass.Equals("Thiophene/Sulfide [S1]"));
            if (molDistributions != null)
            {
                foreach (var distParam in molDistributions)
                {
                    guideMessage += GetMolDistributionParameterMessage(distParam);
                }
            }
            return guideMessage;
        }

        /// <summary>
        /// Applies the same data-point test to Mercaptans. When the points fall short, it appends
        /// the first class weight named Mercaptans [S1] whether or not that weight is flagged for
        /// regression, and it never adds distributions.
        /// </summary>
        private static string mercaptaneSulfurClassWeightParameterUsedForOtherSulfurMessage(IValvariaAssay assay, string guideMessage)
        {
            var mercapSulfurDataPoints = AFAMMCDataPointsAndRegresseParameterCheck.GetMercaptaneSulfurPropertyDataPoints(assay);
            var mercapSulfurParameters = AFAMMCDataPointsAndRegresseParameterCheck.GetRegressedMercaptaneSulfurParametersNumber(assay);
            if (mercapSulfurDataPoints >= mercapSulfurParameters)
            {
                return guideMessage;
            }
            var param = assay.MolChar.ListClassWeight.FirstOrDefault(p => p.MCParamName.Equals("Mercaptans [S1]"));
            if (param != null)
            {
                guideMessage += GetCheckedClassWeightParametersMessage(param.MCParamName);
            }
            return guideMessage;
        }

        /// <summary>
        /// Mercaptan guidance. Class-weight mode names MercaptanSulfurByWt with SulfurByWt and
        /// pulls in sulfoxide and thiophene parameters when those classes lack data. The other mode
        /// names only MercaptanSulfurByWt and lists the flagged Mercaptans class weight only when
        /// mercaptan data points cover its parameters. Both modes then add Mercaptans distribution
        /// lines and number the item 3.
        /// </summary>
        public static string GetMecaptaneSulfurMessage(IValvariaAssay assay, bool isClassWeight)
        {
            var guideMessage = string.Empty;

            var totalParameters = string.Empty;

            if (isClassWeight)
            {
                //More data need message;
                guideMessage += string.Format(VALVARIABasicScreensResource.MessageMCMoreDataForTwoProperty, "MercaptanSulfurByWt", "SulfurByWt", "\n");

                //Check property message
                guideMessage += string.Format(VALVARIABasicScreensResource.MessageMCCheckTwoProperty, "MercaptanSulfurByWt", "SulfurByWt", "\n");

                totalParameters = sulfoxideClassWeightParameterUsedForOtherSulfurMessage(assay, totalParameters);
                // Sulfoxide is tested before thiophene, so its weight line precedes any thiophene
                // lines.
                totalParameters = thiopheneParametersUsedForOtherSulfurMessage(assay, totalParameters);
            }
            else
            {
                //More data need message;
                guideMessage += string.Format(VALVARIABasicScreensResource.MessageMCMoreDataForOneProperty, "MercaptanSulfurByWt", "\n");

                //Check property message
                guideMessage += string.Format(VALVARIABasicScreensResource.MessageMCCheckOneProperty, "MercaptanSulfurByWt", "\n");

                var datapoints = AFAMMCDataPointsAndRegresseParameterCheck.GetMercaptaneSulfurPropertyDataPoints(assay);
                var parameters = AFAMMCDataPointsAndRegresseParameterCheck.GetRegressedMercaptaneSulfurParametersNumber(assay);
                // The class weight is listed only when data points are at least the parameter
                // count. For example, 4 points against 3 parameters lists it, while 2 against 3
                // does not.
                if (datapoints >= parameters)
                {
                    var classWeights = assay.MolChar.ListClassWeight.FindAll(p => p.MCParamName.Equals("Mercaptans [S1]") && p.MCToBeRegressed);
                    if (classWeights != null)
                    {
                        foreach (var param in classWeights)
                        {
                            totalParameters += GetCheckedClassWeightParametersMessage(param.MCParamName);
                        }
                    }
                }
            }
            //Need regress distribution parameters
            var distParameters = assay.MolChar.ListMolDistribution.FindAll(p => p.BelongToClass.Equals("Mercaptans [S1]"));
            if (distParameters != null)
            {
                foreach (var distParam in distParameters)
                {
                    totalParameters += GetMolDistributionParameterMessage(distParam);
                }
            }

            //Add on Checked parameter message
            if (!string.IsNullOrEmpty(totalParameters))
            {
                guideMessage += GetCheckedParametersMessage(3, totalParameters);
            }

            return guideMessage;
        }
        /// <summary>
        /// Same pattern as the mercaptan helper, but for Sulfoxide [SOx]. When sulfoxide data
        /// points fall short of its regressed parameters, the first class weight with that name is
        /// appended regardless of its flag.
        /// </summary>
        private static string sulfoxideClassWeightParameterUsedForOtherSulfurMessage(IValvariaAssay assay, string guideMessage)
        {
            var sulfideDataPoints = AFAMMCDataPointsAndRegresseParameterCheck.GetSulfoxidePropertyDataPoints(assay);
            var sulfideParameters = AFAMMCDataPointsAndRegresseParameterCheck.GetRegressedSulfoxideParametersNumber(assay);
            if (sulfideDataPoints >= sulfideParameters)
            {
                return guideMessage;
            }
            var param = assay.MolChar.ListClassWeight.FirstOrDefault(p => p.MCParamName.Equals("Sulfoxide [SOx]"));
            if (param != null)
            {
                guideMessage += GetCheckedClassWeightParametersMessage(param.MCParamName);
            }
            return guideMessage;
        }

        /// <summary>
        /// Thiophene/sulfide guidance naming ThiophenesByVol, ThiophenesByWt and SulfurByWt. The
        /// parameter text is built in a fixed order: mercaptan and sulfoxide class weights when
        /// those classes lack data, then flagged thiophene class weights, then thiophene
        /// distribution lines.
        /// </summary>
        public static string GetThiopheneMessage(IValvariaAssay assay, bool isClassWeight)
        {
            var guideMessage = string.Empty;

            var totalParameters = string.Empty;

            //More data need message;
            guideMessage += string.Format(VALVARIABasicScreensResource.MessageMCMoreDataForThreeProperty, "ThiophenesByVol", "ThiophenesByWt", "SulfurByWt", "\n");

            //Check property message
            guideMessage += string.Format(VALVARIABasicScreensResource.MessageMCCheckThreeProperty, "ThiophenesByVol", "ThiophenesByWt", "SulfurByWt", "\n");

            totalParameters = mercaptaneSulfurClassWeightParameterUsedForOtherSulfurMessage(assay, totalParameters);
            totalParameters = sulfoxideClassWeightParameterUsedForOtherSulfurMessage(assay, totalParameters);

            //Need regress classweight parameters
            var classWeights = assay.MolChar.ListClassWeight.FindAll(p => p.MCParamName.Equals("Thiophene/Sulfide [S1]") && p.MCToBeRegressed);
            if (classWeights != null)
            {
                foreach (var param in classWeights)
                {
                    totalParameters += GetCheckedClassWeightParametersMessage(param.MCParamName);
                }
            }

            //Need regress distribution parameters
            var distParameters = assay.MolChar.ListMolDistribution.FindAll(p => p.BelongToClass.Equals("Thiophene/Sulfide [S1]"));
            if (distParameters != null)
            {
                foreach (var distParam in distParameters)
                {
                    totalParameters += GetMolDistributionParameterMessage(distParam);
                }
            }

            //Add on Checked parameter message
            if (!string.IsNullOrEmpty(totalParameters))
            {
                guideMessage += GetCheckedParametersMessage(3, totalParameters);
            }

            return guideMessage;
        }

        /// <summary>
        /// Basic nitrogen guidance naming BasicNitrogenByWt and NitrogenByWt. It lists flagged
        /// class weights and distribution lines of both nitrogen classes, with no data-point test.
        /// </summary>
        public static string GetBasicNitrogenMessage(IValvariaAssay assay)
        {
            var guideMessage = string.Empty;

            var totalParameters = string.Empty;

            //More data need message;
            guideMessage += string.Format(VALVARIABasicScreensResource.MessageMCMoreDataForTwoProperty, "BasicNitrogenByWt", "NitrogenByWt", "\n");

            //Check property message
            guideMessage += string.Format(VALVARIABasicScreensResource.MessageMCCheckTwoProperty, "BasicNitrogenByWt", "NitrogenByWt", "\n");

            //Need regress classweight parameters
            var classWeights = assay.MolChar.ListClassWeight.FindAll(p => (p.MCParamName.Equals("Neutral Nitrogen [N1]") || p.MCParamName.Equals("Basic Nitrogen [N1]")) && p.MCToBeRegressed);
            if (classWeights != null)
            {
                foreach (var param in classWeights)
                {
                    totalParameters += GetCheckedClassWeightParametersMessage(param.MCParamName);
                }
            }

            //Need regress distribution parameters
            var distParameters = assay.MolChar.ListMolDistribution.FindAll(p => p.BelongToClass.Equals("Neutral Nitrogen [N1]") || p.BelongToClass.Equals("Basic Nitrogen [N1]"));
            if (distParameters != null)
            {
                foreach (var distParam in distParameters)
                {
                    totalParameters += GetMolDistributionParameterMessage(distParam);
                }
            }

            //Add on Checked parameter message
            if (!string.IsNullOrEmpty(totalParameters))
            {
                guideMessage += GetCheckedParametersMessage(3, totalParameters);
            }

            return guideMessage;
        }

        /// <summary>
        /// Neutral nitrogen guidance naming NitrogenByWt. The data-point test uses the basic
        /// nitrogen counts: when they suffice, only Neutral Nitrogen parameters are listed;
        /// otherwise Basic Nitrogen parameters are added too.
        /// </summary>
        public static string GetNeutralNitrogenMessage(IValvariaAssay assay)
        {
            var guideMessage = string.Empty;

            var totalParameters = string.Empty;

            //More data need message;
            guideMessage += string.Format(VALVARIABasicScreensResource.MessageMCMoreDataForOneProperty, "NitrogenByWt", "\n");

            //Check property message
            guideMessage += string.Format(VALVARIABasicScreensResource.MessageMCCheckOneProperty, "NitrogenByWt", "\n");

            var neutralNPointsEnough = false;

            var datapoints = AFAMMCDataPointsAndRegresseParameterCheck.GetBasicNitrogenPropertyDataPoints(assay);
            var parameters = AFAMMCDataPointsAndRegresseParameterCheck.GetRegressedBasicNitrogenParametersNumber(assay);
            // Example: 3 basic nitrogen points against 2 regressed parameters sets the flag, which
            // restricts the list to the neutral class; 1 against 2 leaves it false.
            if (datapoints >= parameters)
            {
                neutralNPointsEnough = true;
            }

            // Both lists are assigned in either branch below before they are read.
            List<IValvariaAssayMCParamBase> classWeights = null;
            List<IValvariaAssayMCMolDist> distParameters = null;

            if (neutralNPointsEnough)
            {
                classWeights = assay.MolChar.ListClassWeight.FindAll(p => p.MCParamName.Equals("Neutral Nitrogen [N1]") && p.MCToBeRegressed);
                distParameters = assay.MolChar.ListMolDistribution.FindAll(p => p.BelongToClass.Equals("Neutral Nitrogen [N1]"));
            }
            else
            {
                classWeights = assay.MolChar.ListClassWeight.FindAll(p => (p.MCParamName.Equals("Neutral Nitrogen [N1]") || p.MCParamName.Equals("Basic Nitrogen [N1]")) && p.MCToBeRegressed);
                distParameters = assay.MolChar.ListMolDistribution.FindAll(p => p.BelongToClass.Equals("Neutral Nitrogen [N1]") || p.BelongToClass.Equals("Basic Nitrogen [N1]"));
            }

            if (classWeights != null)
            {
                foreach (var param in classWeights)
                {
                    totalParameters += GetCheckedClassWeightParametersMessage(param.MCParamName);
                }
            }

            if (distParameters != null)
            {
                foreach (var distParam in distParameters)
                {
                    totalParameters += GetMolDistributionParameterMessage(distParam);
                }
            }

            //Add on Checked parameter message
            if (!string.IsNullOrEmpty(totalParameters))
            {
                guideMessage += GetCheckedParametersMessage(3, totalParameters);
            }

            return guideMessage;
        }

        /// <summary>
        /// Fills the more-data and check-property templates with NaphthenicAcidByVol,
        /// NaphthenicAcidByWt and TotalAcidNumber.
        /// </summary>
        public static string GetNaphthenicAcidsMessage(IValvariaAssay assay)
        {
            var guideMessage = string.Empty;
            var totalParameters = string.Empty;

            //More data need message;
            guideMessage += string.Format(VALVARIABasicScreensResource.MessageMCMoreDataForThreeProperty, "NaphthenicAcidByVol", "NaphthenicAcidByWt", "TotalAcidNumber", "\n");

            //Check property message
            guideMessage += string.Format(VALVARIABasicScreensResource.MessageMCCheckThreeProperty, "NaphthenicAcidByVol", "NaphthenicAcidByWt", "TotalAcidNumber", "\n");

            //Add on Checked parameter message
            if (!string.IsNullOrEmpty(totalParameters))
            {
                guideMessage += GetCheckedParametersMessage(3, totalParameters);
            }

            return guideMessage;
        }

        /// <summary>
        /// Guidance for phenols and the two acid classes, naming TotalAcidNumber. The data-point
        /// test uses the naphthenic acid counts: when they suffice, parameters of all three oxygen
        /// classes are listed; otherwise Paraffinic Acids [O2] is left out, and only phenols and
        /// aromatic acids appear.
        /// </summary>
        public static string GetOtherOxygenClassesMessage(IValvariaAssay assay)
        {
            var guideMessage = string.Empty;

            var totalParameters = string.Empty;

            //More data need message;
            guideMessage += string.Format(VALVARIABasicScreensResource.MessageMCMoreDataForOneProperty, "TotalAcidNumber", "\n");

            //Check property message
            guideMessage += string.Format(VALVARIABasicScreensResource.MessageMCCheckOneProperty, "TotalAcidNumber", "\n");

            var allOxygenPointsEnough = false;

            var datapoints = AFAMMCDataPointsAndRegresseParameterCheck.GetNaphthenicAcidPropertyDataPoints(assay);
            var parameters = AFAMMCDataPointsAndRegresseParameterCheck.GetRegressedNaphthenicAcidParametersNumber(assay);
            // The test is greater-or-equal, so 5 points against 5 parameters counts as enough.
            if (datapoints >= parameters)
            {
                allOxygenPointsEnough = true;
            }

            List<IValvariaAssayMCParamBase> classWeights = null;
            List<IValvariaAssayMCMolDist> distParameters = null;

            if (allOxygenPointsEnough)
            {
                classWeights = assay.MolChar.ListClassWeight.FindAll(p => (p.MCParamName.Equals("Phenols [O1]") || p.MCParamName.Equals("Paraffinic Acids [O2]") || p.MCParamName.Equals("Aromatic Acids [O2]")) && p.MCToBeRegressed);
                distParameters = assay.MolChar.ListMolDistribution.FindAll(p => p.BelongToClass.Equals("Phenols [O1]") || p.BelongToClass.Equals("Paraffinic Acids [O2]") || p.BelongToClass.Equals("Aromatic Acids [O2]"));
            }
            else
            {
                classWeights = assay.MolChar.ListClassWeight.FindAll(p => (p.MCParamName.Equals("Phenols [O1]") || p.MCParamName.Equals("Aromatic Acids [O2]")) && p.MCToBeRegressed);
                distParameters = assay.MolChar.ListMolDistribution.FindAll(p => p.BelongToClass.Equals("Phenols [O1]") || p.BelongToClass.Equals("Aromatic Acids [O2]"));
            }

            if (classWeights != null)
            {
                foreach (var param in classWeights)
                {
                    totalParameters += GetCheckedClassWeightParametersMessage(param.MCParamName);
                }
            }

            if (distParameters != null)
            {
                foreach (var distParam in distParameters)
                {
                    totalParameters += GetMolDistributionParameterMessage(distParam);
                }
            }

            //Add on Checked parameter message
            if (!string.IsNullOrEmpty(totalParameters))
            {
                guideMessage += GetCheckedParametersMessage(3, totalParameters);
            }

            return guideMessage;
        }
        #endregion

        #region Utility
        /// <summary>
        /// Maps a distribution's two regression flags to one line. Both flagged gives the Both
        /// template, only Parameter1 gives the Beta template, and only Parameter2 gives the Alpha
        /// template. Neither flagged gives an empty string, which is why callers can pass every
        /// distribution of a class without filtering.
        /// </summary>
        private static string GetMolDistributionParameterMessage(IValvariaAssayMCMolDist distParam)
        {
            var guideMessagePart = string.Empty;
            // A null parameter is treated like an unflagged one, so a distribution whose
            // Parameter1 is null can still produce the Alpha line from Parameter2.
            if (distParam.Parameter1 != null && distParam.Parameter1.MCToBeRegressed)
            {
                if (distParam.Parameter2 != null && distParam.Parameter2.MCToBeRegressed)
                {
                    guideMessagePart = GetCheckedDistributionParameterBothMessage(distParam.BelongToClass, distParam.StructureName);
                }
                else
                {
                    guideMessagePart = GetCheckedDistributionParameterBetaMessage(distParam.BelongToClass, distParam.StructureName);
                }
            }
            else if (distParam.Parameter2 != null && distParam.Parameter2.MCToBeRegressed)
            {
                guideMessagePart = GetCheckedDistributionParameterAlphaMessage(distParam.BelongToClass, distParam.StructureName);
            }

            return guideMessagePart;
        }

        #endregion
    }
}
