using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace torneTec.InterfaceDefinitions.PlatformManagement
{
    /// <summary>
    /// The check states of a menu command that OnUpdateCommandUi reports.
    /// </summary>
    public enum eMenuCheckState
    {
        /// <summary>The command is not checked.</summary>
        CDS_ITEM_UNCHECKED = 0,
        /// <summary>The command is checked.</summary>
        CDS_ITEM_CHECKED = 1,
        /// <summary>The command is partly checked.</summary>
        CDS_ITEM_INDETERMINATE = 2,
    }

    /// <summary>
    /// The extensions a platform can be asked for through IExtensionInformation.
    /// </summary>
    public enum ExtensionInformation
    {
        /// <summary>The extension through which a platform inherits properties.</summary>
        PropertiesInheritanceExtension,
    }

    /// <summary>
    /// A platform that hands out its extensions.
    /// </summary>
    public interface IExtensionInformation
    {
        /// <summary>Gets the extension, or null when the platform does not have it.</summary>
        object GetInformation(ExtensionInformation information);
    }

    /// <summary>
    /// The platform states the global state provider notifies (payload slot 1 of a global action).
    /// </summary>
    public enum GlobalStateProviderStates
    {
        /// <summary>A platform has been added.</summary>
        PlatformAdded,
        /// <summary>A platform has been removed.</summary>
        PlatformRemoved,
    }

    /// <summary>
    /// The formats of hex files a platform loads into its memory images.
    /// </summary>
    public enum HexFileFormats
    {
        /// <summary>Intel hex.</summary>
        IntelHex,
        /// <summary>Motorola S-records.</summary>
        MotorolaS,
    }

    /// <summary>
    /// The model of the add-platform wizard page.
    /// </summary>
    public interface IAddPlatformModel
    {
        /// <summary>Gets the platform chosen on the page, or null.</summary>
        IPlatformObject SelectedPlatform { get; }
    }

    /// <summary>
    /// The property object of the add-platform wizard page.
    /// </summary>
    public interface IAddPlatformPropertyObject
    {
        /// <summary>Gets or sets whether the property page is shown.</summary>
        bool ShowPropertyPage { get; set; }

        /// <summary>Gets the id of the platform the page shows.</summary>
        string PlatformId { get; }
    }

    /// <summary>
    /// A controller of the platform management controls.
    /// </summary>
    public interface IControllerBase
    {
        /// <summary>Gets the model the controller works on.</summary>
        object Model { get; }

        /// <summary>Gets or sets the feature manager the controller uses.</summary>
        IFeatureManager FeatureManager { get; set; }

        /// <summary>Initializes the controller once its feature manager is set.</summary>
        void Initialize();
    }

    /// <summary>
    /// A control of the platform management (a wizard page) with its model.
    /// </summary>
    public interface IPlatformManagementControl
    {
        /// <summary>Gets the model of the control.</summary>
        object Model { get; }
    }

    /// <summary>Handles a life-cycle event of a platform management control.</summary>
    public delegate void PlatformManagementControlEventHandler(object sender);

    /// <summary>
    /// The life-cycle events of a platform management control.
    /// </summary>
    public interface IPlatformManagementControlEvents
    {
        /// <summary>Occurs when the control is initialized.</summary>
        event PlatformManagementControlEventHandler ControlInitialize;

        /// <summary>Occurs when the user applies the control.</summary>
        event PlatformManagementControlEventHandler ControlApply;

        /// <summary>Occurs when the user cancels the control.</summary>
        event PlatformManagementControlEventHandler ControlCancel;

        /// <summary>Occurs when the control is cleaned up.</summary>
        event PlatformManagementControlEventHandler ControlCleanUp;
    }

    /// <summary>
    /// A platform whose assignment is validated by a token.
    /// </summary>
    public interface IAssignedPlatformValidateTokenProvider
    {
    }

    /// <summary>
    /// A platform whose configuration is validated against the connected device.
    /// </summary>
    public interface IDSConfigCompatibleForValidation
    {
    }

    /// <summary>
    /// A navigator item that takes the provider of its automation objects.
    /// </summary>
    public interface IAutomationObjectProviderAccess
    {
        /// <summary>Gets or sets the provider of the automation objects of the item.</summary>
        torneTec.Common.Automation.Implementation.IAutomationObjectProviderWithContext AutomationObjectProvider { get; set; }
    }

    /// <summary>
    /// The online calibration events of a platform.
    /// </summary>
    public interface ICalibrationEvents
    {
        /// <summary>Occurs when online calibration has started.</summary>
        event EventHandler<EventArgs> PlatformOnlineCalibrationStarted;

        /// <summary>Occurs when online calibration is starting.</summary>
        event EventHandler<EventArgs> PlatformOnlineCalibrationStarting;

        /// <summary>Occurs when online calibration failed to start.</summary>
        event EventHandler<EventArgs> PlatformOnlineCalibrationStartingFailed;

        /// <summary>Occurs when online calibration has stopped.</summary>
        event EventHandler<EventArgs> PlatformOnlineCalibrationStopped;
    }

    /// <summary>
    /// The connection events of a platform.
    /// </summary>
    public interface IConnectionEvents
    {
        /// <summary>Occurs when the platform has connected.</summary>
        event EventHandler PlatformConnected;

        /// <summary>Occurs when the platform has disconnected.</summary>
        event EventHandler PlatformDisconnected;

        /// <summary>Occurs when the platform's hardware is plugged.</summary>
        event EventHandler PlatformPlugged;

        /// <summary>Occurs when the platform's hardware is unplugged.</summary>
        event EventHandler PlatformUnplugged;
    }

    /// <summary>
    /// A context menu provider that also takes global menu entries.
    /// </summary>
    public interface IContextMenuProvider2
    {
        /// <summary>Adds the entries of the menu document to every menu; the callback handles them.</summary>
        void AddGlobalMenuEntries(XmlDocument menu, IContextMenuCallback callback);
    }

    /// <summary>
    /// A platform that can be enabled and disabled.
    /// </summary>
    public interface IEnablePlatformProperty
    {
        /// <summary>Gets or sets whether the platform is enabled.</summary>
        bool EnablePlatform { get; set; }

        /// <summary>Gets whether the enabled state can be changed.</summary>
        bool EnablePlatformEditable { get; }

        /// <summary>Occurs when the enabled state has changed.</summary>
        event EventHandler<EnablePlatformEventArgs> EnablePlatformChanged;

        /// <summary>Occurs when the editability of the enabled state has changed.</summary>
        event EventHandler<EnablePlatformEventArgs> EnablePlatformEditableChanged;
    }

    /// <summary>
    /// The measurement events of a platform.
    /// </summary>
    public interface IMeasurementEvents
    {
        /// <summary>Occurs when the measurement has started.</summary>
        event EventHandler PlatformMeasurementStarted;

        /// <summary>Occurs when the measurement is starting.</summary>
        event EventHandler PlatformMeasurementStarting;

        /// <summary>Occurs when the measurement failed to start.</summary>
        event EventHandler PlatformMeasurementStartingFailed;

        /// <summary>Occurs when the measurement has stopped.</summary>
        event EventHandler PlatformMeasurementStopped;

        /// <summary>Occurs when measurement data has been lost.</summary>
        event EventHandler PlatformMeasurementDataLost;

        /// <summary>Occurs when a loss of measurement data has been detected.</summary>
        event MeasurementEventHandler PlatformMeasurementDataLossDetected;
    }

    /// <summary>
    /// The measurement of a platform.
    /// </summary>
    public interface IPlatformMeasurement
    {
        /// <summary>Synchronizes the platform with the other measuring platforms.</summary>
        void Synchronize();

        /// <summary>Prepares the measurement of the raster.</summary>
        void PreStartMeasurement(string rasterName);

        /// <summary>Starts the measurement of the raster.</summary>
        void StartMeasurement(string rasterName);

        /// <summary>Completes the start of the measurement of the raster at the start time.</summary>
        void PostStartMeasurement(object startTime, string rasterName);

        /// <summary>Stops the measurement of the raster.</summary>
        void StopMeasurement(string rasterName);

        /// <summary>Fetches the measured data.</summary>
        void FetchData();

        /// <summary>Gets the state of the measurement.</summary>
        torneTec.PlatformManagement.Automation.MeasurementState GetMeasurementState();
    }

    /// <summary>
    /// A node of the hardware tree a context menu is requested for.
    /// </summary>
    public interface IHardwareNode
    {
        /// <summary>Gets the hardware type of the node, e.g. ProcessorBoard.</summary>
        string HardwareType { get; }
    }

    /// <summary>
    /// The context menu of an experiment node.
    /// </summary>
    public interface IExperimentNodeContextMenu
    {
        /// <summary>Gets the top-level entries in menu order.</summary>
        IEnumerable<IExperimentNodeContextMenuItem> MenuItems { get; }
    }
}

