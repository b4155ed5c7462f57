/*
 * Translates component names as they appear in a CRU file into the short component names returned
 * to callers, using a per-instance dictionary that is filled on first use.
 * GetVALVARIAComponentName fills the table if needed, then looks the name up and returns an empty
 * string when it is not listed. Several source spellings can lead to one target: "Methylbenzene",
 * "Toluene" and "Methylbenzene (Toluene)" all give "Toluene".
 */
namespace BelneLia.TorroRex.BasicScreens
{
    using BelneLia.TorroRex.Infrastructure;
    using BelneLia.TorroRex.UI.Infrastructure;
    using BelneLia.TorroRex.Utility;
    using System.Collections.Generic;

    public class AFAMCRUComponentMap
    {
        /// <summary>
        /// Keys are CRU spellings and values are target names. The default comparer is ordinal and
        /// case-sensitive, so "ethane" does not match the "Ethane" key.
        /// </summary>
        private Dictionary<string, string> _ComponentMapDic = new Dictionary<string, string>();

        /// <summary>
        /// Fills the table once per instance. Nothing else adds to the dictionary, so a non-empty
        /// table always means the fill has already run.
        /// </summary>
        private void initializeComponentMap()
        {
            // Without this guard a second call would run Add again, and Add throws
            // ArgumentException for a key that is already present.
            if (_ComponentMapDic.Count > 0)
            {
                return;
            }

            _ComponentMapDic.Add("Ethane", "Ethane");
            _ComponentMapDic.Add("Propane", "Propane");
            _ComponentMapDic.Add("Normal Butane", "n-Butane");
            _ComponentMapDic.Add("Iso Butane", "i-Butane");
            _ComponentMapDic.Add("Normal Pentane", "n-Pentane");
            _ComponentMapDic.Add("Iso Pentane", "i-Pentane");
            _ComponentMapDic.Add("Cyclopentane", "Cyclopentane");
            _ComponentMapDic.Add("Normal Hexane", "n-Hexane");
            _ComponentMapDic.Add("2-Methylpentane", "2-Mpentane");
            _ComponentMapDic.Add("3-Methylpentane", "3-Mpentane");
            _ComponentMapDic.Add("2,2-Dimethylbutane", "22-Mbutane");
            _ComponentMapDic.Add("2,3-Dimethylbutane", "23-Mbutane");
            _ComponentMapDic.Add("Methylcyclopentane", "Mcyclopentan");
            _ComponentMapDic.Add("Cyclohexane", "Cyclohexane");
            _ComponentMapDic.Add("Benzene", "Benzene");
            _ComponentMapDic.Add("Normal Heptane", "n-Heptane");
            _ComponentMapDic.Add("2-Methylhexane", "2-Mhexane");
            _ComponentMapDic.Add("3-Methylhexane", "3-Mhexane");
            _ComponentMapDic.Add("2,2-Dimethylpentane", "22-Mpentane");
            _ComponentMapDic.Add("2,3-Dimethylpentane", "23-Mpentane");
            _ComponentMapDic.Add("2,4-Dimethylpentane", "24-Mpentane");
            _ComponentMapDic.Add("3,3-Dimethylpentane", "33-Mpentane");
            _ComponentMapDic.Add("2-2-3-Trimethylbutane", "223-Mbutane");
            _ComponentMapDic.Add("3-Ethylpentane", "3-Epentane");
            _ComponentMapDic.Add("1,1-Dimethylcyclopentane", "11Mcycpentan");
            _ComponentMapDic.Add("1,CIS-2-Dimethylcyclopentane", "1-ci2-MCC5");
            _ComponentMapDic.Add("1,CIS-3-Dimethylcyclopentane", "1-ci3-MCC5");
            _ComponentMapDic.Add("1,TRANS-2-Dimethylcyclopentane", "1-tr2-MCC5");
            _ComponentMapDic.Add("1,TRANS-3-Dimethylcyclopentane", "1-tr3-MCC5");
            _ComponentMapDic.Add("Ethylcyclopentane", "Ecyclopentan");
            _ComponentMapDic.Add("Methylcyclohexane", "Mcyclohexane");
            // Values may repeat, but keys must be distinct. This key, "Toluene" and "Methylbenzene
            // (Toluene)" are three separate entries with one shared value.
            _ComponentMapDic.Add("Methylbenzene", "Toluene");
            _ComponentMapDic.Add("Toluene", "Toluene");
            _ComponentMapDic.Add("Methylbenzene (Toluene)", "Toluene");
            _ComponentMapDic.Add("Normal Octane", "n-Octane");
            // The same pattern is used for each xylene: the numeric name, the short name and the
            // combined form with the short name in brackets are all keys.
            _ComponentMapDic.Add("1,4-Dimethylbenzene", "p-Xylene");
            _ComponentMapDic.Add("P-Xylene", "p-Xylene");
            _ComponentMapDic.Add("1,4-Dimethylbenzene (P-Xylene)", "p-Xylene");
            _ComponentMapDic.Add("1,3-Dimethylbenzene", "m-Xylene");
            _ComponentMapDic.Add("M-Xylene", "m-Xylene");
            _ComponentMapDic.Add("1,3-Dimethylbenzene (M-Xylene)", "m-Xylene");
            _ComponentMapDic.Add("1,2-Dimethylbenzene", "o-Xylene");
            _ComponentMapDic.Add("O-Xylene", "o-Xylene");
            _ComponentMapDic.Add("1,2-Dimethylbenzene (O-Xylene)", "o-Xylene");
            _ComponentMapDic.Add("Ethylbenzene", "E-Benzene");
        }

        /// <summary>
        /// Returns the mapped name, or string.Empty when the name is not a key. A null argument
        /// makes ContainsKey throw ArgumentNullException.
        /// </summary>
        public string GetVALVARIAComponentName(string cruCompName)
        {
            // Must run before the lookup because the dictionary starts empty. Without it every
            // lookup would return an empty string.
            initializeComponentMap();
            string compName = string.Empty;
            if (_ComponentMapDic.ContainsKey(cruCompName))
            {
                compName = _ComponentMapDic[cruCompName];
            }

            return compName;
        }
    }
}
