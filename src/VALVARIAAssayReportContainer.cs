/*
 * Holds the layout and content settings of an assay report template and keeps its lists consistent
 * as cuts and properties are added, renamed or removed. Cuts in CutInfo and cut properties in
 * CutProperties are joined by CutPropertyRelation, one relation per cut and named property, and
 * AllPropertyCutRelation is kept in step only while CheckAllProperties is set. Pure components and
 * whole crude properties each pair with a bool list of the same length, read by index to pick the
 * selected entries. GetFinalProperTemplateContainer reads a container from a file, checks it with
 * ValidateTemplateContainerFormat, falls back to a fresh one filled by FillNewTemplateContainer on
 * failure, and converts cut and parameter temperatures into the case's current unit. The duplicate
 * checks compare properties by name, group and value, and the layout check derives the minimum row
 * count from the longest report column.
 */
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;


namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Every public property below is a plain wrapper over its field: a setter stores the given
    /// list object itself, so a caller that assigns a list and keeps editing it changes this
    /// container too, and no change notification is raised.
    /// </summary>
    public class VALVARIAAssayReportContainer
    {
        /// <summary>
        /// Layout settings are strings so a loaded template can hold any text;
        /// ValidateTemplateContainerFormat and IsFormatSettingRight parse them with int.TryParse
        /// and reject non-numbers. The defaults 17, 35 and 23 sit inside the ranges
        /// IsFormatSettingRight allows for height, width and column count.
        /// </summary>
        private string _rowHeight = "17";
        private string _columnWidth = "35";
        private string _rowNumber = "65";
        private string _columnNumber = "23";

        private List<string> _generalInfo = new List<string>();
        /// <summary>
        /// Parallel to _pureComponent: entry i says whether component i is selected.
        /// GetSelectedPureComponents indexes this list by the component positions, so it must be at
        /// least as long; validation requires equal counts.
        /// </summary>
        private List<string> _pureComponent = new List<string>();
        private List<bool> _pureComponentSelected = new List<bool>();

        /// <summary>
        /// Pairs with _wholeCrudePropertieSelected by index, in the same way as the two pure
        /// component lists.
        /// </summary>
        private List<VALVARIAPropertyParameter> _wholeCrudeProperties = new List<VALVARIAPropertyParameter>();
        private List<bool> _wholeCrudePropertieSelected = new List<bool>();

        /// <summary>
        /// A valid template holds a built-in cut named Whole Crude; as created by
        /// FillNewTemplateContainer its IVT and FVT are the texts IBP and FBP rather than numbers.
        /// </summary>
        private List<CutItem> _cutInfo = new List<CutItem>();
        /// <summary>
        /// Unit of the numeric IVT and FVT strings in the cuts; GetFinalProperTemplateContainer
        /// converts from it to the case's current unit and then overwrites it.
        /// </summary>
        private string _cutTemperatureUnit = string.Empty;
        /// <summary>
        /// Holds one of _byMass, _byMole or _byVolume, not the localized dropdown text.
        /// </summary>
        private string _pureComponentBasis = string.Empty;

        /// <summary>
        /// May contain entries whose PropertyName is null; those get no relations and are left out
        /// by GetRealCutPropertiesFromContainer.
        /// </summary>
        private List<VALVARIAPropertyParameter> _cutProperties = new List<VALVARIAPropertyParameter>();
        /// <summary>
        /// One entry per pair of cut and named cut property; ValidateTemplateContainerFormat
        /// requires its count to equal named cut properties times cuts.
        /// </summary>
        private List<CutPropertyItem> _cutPropertyRelation = new List<CutPropertyItem>();
        /// <summary>
        /// Updated alongside the cut list only while _checkAllProperties is true; entries added by
        /// AddRelationAndCutItemByCut carry a cut but set no PropertyParameter.
        /// </summary>
        private List<CutPropertyItem> _allPropertyCutRelation = new List<CutPropertyItem>();
        private bool _checkAllProperties = false;

        /// <summary>
        /// Fixed English names of the pure component basis. GetEngPureCompBasisFromUI maps the
        /// localized dropdown text to these, so the stored basis doesn't depend on the UI language,
        /// and validation accepts only these three.
        /// </summary>
        private const string _byMass = "By mass";  //save in template container
        private const string _byMole = "By mole";   //save in template container
        private const string _byVolume = "By volume";   //save in template container

        public VALVARIAAssayReportContainer()
        {

        }

        public string RowHeight
        {
            get
            {
                return _rowHeight;
            }
            set
            {
                _rowHeight = value;
            }
        }
        public string ColumnWidth
        {
            get
            {
                return _columnWidth;
            }
            set
            {
                _columnWidth = value;
            }
        }
        public string RowNumber
        {
            get
            {
                return _rowNumber;
            }
            set
            {
                _rowNumber = value;
            }
        }
        public string ColumnNumber
        {
            get
            {
                return _columnNumber;
            }
            set
            {
                _columnNumber = value;
            }
        }

        public List<string> GeneralInfo
        {
            get
            {
                return _generalInfo;
            }
            set
            {
                _generalInfo = value;
            }
        }
        public List<string> PureComponent
        {
            get
            {
                return _pureComponent;
            }
            set
            {
                _pureComponent = value;
            }
        }
        public List<bool> PureComponentSelected
        {
            get
            {
                return _pureComponentSelected;
            }
            set
            {
                _pureComponentSelected = value;
            }
        }

        public List<VALVARIAPropertyParameter> WholeCrudeProperties
        {
            get
            {
                return _wholeCrudeProperties;
            }
            set
            {
                _wholeCrudeProperties = value;
            }
        }
        public List<bool> WholeCrudePropertieSelected
        {
            get
            {
                return _wholeCrudePropertieSelected;
            }
            set
            {
                _wholeCrudePropertieSelected = value;
            }
        }

        public List<CutItem> CutInfo
        {
            get
            {
                return _cutInfo;
            }
            set
            {
                _cutInfo = value;
            }
        }

        public string CutTemperatureUnit
        {
            get
            {
                return _cutTemperatureUnit;
            }
            set
            {
                _cutTemperatureUnit = value;
            }
        }
        public string PureComponentBasis
        {
            get
            {
                return _pureComponentBasis;
            }
            set
            {
                _pureComponentBasis = value;
            }
        }

        public List<VALVARIAPropertyParameter> CutProperties
        {
            get
            {
                return _cutProperties;
            }
            set
            {
                _cutProperties = value;
            }
        }
        public List<CutPropertyItem> CutPropertyRelation
        {
            get
            {
                return _cutPropertyRelation;
            }
            set
            {
                _cutPropertyRelation = value;
            }
        }
        public List<CutPropertyItem> AllPropertyCutRelation
        {
            get
            {
                return _allPropertyCutRelation;
            }
            set
            {
                _allPropertyCutRelation = value;
            }
        }
        public bool CheckAllProperties
        {
            get
            {
                return _checkAllProperties;
            }
            set
            {
                _checkAllProperties = value;
            }
        }

        /// <summary>
        /// Deletes every relation whose parameter matches prop under IsTheSameProperty, across all
        /// cuts. The loop runs from the end so a removal does not shift the entries still to be
        /// visited. A null or empty name leaves the list untouched.
        /// </summary>
        public void RemoveRelationsByProperty(VALVARIAPropertyParameter prop)
        {
            if (prop.PropertyName == null || prop.PropertyName == string.Empty) return;

            for (int i = CutPropertyRelation.Count - 1; i >= 0; i--)
            {
                bool isTheSameProperty = IsTheSameProperty(CutPropertyRelation[i].PropertyParameter, prop);
                if (isTheSameProperty)
                {
                    CutPropertyRelation.Remove(CutPropertyRelation[i]);
                }
            }
        }

        /// <summary>
        /// Overwrites in place, via Copy, the parameter of each relation matching oldProperty;
        /// relations are neither added nor removed, so the count rule checked on load still holds.
        /// Either name being null or empty makes this a no-op.
        /// </summary>
        public void UpdateProperty(VALVARIAPropertyParameter oldProperty, VALVARIAPropertyParameter newProperty)
        {
            if (oldProperty.PropertyName == null || oldProperty.PropertyName == string.Empty || newProperty.PropertyName == null || newProperty.PropertyName == string.Empty)
                return;

            for (int i = 0; i < CutPropertyRelation.Count; i++)
            {
                bool isTheSameProperty = IsTheSameProperty(CutPropertyRelation[i].PropertyParameter, oldProperty);
                if (isTheSameProperty)
                {
                    CutPropertyRelation[i].PropertyParameter.Copy(newProperty);
                }
            }
        }

        /// <summary>
        /// Adds one selected relation per existing cut, all sharing the same para object, which
        /// keeps the count rule of ValidateTemplateContainerFormat for a newly added named
        /// property: with 4 cuts it adds 4 relations, with no cuts none.
        /// </summary>
        public void AddRelation(VALVARIAPropertyParameter para)
        {
            List<CutItem> cutInfo = CutInfo;
            if (cutInfo == null || cutInfo.Count == 0) return;

            foreach (CutItem item in cutInfo)
            {
                CutPropertyRelation.Add(new CutPropertyItem()
                {
                    Cut = item,
                    PropertyParameter = para,
                    IsSelected = true
                });
            }
        }

        /// <summary>
        /// Filters on null only, so a property with an empty name is kept; the count is the number
        /// of properties that need a relation for each cut.
        /// </summary>
        public List<VALVARIAPropertyParameter> GetRealCutPropertiesFromContainer()
        {
            List<VALVARIAPropertyParameter> resList = new List<VALVARIAPropertyParameter>();
            foreach (VALVARIAPropertyParameter item in CutProperties)
            {
                if (item.PropertyName != null) resList.Add(item);
            }
            return resList;
        }

        /// <summary>
        /// Returns false on the first rule a loaded template breaks. ValvariaCase is only used to
        /// look up user defined properties among the case properties.
        /// </summary>
        public bool ValidateTemplateContainerFormat(IValvariaCase ValvariaCase, ref string errorInfo)
        {
            // A null relation list is replaced by an empty one so the later count comparison can
            // run instead of throwing.
            if (CutPropertyRelation == null) CutPropertyRelation = new List<CutPropertyItem>();
            // Rules are checked in order and the first broken one returns false; only the user
            // defined property checks write errorInfo, so other failures leave it as the caller
            // passed it.
            if (CutInfo.Count == 0) return false;

            bool isContainWholeCrude = false;
            if (CutInfo.Count != 0)
            {
                foreach (CutItem item in CutInfo)
                {
                    // Only a cut both named Whole Crude and marked BuildIn counts; a user cut with
                    // that name does not.
                    if (string.Equals("Whole Crude", item.CutName) && item.BuildIn)
                    {
                        isContainWholeCrude = true;
                        break;
                    }
                }
            }
            if (!isContainWholeCrude) return false;

            if (CutProperties.Count != 0 && CutInfo.Count != 0)
            {
                foreach (CutItem cut in CutInfo)
                {
                    foreach (VALVARIAPropertyParameter prop in CutProperties)
                    {
                        // Cut properties without a group are exempt from the per-cut relation
                        // check.
                        if (null == prop.Group) continue;
                        // IsRelationExisted looks up by cut name, so each cut needs a relation
                        // whose parameter matches prop under IsTheSameProperty.
                        if (false == IsRelationExisted(prop, cut.CutName)) return false;
                    }
                }
            }

            // Relations must equal named cut properties times cuts, and each selection list must
            // match its item list in length. For example 3 named cut properties and 4 cuts require
            // exactly 12 relations; a null-named property adds nothing to that product.
            if (GetRealCutPropertiesFromContainer().Count * CutInfo.Count != CutPropertyRelation.Count ||
                WholeCrudeProperties.Count != WholeCrudePropertieSelected.Count ||
                PureComponentSelected.Count != PureComponent.Count)
                return false;
            
            int componentNum = 0;
            foreach (string pureComponent in PureComponent)
            {
                // Each pure component must appear in the fixed list from AssayReportResources; one
                // unknown name fails the template.
                if (AssayReportResources.PureComponentList.Contains(pureComponent))
                {
                    componentNum++;
                }
            }
            if (componentNum != PureComponent.Count)
                return false;

            int generalInfoNum = 0;
            foreach (string info in GeneralInfo)
            {
                // Each general info key must map to non-empty display text.
                string generalInfo = AssayReportResources.AssayDescriptionToDisplayText(info);
                if (!string.IsNullOrEmpty(generalInfo))
                    generalInfoNum++;
            }
            if (generalInfoNum != GeneralInfo.Count)
                return false;

            // Size limits: at most 40 whole crude properties, 41 pure components, 42 cuts and 41
            // general info items.
            if (WholeCrudeProperties.Count >= 41 || PureComponent.Count > 41 || CutInfo.Count > 42 || GeneralInfo.Count > 41)
                return false;

            int re;
            // Only checks that the four layout strings are integers; the parsed value in re is not
            // used, and IsFormatSettingRight then checks the ranges.
            if (!int.TryParse(RowNumber, out re) || !int.TryParse(RowHeight, out re) ||!int.TryParse(ColumnNumber, out re) || !int.TryParse(ColumnWidth, out re))
                return false;

            if (!IsFormatSettingRight()) return false;
            
            foreach (VALVARIAPropertyParameter para in CutProperties)
            {
                // A user defined cut property is accepted only if the case has a property of the
                // same name; the match is by name alone, ordinal and case-sensitive.
                if (string.Equals(para.Group, "User Defined"))
                {
                    bool isExistInFile = false;
                    foreach (IValvariaProperty property in ValvariaCase.CaseProps.Properties)
                    {
                        if (string.Equals(para.PropertyName, property.Name))
                        {
                            isExistInFile = true;
                            break;
                        }
                    }
                    if (!isExistInFile)
                    {
                        errorInfo = VALVARIABasicScreensResource.ErroInfoTemplateFileContainsUserPropertyNotExisted;
                        return false;
                    }
                }
                else if (string.Equals(para.Group, "GC Properties"))
                {
                    // A GC property must carry its component key as a non-empty string in
                    // ParameterObjectValue; a non-string value reads as null and fails too.
                    if (string.IsNullOrEmpty(para.ParameterObjectValue as string))
                    {
                        return false;
                    }
                }
            }

            // Rejects two cut properties that share a name and match under IsTheSameProperty.
            // Since the names must be equal, the null test only passes when both are non-null, so
            // several null-named placeholder entries may coexist.
            for (int i = 0; i < CutProperties.Count; i++)
            {
                for (int j = 0; j < CutProperties.Count; j++)
                {
                    if (i == j) continue;
                    if (string.Equals(CutProperties[i].PropertyName, CutProperties[j].PropertyName) &&
                        IsTheSameProperty(CutProperties[i], CutProperties[j]) && (null != CutProperties[i].PropertyName || null != CutProperties[j].PropertyName))
                    {
                        return false;
                    }
                }
            }

            // Same duplicate rule for whole crude properties but without the null-name exemption,
            // so two null-named entries with the same group and values also fail.
            for (int i = 0; i < WholeCrudeProperties.Count; i++)
            {
                for (int j = 0; j < WholeCrudeProperties.Count; j++)
                {
                    if (i == j) continue;
                    if (string.Equals(WholeCrudeProperties[i].PropertyName, WholeCrudeProperties[j].PropertyName) &&
                        IsTheSameProperty(WholeCrudeProperties[i], WholeCrudeProperties[j]))
                    {
                        return false;
                    }
                }
            }

            // Whole crude properties in the User Defined group face the same case lookup as cut
            // properties; GC properties here get no object value check.
            foreach (VALVARIAPropertyParameter para in WholeCrudeProperties)
            {
                if (string.Equals(para.Group, "User Defined"))
                {
                    bool isExistInFile = false;
                    foreach (IValvariaProperty property in ValvariaCase.CaseProps.Properties)
                    {
                        if (string.Equals(para.PropertyName, property.Name))
                        {
                            isExistInFile = true;
                            break;
                        }
                    }
                    if (!isExistInFile)
                    {
                        errorInfo = VALVARIABasicScreensResource.ErroInfoTemplateFileContainsUserPropertyNotExisted;
                        return false;
                    }
                }
            }

            // The basis must be one of the three fixed English strings, so empty or localized text
            // fails and dropdown text must go through GetEngPureCompBasisFromUI first.
            if (string.IsNullOrEmpty(PureComponentBasis))
            {
                return false;
            }

            if (!string.Equals(PureComponentBasis, _byMass) && !string.Equals(PureComponentBasis, _byMole) && !string.Equals(PureComponentBasis, _byVolume))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Walks PureComponent by index and reads the flag at the same index, so the result keeps
        /// PureComponent's order; a shorter flag list throws ArgumentOutOfRangeException.
        /// </summary>
        public List<string> GetSelectedPureComponents()
        {
            List<string> resList = new List<string>();
            for (int i = 0; i < PureComponent.Count; i++)
            {
                if (PureComponentSelected[i])
                {
                    resList.Add(PureComponent[i]);
                }
            }
            return resList;
        }

        /// <summary>
        /// Same index pairing as GetSelectedPureComponents, over whole crude properties and their
        /// flags.
        /// </summary>
        public List<VALVARIAPropertyParameter> GetSelectedWholeCrudeProperties()
        {
            List<VALVARIAPropertyParameter> resList = new List<VALVARIAPropertyParameter>();
            for (int i = 0; i < WholeCrudeProperties.Count; i++)
            {
                if (WholeCrudePropertieSelected[i])
                {
                    resList.Add(WholeCrudeProperties[i]);
                }
            }
            return resList;
        }

        /// <summary>
        /// Both ranges are two-element lists ordered IVT then FVT; any other shape makes this a
        /// no-op. Matching is exact string comparison, so an old range of "100" and "200" does not
        /// match a cut holding "100.0" and "200".
        /// </summary>
        public void ModifyRelationsAndCutInfoByTempRange(List<string> oldRange, List<string> newRange)
        {
            if (oldRange == null || oldRange.Count != 2 || newRange == null || newRange.Count != 2)
                return;
            foreach (CutPropertyItem item in CutPropertyRelation)
            {
                // Built-in cuts such as Whole Crude keep their bounds and are never retargeted.
                if (item.Cut.BuildIn) continue;
                if(string.Equals(oldRange[0], item.Cut.IVT) && string.Equals(oldRange[1], item.Cut.FVT))
                {
                    item.Cut.IVT = newRange[0];
                    item.Cut.FVT = newRange[1];
                }
            }

            // When relations hold the same CutItem objects as CutInfo, as AddRelation and
            // AddRelationAndCutItemByCut set up, those cuts were already changed by the loop
            // above, and this loop either skips them or reassigns the same values.
            foreach (CutItem item in CutInfo)
            {
                if (item.BuildIn) continue;
                if (string.Equals(oldRange[0], item.IVT) && string.Equals(oldRange[1], item.FVT))
                {
                    item.IVT = newRange[0];
                    item.FVT = newRange[1];
                }
            }

            // The all-property relations are only touched while CheckAllProperties is set,
            // matching how AddRelationAndCutItemByCut fills them.
            if (CheckAllProperties)
            {
                foreach (CutPropertyItem item in AllPropertyCutRelation)
                {
                    if (item.Cut.BuildIn) continue;
                    if (string.Equals(oldRange[0], item.Cut.IVT) && string.Equals(oldRange[1], item.Cut.FVT))
                    {
                        item.Cut.IVT = newRange[0];
                        item.Cut.FVT = newRange[1];
                    }
                }
            }
        }

        /// <summary>
        /// Adds the cut and one selected relation for it per named cut property, so the count rule
        /// grows by one cut: 3 named properties and 4 cuts holding 12 relations gain 3 to reach 15,
        /// which is 3 × 5. Relations and CutInfo share this cut object, so later in-place edits
        /// show in both.
        /// </summary>
        public void AddRelationAndCutItemByCut(CutItem cut)
        {
            //update cutrelation
            foreach (VALVARIAPropertyParameter item in CutProperties)
            {
                if (item.PropertyName == null) continue;
                CutPropertyRelation.Add(new CutPropertyItem()
                {
                    Cut = cut,                    
                    PropertyParameter = item,
                    IsSelected = true
                });
            }

            CutInfo.Add(cut);

            if (CheckAllProperties)
            {
                AllPropertyCutRelation.Add(new CutPropertyItem() {
                    Cut = cut,
                    IsSelected = true
                });
            }
            
        }

        /// <summary>
        /// Finds cuts by their IVT and FVT strings, so it can rename a cut but not move its range;
        /// ModifyRelationsAndCutInfoByTempRange handles range changes. Relations are pointed at the
        /// passed cut object, while matching CutInfo entries keep their own objects and get the
        /// name copied. Built-in cuts are not skipped here.
        /// </summary>
        public void ModifyRelationsByCut(CutItem cut)
        {
            foreach (CutPropertyItem cutProp in CutPropertyRelation)
            {
                if (string.Equals(cut.IVT, cutProp.Cut.IVT) && string.Equals(cut.FVT, cutProp.Cut.FVT))
                {
                    cutProp.Cut = cut;
                }
            }

            foreach (CutItem item in CutInfo)
            {
                if (string.Equals(cut.IVT, item.IVT) && string.Equals(cut.FVT, item.FVT))
                {
                    item.CutName = cut.CutName;
                    item.FVT = cut.FVT;
                    item.IVT = cut.IVT;
                }
            }
            if (CheckAllProperties)
            {
                foreach (CutPropertyItem cutProp in AllPropertyCutRelation)
                {
                    if (string.Equals(cut.IVT, cutProp.Cut.IVT) && string.Equals(cut.FVT, cutProp.Cut.FVT))
                    {
                        cutProp.Cut = cut;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when some relation both belongs to a cut named cutName and holds a
        /// parameter matching property; every other exit yields false. Matching by name means two
        /// cuts with the same name answer for each other.
        /// </summary>
        public bool IsRelationExisted(VALVARIAPropertyParameter property, string cutName)
        {
            bool isTheSameProperties = false;
            foreach (CutPropertyItem item in CutPropertyRelation)
            {
                if (string.Equals(item.Cut.CutName, cutName))
                {
                    isTheSameProperties = true;
                }
                else
                {
                    continue;
                }
                isTheSameProperties = IsTheSameProperty(property, item.PropertyParameter);
                if (isTheSameProperties)
                {
                    return true;
                }
            }
            return isTheSameProperties;
        }

        /// <summary>
        /// Name and group must be equal, two nulls counting as equal. Object values are then
        /// compared as strings only when both are present, and value, unit and unit value only when
        /// all are present on both sides; a check whose inputs are missing on either side is
        /// skipped, not failed. So parameters valued 350 and 360 in the same unit differ, but 350
        /// against no value counts as the same.
        /// </summary>
        public bool IsTheSameProperty(VALVARIAPropertyParameter prop1, VALVARIAPropertyParameter prop2)
        {
            bool isTheSameProperties = false;
            if (string.Equals(prop1.PropertyName, prop2.PropertyName) && string.Equals(prop1.Group, prop2.Group))
            {
                isTheSameProperties = true;
            }
            else
            {
                return false;
            }

            if (isTheSameProperties && prop1.ParameterObjectValue != null && prop2.ParameterObjectValue != null)
            {
                isTheSameProperties = false;
               
                if (string.Equals(prop1.ParameterObjectValue as string, prop2.ParameterObjectValue as string))
                {
                    isTheSameProperties = true;
                }

            }

            if (isTheSameProperties && prop1.ParameterValue.HasValue == true && prop2.ParameterValue.HasValue == true && prop1.ParameterUnitValue != null && prop2.ParameterUnitValue != null && prop1.ParameterUnit != null && prop2.ParameterUnit != null)
            {
                isTheSameProperties = false;
                // Values must be exactly equal with the same unit; no tolerance or unit conversion
                // is applied here, unlike IsDuplicateProperty.
                if (string.Equals(prop1.ParameterUnit, prop2.ParameterUnit) && string.Equals(prop1.ParameterUnitValue, prop2.ParameterUnitValue) &&
                    Equals(prop1.ParameterValue, prop2.ParameterValue))
                {
                    isTheSameProperties = true;
                }
            }

            return isTheSameProperties;
        }

        /// <summary>
        /// Returns IsSelected of the first relation matching both the property and the cut name;
        /// with no such relation it returns false, so a missing relation reads as unselected.
        /// </summary>
        public bool IsRelationSelected(VALVARIAPropertyParameter property, string cutName)
        {
            bool isTheSameProperties = false;
            foreach (CutPropertyItem item in CutPropertyRelation)
            {
                isTheSameProperties = IsTheSameProperty(item.PropertyParameter, property);

                if (isTheSameProperties && string.Equals(item.Cut.CutName, cutName))
                {
                    return item.IsSelected;
                }

                if (isTheSameProperties && !string.Equals(item.Cut.CutName, cutName))
                {
                    isTheSameProperties = false;
                }
            }
            return isTheSameProperties;
        }

        /// <summary>
        /// Always replaces templateContainer, with the object read from path or with a freshly
        /// filled container when reading, validating or converting fails; either failure returns
        /// false and shows a warning naming fileName. With isImported true it stops after
        /// validation, so the template keeps its own temperature unit and values; otherwise all
        /// temperatures move into the case's current unit.
        /// </summary>
        public bool GetFinalProperTemplateContainer(IValvariaCase ValvariaCase, ref VALVARIAAssayReportContainer templateContainer, string path, IUnityContainer UnityContainer, string fileName, bool isImported)
        {
            bool res = true;
            try
            {
                string log = string.Empty;
                templateContainer = VALVARIAUtility.GenerateObjectByJsonFile(path, typeof(VALVARIAAssayReportContainer)) as VALVARIAAssayReportContainer;
                // A null result from the read throws here and lands in the catch, which shows the
                // same warning without detail.
                if (!templateContainer.ValidateTemplateContainerFormat(ValvariaCase, ref log))
                {
                    res = false;
                    MessageBox.Show(string.Format(VALVARIABasicScreensResource.Message_InvalidFormatOfAssayReportFile, fileName, log),
                    VALVARIAShellResource.Shell_MainWndTitle, MessageBoxButton.OK, MessageBoxImage.Warning);

                    // The fallback gets the built-in Whole Crude cut and the full unselected pure
                    // component list.
                    templateContainer = new VALVARIAAssayReportContainer();
                    FillNewTemplateContainer(ValvariaCase, templateContainer);
                }
                if (isImported) return res;

                //translate cuttemp to current temp unit                                
                string currentTempUnit = ValvariaCase.CurrentUnits.GetUnitValueForDimension("Temperature").Name;
                // A template without a stored unit is taken to be in the current unit, so its cut
                // temperatures are only rounded, not shifted.
                if (string.IsNullOrEmpty(templateContainer.CutTemperatureUnit))
                {
                    templateContainer.CutTemperatureUnit = currentTempUnit;
                }
                string templateTempUnit = templateContainer.CutTemperatureUnit;

                foreach (CutItem item in templateContainer.CutInfo)
                {
                    double inputIVT;
                    // Non-numeric bounds such as IBP and FBP fail TryParse and stay as text.
                    // Numeric bounds are converted and rounded to whole numbers, so with equal
                    // units 212.6 becomes 213.
                    if (double.TryParse(item.IVT, out inputIVT))
                    {
                        item.IVT = GetTempValueOfCurrentTempUnit(UnityContainer, templateTempUnit, currentTempUnit, inputIVT).ToString();
                    }
                    double inputFVT;
                    if (double.TryParse(item.FVT, out inputFVT))
                    {
                        item.FVT = GetTempValueOfCurrentTempUnit(UnityContainer, templateTempUnit, currentTempUnit, inputFVT).ToString();
                    }
                }
                // Relation cuts get the same conversion so their IVT and FVT strings keep matching
                // CutInfo for the exact string lookups in ModifyRelationsByCut and
                // ModifyRelationsAndCutInfoByTempRange.
                foreach (CutPropertyItem item in templateContainer.CutPropertyRelation)
                {
                    double inputIVT;
                    if (double.TryParse(item.Cut.IVT, out inputIVT))
                    {
                        item.Cut.IVT = GetTempValueOfCurrentTempUnit(UnityContainer, templateTempUnit, currentTempUnit, inputIVT).ToString();
                    }
                    double inputFVT;
                    if (double.TryParse(item.Cut.FVT, out inputFVT))
                    {
                        item.Cut.FVT = GetTempValueOfCurrentTempUnit(UnityContainer, templateTempUnit, currentTempUnit, inputFVT).ToString();
                    }
                }
                // From here on the cut bounds and this unit agree again.
                templateContainer.CutTemperatureUnit = currentTempUnit;

                foreach (VALVARIAPropertyParameter para in templateContainer.CutProperties)
                {
                    // Two separate cases per parameter: a display unit in UnitValue for a
                    // Temperature dimension is just renamed, with no value to convert; a
                    // Temperature parameter value is converted from its own ParameterUnitValue,
                    // not from the template's cut unit, and rounded to a whole number.
                    if (!string.IsNullOrEmpty(para.DimensionName) && !string.IsNullOrEmpty(para.UnitValue) && string.Equals(para.DimensionName, "Temperature"))
                    {
                        para.UnitValue = currentTempUnit;
                    }
                    if (!string.IsNullOrEmpty(para.ParameterUnit) && !string.IsNullOrEmpty(para.ParameterUnitValue) && string.Equals(para.ParameterUnit, "Temperature") && para.ParameterValue.HasValue)
                    {
                        string oriTmpUnit = para.ParameterUnitValue;
                        para.ParameterUnitValue = currentTempUnit;
                        para.ParameterValue = GetTempValueOfCurrentTempUnit(UnityContainer, oriTmpUnit, currentTempUnit, para.ParameterValue.Value);
                    }
                }

                // Relation parameters get the same treatment; where they share objects with
                // CutProperties the unit already matches, so converting current to current leaves
                // the rounded value as it is.
                foreach (CutPropertyItem item in templateContainer.CutPropertyRelation)
                {
                    if (!string.IsNullOrEmpty(item.PropertyParameter.DimensionName) && !string.IsNullOrEmpty(item.PropertyParameter.UnitValue) && string.Equals(item.PropertyParameter.DimensionName, "Temperature"))
                    {
                        item.PropertyParameter.UnitValue = currentTempUnit;
                    }
                    if (!string.IsNullOrEmpty(item.PropertyParameter.ParameterUnit) && !string.IsNullOrEmpty(item.PropertyParameter.ParameterUnitValue) && string.Equals(item.PropertyParameter.ParameterUnit, "Temperature") && item.PropertyParameter.ParameterValue.HasValue)
                    {
                        string oriTmpUnit = item.PropertyParameter.ParameterUnitValue;
                        item.PropertyParameter.ParameterUnitValue = currentTempUnit;
                        item.PropertyParameter.ParameterValue = GetTempValueOfCurrentTempUnit(UnityContainer, oriTmpUnit, currentTempUnit, item.PropertyParameter.ParameterValue.Value);
                    }
                }

                // Whole crude properties are brought to the current unit the same way.
                foreach (VALVARIAPropertyParameter para in templateContainer.WholeCrudeProperties)
                {
                    if (!string.IsNullOrEmpty(para.DimensionName) && !string.IsNullOrEmpty(para.UnitValue) && string.Equals(para.DimensionName, "Temperature"))
                    {
                        para.UnitValue = currentTempUnit;
                    }
                    if (!string.IsNullOrEmpty(para.ParameterUnit) && !string.IsNullOrEmpty(para.ParameterUnitValue) && string.Equals(para.ParameterUnit, "Temperature") && para.ParameterValue.HasValue)
                    {
                        string oriTmpUnit = para.ParameterUnitValue;
                        para.ParameterUnitValue = currentTempUnit;
                        para.ParameterValue = GetTempValueOfCurrentTempUnit(UnityContainer, oriTmpUnit, currentTempUnit, para.ParameterValue.Value);
                    }
                }
            }
            catch (Exception)
            {
                // Any exception, including one partway through conversion, discards the partly
                // converted template for a fresh one. FillNewTemplateContainer works only on its
                // container argument, so calling it on the new object gives the same result as
                // calling it on this.
                res = false;
                MessageBox.Show(string.Format(VALVARIABasicScreensResource.Message_InvalidFormatOfAssayReportFile, fileName, string.Empty),
                    VALVARIAShellResource.Shell_MainWndTitle, MessageBoxButton.OK, MessageBoxImage.Warning);

                templateContainer = new VALVARIAAssayReportContainer();
                templateContainer.FillNewTemplateContainer(ValvariaCase, templateContainer);
            }

            return res;
        }

        /// <summary>
        /// Converts input through SI using the unit table resolved from Unity on each call, then
        /// rounds with Math.Round, which sends midpoints to the even neighbour: 98.5 gives 98 and
        /// 99.5 gives 100. Every temperature converted through here is therefore a whole number.
        /// </summary>
        private double GetTempValueOfCurrentTempUnit(IUnityContainer UnityContainer,string originalUnit, string newUnit, double input)
        {
            IValvariaUnitTable valvariaUnitTable = UnityContainer.Resolve<IValvariaUnitTable>();
            IValvariaUnitValue fromUnit = valvariaUnitTable.FindDimension("Temperature").FindValue(originalUnit);
            double siTemValue = fromUnit.ConvertToSI(input);

            IValvariaUnitValue toUnit = valvariaUnitTable.FindDimension("Temperature").FindValue(newUnit);
            return Math.Round(toUnit.ConvertSIToThis(siTemValue));
        }

        /// <summary>
        /// Seeds a container with its required parts: the built-in Whole Crude cut bounded by IBP
        /// and FBP, the current temperature unit if none is set, and, when no pure components
        /// exist, every component from AssayReportResources unselected. The Whole Crude cut is
        /// added on each call, so two calls give two. It reads and writes only the container
        /// argument, never this.
        /// </summary>
        public void FillNewTemplateContainer(IValvariaCase ValvariaCase, VALVARIAAssayReportContainer container)
        {
            container.CutInfo.Add(new CutItem() { CutName = "Whole Crude", BuildIn = true, FVT = "FBP", IVT = "IBP", Type = " " });
            if (string.IsNullOrEmpty(container.CutTemperatureUnit))
            {
                container.CutTemperatureUnit = ValvariaCase.CurrentUnits.GetUnitValueForDimension("Temperature").Name;
            }

            if (container.PureComponent.Count == 0)
            {
                // Clearing the flags before refilling keeps PureComponentSelected the same length
                // as PureComponent.
                container.PureComponentSelected.Clear();
                foreach (string item in AssayReportResources.PureComponentList)
                {
                    container.PureComponent.Add(item);
                    container.PureComponentSelected.Add(false);
                }
            }
        }

        /// <summary>
        /// Reports whether tag's parameter repeats one in properties. The tag's own entry, found by
        /// IndexOfCutProperty, is skipped so an edited property doesn't flag itself; without a
        /// PropertyInstance nothing is skipped. A candidate is a duplicate when neither side has a
        /// value, or both have values within VALVARIAPreDefineValue.TOL; one valued and one empty
        /// never match.
        /// </summary>
        public bool IsDuplicateProperty(VALVARIADataTag tag, IValvariaCase ValvariaCase, IUnityContainer UnityContainer, List<VALVARIAPropertyParameter> properties)
        {
            bool isDuplicate = false;
            if (properties == null || properties.Count == 0) return false;

            int indexOfCutProperty = 0;
            if (tag.PropertyInstance == null)
            {
                indexOfCutProperty = -1;
            }
            else
            {
                indexOfCutProperty = IndexOfCutProperty(tag, ValvariaCase, properties, UnityContainer);
            }


            Dictionary<int, VALVARIAPropertyParameter> sameNameIndex = new Dictionary<int, VALVARIAPropertyParameter>();
            for (int i = 0; i < properties.Count; i++)
            {

                // GC candidates match on the component key only when both sides are GC; if only
                // one side is GC the name branch below decides.
                if (string.Equals(properties[i].Group, "GC Properties") && string.Equals(tag.PropertyParameter.Group, "GC Properties"))
                {
                    if (string.Equals(properties[i].ParameterObjectValue as string, tag.PropertyParameter.ParameterObjectValue as string))
                    {
                        sameNameIndex.Add(i, properties[i]);
                    }
                }
                else if (string.Equals(properties[i].PropertyName, tag.PropertyParameter.PropertyName))
                {
                    sameNameIndex.Add(i, properties[i]);
                }

            }

            foreach (KeyValuePair<int, VALVARIAPropertyParameter> kp in sameNameIndex)
            {
                if (indexOfCutProperty == kp.Key) continue;

                if (tag.PropertyParameter.ParameterValue.HasValue == false && kp.Value.ParameterValue.HasValue == false)
                {
                    return true;
                }

                if (tag.PropertyParameter.ParameterValue.HasValue && kp.Value.ParameterValue.HasValue)
                {
                    // Without a tag unit the raw numbers are compared. With one, the candidate
                    // becomes a property instance read in the tag's unit, so equal temperatures
                    // stored in different units still count as duplicates.
                    if (string.IsNullOrEmpty(tag.PropertyParameter.ParameterUnitValue))
                    {
                        if (Math.Abs(tag.PropertyParameter.ParameterValue.Value - kp.Value.ParameterValue.Value) < VALVARIAPreDefineValue.TOL)
                            return true;
                    }
                    else
                    {
                        IValvariaUnitTable valvariaUnitTable = UnityContainer.Resolve<IValvariaUnitTable>();
                        IValvariaUnitDimension unitDimension = valvariaUnitTable.FindDimension(tag.PropertyParameter.ParameterUnit);
                        IValvariaUnitValue parameterUnit = unitDimension.FindValue(tag.PropertyParameter.ParameterUnitValue);
                        IValvariaPropertyInstance p = VALVARIAUtility.GetPropertyInstanceFromPropertyParameter(ValvariaCase, UnityContainer.Resolve<IValvariaUnitTable>(), kp.Value);
                        if (Math.Abs(tag.PropertyParameter.ParameterValue.Value - p.Parameter.GetValueInUnits(parameterUnit)) < VALVARIAPreDefineValue.TOL)
                            return true;
                    }
                }

            }
            return isDuplicate;
        }

        /// <summary>
        /// Finds the position in properties of the property the tag already shows, or -1. GC
        /// entries are resolved from ParameterObjectValue to a component whose name must equal the
        /// instance's string value; other entries must share the name and give the same description
        /// string under the case's current units. The first match wins.
        /// </summary>
        private int IndexOfCutProperty(VALVARIADataTag tag, IValvariaCase ValvariaCase, List<VALVARIAPropertyParameter> properties, IUnityContainer UnityContainer)
        {
            int ind = -1;
            if (string.Equals(tag.PropertyInstance.Property.GroupName, "GC Properties"))
            {
                for (int i = 0; i < properties.Count; i++)
                {
                    if (string.Equals(properties[i].Group, "GC Properties"))
                    {
                        IValvariaComponentList cList = UnityContainer.Resolve<IValvariaComponentList>();
                        IValvariaComponent component = cList.FindComponent(properties[i].ParameterObjectValue as string);
                        if (string.Equals(tag.PropertyInstance.Parameter.StringValue, component.Name))
                        {
                            ind = i;
                            break;
                        }
                    }
                }
            }
            else
            {
                string str1 = VALVARIAUtility.GetDescriptionStringFromParameter(
                VALVARIAUtility.GetPropertyParameterFromInstance(tag.PropertyInstance, ValvariaCase.CurrentUnits), ValvariaCase.CurrentUnits);
                for (int i = 0; i < properties.Count; i++)
                {
                    if (string.Equals(tag.PropertyParameter.PropertyName, properties[i].PropertyName))
                    {
                        string str2 = VALVARIAUtility.GetDescriptionStringFromParameter(properties[i], ValvariaCase.CurrentUnits);
                        if (string.Equals(str1, str2))
                        {
                            ind = i;
                            break;
                        }
                    }
                }
            }
            return ind;

        }

        /// <summary>
        /// RowHeight must be 1 to 546, ColumnNumber at least 23, ColumnWidth 1 to 1000, and
        /// RowNumber as below; any unparsable value fails. The default ColumnNumber of 23 sits
        /// exactly at its minimum.
        /// </summary>
        public bool IsFormatSettingRight()
        {
            int rowHeight;
            bool flag = int.TryParse(RowHeight, out rowHeight);
            if (!flag)
                return false;
            else if (flag && (rowHeight < 1 || rowHeight > 546))
                return false;

            int columnNumber;
            bool flag1 = int.TryParse(ColumnNumber, out columnNumber);
            if (!flag1)
                return false;
            else if (flag1 && columnNumber < 23)
                return false;

            int columnWidth;
            bool flag2 = int.TryParse(ColumnWidth, out columnWidth);
            if (!flag2)
                return false;
            else if (flag2 && (columnWidth < 1 || columnWidth > 1000))
                return false;

            int rowNumber;
            // RowNumber must reach the larger of 19 and GetGPWNum plus a margin of 25, or plus 15
            // when GetGPWNum is 1. For example, 10 gives 35, 1 gives 19 and the cap of 40 gives
            // 65, which the default RowNumber just meets.
            bool flag3 = int.TryParse(RowNumber, out rowNumber);
            if (!flag3)
                return false;
            else if (flag3)
            {
                int gpwNum = GetGPWNum();
                int otherNum = 25;
                if (gpwNum == 1)
                {
                    otherNum = 15;
                }
                int keyNum = 0;
                if (gpwNum + otherNum > 19)
                {
                    keyNum = gpwNum + otherNum;
                }
                else
                {
                    keyNum = 19;
                }
                if (rowNumber < keyNum)
                {
                    return false;
                }
            }
            
            return true;
        }

        /// <summary>
        /// Returns the length of the longest report column, capped at 40: general info items,
        /// selected whole crude properties, selected pure components, and distinct cut temperatures
        /// plus one. Cuts Whole Crude, 100 to 200 and 200 to 300 give temperatures 100, 200 and
        /// 300, so that column is 4.
        /// </summary>
        public int GetGPWNum()
        {
            List <int> columnGPWLengthList= new List<int>();            
            columnGPWLengthList.Add(GeneralInfo.Count);
            columnGPWLengthList.Add(GetSelectedWholeCrudeProperties().Count);
            columnGPWLengthList.Add(GetSelectedPureComponents().Count);
            columnGPWLengthList.Add(GetDoubleTemp().Count + 1); //two lines cut add one
            foreach (int columnGPWLength in columnGPWLengthList)
            {
                if (columnGPWLength >= 40){
                    return 40;
                }
            }

            int max = 0;
            foreach (int columnGPWLength in columnGPWLengthList)
            {
                max = Math.Max(max, columnGPWLength);
            }
            return max;
        }

        /// <summary>
        /// Collects each numeric IVT and FVT once, sorted ascending. Text bounds such as IBP and
        /// FBP are skipped; parsing uses the current culture, and repeats are found by exact double
        /// equality, so "200" and "200.0" yield one value.
        /// </summary>
        public List<double> GetDoubleTemp()
        {
            List<double> resList = new List<double>();
            foreach (CutItem item in CutInfo)
            {
                double ivt;
                if (double.TryParse(item.IVT, out ivt) && !resList.Contains(ivt)) resList.Add(ivt);
                double fvt;
                if (double.TryParse(item.FVT, out fvt) && !resList.Contains(fvt)) resList.Add(fvt);
            }
            resList.Sort();
            return resList;
        }

        /// <summary>
        /// With no assays, creates a fresh instance for the property name. Otherwise returns the
        /// first instance found across assays in order, or null if none has it; nothing is created
        /// then.
        /// </summary>
        public IValvariaPropertyInstance GetPropertyInstanceFromAssays(IValvariaCase ValvariaCase, VALVARIAPropertyParameter prop)
        {
            IValvariaPropertyInstance instance = null;
            if (ValvariaCase.Assays.Count() == 0)
            {
                return ValvariaCase.CreatePropertyInstance(prop.PropertyName);
            }
            
            foreach (IValvariaAssay assay in ValvariaCase.Assays)
            {
                instance = assay.Characterization.Properties.PropertyInstancesForProperty(prop.PropertyName).FirstOrDefault();
                if (instance != null)
                {
                    break;
                }
            }
            return instance;
        }

        /// <summary>
        /// Maps localized dropdown text to the fixed English basis; unknown text yields an empty
        /// string, which ValidateTemplateContainerFormat rejects.
        /// </summary>
        public string GetEngPureCompBasisFromUI(string pureBasis)
        {
            if (string.Equals(pureBasis,VALVARIABasicScreensResource.DropDownListItemByMass))
            {
                return _byMass;
            }
            else if (string.Equals(pureBasis, VALVARIABasicScreensResource.DropDownListItemByMole))
            {
                return _byMole;
            }
            else if (string.Equals(pureBasis, VALVARIABasicScreensResource.DropDownListItemByVolume))
            {
                return _byVolume;
            }
            else return string.Empty;
        }

        /// <summary>
        /// Inverse of GetEngPureCompBasisFromUI, for showing a stored basis; an unknown value gives
        /// an empty string.
        /// </summary>
        public string GetUIStrFromEngPureCompBasis(string pureBasis)
        {
            if (string.Equals(pureBasis, _byMass))
            {
                return VALVARIABasicScreensResource.DropDownListItemByMass;
            }
            else if (string.Equals(pureBasis, _byMole))
            {
                return VALVARIABasicScreensResource.DropDownListItemByMole;
            }
            else if (string.Equals(pureBasis, _byVolume))
            {
                return VALVARIABasicScreensResource.DropDownListItemByVolume;
            }
            else return string.Empty;
        }
    }
}
