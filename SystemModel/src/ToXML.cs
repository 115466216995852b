using System.Xml;

namespace SystemModel.DisposeModel
{
    /// <summary>
    /// Builds reply documents and reads request documents for the service.
    /// </summary>
    public class ToXML
    {
        private XmlDocument objXml;

        /// <summary>The nodes found by the last GetNodes call.</summary>
        public XmlNodeList objNodes;

        /// <summary>Starts an empty document.</summary>
        public void CreatXml()
        {
            objXml = new XmlDocument();
            objXml.AppendChild(objXml.CreateXmlDeclaration("1.0", "utf-8", null));
        }

        /// <summary>Loads the document from XML text.</summary>
        public void CreatXml(string xml)
        {
            objXml = new XmlDocument();
            objXml.LoadXml(xml);
        }

        public XmlElement CreateNode(string name)
        {
            return objXml.CreateElement(name);
        }

        public XmlElement CreateNode(string name, string value)
        {
            XmlElement element = objXml.CreateElement(name);
            if (value != null)
            {
                element.InnerText = value;
            }
            return element;
        }

        /// <summary>Appends the element under the first element named parentName, made the document element if absent.</summary>
        public void SetNodeValue(string parentName, XmlElement element)
        {
            XmlNode parent = objXml.DocumentElement == null ? null
                : objXml.DocumentElement.Name == parentName ? objXml.DocumentElement
                : objXml.DocumentElement.SelectSingleNode("//" + parentName);
            if (parent == null)
            {
                parent = objXml.AppendChild(objXml.CreateElement(parentName));
            }
            parent.AppendChild(element);
        }

        /// <summary>The inner text at the path, null where the path is absent.</summary>
        public string GetFirstValue(string path)
        {
            XmlNode node = objXml.SelectSingleNode(path);
            return node == null ? null : node.InnerText;
        }

        public XmlNodeList GetNodes(string path)
        {
            objNodes = objXml.SelectNodes(path);
            return objNodes;
        }

        public string GetXmlString()
        {
            return objXml.OuterXml;
        }
    }
}
