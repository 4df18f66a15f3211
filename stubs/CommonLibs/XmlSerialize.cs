// Stand-in for the host's serialization streams: nested named sections holding key/value data,
// kept as XML (a section is an element of its name, a value an element of its key holding the
// text) in a store shared by stream name; the XML serializer also reads and writes the stream as a
// file when its name is a file path.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using torneTec.Common.Serialization;

namespace torneTec.Common.Serialization
{
    /// <summary>A serialization stream over an XML element tree.</summary>
    public class XMLSerializeClass : IDSSerializeExt
    {
        private static readonly Dictionary<string, XElement> Store = new Dictionary<string, XElement>();
        private readonly Dictionary<XElement, int> subsectionPositions = new Dictionary<XElement, int>();
        private readonly Dictionary<XElement, int> openPositions = new Dictionary<XElement, int>();
        private XElement current;
        private string streamName;
        private bool writing;

        /// <inheritdoc/>
        public string SectionName => current?.Parent == null ? string.Empty : XmlConvert.DecodeName(current.Name.LocalName);

        // A name that is a path (rooted or with an extension) is a file; other names are kept in the store.
        private bool IsFile => Path.IsPathRooted(streamName) || Path.GetExtension(streamName).Length > 0;

        /// <summary>Opens the stream: reading loads the file's or the stored content, writing starts an empty one.</summary>
        public int OpenStream(StreamMode mode, string name)
        {
            streamName = name;
            writing = (mode & (StreamMode.Write | StreamMode.WriteDynamic | StreamMode.WriteStaticOnClose)) != 0;
            subsectionPositions.Clear();
            openPositions.Clear();
            if (writing)
            {
                current = new XElement("Stream");
                return 0;
            }
            if (IsFile)
            {
                current = File.Exists(name) ? XElement.Load(name) : null;
                return current == null ? 1 : 0;
            }
            lock (Store)
            {
                if (Store.TryGetValue(name, out XElement stored))
                {
                    current = new XElement(stored);
                    return 0;
                }
            }
            current = null;
            return 1;
        }

        /// <summary>Closes the stream; a written stream is saved to its file, or else stored under its name.</summary>
        public int CloseStream()
        {
            if (current == null)
            {
                return 1;
            }
            XElement root = current.AncestorsAndSelf().Last();
            if (writing && IsFile)
            {
                root.Save(streamName);
            }
            else if (writing)
            {
                lock (Store)
                {
                    Store[streamName] = new XElement(root);
                }
            }
            current = null;
            return 0;
        }

        /// <inheritdoc/>
        public void Close()
        {
            CloseStream();
        }

        /// <summary>Opens the named section; a null or empty name opens the next subsection not yet opened that way and gives its name. Writing creates a missing section.</summary>
        public int OpenSection(ref string sectionName)
        {
            if (current == null)
            {
                return 1;
            }
            XElement section;
            if (string.IsNullOrEmpty(sectionName))
            {
                openPositions.TryGetValue(current, out int position);
                section = current.Elements().Where(e => e.HasElements).Skip(position).FirstOrDefault();
                if (section == null)
                {
                    return 1;
                }
                openPositions[current] = position + 1;
            }
            else
            {
                section = current.Element(XmlConvert.EncodeLocalName(sectionName));
                if (section == null)
                {
                    if (!writing)
                    {
                        return 1;
                    }
                    section = new XElement(XmlConvert.EncodeLocalName(sectionName));
                    current.Add(section);
                }
            }
            current = section;
            sectionName = SectionName;
            openPositions.Remove(section);
            return 0;
        }

        /// <inheritdoc/>
        public int NewSection(string sectionName)
        {
            if (current == null)
            {
                return 1;
            }
            var section = new XElement(XmlConvert.EncodeLocalName(sectionName));
            current.Add(section);
            current = section;
            return 0;
        }

        /// <inheritdoc/>
        public int CloseSection()
        {
            if (current?.Parent == null)
            {
                return 1;
            }
            current = current.Parent;
            return 0;
        }

        /// <summary>Gives the name of the next subsection of the current section; non-zero after the last.</summary>
        public int GetSubsection(ref string sectionName)
        {
            if (current == null)
            {
                return 1;
            }
            subsectionPositions.TryGetValue(current, out int position);
            XElement section = current.Elements().Where(e => e.HasElements).Skip(position).FirstOrDefault();
            if (section == null)
            {
                return 1;
            }
            subsectionPositions[current] = position + 1;
            sectionName = XmlConvert.DecodeName(section.Name.LocalName);
            return 0;
        }

        /// <summary>Reads the value of the key as text; non-zero when the key is missing.</summary>
        public int ReadData(ref string key, out object value)
        {
            XElement data = current?.Elements(XmlConvert.EncodeLocalName(key)).FirstOrDefault(e => !e.HasElements);
            value = data?.Value;
            return data == null ? 1 : 0;
        }

        /// <summary>Writes the value of the key as text.</summary>
        public int WriteData(string key, object value)
        {
            if (current == null)
            {
                return 1;
            }
            current.Elements(XmlConvert.EncodeLocalName(key)).Where(e => !e.HasElements).Remove();
            current.Add(new XElement(XmlConvert.EncodeLocalName(key), Convert.ToString(value, CultureInfo.InvariantCulture)));
            return 0;
        }
    }

    /// <summary>The serialization stream the platforms write their configuration to.</summary>
    public class DSXmlSerializeWrapper : XMLSerializeClass
    {
    }
}

namespace DSSerializeLib3
{
    /// <summary>An in-memory serialization stream.</summary>
    public class MemSerializeClass : XMLSerializeClass
    {
    }
}