namespace torneTec.InterfaceDefinitions.PlatformManagement
{
    // IPlatformTree is looked up among the namespaces the files that use IPlatformNodes see.
    using torneTec.Common.Foundation.BasicDataStructureInterfaces;
    using torneTec.Common.Foundation.Misc;
    using torneTec.InterfaceDefinitions.PlatformManagement.Internal;
    using torneTec.PlatformManagement.Foundation;
    using torneTec.PlatformManagement.Foundation.Utils;

    /// <summary>
    /// A platform that shows its nodes in a platform tree.
    /// </summary>
    public interface IPlatformNodes
    {
        /// <summary>Gets the tree of the platform's nodes, or null.</summary>
        IPlatformTree PlatformTree { get; }
    }
}

namespace torneTec.InterfaceDefinitions.PlatformManagement.Internal
{
    using torneTec.InterfaceDefinitions.PlatformManagement.Assignment;

    /// <summary>
    /// Which children of a platform group are returned.
    /// </summary>
    public enum ChildrenSelection
    {
        /// <summary>All children.</summary>
        All,
        /// <summary>The active children only.</summary>
        Active,
    }

    /// <summary>
    /// The internal part of the add-platform wizard page model: the add-platform provider hands
    /// in how the page gets its data.
    /// </summary>
    public interface IAddPlatformModel2Internal : IAddPlatformModel
    {
        /// <summary>Sets the getter of the preselected platform type.</summary>
        Func<int> PreSelectedPlatformGetter { set; }

