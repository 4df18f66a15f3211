// Stand-in for the host's device interface enumerations (DeviceInterfacesEnums).
namespace torneTec.Common.InterfaceDefinitions.DeviceInterfacesEnums
{
    /// <summary>The membership of a device in project and experiment, and its role in a group.</summary>
    public enum DeviceMembershipValue
    {
        /// <summary>Not a member.</summary>
        None = 0,
        /// <summary>Not a member (same as None).</summary>
        NotMember = None,
        /// <summary>Member of the project.</summary>
        dmvMemberProject = 1,
        /// <summary>Member of the experiment.</summary>
        dmvMemberExperiment = 2,
        /// <summary>Member of the experiment (same as dmvMemberExperiment).</summary>
        Member = dmvMemberExperiment,
        /// <summary>Member of project and experiment.</summary>
        dmvMemberBoth = 3,
        /// <summary>Member of project and experiment, and the platform is loaded.</summary>
        dmvMemberBothAndPlatformLoaded = 7,
        /// <summary>The device comes from the model only.</summary>
        DeviceInModel = 16,
        /// <summary>The device is contained in the experiment file.</summary>
        DeviceContainedInExperiment = 32,
        /// <summary>The device was loaded from the experiment file.</summary>
        DeviceLoadedFromExperiment = 64,
        /// <summary>The device is the master of its group.</summary>
        DEVICE_MASTER = 256,
    }

    /// <summary>The kind of a synchronization group.</summary>
    public enum SyncGroupType
    {
    }

    /// <summary>How the members of a synchronization group are synchronized.</summary>
    public enum SyncMode
    {
    }

    /// <summary>The device types of the host; a device type is the number of the platform type the device becomes.</summary>
    public enum DeviceTypes
    {
        /// <summary>A desk device.</summary>
        dsDeviceDS = 1,
        /// <summary>A DS1104 board: a rapid prototyping unit.</summary>
        dsDeviceDS1104 = 5,
        /// <summary>A DS1401 board: a rapid prototyping unit.</summary>
        dsDeviceDS1401 = 5,
    }

    /// <summary>The indices of the device states.</summary>
    public enum DeviceStateNameIndices
    {
        /// <summary>The communication state.</summary>
        DeviceStateNameComm = 0,
        /// <summary>The activity state.</summary>
        DeviceStateNameActivity = 4,
    }

    /// <summary>The values of the communication state.</summary>
    public enum DeviceStateCommIndexNames
    {
        /// <summary>Online.</summary>
        DeviceStateCommOnline = 1,
        /// <summary>Online, standing by.</summary>
        DeviceStateCommOnlineStandby = 2,
        /// <summary>The connection was lost.</summary>
        DeviceStateCommLostConnection = 3,
        /// <summary>Communication error.</summary>
        DeviceStateCommError = 4,
    }
}
