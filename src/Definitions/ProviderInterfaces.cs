using System;
using System.Collections.Generic;

namespace torneTec.InterfaceDefinitions.PlatformManagement
{
    /// <summary>
    /// A command target of the host's toolbars and menus.
    /// </summary>
    public interface IXDeskCommand
    {
        /// <summary>Performs the command with the id.</summary>
        void OnCommand(int itemId);

        /// <summary>Reports the state of the command with the id.</summary>
        void OnUpdateCommandUi(int itemId, out bool itemEnable, out int itemCheck, out bool itemRadio, out string itemText);
    }

    /// <summary>
    /// The automation (COM) access to the experiment platforms.
    /// </summary>
    public interface IExperimentPlatformCOMAccess
    {
    }

    /// <summary>
    /// Helps to deserialize multiprocessor platforms.
    /// </summary>
    public interface IMPDeserializationHelper
    {
    }

    /// <summary>
    /// Activates calibration memory pages of platforms.
    /// </summary>
    public interface IActivatePageProvider
    {
    }

    /// <summary>
    /// Starts and stops the online calibration and the measurement of platforms.
    /// </summary>
    public interface IOnlineCalibrationProvider
    {
        /// <summary>Starts the measurement on the platform (null: all platforms).</summary>
        void StartMeasurement(object platformObject);

        /// <summary>Starts the online calibration on the platform (null: all platforms).</summary>
        void StartOnlineCalibration(object platformObject);

        /// <summary>Stops the measurement on the platform (null: all platforms).</summary>
        void StopMeasurement(object platformObject);

        /// <summary>Stops the online calibration on the platform (null: all platforms).</summary>
        void StopOnlineCalibration(object platformObject);
    }

    /// <summary>
    /// Who changed the selected platform.
    /// </summary>
    public enum SelectionChangedOriginator
    {
        /// <summary>Any other originator.</summary>
        Other,
        /// <summary>The project and experiment support of the host.</summary>
        ProjectExperimentSupport,
        /// <summary>The tree view of the experiment navigator.</summary>
        OwnerExperimentNavigatorTreeView,
    }

    /// <summary>
    /// Keeps the platform selected in the host.
    /// </summary>
    public interface ISelectedPlatformProvider
    {
        /// <summary>Gets the experiment name of the selected platform, or null.</summary>
        string GetSelectedPlatform();

        /// <summary>Selects the platform.</summary>
        void SetSelectedPlatform(string platformName, string platformType, SelectionChangedOriginator originator);
    }

    /// <summary>
    /// Arguments of a measurement event of a platform.
    /// </summary>
    public interface IMeasurementEventArgs
    {
        /// <summary>Gets the time stamp of the event.</summary>
        double Timestamp { get; }
    }

    /// <summary>Handles a measurement event of a platform.</summary>
    public delegate void MeasurementEventHandler(object sender, IMeasurementEventArgs e);

    /// <summary>
    /// The measurement events the provider raises to automation clients.
    /// </summary>
    public interface IPlatformMeasurementEvents
    {
    }

    /// <summary>
    /// Raises the measurement events of the platforms.
    /// </summary>
    [System.Runtime.InteropServices.Guid("B6A9D8E3-41C7-4F2A-8D55-0E7C3A91F4B2")]
    public interface IPlatformMeasurementEventsProvider
    {
        /// <summary>Occurs when measurement data of a platform was lost.</summary>
        event EventHandler PlatformMeasurementDataLost;

        /// <summary>Occurs when a measurement has started.</summary>
        event EventHandler PlatformMeasurementStarted;

        /// <summary>Occurs when a measurement is starting.</summary>
        event EventHandler PlatformMeasurementStarting;

        /// <summary>Occurs when a measurement could not be started.</summary>
        event EventHandler PlatformMeasurementStartingFailed;

        /// <summary>Occurs when a measurement has stopped.</summary>
        event EventHandler PlatformMeasurementStopped;

        /// <summary>Occurs when a platform detects a loss of measurement data.</summary>
        event MeasurementEventHandler PlatformMeasurementDataLossDetected;
    }

