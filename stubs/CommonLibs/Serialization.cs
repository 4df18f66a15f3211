// Stand-in for the host's serialization library: the stream interfaces of the experiment files.
using System;

namespace torneTec.Common.Serialization
{
    /// <summary>How a stream or section is opened.</summary>
    [Flags]
    public enum StreamMode
    {
        /// <summary>Reading.</summary>
        Read = 1,
        /// <summary>Writing.</summary>
        Write = 2,
        /// <summary>Writing the dynamic part.</summary>
        WriteDynamic = 4,
        /// <summary>Writing the static part when the stream is closed.</summary>
        WriteStaticOnClose = 8,
        /// <summary>Reading (other spelling).</summary>
        Reading = Read,
        /// <summary>Writing (other spelling).</summary>
        Writing = Write,
        /// <summary>Creating a new stream to write.</summary>
        Create = Write,
        /// <summary>Reading the dynamic part.</summary>
        ReadDynamic = Read,
    }

    /// <summary>A serialization stream of nested sections holding key/value data; results are 0 on success.</summary>
    public interface IDSSerialize
    {
        /// <summary>Gets the name of the current section, or an empty string.</summary>
        string SectionName { get; }

        /// <summary>Opens the named section below the current one.</summary>
        int OpenSection(ref string sectionName);

        /// <summary>Closes the current section.</summary>
        int CloseSection();

        /// <summary>Creates and opens a new section below the current one.</summary>
        int NewSection(string sectionName);

        /// <summary>Moves to the next subsection and returns its name.</summary>
        int GetSubsection(ref string sectionName);

        /// <summary>Reads the value of the key in the current section.</summary>
        int ReadData(ref string key, out object value);

        /// <summary>Writes the value of the key in the current section.</summary>
        int WriteData(string key, object value);

        /// <summary>Closes the stream.</summary>
        void Close();
    }

    /// <summary>A serialization stream that can be opened on a named store.</summary>
    public interface IDSSerializeExt : IDSSerialize
    {
        /// <summary>Opens the stream on the named store.</summary>
        int OpenStream(StreamMode mode, string name);

        /// <summary>Closes the stream.</summary>
        int CloseStream();
    }
}
