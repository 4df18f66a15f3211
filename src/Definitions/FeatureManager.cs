using System;

namespace torneTec.InterfaceDefinitions.PlatformManagement
{
    /// <summary>
    /// The feature manager through which the providers find each other and the host.
    /// </summary>
    public interface IFeatureManager
    {
        /// <summary>Gets the feature registered under the given name, or null.</summary>
        object GetFeature(string featureName);

        /// <summary>Gets the host's platform object access.</summary>
        object GetPlatformObjectAccess();

        /// <summary>Gets the coordinator of the host.</summary>
        IPlatformManagementCoordinator Coordinator { get; }

        /// <summary>Asks the host to refresh the named part of its user interface.</summary>
        void UpdateGUI(FeatureManagerUpdate update, EventArgs args);

        /// <summary>Shows the help topic with the given id.</summary>
        void DisplayHelpMessage(string helpFile, uint helpId, IntPtr parentHandle);

        /// <summary>Gets the experiment name of the selected platform, or null.</summary>
        string SelectedPlatform { get; }

        /// <summary>Gets the supported platforms: by PfmPlatformType, the string array {licence, name, description, factory class}.</summary>
        System.Collections.IDictionary SupportedPlatforms { get; }
    }

    /// <summary>
    /// The parts of the host user interface UpdateGUI refreshes.
    /// </summary>
    public enum FeatureManagerUpdate
    {
        /// <summary>The feature manager's properties.</summary>
        FeatureManagerProperties,
        /// <summary>No particular part: everything that may have changed.</summary>
        NotSpecified,
        /// <summary>The platforms.</summary>
        Platforms,
    }

    /// <summary>
    /// The host's coordinator.
    /// </summary>
    public interface IPlatformManagementCoordinator
    {
        /// <summary>Gets the product context names of the running product.</summary>
        string[] GetProductContext();

        /// <summary>Gets the platform object manager.</summary>
        object PlatformObjectManager { get; }

        /// <summary>Gets the command manager.</summary>
        object CommandManager { get; }

        /// <summary>Gets the licence manager.</summary>
        ILicenseManager LicenseManager { get; }
    }

    /// <summary>
    /// The host's licence manager.
    /// </summary>
    public interface ILicenseManager
    {
        /// <summary>Tells whether a valid licence of the name is present.</summary>
        bool HasValidLicense(string license);
    }

    /// <summary>
    /// Access to the device coordinator.
    /// </summary>
    public interface ICoordinatorAccess
    {
    }

    /// <summary>
    /// Arguments of the component state events.
    /// </summary>
    public class ComponentStateEventArgs : EventArgs
    {
        /// <summary>The parameters the host hands in (OnConnect: the host object first), or null.</summary>
        public object[] m_Parameters;

        /// <summary>Initializes arguments without parameters.</summary>
        public ComponentStateEventArgs()
        {
        }

        /// <summary>Initializes arguments with the host's parameters.</summary>
        public ComponentStateEventArgs(params object[] parameters)
        {
            m_Parameters = parameters;
        }
    }

    /// <summary>
    /// The component state events the host raises in order at start and at shutdown.
    /// </summary>
    public interface IComponentStateEvents
    {
        /// <summary>Raised first at start.</summary>
        event EventHandler<ComponentStateEventArgs> OnConnect;

        /// <summary>Raised after OnConnect.</summary>
        event EventHandler<ComponentStateEventArgs> OnConnectToOtherComponents;

        /// <summary>Raised when the start has completed.</summary>
        event EventHandler<ComponentStateEventArgs> OnStartupCompleted;

        /// <summary>Raised first at shutdown.</summary>
        event EventHandler<ComponentStateEventArgs> OnStartShutDown;

        /// <summary>Raised after OnStartShutDown.</summary>
        event EventHandler<ComponentStateEventArgs> OnRemoveComponentConnections;

        /// <summary>Raised last at shutdown.</summary>
        event EventHandler<ComponentStateEventArgs> OnDisconnect;