    /// <summary>
    /// Checks the platforms of the experiment against the connected hardware.
    /// </summary>
    public interface ICheckExperimentPlatforms
    {
        /// <summary>Checks all platforms of the experiment.</summary>
        void CheckExperimentPlatforms();

        /// <summary>Checks the platforms of the experiment of the type.</summary>
        void CheckExperimentPlatforms(PfmPlatformType platformType);

        /// <summary>Checks the platforms.</summary>
        void CheckExperimentPlatforms(IEnumerable<IPlatformObject> platforms);
    }

    /// <summary>
    /// Remembers the platform type last chosen in the add-platform wizard.
    /// </summary>
    public interface IAddPlatformPreselectionProvider
    {
        /// <summary>Gets or sets the preselected platform type (a PfmPlatformType value).</summary>
        int PreSelectedPlatform { get; set; }
    }

    /// <summary>
    /// The second version of the project and experiment support of the host.
    /// </summary>
    public interface IProjectExperimentHelper2 : IProjectExperimentHelper
    {
        /// <summary>Tells whether the multiprocessor member is in the active experiment.</summary>
        bool IsMPMemberInExperiment(IPlatformObject member);

        /// <summary>Tells whether the platform is in the project.</summary>
        bool IsPlatformInProject(IPlatformObject platform);

        /// <summary>Sets the display name of the navigator item.</summary>
        void SetNavigatorItemDisplayName(object navigatorItem, string displayName);

        /// <summary>Enables or disables the navigator item.</summary>
        void SetNavigatorItemEnabled(object navigatorItem, bool enabled);

        /// <summary>Sets the icon index of the navigator item.</summary>
        void SetNavigatorItemIcon(object navigatorItem, int icon);

        /// <summary>Marks the navigator item as modified or not.</summary>
        void SetNavigatorItemModified(object navigatorItem, bool modified);

        /// <summary>Sets the state icon index of the navigator item.</summary>
        void SetNavigatorItemStateIcon(object navigatorItem, int stateIcon);
    }

    /// <summary>
    /// The third version of the project and experiment support of the host.
    /// </summary>
    public interface IProjectExperimentHelper3 : IProjectExperimentHelper2
    {
        /// <summary>Gets the experiment names of the platforms of the experiment (null: the active one).</summary>
        IEnumerable<string> GetPlatformNamesFromExperiment(object experiment);
    }

    /// <summary>
    /// The fourth version of the project and experiment support of the host.
    /// </summary>
    public interface IProjectExperimentHelper4 : IProjectExperimentHelper3
    {
        /// <summary>Gets where the navigator item is stored (the experiment or the project).</summary>
        ItemDomain GetItemScope(object navigatorItem);

        /// <summary>Gets the child items of the navigator item.</summary>
        IEnumerable<torneTec.ProjectExperimentInternalLib5.IDSNavigatorItem> GetNavigatorItemChildren(object navigatorItem);

        /// <summary>Gets the display name of the navigator item.</summary>
        string GetNavigatorItemDisplayName(object navigatorItem);

        /// <summary>Gets the item the navigator item links to, or null.</summary>
        object GetNavigatorItemLinkedItem(object navigatorItem);

        /// <summary>Gets the name of the navigator item.</summary>
        string GetNavigatorItemName(object navigatorItem);

        /// <summary>Gets the user data of the navigator item, or null.</summary>
        object GetNavigatorItemUserDataUnknown(object navigatorItem);

        /// <summary>Gets the target name of the platform.</summary>
        string GetPlatformTargetName(string platformName);

        /// <summary>Tells whether the navigator item is a link to another item.</summary>
        bool IsNavigatoritemLink(object navigatorItem);

        /// <summary>Tells whether the navigator item is a sync group item.</summary>
        bool IsSyncGroupItem(object navigatorItem);

        /// <summary>Tells whether the navigator item has the target.</summary>
        bool NavigatorItemContainsTarget(object navigatorItem, string target);

        /// <summary>Sets whether the plug-in handles the removal of the navigator item.</summary>
        void SetNavigatorItemCustomRemove(object navigatorItem, bool customRemove);

