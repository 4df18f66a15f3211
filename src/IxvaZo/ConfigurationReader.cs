using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using torneTec.InterfaceDefinitions.PlatformManagement;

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
        /// <summary>The logical name of the embedded platform-types configuration.</summary>
        private const string ResourceName = "PlatformTypes.xml";

        private readonly Dictionary<int, LocalPlatformInfo> supportedPlatforms = new Dictionary<int, LocalPlatformInfo>();
        private readonly Dictionary<int, LocalPlatformInfo> discontinuedPlatforms = new Dictionary<int, LocalPlatformInfo>();

        /// <summary>
        /// Reads the embedded platform-types configuration and keeps the platforms that belong to
        /// one of the given product contexts; a platform that names no product context belongs to
        /// all of them.
        /// </summary>
        public ConfigurationReader(string[] productContext)
        {
            XmlDocument document = new XmlDocument();
            using (Stream stream = typeof(ConfigurationReader).Assembly.GetManifestResourceStream(ResourceName))
            {
                if (stream == null)
                {
                    throw new InvalidOperationException("The platform-types configuration '" + ResourceName + "' is not embedded.");
                }
                document.Load(stream);
            }

            XmlElement root = document.DocumentElement;
            XmlNode configuration = root == null ? null : root["Configuration"];
            ReadPlatforms(root == null ? null : root["SupportedPlatforms"], configuration, productContext, supportedPlatforms);
            ReadPlatforms(root == null ? null : root["DiscontinuedPlatforms"], configuration, productContext, discontinuedPlatforms);
        }

        /// <summary>
        /// Gets the platforms that can be created, keyed by the platform type as int, with a
        /// LocalPlatformInfo as value.
        /// </summary>
        public IDictionary SupportedPlatforms
        {
            get { return supportedPlatforms; }
        }

        /// <summary>
        /// Gets the platforms that are no longer offered, keyed by the platform type as int, with a
        /// LocalPlatformInfo as value.
        /// </summary>
        public IDictionary DiscontinuedPlatforms
        {
            get { return discontinuedPlatforms; }
        }

        /// <summary>
        /// Gets the information of a supported platform type, or null when the type is not supported.
        /// </summary>
        public LocalPlatformInfo GetPlatformInfo(PfmPlatformType type)
        {
            LocalPlatformInfo info;
            return supportedPlatforms.TryGetValue((int)type, out info) ? info : null;
        }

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

        /// <summary>
        /// Adds every Platform element of the section that fits the product context to the
        /// dictionary; a platform type listed twice keeps its first entry.
        /// </summary>
        private static void ReadPlatforms(XmlNode section, XmlNode configuration, string[] productContext, Dictionary<int, LocalPlatformInfo> platforms)
        {
            if (section == null)
            {
                return;
            }
            foreach (XmlNode platformNode in section.ChildNodes)
            {
                if (platformNode.NodeType != XmlNodeType.Element || platformNode.Name != "Platform")
                {
                    continue;
                }
                XmlNode typeNode = platformNode["Type"];
                int type;
                if (typeNode == null || !int.TryParse(typeNode.InnerText.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out type))
                {
                    continue;
                }
                if (platforms.ContainsKey(type) || !BelongsToProductContext(platformNode, productContext))
                {
                    continue;
                }
                CreationInfo creationInfo = new CreationInfo(platformNode["CreationInfo"]);
                platforms.Add(type, new LocalPlatformInfo(creationInfo, platformNode, configuration));
            }
        }

        /// <summary>
        /// Tells whether the platform names one of the product contexts, or names none at all.
        /// </summary>
        private static bool BelongsToProductContext(XmlNode platformNode, string[] productContext)
        {
            bool namesAny = false;
            foreach (XmlNode child in platformNode.ChildNodes)
            {
                if (child.NodeType != XmlNodeType.Element || child.Name != "ProductContext")
                {
                    continue;
                }
                namesAny = true;
                string name = child.InnerText.Trim();
                if (productContext != null && productContext.Any(p => string.Equals(p, name, StringComparison.OrdinalIgnoreCase)))
                {
                    return true;
                }
            }
            return !namesAny;
        }
    }
}
