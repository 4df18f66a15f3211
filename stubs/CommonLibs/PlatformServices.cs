// Stand-in for the host's platform services: the platform name provider and its events.
namespace torneTec.Common.PlatformServices
{
    /// <summary>Called when a platform has been renamed.</summary>
    public delegate void PlatformRenameHandler(string experimentName, string oldDisplayName, string newDisplayName);

    /// <summary>Provides the names of the platforms.</summary>
    [System.Runtime.InteropServices.Guid("0E6B7C1D-2A93-4F58-8C4E-9D1A7B3F6E25")]
    public interface IPlatformNameProvider
    {
        /// <summary>Gets the display name of the platform with the id.</summary>
        string GetPlatformDisplayName(string platformId);

        /// <summary>Gets the display names of the platforms, without the multiprocessor parents but with their members.</summary>
        System.Collections.IList PlatformDisplayNamesExceptParents { get; }
    }

    /// <summary>The events of the platform name provider.</summary>
    public interface IPlatformNameProviderEvents
    {
        /// <summary>Raised when a platform has been renamed.</summary>
        event PlatformRenameHandler PlatformRenamed;
    }
}