        /// <summary>Adds the target to the navigator item.</summary>
        void SetNavigatorItemTargets(object navigatorItem, string target);

        /// <summary>Sets the user data of the navigator item (null: clears it).</summary>
        void SetNavigatorItemUserDataUnknown(object navigatorItem, object userData = null);
    }

    /// <summary>
    /// The fifth version of the project and experiment support of the host.
    /// </summary>
    public interface IProjectExperimentHelper5 : IProjectExperimentHelper4
    {
        /// <summary>Occurs when a platform item has been removed from the navigator.</summary>
        event EventHandler<NavigatorItemEventArgs> PlatformItemRemoved;

        /// <summary>Adds the item below the parent item (null: the experiment's platform root).</summary>
        void AddItemToExperiment(object navigatorItem, object parentItem);

        /// <summary>Adds the items below the parent item (null: the experiment's platform root).</summary>
        void AddItemsToExperiment(IEnumerable<object> navigatorItems, object parentItem);

        /// <summary>Creates the child item of a sync group for the platform.</summary>
        object CreateChildItemForSyncGroup(IPlatformObject platform, int iconOffset, int stateIconOffset);

        /// <summary>Creates the navigator item of the experiment node and its children.</summary>
        object CreateNavigatorItemForExperimentNode(IExperimentNode node, int iconOffset, int stateIconOffset);

        /// <summary>Creates the navigator item of the multiprocessor member.</summary>
        object CreateNavigatorItemForPlatformGroupMember(IPlatformObject member, int iconOffset, int stateIconOffset);

        /// <summary>Creates the navigator item of the platform (with its member items).</summary>
        object CreateNavigatorItemForPlatformObject(IPlatformObject platform, int iconOffset, int stateIconOffset);

        /// <summary>Creates the navigator item of a sync group.</summary>
        object CreateNavigatorItemForSyncGroup(string displayName, int iconOffset);

        /// <summary>Creates the navigator items of the experiment nodes, by node.</summary>
        IDictionary<IExperimentNode, object> CreateNavigatorItemsForExperimentNodes(IEnumerable<IExperimentNode> nodes, int iconOffset, int stateIconOffset);

        /// <summary>Disables the child item of a sync group.</summary>
        void DisableSyncGroupChildItem(object navigatorItem);

        /// <summary>Enables the child item of a sync group.</summary>
        void EnableSyncGroupChildItem(object navigatorItem);

        /// <summary>Gets the name of the active experiment, or null.</summary>
        string GetActiveExperimentsName();

        /// <summary>Gets the active project, or null when no project is open.</summary>
        object GetActiveProject();

        /// <summary>Gets the sync group item by its name or display name, or null.</summary>
        object GetCorrespondingSyncGroupItem(string syncGroupName);

        /// <summary>Adds the display names of the platforms of all experiments and/or the active experiment.</summary>
        void GetPlatformDisplayNames(bool allExperiments, bool activeExperiment, ref List<string> displayNames);

        /// <summary>Adds the display names of the platforms of the experiment.</summary>
        void GetPlatformDisplayNames(object experiment, ref List<string> displayNames);

        /// <summary>Gets the platform root item of the active experiment, or null.</summary>
        object GetRootItem();

        /// <summary>Gets the child item of the sync group for the platform, or null.</summary>
        object GetSyncGroupChildItem(object syncGroupItem, string platformName);

        /// <summary>Tells whether an experiment of the project uses the platform name, and which.</summary>
        bool IsPlatformNameInAnyExperiment(string platformName, out IList<string> experimentNames);

        /// <summary>Tells whether the navigator item is a child item of a sync group.</summary>
        bool IsSyncGroupChildItem(object navigatorItem);

        /// <summary>Removes the navigator item from the experiment or the project tree.</summary>
        void RemoveNavigatorItem(object navigatorItem, bool fromProject = false);

        /// <summary>Saves the project.</summary>
        void SaveProject();

        /// <summary>Sets the name of the sync group item.</summary>
        void SetSyncGroupItemName(object navigatorItem, string name);
    }
}
