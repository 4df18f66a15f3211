using System;
using System.Collections.Generic;
using torneTec.ProjectExperimentInternalLib5;

namespace torneTec.InterfaceDefinitions.PlatformManagement
{
    /// <summary>
    /// A node of a platform's tree.
    /// </summary>
    public interface IPlatformNode
    {
        /// <summary>Gets the type of the node.</summary>
        string Type { get; }

        /// <summary>Gets the experiment name of the platform the node belongs to.</summary>
        string PlatformName { get; }
    }

    /// <summary>
    /// Arguments of a change of the selected platform.
    /// </summary>
    public class SelectedPlatformChangedEventArgs : EventArgs
    {
        /// <summary>Initializes the arguments.</summary>
        public SelectedPlatformChangedEventArgs(string platformName, SelectionChangedOriginator originator)
        {
            PlatformName = platformName;
            Originator = originator;
        }

        /// <summary>Gets the name of the selected platform.</summary>
        public string PlatformName { get; }

        /// <summary>Gets where the change came from.</summary>
        public SelectionChangedOriginator Originator { get; }

        /// <summary>Gets the name of the platform selected now (the same as PlatformName).</summary>
        public string CurrentlySelectedPlatform => PlatformName;

        /// <summary>Gets or sets the name of the platform selected before.</summary>
        public string FormerSelectedPlatform { get; set; }

        /// <summary>Gets or sets the node type the selection was made on.</summary>
        public string SelectedPlatformType { get; set; }
    }

    /// <summary>Handles a change of the selected platform.</summary>
    public delegate void SelectedPlatformChangedHandler(object sender, SelectedPlatformChangedEventArgs e);

    /// <summary>Handles the selection of a platform.</summary>
    public delegate void PlatformSelectedHandler(object sender, SelectedPlatformChangedEventArgs e);

    /// <summary>
    /// Arguments of the selection of a platform node.
    /// </summary>
    public class PlatformNodeSelectedEventArgs : EventArgs
    {
        /// <summary>Initializes the arguments.</summary>
        public PlatformNodeSelectedEventArgs(IPlatformNode newSelectedNode, IPlatformNode lastSelectedNode, SelectionChangedOriginator originator)
        {
            NewSelectedNode = newSelectedNode;
            LastSelectedNode = lastSelectedNode;
            Originator = originator;
        }

        /// <summary>Gets the node selected now.</summary>
        public IPlatformNode NewSelectedNode { get; }

        /// <summary>Gets the node selected before.</summary>
        public IPlatformNode LastSelectedNode { get; }

        /// <summary>Gets where the change came from.</summary>
        public SelectionChangedOriginator Originator { get; }
    }

    /// <summary>
    /// Selection of platform nodes.
    /// </summary>
    public interface ISelectPlatformNode
    {
        /// <summary>Gets the selected platform and node.</summary>
        void GetSelectedPlatformNode(out IPlatformObject po, out IPlatformNode platformNode);

        /// <summary>Occurs when a platform node is selected.</summary>
        event EventHandler<PlatformNodeSelectedEventArgs> PlatformNodeSelected;
    }

    /// <summary>
    /// Arguments of the navigator item events.
    /// </summary>
    public class NavigatorItemEventArgs : EventArgs
    {
        /// <summary>Initializes the arguments.</summary>
        public NavigatorItemEventArgs(IDSNavigatorItem navigatorItem)
        {
            NavigatorItem = navigatorItem;
        }

        /// <summary>Gets the navigator item.</summary>
        public IDSNavigatorItem NavigatorItem { get; }
    }

    /// <summary>
    /// A context menu entry of an experiment node with its sub entries.
    /// </summary>
    public interface IExperimentNodeContextMenuItem
    {
        /// <summary>Gets the sub entries.</summary>
        IEnumerable<IExperimentNodeContextMenuItem> SubItems { get; }

        /// <summary>Gets the command id; zero or below marks a separator.</summary>
        int CommandID { get; }

        /// <summary>Gets the displayed text.</summary>
        string DisplayText { get; }

