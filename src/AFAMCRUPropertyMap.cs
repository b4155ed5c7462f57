/*
 * Maps CRU property codes such as "API GRAVITY" to property display names, filling a per-instance
 * dictionary on first use. Each value comes from
 * VALVARIAPropertyDisplayName.GetDisplayNameFromPropName for an internal property name, for
 * example "UOPK" takes the display name for "Watson K". GetVALVARIAPropertyName fills the table if
 * needed and returns an empty string for codes it does not hold.
 */
namespace BelneLia.TorroRex.BasicScreens
{
    using BelneLia.TorroRex.Infrastructure;
    using BelneLia.TorroRex.UI.Infrastructure;
    using BelneLia.TorroRex.Utility;
    using System.Collections.Generic;

    public class AFAMCRUPropertyMap
    {
        /// <summary>
        /// Keys are CRU codes, matched ordinally and case-sensitively. Values are display strings,
        /// computed once when the table is filled.
        /// </summary>
        private Dictionary<string, string> _PropertyMapDic = new Dictionary<string, string>();

        private void initializePropertyMap()
        {
            // Stops a second fill, which would make Add throw on the existing keys. It also means
            // display names are looked up only once per instance.
            if (_PropertyMapDic.Count > 0)
            {
                return;
            }

            // Each value is whatever GetDisplayNameFromPropName returns at fill time. Later
            // lookups return the stored string and do not call it again.
            _PropertyMapDic.Add("API GRAVITY", VALVARIAPropertyDisplayName.GetDisplayNameFromPropName("StdLiquidDensity"));
            _PropertyMapDic.Add("SULFUR", VALVARIAPropertyDisplayName.GetDisplayNameFromPropName("SulfurByWt"));
            _PropertyMapDic.Add("DENSITY", VALVARIAPropertyDisplayName.GetDisplayNameFromPropName("LiquidDensity"));
            _PropertyMapDic.Add("UOPK", VALVARIAPropertyDisplayName.GetDisplayNameFromPropName("Watson K"));
            _PropertyMapDic.Add("MERCAPTAN S", VALVARIAPropertyDisplayName.GetDisplayNameFromPropName("MercaptanSulfurByWt"));
            _PropertyMapDic.Add("H2S EVOLVED", VALVARIAPropertyDisplayName.GetDisplayNameFromPropName("SulfideByWt"));
            _PropertyMapDic.Add("NITROGEN", VALVARIAPropertyDisplayName.GetDisplayNameFromPropName("NitrogenByWt"));
            _PropertyMapDic.Add("BASIC N2", VALVARIAPropertyDisplayName.GetDisplayNameFromPropName("BasicNitrogenByWt"));
            _PropertyMapDic.Add("NEUT", VALVARIAPropertyDisplayName.GetDisplayNameFromPropName("TotalAcidNumber"));
            _PropertyMapDic.Add("HYDROGEN", VALVARIAPropertyDisplayName.GetDisplayNameFromPropName("HydrogenByWt"));
            _PropertyMapDic.Add("POUR POINT", VALVARIAPropertyDisplayName.GetDisplayNameFromPropName("PourPoint"));
            _PropertyMapDic.Add("WAX", VALVARIAPropertyDisplayName.GetDisplayNameFromPropName("WaxContent"));
            _PropertyMapDic.Add("CARBON", VALVARIAPropertyDisplayName.GetDisplayNameFromPropName("CarbonByWt"));
            _PropertyMapDic.Add("ASPHALTENES", VALVARIAPropertyDisplayName.GetDisplayNameFromPropName("AsphalteneByWt"));
            _PropertyMapDic.Add("MCRT", VALVARIAPropertyDisplayName.GetDisplayNameFromPropName("MicroCarbonResidueByWt"));
            _PropertyMapDic.Add("VIS", VALVARIAPropertyDisplayName.GetDisplayNameFromPropName("KinematicViscosity"));
            _PropertyMapDic.Add("N-PARAFFINS LV", VALVARIAPropertyDisplayName.GetDisplayNameFromPropName("ParaffinsByVol"));
            _PropertyMapDic.Add("N-PARAFFINS WT", VALVARIAPropertyDisplayName.GetDisplayNameFromPropName("ParaffinsByWt"));
            _PropertyMapDic.Add("NI", VALVARIAPropertyDisplayName.GetDisplayNameFromPropName("NickelByWt"));
            _PropertyMapDic.Add("V", VALVARIAPropertyDisplayName.GetDisplayNameFromPropName("VanadiumByWt"));
            _PropertyMapDic.Add("FE", VALVARIAPropertyDisplayName.GetDisplayNameFromPropName("IronByWt"));
            _PropertyMapDic.Add("RVP", VALVARIAPropertyDisplayName.GetDisplayNameFromPropName("RVP"));
            _PropertyMapDic.Add("NEO WT", VALVARIAPropertyDisplayName.GetDisplayNameFromPropName("MassComposition"));
        }

        /// <summary>
        /// Returns the display name stored for the code, or string.Empty if the code is absent.
        /// Passing null throws ArgumentNullException from ContainsKey.
        /// </summary>
        public string GetVALVARIAPropertyName(string cruPropName)
        {
            // The first call on an instance pays the cost of all the display-name lookups below.
            initializePropertyMap();
            string propertyName = string.Empty;

            if (_PropertyMapDic.ContainsKey(cruPropName))
            {
                propertyName = _PropertyMapDic[cruPropName];
            }

            return propertyName;
        }
    }
}
