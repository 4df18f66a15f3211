namespace torneTec.InterfaceDefinitions.CDNGPlatformManagement
{
    /// <summary>
    /// A platform that can be a member of a synchronization group.
    /// </summary>
    public interface IPlatformSyncGroupMember
    {
        /// <summary>Gets or sets whether the platform is the master of its group.</summary>
        bool SyncGroupMaster { get; set; }

        /// <summary>Gets or sets whether the platform is a group member.</summary>
        bool SyncGroupMember { get; set; }

        /// <summary>Gets or sets whether simulation time stamps are used.</summary>
        bool UseSimTimestamps { get; set; }

        /// <summary>Gets or sets whether time stamps are rounded.</summary>
        bool UseTimeStampRounding { get; set; }

        /// <summary>Gets the reference clock of the platform.</summary>
        object getReferenceClock();

        /// <summary>Makes the platform follow the given master reference clock.</summary>
        void enableMasterReferenceClock(object referenceClock);

        /// <summary>Stops following a master reference clock.</summary>
        void disableMasterReferenceClock();
    }

    /// <summary>
    /// Access to the application image of a platform.
    /// </summary>
    public interface IPlatformApplicationImageAccess
    {
        /// <summary>Gets the path of the active application, or empty when none is active.</summary>
        string GetActiveApplicationPath();
    }

    /// <summary>
    /// The properties of a virtual platform that the validation checks.
    /// </summary>
    public interface IVirtualValidationProperties
    {
        /// <summary>Gets or sets whether the model is executed in real time.</summary>
        bool ModelIsExecutedInRealTime { get; set; }

        /// <summary>Gets whether ModelIsExecutedInRealTime may be changed.</summary>
        bool ModelIsExecutedInRealTimeEditable { get; }
    }
}
