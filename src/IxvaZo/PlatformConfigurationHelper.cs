/*
 * Static helpers that move the platform's settings to and from the "configuration" stream of a
 * DSXmlSerializeWrapper. Saving opens the stream for writing, enters the PlatformManagement
 * section and lets the platform write itself if it implements IPlatformSerialization. Resetting
 * reads back from the PlatformManagement/DeviceFactory/Device path the same way. OpenDeviceSection
 * and CloseDeviceSection split that read path into two calls so a caller can read in between them.
 */
using torneTec.PlatformManagement.Foundation;
using torneTec.Common.Serialization;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.Internal;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo {
  public static class PlatformConfigurationHelper {
    /// <summary>
    /// Opens the stream for reading and descends the three-level device path; the result is true
    /// only when that path was entered, and false for a null serializer.
    /// </summary>
    public static bool OpenDeviceSection(DSXmlSerializeWrapper serializer) {
      if (null == serializer) {
        return false;
      }

      serializer.OpenStream(StreamMode.Read, "configuration");

      return serializer.OpenSection("PlatformManagement/DeviceFactory/Device");
    }

    /// <summary>
    /// Undoes OpenDeviceSection: one CloseSection per segment of the device path, then the stream;
    /// a null serializer is ignored.
    /// </summary>
    public static void CloseDeviceSection(DSXmlSerializeWrapper serializer) {
      if (null != serializer) {
        serializer.CloseSection();
        serializer.CloseSection();
        serializer.CloseSection();
        serializer.CloseStream();
      }
    }

    public static void SavePlatformConfiguration(DSXmlSerializeWrapper serializer, IPlatformObject platform) {
      if (null != platform && null != serializer) {
        serializer.OpenStream(StreamMode.Write, "configuration");
        try {
          string platName = "PlatformManagement";
          // This OpenSection overload takes the name by reference and reports success with 0; the
          // name it leaves must then equal PlatformManagement exactly (false keeps the comparison
          // case-sensitive) before the platform writes.
          if (0 == serializer.OpenSection(ref platName)) {
            if (0 == string.Compare(platName, "PlatformManagement", false)) {
              IPlatformSerialization serialize = platform as IPlatformSerialization;
              if (null != serialize) {
                serialize.Serialize(serializer);
              }
            }
            // Closed whenever the section was opened; the finally block closes just the stream.
            serializer.CloseSection();
          }
        } finally {
          serializer.CloseStream();
        }
      }
    }

    public static void ResetPlatformConfiguration(DSXmlSerializeWrapper serializer, IPlatformObject platform) {
      if (null != platform && null != serializer) {
        serializer.OpenStream(StreamMode.Read, "configuration");
        try {
          if (serializer.OpenSection("PlatformManagement/DeviceFactory/Device")) {
            // After the path opens, the current section must be named exactly Device, compared
            // case-sensitively, before the platform reads its settings.
            if (0 == string.Compare(serializer.SectionName, "Device", false)) {
              IPlatformSerialization serialize = platform as IPlatformSerialization;
              if (null != serialize) {
                serialize.Deserialize(serializer);
              }
            }
            // The three sections of the device path are closed before the stream.
            serializer.CloseSection();
            serializer.CloseSection();
            serializer.CloseSection();
          }
        } finally {
          serializer.CloseStream();
        }
      }
    }
  }
}
