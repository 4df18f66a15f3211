using System;
using System.Xml;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo
{
    /// <summary>
    /// The creation part of a platform entry of the platform-types configuration.
    /// </summary>
    internal sealed class CreationInfo
    {
        private readonly XmlNode creationNode;

        /// <summary>
        /// Initializes a new instance on the CreationInfo element of a platform entry.
        /// </summary>
        public CreationInfo(XmlNode creationNode)
        {
            this.creationNode = creationNode;
        }

        /// <summary>Gets the program id of the platform class.</summary>
        public string GetProgId()
        {
            return GetInfo("ProgId");
        }

        /// <summary>Gets the name of the platform class.</summary>
        public string GetClassName()
        {
            return GetInfo("ClassName");
        }

        /// <summary>Gets the category path under which the platform is offered.</summary>
        public string GetCategoryPath()
        {
            return GetInfo("CategoryPath");
        }

        /// <summary>Gets the trimmed text of the named element, or an empty string.</summary>
        public string GetInfo(string info)
        {
            XmlNode node = ConfigurationReader.SearchXMLNode(info, creationNode);
            return node == null ? string.Empty : node.InnerText.Trim();
        }
    }

    /// <summary>
    /// Reads the platform-types configuration.
    /// </summary>
    internal sealed class ConfigurationReader
    {
        /// <summary>
        /// Finds the first element with the given name in the node and below it, depth first.
        /// </summary>
        public static XmlNode SearchXMLNode(string name, XmlNode node)
        {
            if (node == null)
            {
                return null;
            }
            if (node.NodeType == XmlNodeType.Element && node.Name == name)
            {
                return node;
            }
            foreach (XmlNode child in node.ChildNodes)
            {
                XmlNode found = SearchXMLNode(name, child);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
