using torneTec.InterfaceDefinitions.PlatformManagement;

namespace torneTec.InterfaceDefinitions.CDNGPlatformManagement
{
    /// <summary>
    /// Renames platforms.
    /// </summary>
    public interface IRenamePlatformProvider
    {
        /// <summary>Gets the default display name of the platform.</summary>
        string GetDefaultDisplayName(IPlatformObject platform);
    }

    /// <summary>
    /// Knows the discontinued platforms.
    /// </summary>
    public interface IDiscontinuedPlatformProvider
    {
        /// <summary>Tells whether the platform type is discontinued.</summary>
        bool IsPlatformDiscontinued(PfmPlatformType type);

        /// <summary>Tells whether the platform with the given id was found discontinued.</summary>
        bool IsPlatformDiscontinued(string platformId);

        /// <summary>Records the platform with the given id as discontinued.</summary>
        void AddDiscontinuedPlatform(string platformId);
    }

    /// <summary>
    /// Gives the start times of calibration and measurement; 0 when not started.
    /// </summary>
    [System.Runtime.InteropServices.Guid("3B0C6E1A-7F52-4C2B-9E41-8D6A2F0B7C13")]
    public interface IDeviceCoordinatorStartTimeAccess
    {
        /// <summary>Gets the calibration start time.</summary>
        long CalibrationStartTime { get; }

        /// <summary>Gets the measurement start time.</summary>
        long MeasurementStartTime { get; }
    }
}
