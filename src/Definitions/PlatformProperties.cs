using System;
using System.Collections.Generic;
using torneTec.Common.Serialization;

namespace torneTec.InterfaceDefinitions.PlatformManagement
{
    /// <summary>
    /// The writable base of a platform object: names, type and creation from the configuration.
    /// </summary>
    public interface IPlatformObjectBase
    {
        /// <summary>Gets or sets the registered name; empty while the platform is unregistered.</summary>
        string PoName { get; set; }

        /// <summary>Gets or sets the displayed name.</summary>
        string PoDisplayName { get; set; }

        /// <summary>Gets the type of the platform.</summary>
        PfmPlatformType ProvidedPlatformType { get; }

        /// <summary>Creates the platform from its configuration (an XmlNode or null); false when it fails.</summary>
        bool Create(IFeatureManager featureManager, object configuration);
    }

    /// <summary>
    /// The properties of a platform, read and written by key.
    /// </summary>
    public interface IPlatformProperties
    {
        /// <summary>Reads the property; false (and null) when the platform does not have it.</summary>
        bool GetProperty(PlatformProperty property, out object value);

        /// <summary>Writes the property; false when the platform does not accept it.</summary>
        bool SetProperty(PlatformProperty property, object value);
    }

    /// <summary>
    /// The keys of the platform properties.
    /// </summary>
    public enum PlatformProperty
    {
        /// <summary>The description of the platform (a string).</summary>
        PoDescription = 1,
        /// <summary>The project/experiment membership (a DeviceMembershipValue).</summary>
        Membership = 2,
        /// <summary>The device membership (same as Membership).</summary>
        DeviceMembership = Membership,
        /// <summary>The project/experiment membership (same as Membership).</summary>
        PlatformProjectExperimentMembership = Membership,
        /// <summary>Where the device of the experiment comes from (a DeviceMembershipValue).</summary>
        DeviceInExperiment = 3,
        /// <summary>Whether the platform is a member of a module platform (a bool).</summary>
        ModulePlatformMember = 4,
        /// <summary>Whether the board is the default board (a bool).</summary>
        IsDefaultBoard = 5,
        /// <summary>The kind of hardware the platform is assigned to (an int, a DeviceAssignHWType).</summary>
        AssignInfoType = 6,
        /// <summary>The own routing id (a string).</summary>
        RoutingSelfId = 7,
        /// <summary>The own routing alias (a string).</summary>
        RoutingSelfAlias = 8,
        /// <summary>The flags set when the platform entered the JLog2 global state (a PlatformStateFlags).</summary>
        PPJLog2GlobalStateEntered = 9,
    }

    /// <summary>
    /// Flags a platform sets about its state handling.
    /// </summary>
    [Flags]
    public enum PlatformStateFlags
    {
        /// <summary>No flag.</summary>
        PSFNone = 0,
        /// <summary>The global state control of the platform is disabled (the LPP has been loaded).</summary>
        PSFDisableGlobalStateCtrlLPP = 1,
    }

    /// <summary>
    /// Writes and reads the configuration of a platform.
    /// </summary>
    public interface IPlatformSerialization
    {
        /// <summary>Writes the configuration into the stream; false when it fails.</summary>
        bool Serialize(IDSSerialize stream, object context = null);

        /// <summary>Reads the configuration from the stream; false when it fails.</summary>
        bool Deserialize(IDSSerialize stream);
    }

    /// <summary>
    /// The platform system of the host (a service).
    /// </summary>
    [System.Runtime.InteropServices.Guid("6E1B2C9A-4D37-4F0B-A8C5-93E2D17F4B60")]
    public interface IPlatformSystemProvider
    {
        /// <summary>Opens the dialog that adds several platforms at once.</summary>
        void OpenAddMultiplePlatformsDialog();
    }

    /// <summary>
    /// The node tree of a platform.
    /// </summary>
    public interface IPlatformTree
    {
        /// <summary>Gets the forest of the tree's nodes.</summary>
        object Forest { get; }
    }

    /// <summary>
    /// A platform that can verify itself.
    /// </summary>
    public interface IPlatformVerification
    {
        /// <summary>Verifies the platform (and starts its plug polling).</summary>
        void Verify();
    }

    /// <summary>
    /// A platform that prepares calibration and measurement.
    /// </summary>
    public interface IPrepareCalibrationMeasurement
    {
        /// <summary>Hands the variable description to the platform.</summary>
        void InsertVariableDescription(object variableDescription);

        /// <summary>Prepares the platform for calibration and measurement.</summary>
        void PreparePlatform();
    }

    /// <summary>
    /// The properties inheritance extension of a platform.
    /// </summary>
    public interface IPropertiesInheritance
    {
    }

