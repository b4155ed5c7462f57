/*
 * Internal contract to save and restore settings, optionally through a supplied XmlDocument.
 */
using System.Xml;

namespace BelneLia.TorroRex.BasicScreens
{
    internal interface ISettingsHelper
    {
        void RestoreSettings(XmlDocument XmlDoc = null);

        void SaveSettings(XmlDocument XmlDoc = null);
    }
}