        /// <summary>Gets whether the entry can be chosen.</summary>
        bool Enabled { get; }

        /// <summary>Gets whether the entry is shown.</summary>
        bool Visible { get; }

        /// <summary>Carries out the entry chosen in the menu.</summary>
        void Execute();
    }

    /// <summary>
    /// The host's navigator of the platforms.
    /// </summary>
    public interface IPlatformNavigatorProvider
    {
    }

    /// <summary>
    /// Memberships of a platform.
    /// </summary>
    [Flags]
    public enum PlatformMembership
    {
        /// <summary>No membership.</summary>
        None = 0,
        /// <summary>Member of the experiment.</summary>
        Experiment = 1,
        /// <summary>Member of the project.</summary>
        Project = 2,
    }

    /// <summary>
    /// Arguments of the enabling or disabling of a platform.
    /// </summary>
    public class EnablePlatformEventArgs : EventArgs
    {
        /// <summary>Initializes the arguments.</summary>
        public EnablePlatformEventArgs(IPlatformObject platform)
        {
            Platform = platform;
        }

        /// <summary>Gets the platform.</summary>
        public IPlatformObject Platform { get; }

        /// <summary>Gets the platform (the same as Platform).</summary>
        public IPlatformObject PlatformObject => Platform;
    }

    /// <summary>
    /// Arguments of a modification of an experiment node.
    /// </summary>
    public class ExperimentNodeModifiedEventArgs : EventArgs
    {
        /// <summary>Initializes the arguments; null child lists count as empty.</summary>
        public ExperimentNodeModifiedEventArgs(IExperimentNode node, IEnumerable<IExperimentNode> addedChildren, IEnumerable<IExperimentNode> removedChildren)
        {
            Node = node;
            AddedChildren = addedChildren ?? new IExperimentNode[0];
            RemovedChildren = removedChildren ?? new IExperimentNode[0];
        }

        /// <summary>Gets the modified node.</summary>
        public IExperimentNode Node { get; }

        /// <summary>Gets the children added to the node.</summary>
        public IEnumerable<IExperimentNode> AddedChildren { get; }

        /// <summary>Gets the children removed from the node.</summary>
        public IEnumerable<IExperimentNode> RemovedChildren { get; }
    }

    /// <summary>
    /// Arguments of a refresh of the interface connections.
    /// </summary>
    public class RefreshInterfaceConnectionEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Arguments of the menu items request of the context menu provider.
    /// </summary>
    public class MenuRequiredEventArgs : EventArgs
    {
        /// <summary>Initializes the arguments for the hardware node.</summary>
        public MenuRequiredEventArgs(IHardwareNode hardwareNode)
        {
            HardwareNode = hardwareNode;
        }

        /// <summary>Gets the hardware node the menu is for.</summary>
        public IHardwareNode HardwareNode { get; }

        /// <summary>Gets the menus the subscribers add, each with the provider that handles it.</summary>
        public MenuItemCollection MenuItems { get; } = new MenuItemCollection();

        /// <summary>
        /// The menus added by the subscribers, in the order they were added.
        /// </summary>
        public class MenuItemCollection : List<KeyValuePair<object, System.Xml.XmlDocument>>
        {
            /// <summary>Adds a menu document and the provider that handles its commands.</summary>
            public void Add(object provider, System.Xml.XmlDocument menu)
            {
                Add(new KeyValuePair<object, System.Xml.XmlDocument>(provider, menu));
            }
        }
    }

    /// <summary>
    /// A context menu that calls back for its items.
    /// </summary>
    public interface IContextMenuCallback
    {
    }

    /// <summary>
    /// A context menu whose items can be invoked.
    /// </summary>
    public interface IContextMenuInvoke
    {
        /// <summary>Gets whether the menu command is enabled for the platform.</summary>
        bool GetMenuItemEnabled(object source, string nodeType, string platformName, int menuCommand, int menuItemId);

        /// <summary>Gets the text of the menu command.</summary>
        string GetMenuItemText(string nodeType, string platformName, int menuCommand, int menuItemId);