    /// <summary>
    /// A provider of context menu items.
    /// </summary>
    public interface IProvideMenu
    {
        /// <summary>Occurs when the menu items are required.</summary>
        event EventHandler<MenuRequiredEventArgs> MenuItemsRequired;
    }

    /// <summary>
    /// The model of the select-hex-file wizard page.
    /// </summary>
    public interface ISelectHexFileModel
    {
        /// <summary>Gets or sets the function that gives the preselected hex file for a variable description name.</summary>
        Func<string, string> PreSelectedHexFileGetter { get; set; }

        /// <summary>Gets or sets the function that tells whether a hex file (first) is valid for a platform (second).</summary>
        Func<string, string, bool> HexFileValidationFunctor { get; set; }

        /// <summary>Gets or sets the selected hex file.</summary>
        string SelectedHexFile { get; set; }
    }

    /// <summary>
    /// The property object of the select-hex-file wizard page.
    /// </summary>
    public interface ISelectHexFilePropertyObject
    {
        /// <summary>Gets the model of the page (an ISelectHexFileModel).</summary>
        object Model { get; }
    }

    /// <summary>
    /// The data acquisition features a platform supports.
    /// </summary>
    public interface ISupportedDAQFeatures
    {
        /// <summary>Gets whether the platform supports reading the simulation time.</summary>
        bool SupportsGetSimTime { get; }
    }

    /// <summary>
    /// A platform that can run in the "measurement only" mode.
    /// </summary>
    public interface ISupportMeasurementOnly
    {
        /// <summary>Gets or sets whether the "measurement only" mode is enabled.</summary>
        bool MeasurementOnlyModeEnabled { get; set; }
    }

    /// <summary>
    /// The property grid of the host.
    /// </summary>
    public interface IXGridProvider
    {
        /// <summary>Shows the object in the grid under the type name.</summary>
        void SetSelectedObject(object selectedObject, string typeName);
    }

    /// <summary>
    /// The first entry of a global action notification.
    /// </summary>
    public enum NotifyCommand
    {
        /// <summary>Sent before the action.</summary>
        Control = 1,
        /// <summary>Sent after the hardware has changed.</summary>
        Hardware = 2,
    }

    /// <summary>
    /// The monitoring state area of a device.
    /// </summary>
    public enum PfmAreaMonitoring
    {
        /// <summary>The monitoring state.</summary>
        Monitoring = 16,
    }

    /// <summary>
    /// The recorder state area of a device.
    /// </summary>
    public enum PfmAreaRecorder
    {
        /// <summary>The recorder state.</summary>
        Recording = 17,
    }

    /// <summary>
    /// The states of a device recorder; the values are flags.
    /// </summary>
    [Flags]
    public enum PfmRecorderState
    {
        /// <summary>Not recording.</summary>
        PfmRecIdle = 0,
        /// <summary>Ready to record.</summary>
        PfmRecReady = 1,
        /// <summary>Recording.</summary>
        PfmRecRecording = 2,
        /// <summary>The recorder buffer overflowed.</summary>
        PfmRecOverflow = 4,
    }

    /// <summary>
    /// The connection state of a platform.
    /// </summary>
    public enum PfmConnectionState
    {
        /// <summary>Disconnected.</summary>
        Disconnected = 0,
        /// <summary>Connected.</summary>
        Connected = 1,
    }

    /// <summary>
    /// The plug health state of a platform.
    /// </summary>
    public enum PfmPlugState
    {
        /// <summary>Not known.</summary>
        PlugHealthStateUnknown = 0,
        /// <summary>Plugged.</summary>
        PlugHealthStatePlugged = 1,
        /// <summary>Unplugged.</summary>
        PlugHealthStateUnplugged = 2,
        /// <summary>The plug polling is not running.</summary>
        PlugHealthStatePollingDisabled = 3,
    }

    /// <summary>
    /// The attributes the devices are listed by.
    /// </summary>
    public enum PlatformAttribute
    {
        /// <summary>The device must be initialized for the online calibration.</summary>
        RequiresInitializeForOnlineCalibration = 12,
    }

    /// <summary>
    /// The kinds of memory images of a platform.
    /// </summary>
    public enum PlatformMemoryClassification
    {
        /// <summary>The reference page.</summary>
        PfmMemReference = 0,
        /// <summary>The working page.</summary>
        PfmMemWorking = 1,
    }

