/*
 * Serializable container that pairs two version strings with a list of VALVARIAPropertyData. It
 * can be created empty and filled property by property, or filled all at once through the
 * three-argument constructor.
 */
using BelneLia.TorroRex.UI.Infrastructure.Authentication;
using BelneLia.TorroRex.Utility;
using System;
using System.Collections.Generic;

namespace BelneLia.TorroRex.BasicScreens
{
    [Serializable]
    public class VALVARIAPropertyXmlFileSupport
    {
        public string AssemblyVersion { get; set; }
        public string AssemblyixreRioVersion { get; set; }
        public List<VALVARIAPropertyData> PropDataList { get; set; }
        public VALVARIAPropertyXmlFileSupport() { }
        /// <summary>
        /// aspenVersion is stored in AssemblyixreRioVersion, and the list is kept as passed.
        /// </summary>
        public VALVARIAPropertyXmlFileSupport(string aslVersion, string aspenVersion, List<VALVARIAPropertyData> _PropDataList)
        {
            this.AssemblyVersion = aslVersion;
            this.AssemblyixreRioVersion = aspenVersion;
            this.PropDataList = _PropDataList;
        }
    }
}
