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
        ICoordinatorAccess Coordinator { get; }

        /// <summary>Asks the host to refresh the named part of its user interface.</summary>
        void UpdateGUI(FeatureManagerUpdate update, EventArgs args);

        /// <summary>Shows the help topic with the given id.</summary>
        void DisplayHelpMessage(string helpFile, int helpId, IntPtr parentHandle);
    }

    /// <summary>
    /// The parts of the host user interface UpdateGUI refreshes.
    /// </summary>
    public enum FeatureManagerUpdate
    {
        /// <summary>The feature manager's properties.</summary>
        FeatureManagerProperties,
    }

    /// <summary>
    /// The host's coordinator.
    /// </summary>
    public interface ICoordinatorAccess
    {
        /// <summary>Gets the product context names of the running product.</summary>
        string[] GetProductContext();

        /// <summary>Gets the platform object manager.</summary>
        object PlatformObjectManager { get; }
    }

    /// <summary>
    /// Arguments of the component state events.
    /// </summary>
    public class ComponentStateEventArgs : EventArgs
    {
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
        }

        /// <summary>Initializes a new instance.</summary>
        public PlatformObjectEventArgs(IPlatformObject platformObject, EventReason reason)
        {
            PlatformObject = platformObject;
            Reason = reason;
        }

        /// <summary>Gets the platform object.</summary>
        public IPlatformObject PlatformObject { get; }

        /// <summary>Gets the reason.</summary>
        public EventReason Reason { get; }
    }
}
