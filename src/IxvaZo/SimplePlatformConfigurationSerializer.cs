using System;
using torneTec.Common.Serialization;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.Internal;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo
{
    /// <summary>
    /// Keeps a snapshot of one platform's configuration in an XML stream named "configuration":
    /// Serialize writes the platform below the PlatformManagement section, Deserialize restores the
    /// platform from it, and OpenDeviceSection opens the device part
    /// (PlatformManagement/DeviceFactory/Device) for a seeker, which Close closes again.
    /// </summary>
    public sealed class SimplePlatformConfigurationSerializer : IDisposable
    {
        private const string StreamName = "configuration";
        private const string RootSectionName = "PlatformManagement";
        private const string DeviceSectionPath = "PlatformManagement/DeviceFactory/Device";

        private DSXmlSerializeWrapper serializer = new DSXmlSerializeWrapper();
        private bool deviceSectionOpen;

        /// <summary>Gets the stream that holds the snapshot; positioned on the device section after OpenDeviceSection.</summary>
        public DSXmlSerializeWrapper Stream
        {
            get { return serializer; }
        }

        /// <summary>Writes the platform's configuration into the snapshot; platforms without serialization leave it empty.</summary>
        public void Serialize(IPlatformObject platform)
        {
            CheckNotDisposed();
            if (platform == null)
            {
                return;
            }
            serializer.OpenStream(StreamMode.Write, StreamName);
            try
            {
                string sectionName = RootSectionName;
                // This overload reports success as 0 and may rewrite the name.
                if (0 == serializer.OpenSection(ref sectionName))
                {
                    if (string.Equals(sectionName, RootSectionName, StringComparison.Ordinal))
                    {
                        IPlatformSerialization serialization = platform as IPlatformSerialization;
                        if (serialization != null)
                        {
                            serialization.Serialize(serializer);
                        }
                    }
                    serializer.CloseSection();
                }
            }
            finally
            {
                serializer.CloseStream();
            }
        }

        /// <summary>Restores the platform's configuration from the snapshot when it holds a device section.</summary>
        public void Deserialize(IPlatformObject platform)
        {
            CheckNotDisposed();
            if (platform == null)
            {
                return;
            }
            serializer.OpenStream(StreamMode.Read, StreamName);
            try
            {
                if (OpenSectionPath(DeviceSectionPath)
                    && string.Equals(serializer.SectionName, "Device", StringComparison.Ordinal))
                {
                    IPlatformSerialization serialization = platform as IPlatformSerialization;
                    if (serialization != null)
                    {
                        serialization.Deserialize(serializer);
                    }
                }
            }
            finally
            {
                serializer.CloseStream();
            }
        }

        /// <summary>
        /// Opens the snapshot in the mode and moves to its device section; false (and the stream
        /// closed again) when the snapshot has no device section.
        /// </summary>
        public bool OpenDeviceSection(StreamMode mode)
        {
            CheckNotDisposed();
            Close();
            serializer.OpenStream(mode, StreamName);
            deviceSectionOpen = OpenSectionPath(DeviceSectionPath);
            if (!deviceSectionOpen)
            {
                serializer.CloseStream();
            }
            return deviceSectionOpen;
        }

        /// <summary>Opens the sections of the path one below the other; false when one is missing.</summary>
        private bool OpenSectionPath(string path)
        {
            foreach (string part in path.Split('/'))
            {
                string name = part;
                if (serializer.OpenSection(ref name) != 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>Closes the device section and the stream opened by OpenDeviceSection; does nothing otherwise.</summary>
        public void Close()
        {
            if (!deviceSectionOpen || serializer == null)
            {
                return;
            }
            deviceSectionOpen = false;
            // The device path has three levels.
            serializer.CloseSection();
            serializer.CloseSection();
            serializer.CloseSection();
            serializer.CloseStream();
        }

        /// <summary>Closes what is open and drops the snapshot.</summary>
        public void Dispose()
        {
            Close();
            (serializer as IDisposable)?.Dispose();
            serializer = null;
        }

        private void CheckNotDisposed()
        {
            if (serializer == null)
            {
                throw new ObjectDisposedException(nameof(SimplePlatformConfigurationSerializer));
            }
        }
    }
}
