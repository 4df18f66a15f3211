// Stand-in for the host's measurement data management interfaces (CmnDSMDMInterfacesLib).
namespace torneTec.CmnDSMDMInterfacesLib
{
    /// <summary>The kinds of bookmarks the platform management writes.</summary>
    public enum DSTBookmarkType
    {
        /// <summary>A platform was plugged.</summary>
        PlatformPluggedBookmark,
        /// <summary>A platform was unplugged.</summary>
        PlatformUnpluggedBookmark,
    }

    /// <summary>Writes bookmarks into the running measurement (service id).</summary>
    [System.Runtime.InteropServices.Guid("5E7A2C94-0B3D-4F61-8A2E-C9D41B7F0362")]
    public interface IDSMeasurementBookmarkManager
    {
        /// <summary>Sets a bookmark with caption, description and kind at a time stamp.</summary>
        void SetBookmark(string caption, string description, int kind, object timestamp);
    }
}