    /// <summary>
    /// The ids of the platform commands of the navigator menus.
    /// </summary>
    public enum PlatformMenuCommands
    {
        /// <summary>Adds a platform to the experiment.</summary>
        IDT_PLATFORM_CONNECT_TO_EXPERIMENT = 41020,
        /// <summary>Configures the platform.</summary>
        IDT_PLATFORM_CONFIGURE = 41024,
        /// <summary>Disconnects the platform.</summary>
        IDT_PLATFORM_DISCONNECT = 41025,
        /// <summary>Connects the platform.</summary>
        IDT_PLATFORM_CONNECT = 41050,
        /// <summary>Enables the platform.</summary>
        IDT_PLATFORM_ENABLE = 41075,
        /// <summary>Disables the platform.</summary>
        IDT_PLATFORM_DISABLE = 41076,
        /// <summary>Adds a sync group.</summary>
        IDT_PLATFORM_ADD_SYNCGROUP = 41077,
        /// <summary>Configures the sync group.</summary>
        IDT_PLATFORM_CONFIGURE_SYNCGROUP = 41078,
        /// <summary>Deletes the sync group.</summary>
        IDT_PLATFORM_DELETE_SYNCGROUP = 41079,
        /// <summary>Renames the sync group.</summary>
        IDT_PLATFORM_RENAME_SYNCGROUP = 41080,
        /// <summary>Renames the platform.</summary>
        IDT_PLATFORM_RENAME = 41081,
        /// <summary>Refreshes the interface connections.</summary>
        IDT_PLATFORM_FORCE_REFRESH = 41090,
        /// <summary>Adds several platforms at once.</summary>
        IDT_PLATFORM_MULTIPLE_CONNECTION = 41092,
    }

    /// <summary>
    /// Arguments of the selection of a platform, with the type of the selected node.
    /// </summary>
    public class PlatformSelectedEventArgs : SelectedPlatformChangedEventArgs
    {
        /// <summary>Initializes the arguments.</summary>
        public PlatformSelectedEventArgs(string platformName, SelectionChangedOriginator originator)
            : base(platformName, originator)
        {
        }
    }

    /// <summary>
    /// The clients that show the global progress bar.
    /// </summary>
    public enum ProgressBarClientIdentifiers
    {
        /// <summary>No client.</summary>
        None = 0,
        /// <summary>The start of the measurement.</summary>
        StartMeasurement = 1,
        /// <summary>The stop of the measurement.</summary>
        StopMeasurement = 2,
        /// <summary>The start of the online calibration.</summary>
        StartOnlineCalibration = 3,
    }

    /// <summary>
    /// Names the wizard pages a platform factory class supports.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public sealed class WizardPagesAttribute : Attribute
    {
        /// <summary>Initializes the attribute with the supported pages.</summary>
        public WizardPagesAttribute(SupportedPages supportedPages)
        {
            SupportedPages = supportedPages;
        }

        /// <summary>Gets the supported pages.</summary>
        public SupportedPages SupportedPages { get; }
    }

    /// <summary>
    /// The ninth version of the project and experiment support of the host.
    /// </summary>
    public interface IProjectExperimentHelper9 : IProjectExperimentHelper5
    {
        /// <summary>Gets the navigator item of the hardware configurations folder, or null.</summary>
        object GetHardwareConfigurationsFolderItem();

        /// <summary>Sets whether the navigator item can be removed.</summary>
        void SetNavigatorItemNoRemove(object navigatorItem, bool noRemove);
    }
}

namespace torneTec.InterfaceDefinitions.PlatformManagement.Internal
{
    /// <summary>
    /// The internal access to the platform objects of the platform object manager.
    /// </summary>
    public interface IPlatformObjectAccessInternal
    {
        /// <summary>Gets or sets the predicate that tells whether a platform can be assigned; null for none.</summary>
        Predicate<IPlatformObject> IsAssignablePlatform { get; set; }

        /// <summary>Gets the platform objects of the filter (an automation collection).</summary>
        object GetPlatformObjects(torneTec.PlatformManagement.Automation.PlatformFilter filter);

        /// <summary>Adds a platform object the manager has lost; false when it cannot be added.</summary>
        bool AddForgottenPlatformObject(IPlatformObject platform);

        /// <summary>Removes the named platform object if it is obsolete; true when removed.</summary>
        bool RemoveIfObsolete(string platformName);

        /// <summary>Removes every obsolete platform object.</summary>
        void RemoveObsoletePlatformObjects();

        /// <summary>Removes every disconnected platform object.</summary>
        void RemoveDisconnectedPlatforms();
    }

    /// <summary>
    /// The platform object manager of the host.
    /// </summary>
    public interface IPlatformObjectManager
    {
        /// <summary>Destroys the named platform; true on success.</summary>
        bool DestroyPlatform(string platformName);
    }

    /// <summary>
    /// Refreshes the interface connections of the platforms.
    /// </summary>
    public interface IRefreshInterfaceConnectionProvider
    {
        /// <summary>Refreshes the connections of the platforms; null refreshes all.</summary>
        void RefreshInterfaceConnections(IEnumerable<IPlatformObject> platforms);

        /// <summary>Occurs when the interface connections have been refreshed.</summary>
        event EventHandler<RefreshInterfaceConnectionEventArgs> InterfaceConnectionsRefreshed;
    }
}
