namespace torneTec.PlatformObjects.Common
{
    /// <summary>
    /// Manages the simulation time groups (sync groups) that platforms are members of.
    /// </summary>
    public interface ISimulationTimeGroupProvider
    {
        /// <summary>Adds the platform to the sync group (given by display name or GUID).</summary>
        void AddPlatformObjectToSyncGroup(string platformName, string syncGroupName);

        /// <summary>Removes the platform from the sync group (given by display name or GUID).</summary>
        void RemovePlatformObjectFromSyncGroup(string platformName, string syncGroupName);

        /// <summary>Gets the name (GUID) of the sync group that holds the platform, null if there is none.</summary>
        void GetSyncGroupByContainingPlatform(string platformName, out string syncGroupName);
    }
}