        /// <summary>Raised when the components insert their user interface elements.</summary>
        event EventHandler<ComponentStateEventArgs> OnInsertGUIElements;

        /// <summary>Raised when the components remove their user interface elements.</summary>
        event EventHandler<ComponentStateEventArgs> OnRemoveGUIElements;
    }

    /// <summary>
    /// Platform object events of the platform management.
    /// </summary>
    public interface IPlaformManagementEvents
    {
        /// <summary>Raised when a platform object is created.</summary>
        event EventHandler<PlatformObjectEventArgs> OnNewPlatformObject;

        /// <summary>Raised when a platform object is removed.</summary>
        event EventHandler<PlatformObjectEventArgs> OnRemovePlatformObject;

        /// <summary>Raised when a platform object is created, so that its licence can be checked.</summary>
        event EventHandler<PlatformObjectEventArgs> OnCheckPlatformLicense;

        /// <summary>Raised when a real platform is registered.</summary>
        event EventHandler<PlatformObjectEventArgs> OnRegisterPlatform;

        /// <summary>Raised before a platform is removed; a subscriber may refuse the removal.</summary>
        event EventHandler<RemovingPlatformEventArgs> OnRemovingPlatform;
    }

    /// <summary>
    /// Events of single platform objects.
    /// </summary>
    public interface IPlatformObjectEvents
    {
        /// <summary>Raised when a platform becomes dirty.</summary>
        event EventHandler<PlatformDirtyEventArgs> OnPlatformDirty;
    }

    /// <summary>
    /// Arguments of OnPlatformDirty.
    /// </summary>
    public class PlatformDirtyEventArgs : EventArgs
    {
        /// <summary>Gets or sets the dirty platform.</summary>
        public IPlatformObject PlatformObject { get; set; }
    }

    /// <summary>
    /// Arguments of the platform object events.
    /// </summary>
    public class PlatformObjectEventArgs : EventArgs
    {
        /// <summary>Why the event is raised.</summary>
        public enum EventReason
        {
            /// <summary>Added.</summary>
            Added,
            /// <summary>Added to the experiment.</summary>
            AddedToExperiment,
            /// <summary>Added directly.</summary>
            DirectAddition,
            /// <summary>Removed.</summary>
            Removed,
            /// <summary>Removed from the experiment.</summary>
            RemovedFromExperiment,
            /// <summary>Removed directly.</summary>
            DirectRemoval,
            /// <summary>A platform was added (other name of Added).</summary>
            PlatformAdded = Added,
            /// <summary>A platform was removed from the experiment (other name of RemovedFromExperiment).</summary>
            PlatformRemoved = RemovedFromExperiment,
            /// <summary>A platform group was added.</summary>
            PlatformGroupAdded,
            /// <summary>A platform group was removed.</summary>
            PlatformGroupRemoved,
            /// <summary>A platform is about to be removed.</summary>
            RemovingPlatform,
            /// <summary>A platform object is about to be removed from the platform management.</summary>
            RemovingPlatformObject,
        }

        /// <summary>Initializes a new instance.</summary>
        public PlatformObjectEventArgs(IPlatformObject platformObject, EventReason reason)
        {
            PlatformObject = platformObject;
            Reason = reason;
            PlatformType = platformObject != null ? platformObject.ProvidedPlatformType : PfmPlatformType.Unknown;
        }

        /// <summary>Initializes a new instance for a platform of the given type.</summary>
        public PlatformObjectEventArgs(PfmPlatformType platformType, IPlatformObject platformObject)
        {
            PlatformType = platformType;
            PlatformObject = platformObject;
        }

        /// <summary>Gets the platform object.</summary>
        public IPlatformObject PlatformObject { get; }

        /// <summary>Gets or sets the reason.</summary>
        public EventReason Reason { get; set; }

        /// <summary>Gets the type of the platform.</summary>
        public PfmPlatformType PlatformType { get; }

        /// <summary>Gets or sets additional data of the sender (a ProgId, a group root, a navigator item).</summary>
        public object Tag { get; set; }
    }
}
