// Stand-in for the host's device interop libraries: device states and attributes, navigator
// notifications, the raster and variable description capabilities of platforms.
// AddPlatformProvider.WizardAndRemoval.cs names the enumeration library by its interop name
// (DeviceInterfacesEnums.DeviceMembershipValue); the alias lets that name reach the same types.
global using DeviceInterfacesEnums = torneTec.Common.InterfaceDefinitions.DeviceInterfacesEnums;

namespace torneTec.Common.InterfaceDefinitions.DeviceInterfacesEnums
{
    /// <summary>The values of the activity state (DeviceStateNameIndices.DeviceStateNameActivity).</summary>
    public enum DeviceStateActivityIndexNames
    {
        /// <summary>The device is disabled.</summary>
        DeviceStateActivityDisabled = 0,
        /// <summary>The device is enabled.</summary>
        DeviceStateActivityEnabled = 1,
    }

    /// <summary>The activation states a platform is given while its assignment is checked.</summary>
    public enum DeviceActivationStateValues
    {
        /// <summary>The platform is deactivated.</summary>
        DEVICESTATE_DEACTIVATED = 0,
        /// <summary>The platform is activated.</summary>
        DEVICESTATE_ACTIVATED = 1,
        /// <summary>The platform is in the experiment: check its assignment and keep it.</summary>
        DEVICESTATE_CHECK_ASSIGN_INFO = 2,
        /// <summary>The platform is not in the experiment: check its assignment and release it.</summary>
        DEVICESTATE_REMOVE_CHECK_ASSIGN_INFO = 3,
    }

    /// <summary>The kind of hardware a platform is assigned to (platform property AssignInfoType).</summary>
    public enum DeviceAssignHWType
    {
        /// <summary>No assignment.</summary>
        PlatformAssignHWType_None = 0,
        /// <summary>Real hardware.</summary>
        PlatformAssignHWType_Real = 1,
        /// <summary>Virtual hardware (VEOS, VRI).</summary>
        PlatformAssignHWType_VirtualE1 = 2,
        /// <summary>Real and virtual hardware.</summary>
        PlatformAssignHWType_All = PlatformAssignHWType_Real | PlatformAssignHWType_VirtualE1,
    }
}

namespace torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib
{
    /// <summary>The simulation states of a device.</summary>
    public enum DEVICESTATE_SIMSTATE : uint
    {
        /// <summary>No simulation.</summary>
        SS_NO_SIMULATION = 0,
        /// <summary>The simulation is being initialized.</summary>
        SS_INIT_SIMULATION = 1,
        /// <summary>A simulation runs.</summary>
        SS_SIMULATION = 2,
        /// <summary>The simulation is stopped.</summary>
        SS_STOP_SIMULATION = 3,
    }

    /// <summary>The simulation sub-states of a device.</summary>
    public enum DEVICESTATE_SIMSUBSTATE : uint
    {
        /// <summary>No simulation.</summary>
        SS_NO_SIMULATION = 0,
        /// <summary>A simulation runs.</summary>
        SS_SIMULATION = 1,
        /// <summary>A simulation runs on the device (POD).</summary>
        SS_SIMULATION_POD = 2,
    }

    /// <summary>State types a device can be asked for.</summary>
    public enum DevicesState
    {
        /// <summary>The state of the types and parameters.</summary>
        E_STATE_TYPES_AND_PARAM_IN = 0,
    }

    /// <summary>Standard device attributes (the attribute codes of GetDeviceListByAttribute).</summary>
    public enum StdDeviceAttributes
    {
        /// <summary>The device can be synchronized (the online devices).</summary>
        E_STD_ATTRIBUTE_SYNCHRONIZABLE = 1,
    }

    /// <summary>Constants of the device interfaces.</summary>
    public static class DeviceInterfaceConstants
    {
        /// <summary>Further state indices of IDeviceState.GetState.</summary>
        public enum DeviceState
        {
            /// <summary>The features of the device (1280 marks port-based measurement).</summary>
            DEVICE_FEATURE = 8,
        }
    }
}