        /// <summary>Carries out the menu command for the platform.</summary>
        void InvokeMenuCommand(string nodeType, string platformName, long lMenuCommand, long lMenuItemId);
    }

    /// <summary>
    /// Finds assignable hardware for a platform.
    /// </summary>
    public interface IPlatformSeeker
    {
        /// <summary>Gets whether the seeker is active.</summary>
        bool PoActive { get; }

        /// <summary>Assigns real hardware to the platform, from the stream (null: the platform's own data); returns the assigned platform, or null.</summary>
        IPlatformObject ApplyPlatformAssignment(torneTec.Common.Serialization.IDSSerializeExt stream, IPlatformObject platform);

        /// <summary>Creates the registration information of the platform, or null.</summary>
        torneTec.InterfaceDefinitions.PlatformManagement.Assignment.IPlatformRegisterInfo CreateRegisterInfo(IPlatformObject platform);

        /// <summary>Finds a platform that the configuration in the stream can be assigned to, or null.</summary>
        IPlatformObject SeekAssignablePlatform(torneTec.Common.Serialization.IDSSerializeExt stream);
    }

    /// <summary>
    /// Creates objects from their type names.
    /// </summary>
    public interface IObjectFactory
    {
        /// <summary>Creates an instance of the named type, or null.</summary>
        T CreateFromQualifiedName<T>(string typeName, bool silent = false, params object[] args) where T : class;
    }

    /// <summary>
    /// The state controller of the devices.
    /// </summary>
    public interface IDeviceStateController
    {
    }

    /// <summary>
    /// Information about the product.
    /// </summary>
    public interface IProductInformation
    {
    }

    /// <summary>
    /// A control that creates its window.
    /// </summary>
    public interface IWindowCreation
    {
    }

    /// <summary>
    /// The COM events of the experiment platform access.
    /// </summary>
    public interface IExperimentPlatformCOMAccessEvents
    {
    }

    /// <summary>
    /// The COM events of the platform name provider.
    /// </summary>
    public interface IPlatformNameProviderCOMEvents
    {
    }

    /// <summary>
    /// Access to the host's platform objects.
    /// </summary>
    [System.Runtime.InteropServices.Guid("8A4F2C71-5B3E-4D0A-9C6B-1E7D3F2A8B40")]
    public interface IPlatformObjectAccess
    {
        /// <summary>Gets the platform object of the name, or null.</summary>
        IPlatformObject GetPlatformObject(string name);

        /// <summary>Gets all platform objects by name.</summary>
        IDictionary<string, IPlatformObject> GetPlatformObjects();

        /// <summary>Gets the platform objects of the object type and platform type (-1: any) by name.</summary>
        IDictionary<string, IPlatformObject> GetPlatformObjectsByType(long objectType, long platformType);

        /// <summary>Removes the platform object.</summary>
        void RemovePlatformObject(IPlatformObject platformObject);

        /// <summary>Gets the supported platforms: by PfmPlatformType, the string array {licence, name, description, factory class}.</summary>
        System.Collections.IDictionary SupportedPlatforms { get; }
    }

    /// <summary>
    /// The pages a platform supports.
    /// </summary>
    [Flags]
    public enum SupportedPages
    {
        /// <summary>Not known.</summary>
        Undefined = 0,
    }

    /// <summary>
    /// Arguments of the item events of the project/experiment support.
    /// </summary>
    public class ItemEventArgs : EventArgs
    {
        /// <summary>Initializes the arguments.</summary>
        public ItemEventArgs(IDSNavigatorItem navigatorItem)
        {
            NavigatorItem = navigatorItem;
        }

        /// <summary>Gets the navigator item.</summary>
        public IDSNavigatorItem NavigatorItem { get; }
    }

    /// <summary>
    /// The controller of the platform name dialog.
    /// </summary>
    public interface IPlatformNameDlgController : IDisposable
    {
        /// <summary>Shows the dialog with the proposed name; returns the accepted name, or null when cancelled.</summary>
        string ShowPlatformNameDlg(string proposedName, IEnumerable<string> invalidNames, IntPtr ownerWindow, string title, Func<string, bool> validator, Action help);
    }
}
