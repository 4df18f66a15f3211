// Stand-in for the host's device coordinator COM interface library (COORDINAOTRINTERFACESLib2).
using System;
using torneTec.Common.MessageHandler.MessageWrapper;

namespace torneTec.COORDINAOTRINTERFACESLib2
{
    /// <summary>The device coordinator (service id).</summary>
    [System.Runtime.InteropServices.Guid("3C2E5B51-7A0D-4F8E-9C61-2B7D4E0A9F13")]
    public interface _DeviceCoordinator
    {
    }

    /// <summary>The device coordinator, version 2.</summary>
    public interface _DeviceCoordinator2
    {
    }

    /// <summary>The device coordinator, version 3.</summary>
    public interface _DeviceCoordinator3
    {
    }

    /// <summary>The device coordinator, version 4.</summary>
    public interface _DeviceCoordinator4
    {
    }

    /// <summary>The device coordinator, version 5.</summary>
    public interface _DeviceCoordinator5
    {
    }

    /// <summary>The device coordinator, version 6.</summary>
    public interface _DeviceCoordinator6
    {
        /// <summary>Detects and connects the devices of the experiment.</summary>
        void DetectAndConnectDevicesExperiment();
    }

    /// <summary>The device coordinator, version 7.</summary>
    public interface _DeviceCoordinator7
    {
    }

    /// <summary>The sink through which devices report to the device coordinator.</summary>
    public interface IDeviceCoordinatorDataSink
    {
    }

    /// <summary>What a platform management notification is about.</summary>
    public enum PlatformManagementNotifyID
    {
        /// <summary>A platform is being added.</summary>
        eComponentStateAdding,
        /// <summary>A platform has been added.</summary>
        eComponentStateAdded,
        /// <summary>A platform is being removed.</summary>
        eComponentStateRemoving,
    }

    /// <summary>Extra information of a platform management notification.</summary>
    public enum PlatformManagementNotifyInfo
    {
        /// <summary>No extra information.</summary>
        ComponentStateNone,
    }

    /// <summary>Handles a platform management notification.</summary>
    public delegate void PlatformManagementNotifyEventHandler(PlatformManagementNotifyID notifyId, string platformName, int platformType, int info);

    /// <summary>The events the device coordinator sends about platforms.</summary>
    public interface IPlatformManagementDataSink
    {
        /// <summary>A platform is added or removed.</summary>
        void PlatformManagementNotify(PlatformManagementNotifyID notifyId, string platformName, int platformType, int info);
    }

    /// <summary>The coordinator object of the host that creates the variable object coordinator.</summary>
    public interface _CoordinatorIFClass
    {
        /// <summary>Creates the coordinator for the given host parameter.</summary>
        void Create(object parameter);

        /// <summary>Prepares the initialization.</summary>
        void PreInit();

        /// <summary>Initializes the coordinator.</summary>
        void Initialize();

        /// <summary>Connects to the other components of the host.</summary>
        void ConnectToOtherComponents();

        /// <summary>Removes the connections to the other components.</summary>
        void RemoveComponentConnections();

        /// <summary>Releases what the coordinator holds.</summary>
        void Cleanup();

        /// <summary>Destroys the coordinator.</summary>
        void Destroy();

        /// <summary>Gets the variable object coordinator.</summary>
        object GetVOCoordinator();

        /// <summary>Gets the modify handler.</summary>
        object GetModifyHandlerInterface();

        /// <summary>Gets the desk the coordinator belongs to.</summary>
        object GetDesk();
    }

    /// <summary>The coordinator object, version 2: the measurement timer.</summary>
    public interface _CoordinatorIFClass2
    {
        /// <summary>Starts the measurement timer.</summary>
        void StartTimer();

        /// <summary>Asks the coordinator to stop the measurement.</summary>
        void RequestStopMeasurement();
    }

    /// <summary>The modify handler of the coordinator (service id).</summary>
    [System.Runtime.InteropServices.Guid("9B04D6C2-1E3F-4A57-B8D0-6F2C9A13E7B4")]
    public interface _ModifyHandler
    {
    }

    /// <summary>The variable object coordinator (service id).</summary>
    [System.Runtime.InteropServices.Guid("D4A81F37-5C6B-4E29-A0F3-8B1C7E25D960")]
    public interface _VariableObjectCoordinator
    {
    }

    /// <summary>The variable object coordinator, version 2.</summary>
    public interface _VariableObjectCoordinator2 : _VariableObjectCoordinator
    {
        /// <summary>Gets the variable sets (a <see cref="_VariableSets"/>).</summary>
        object VariableSets { get; }

        /// <summary>Reads the values of the variable objects again.</summary>
        void RefreshVOValues();
    }

    /// <summary>The raster reference of the variable object coordinator.</summary>
    public interface IVariableObjectCoordinator
    {
        /// <summary>Builds the list of the measured devices.</summary>
        void BuildDeviceListOfMeasuredDevices();

        /// <summary>Sets the reference point of the rasters from a performance counter value.</summary>
        void SetReferencePointInRaster(long counterStart, long frequency);
    }

    /// <summary>The absolute raster reference of the variable object coordinator.</summary>
    public interface IVariableObjectCoordinator2
    {
        /// <summary>Sets the absolute reference point (seconds since 1970, UTC).</summary>
        void SetAbsoluteReferencePointInRaster(double seconds);
    }

    /// <summary>Plug state bookmarks of the variable object coordinator.</summary>
    public interface IVariableObjectCoordinator3
    {
        /// <summary>A platform was plugged.</summary>
        void PlatformWasPlugged(string platformName, string message);

        /// <summary>A platform was unplugged.</summary>
        void PlatformWasUnplugged(string platformName, string message);
    }

    /// <summary>Reference points of single platforms.</summary>
    public interface ILocalStateChange
    {
        /// <summary>Sets the reference point of the rasters of one platform.</summary>
        void SetLocalReferencePointInRaster(long counterStart, long frequency, string platformName);
    }

    /// <summary>The variable sets of the coordinator.</summary>
    public interface _VariableSets
    {
        /// <summary>Gets a variable set by index or by name.</summary>
        object this[object index] { get; }
    }

    /// <summary>A variable set.</summary>
    public interface _VariableSet
    {
        /// <summary>Gets the name of the device of the set.</summary>
        string DeviceName { get; }
    }

    /// <summary>A variable set, version 2.</summary>
    public interface _VariableSet2 : _VariableSet
    {
    }
}