        /// <summary>Sets the getter of the supported platforms for a purpose: entries {type, name, description}.</summary>
        Func<int, ICollection> SupportedPlatformsGetter { set; }

        /// <summary>Sets the getter of the unassigned platforms for a purpose and platform type.</summary>
        Func<int, PfmPlatformType, ICollection<IPlatformObject>> UnassignedPlatformsGetter { set; }

        /// <summary>Gets or sets the purpose the wizard is shown for.</summary>
        int Purpose { get; set; }
    }

    /// <summary>Handles the addition or removal of a member of a platform group.</summary>
    public delegate void PlatformGroupChildEventHandler(IPlatformObject sender, IPlatformObject child);

    /// <summary>
    /// The member events of a platform group.
    /// </summary>
    public interface IPlatformGroupEvents
    {
        /// <summary>Occurs when a member has been added.</summary>
        event PlatformGroupChildEventHandler ChildAdded;

        /// <summary>Occurs when a member has been removed.</summary>
        event PlatformGroupChildEventHandler ChildRemoved;
    }

    /// <summary>
    /// The internal part of the host's coordinator: the plug-in passes its platform events on.
    /// </summary>
    public interface IPlatformManagementCoordinatorInternal
    {
        /// <summary>Raises the coordinator's platform-added event.</summary>
        void RaisePlatformAddedEvent(object sender, EventArgs e);

        /// <summary>Raises the coordinator's platform-removing event.</summary>
        void RaisePlatformRemovingEvent(object sender, EventArgs e);

        /// <summary>Raises the coordinator's platform-removed event.</summary>
        void RaisePlatformRemovedEvent(object sender, EventArgs e);

        /// <summary>Raises the coordinator's platform-connected event.</summary>
        void RaisePlatformConnectedEvent(object sender, EventArgs e);

        /// <summary>Raises the coordinator's platform-disconnected event.</summary>
        void RaisePlatformDisconnectedEvent(object sender, EventArgs e);
    }

    /// <summary>
    /// The registration information of the real platforms the host knows.
    /// </summary>
    public interface IPlatformRegisterInfoServer
    {
        /// <summary>Gets the registered platforms.</summary>
        IEnumerable<IPlatformRegisterInfo> RegisteredPlatforms { get; }

        /// <summary>Gets the hardware used recently.</summary>
        IPlatformRegisterInfoList RecentHardware { get; }

        /// <summary>Tells whether the information is registered.</summary>
        bool ContainsRegisterInfo(IPlatformRegisterInfo registerInfo);

        /// <summary>Registers the information.</summary>
        void AddRegisterInfo(IPlatformRegisterInfo registerInfo);

        /// <summary>Registers the informations; notify tells whether the registration is announced.</summary>
        void AddRegisterInfo(IEnumerable<IPlatformRegisterInfo> registerInfos, bool notify);

        /// <summary>Removes the informations; notify tells whether the removal is announced.</summary>
        void RemoveRegisterInfo(IEnumerable<IPlatformRegisterInfo> registerInfos, bool notify);
    }

    /// <summary>
    /// A list of registration informations.
    /// </summary>
    public interface IPlatformRegisterInfoList
    {
        /// <summary>Gets the items the filter accepts (null: all); sorted orders them by name.</summary>
        IEnumerable<IPlatformRegisterInfo> GetItems(Func<IPlatformRegisterInfo, bool> filter, bool sorted);
    }

    /// <summary>
    /// Creates assignment informations.
    /// </summary>
    public interface IAssignmentManager
    {
        /// <summary>Reads the assignment information of a platform of the type from the stream.</summary>
        IAssignmentInfo CreateAssignmentInfoFromSource(PfmPlatformType platformType, torneTec.Common.Serialization.IDSSerializeExt source);
    }
}
