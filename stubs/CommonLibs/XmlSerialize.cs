// Stand-in for the host's serialization streams: nested named sections holding key/value data,
// kept as XML in a store shared by stream name; the XML serializer also reads and writes the
// stream as a file when its name is a file path.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using torneTec.Common.Serialization;

namespace torneTec.Common.Serialization
{
    /// <summary>A serialization stream over an XML element tree.</summary>
    public class XMLSerializeClass : IDSSerializeExt
    {
        private static readonly Dictionary<string, XElement> Store = new Dictionary<string, XElement>();
        private readonly Dictionary<XElement, int> subsectionPositions = new Dictionary<XElement, int>();
        private XElement current;
        private string streamName;
        private bool writing;

        /// <inheritdoc/>
        public string SectionName => current?.Parent == null ? string.Empty : (string)current.Attribute("Name") ?? string.Empty;

        /// <summary>Opens the stream: reading loads the stored or the file's content, writing starts an empty one.</summary>
        public int OpenStream(StreamMode mode, string name)
        {
            streamName = name;
            writing = (mode & (StreamMode.Write | StreamMode.WriteDynamic | StreamMode.WriteStaticOnClose)) != 0;
            subsectionPositions.Clear();
            if (writing)
            {
                current = new XElement("Stream");
                return 0;
            }
            lock (Store)
            {
                if (Store.TryGetValue(name, out XElement stored))
                {
                    current = new XElement(stored);
                    return 0;
                }
            }
            if (File.Exists(name))
            {
                current = XElement.Load(name);
                return 0;
            }
            current = null;
            return 1;
        }

        /// <summary>Closes the stream; a written stream is stored under its name and saved when the name is a file path.</summary>
        public int CloseStream()
        {
            if (current == null)
            {
                return 1;
            }
            XElement root = current.AncestorsAndSelf().Last();
            if (writing)
            {
                lock (Store)
                {
                    Store[streamName] = new XElement(root);
                }
                if (Path.IsPathRooted(streamName) || Path.GetExtension(streamName).Length > 0)
                {
                    root.Save(streamName);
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

        /// <summary>Opens the named section; a null or empty name opens the first one. Writing creates a missing section.</summary>
        public int OpenSection(ref string sectionName)
        {
            if (current == null)
            {
                return 1;
            }
            string name = sectionName;
            XElement section = current.Elements("Section").FirstOrDefault(e => string.IsNullOrEmpty(name) || (string)e.Attribute("Name") == name);
            if (section == null)
            {
                if (!writing || string.IsNullOrEmpty(name))
                {
                    return 1;
                }
                section = new XElement("Section", new XAttribute("Name", name));
                current.Add(section);
            }
            sectionName = (string)section.Attribute("Name");
            current = section;
            return 0;
        }

        /// <inheritdoc/>
        public int NewSection(string sectionName)
        {
            if (current == null)
            {
                return 1;
            }
            var section = new XElement("Section", new XAttribute("Name", sectionName));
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
            XElement section = current.Elements("Section").Skip(position).FirstOrDefault();
            if (section == null)
            {
                return 1;
            }
            subsectionPositions[current] = position + 1;
            sectionName = (string)section.Attribute("Name");
            return 0;
        }

        /// <summary>Reads the value of the key as text; non-zero when the key is missing.</summary>
        public int ReadData(ref string key, out object value)
        {
            string name = key;
            XElement data = current?.Elements("Data").FirstOrDefault(e => (string)e.Attribute("Key") == name);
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
            current.Elements("Data").Where(e => (string)e.Attribute("Key") == key).Remove();
            current.Add(new XElement("Data", new XAttribute("Key", key), Convert.ToString(value, CultureInfo.InvariantCulture)));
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