namespace torneTec.ControlDesk.Devices
{
    /// <summary>Device constants of the host.</summary>
    public static class Device
    {
        /// <summary>The attribute codes of the device coordinator's device lists (GetDeviceListByAttribute).</summary>
        public static class DevAttrib
        {
            /// <summary>All devices.</summary>
            public const int DA_ALL = 0;
            /// <summary>Online devices.</summary>
            public const int DA_ONLINE = 1;
            /// <summary>Devices in standby.</summary>
            public const int DA_STANDBY = 2;
            /// <summary>Devices with an error.</summary>
            public const int DA_ERROR = 3;
            /// <summary>Devices with a HEX file.</summary>
            public const int DA_HAS_HEX_FILE = 4;
            /// <summary>Devices with a MAP file.</summary>
            public const int DA_HAS_MAP_FILE = 5;
            /// <summary>Online devices that are not supervised.</summary>
            public const int DA_ONLINE_NOT_SUPERVISED = 6;
            /// <summary>Online devices in standby.</summary>
            public const int DA_ONLINE_STANDBY = 7;
            /// <summary>Online devices with an error.</summary>
            public const int DA_ONLINE_ERROR = 8;
            /// <summary>Offline devices with a HEX file.</summary>
            public const int DA_OFFLINE_HAS_HEX_FILE = 9;
            /// <summary>Offline devices with a MAP file.</summary>
            public const int DA_OFFLINE_HAS_MAP_FILE = 10;
            /// <summary>Online, enabled devices that are not supervised.</summary>
            public const int DA_ONLINE_ENABLED_NOT_SUPERVISED = 11;
            /// <summary>Online, enabled devices.</summary>
            public const int DA_ONLINE_ENABLED = 12;
            /// <summary>The devices that take part in a global online calibration (the online, enabled ones).</summary>
            public const int DA_ONLINE_CALIBRATION = DA_ONLINE_ENABLED;
            /// <summary>The devices that take part in a local online calibration (the online, enabled ones).</summary>
            public const int DA_LOCAL_ONLINE_CALIBRATION = DA_ONLINE_ENABLED;
        }
    }
}

namespace torneTec.ControlDesk.Devices.Notifiers
{
    /// <summary>The notification ids the host sends to the devices (GlobalNotification state info).</summary>
    public enum NFCNotification
    {
        /// <summary>The active work page has changed.</summary>
        NFCNFiWorkpageChanged = 1,
        /// <summary>A layout has been opened.</summary>
        NFCNFiLayoutOpened = 2,
        /// <summary>A layout has been closed.</summary>
        NFCNFiLayoutClosed = 3,
    }
}

namespace torneTec.ControlDesk.Devices.Raster
{
    using torneTec.ControlDesk.VariablesManagementInterfaces.Model;
    using torneTec.ControlDeskSequenceController.Interfaces.Context;

    /// <summary>A platform that creates the raster services of its variable descriptions.</summary>
    public interface IRasterServiceProvider
    {
        /// <summary>Creates the raster service of the description and stores it in the context.</summary>
        void CreateRasterService(IVDVariableDescription variableDescription, ICSCContextCreateRasterService context);

        /// <summary>Drops the raster service of the description.</summary>
        void RemoveRasterService(IVDVariableDescription variableDescription);
    }

    /// <summary>A platform that can switch the transport layer of its rasters.</summary>
    public interface ISupportTransportLayerSwitch
    {
        /// <summary>Switches to the transport layer the context names.</summary>
        void SwitchTransportLayer(ICSCContextChangeTransportLayer context);
    }
}

namespace torneTec.ControlDesk.Devices.VariableDescription
{
    using torneTec.ControlDeskSequenceController.Interfaces.Context;

    /// <summary>A platform that cleans up when one of its variable descriptions is deleted.</summary>
    public interface ISupportingCleanUpOnDeleteVariableDescription
    {
        /// <summary>Cleans up after the deletion the context describes.</summary>
        void CleanUpOnDeleteVariableDescription(ICSCContextDeleteVariableDescription context);
    }
}
