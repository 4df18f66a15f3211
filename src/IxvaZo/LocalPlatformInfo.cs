/*
 * Holds a platform's creation info, its platform XML node and a configuration node. It answers
 * questions about the platform by looking up nodes by name under the platform node through
 * ConfigurationReader.SearchXMLNode. When a node is missing, the defaults are false for HasSeeker
 * and an empty string for GetInfo and GetLicense.
 */
using System;
using System.Xml;
using torneTec.InterfaceDefinitions.PlatformManagement;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo
{ 
    internal sealed class LocalPlatformInfo
    {
        private CreationInfo creationInfo;
        private XmlNode platformNode;
        private XmlNode configuration;

        // ========================
        // === public functions ===
        // ========================
        public LocalPlatformInfo(CreationInfo cInfo, XmlNode pfNode, XmlNode conf)
        {
            this.creationInfo = cInfo;
            this.platformNode = pfNode;
            this.configuration = conf;
        }

        // has Seeker
        public bool HasSeeker()
        {
            bool hasSeeker = false;
            XmlNode xmlTempNode = ConfigurationReader.SearchXMLNode("HasSeeker", this.platformNode);
            if (xmlTempNode != null)
            {
                // The node text must be an integer, and any non-zero value means true. Text that
                // is not a number makes int.Parse throw.
                hasSeeker = Convert.ToBoolean(int.Parse(xmlTempNode.InnerText));
            }
            return hasSeeker;
        }

        // get License
        public string GetLicense()
        {
            string license = string.Empty;
            XmlNode xmlTempNode = ConfigurationReader.SearchXMLNode("LicenseInfo", this.platformNode);

            // A license type is returned only when LicenseInfo exists and has child nodes and the
            // Licensed info reads exactly "1"; otherwise the result stays empty.
            if ((xmlTempNode != null)
                && (xmlTempNode.HasChildNodes)
                && (GetInfo("Licensed") == "1"))
            {
                license = GetInfo("LicenseType");
            }
            return license;
        }

        // get specified info
        public string GetInfo(string info)
        {
            string attribute = string.Empty;
            XmlNode xmlTempNode = ConfigurationReader.SearchXMLNode(info, platformNode);
            if (xmlTempNode != null)
            {
                // The text is trimmed, so a node that holds only whitespace gives an empty string,
                // just as an empty node does.
                attribute = string.IsNullOrEmpty(xmlTempNode.InnerText) ? string.Empty : xmlTempNode.InnerText.Trim();                       
            }
            return attribute;
        }
        
        // ==========================
        // === public properties  ===
        // ==========================
        public CreationInfo CreationInfo
        {
            get { return creationInfo; }
        }

        public XmlNode Configuration
        {
            get { return configuration; }
        }
    }
}
