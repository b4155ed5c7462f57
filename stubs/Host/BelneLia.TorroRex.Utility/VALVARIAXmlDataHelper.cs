// Stand-in for the host's XML helper: builds and reads small XML elements with System.Xml.
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Makes and reads XML elements of one document.
    /// </summary>
    public class VALVARIAXmlDataHelper
    {
        private readonly XmlDocument _document = new XmlDocument();

        /// <summary>
        /// A new element of the helper's document.
        /// </summary>
        public XmlElement CreateElement(string name)
        {
            return _document.CreateElement(name);
        }

        /// <summary>
        /// The root element of the XML text, or null when the text is not XML.
        /// </summary>
        public XmlElement ParseElement(string xml)
        {
            if (string.IsNullOrEmpty(xml))
            {
                return null;
            }
            try
            {
                XmlDocument document = new XmlDocument();
                document.LoadXml(xml);
                return document.DocumentElement;
            }
            catch (XmlException)
            {
                return null;
            }
        }

        /// <summary>
        /// The attribute's value, or an empty string when the element has none.
        /// </summary>
        public string GetAttributesValue(XmlElement element, string name)
        {
            return element == null ? string.Empty : element.GetAttribute(name);
        }

        /// <summary>
        /// The attribute's value of a node, or an empty string when it is no element or has none.
        /// </summary>
        public string GetAttributesValue(XmlNode node, string name)
        {
            return GetAttributesValue(node as XmlElement, name);
        }

        /// <summary>
        /// The element's child nodes of that name.
        /// </summary>
        public List<XmlNode> GetSubNodesByName(XmlNode node, string name)
        {
            List<XmlNode> result = new List<XmlNode>();
            if (node == null)
            {
                return result;
            }
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.Name == name)
                {
                    result.Add(child);
                }
            }
            return result;
        }

        /// <summary>
        /// The element as indented XML text.
        /// </summary>
        public string ExportFormatXmlString(XmlNode node)
        {
            StringBuilder builder = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true };
            using (XmlWriter writer = XmlWriter.Create(builder, settings))
            {
                node.WriteTo(writer);
            }
            return builder.ToString();
        }
    }
}
