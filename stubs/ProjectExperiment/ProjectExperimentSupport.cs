// Stand-in for the host's project/experiment support (the "ProjectExperimentSupport" feature): a plain
// in-memory navigator with one open project, its experiments (one of them active) and the navigator
// items of platforms, platform groups, MP members, sync groups and experiment nodes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using torneTec.Common.InterfaceDefinitions.DeviceInterfacesEnums;
using torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.Internal;
using torneTec.ProjectExperimentInternalLib5;

namespace torneTec.Common.FeatureManager
{
    /// <summary>What a navigator item of the stand-in stands for.</summary>
    public enum HostNavigatorItemKind
    {
        /// <summary>The project.</summary>
        Project,
        /// <summary>An experiment.</summary>
        Experiment,
        /// <summary>The platform root (frame) of the project or of an experiment.</summary>
        PlatformRoot,
        /// <summary>A plain folder.</summary>
        Folder,
        /// <summary>A platform (or platform group).</summary>
        Platform,
        /// <summary>A member of a platform group (multiprocessor member).</summary>
        MpMember,
        /// <summary>A sync group.</summary>
        SyncGroup,
        /// <summary>A platform below a sync group.</summary>
        SyncGroupChild,
        /// <summary>A node of a platform's experiment tree.</summary>
        ExperimentNode,
    }

    /// <summary>The child items of a navigator item.</summary>
    public class HostNavigatorItems : IEnumerable<IDSNavigatorItem>, IDSNavigatorItems
    {
        private readonly List<IDSNavigatorItem> items;

        /// <summary>Initializes the collection with a copy of the items.</summary>
        public HostNavigatorItems(IEnumerable<IDSNavigatorItem> items)
        {
            this.items = new List<IDSNavigatorItem>(items);
        }

        /// <summary>Gets the number of items.</summary>
        public int Count => items.Count;

        /// <summary>Gets the item at the index.</summary>
        public IDSNavigatorItem this[int index] => items[index];

        /// <inheritdoc/>
        IDSNavigatorItem IDSNavigatorItems.Item(int index) => items[index];

        /// <inheritdoc/>
        public IEnumerator<IDSNavigatorItem> GetEnumerator() => items.GetEnumerator();

        /// <inheritdoc/>
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>An item of the stand-in's navigator tree.</summary>
    public class HostNavigatorItem : IDSNavigatorItem7
    {
        private readonly List<HostNavigatorItem> children = new List<HostNavigatorItem>();
        private string displayName;
        private int icon;
        private int stateIcon;
        private bool enabled = true;
        private bool hidden;
        private object userData;
        private int extendedFlags;

        /// <summary>Initializes an item of the kind with its name.</summary>
        public HostNavigatorItem(HostNavigatorItemKind kind, string name, string displayName = null)
        {
            Kind = kind;
            Name = name;
            this.displayName = displayName ?? name;
            Type = (int)NavigatorItemTypes[(int)kind];
        }

        /// <summary>The host's navigator item type of each kind: frame, experiment, vendor node, plugin node, sync group or none.</summary>
        private static readonly tagDSNAVIGATORITEMTYPE[] NavigatorItemTypes =
        {
            tagDSNAVIGATORITEMTYPE.dsNIT_UNKNOWN, tagDSNAVIGATORITEMTYPE.dsNIT_EXPERIMENT, tagDSNAVIGATORITEMTYPE.dsNIT_FRAME, tagDSNAVIGATORITEMTYPE.dsNIT_UNKNOWN,
            tagDSNAVIGATORITEMTYPE.dsNIT_VENDOR_NODE, tagDSNAVIGATORITEMTYPE.dsNIT_PLUGIN_NODE, tagDSNAVIGATORITEMTYPE.dsNIT_SYNC_GROUP,
            tagDSNAVIGATORITEMTYPE.dsNIT_UNKNOWN, tagDSNAVIGATORITEMTYPE.dsNIT_UNKNOWN,
        };

        /// <summary>Occurs when a property of the item has changed (the property name).</summary>
        public event Action<HostNavigatorItem, string> Changed;

        /// <summary>Occurs when the item is selected.</summary>
        public event Action<HostNavigatorItem> SelectedEvent;

        /// <summary>Gets what the item stands for.</summary>
        public HostNavigatorItemKind Kind { get; }

        /// <summary>Gets or sets the name (a platform's experiment name, a sync group's GUID).</summary>
        public string Name { get; set; }

        /// <summary>Gets or sets the navigator item type.</summary>
        public int Type { get; set; }

        /// <summary>Gets or sets the extended flags (check box flags).</summary>
        public int ExtendedFlags
        {
            get => extendedFlags;
            set => Set(ref extendedFlags, value, nameof(ExtendedFlags));
        }

        /// <summary>Gets or sets the text mode.</summary>
        public int TextMode { get; set; }

        /// <summary>Gets or sets the unique id (the one of the experiment node, if any).</summary>
        public string UniqueID { get; set; }

        /// <summary>Gets or sets where the item is stored.</summary>
        public ItemDomain Domain { get; set; } = ItemDomain.LocalExperiment;

        /// <summary>Gets or sets the platform of the item, or null.</summary>
        public IPlatformObject Platform { get; set; }

        /// <summary>Gets or sets the experiment node of the item, or null.</summary>
        public IExperimentNode ExperimentNode { get; set; }

        /// <summary>Gets or sets the item this item links to, or null.</summary>
        public HostNavigatorItem LinkedItem { get; set; }

        /// <summary>Gets the parent item, or null when the item is not in a tree.</summary>
        public HostNavigatorItem ParentItem { get; private set; }

        /// <summary>Gets the parent item, or null.</summary>
        public IDSNavigatorItem Parent => ParentItem;

        /// <inheritdoc/>
        public ViewFlags ViewFlags { get; set; }

        /// <summary>Gets the child items.</summary>
        public IReadOnlyList<HostNavigatorItem> Children => children;

        /// <summary>Gets the targets of the item.</summary>
        public List<string> Targets { get; } = new List<string>();

        /// <summary>Gets the display names to restore, by platform name.</summary>
        public Dictionary<string, string> RestoreInfoDisplayNames { get; } = new Dictionary<string, string>();

        /// <summary>Gets or sets whether the plug-in handles the removal of the item.</summary>
        public bool CustomRemove { get; set; }

        /// <summary>Gets or sets whether the user may not remove the item.</summary>
        public bool NoRemove { get; set; }

        /// <summary>Gets or sets whether the item is to be deleted.</summary>
        public bool ToBeDeleted { get; set; }

        /// <summary>Gets or sets whether the item is modified since the last save.</summary>
        public bool Modified { get; set; }

        /// <summary>Gets whether the item is selected.</summary>
        public bool Selected { get; private set; }

        /// <summary>Gets or sets the display name.</summary>
        public string DisplayName
        {
            get => displayName;
            set => Set(ref displayName, value, nameof(DisplayName));
        }

        /// <summary>Gets or sets the icon index.</summary>
        public int Icon
        {
            get => icon;
            set => Set(ref icon, value, nameof(Icon));
        }

        /// <summary>Gets or sets the state icon index.</summary>
        public int StateIcon
        {
            get => stateIcon;
            set => Set(ref stateIcon, value, nameof(StateIcon));
        }

        /// <summary>Gets or sets whether the item is enabled.</summary>
        public bool Enabled
        {
            get => enabled;
            set => Set(ref enabled, value, nameof(Enabled));
        }

        /// <summary>Gets or sets whether the item is hidden.</summary>
        public bool Hidden
        {
            get => hidden;
            set => Set(ref hidden, value, nameof(Hidden));
        }

        /// <summary>Gets or sets the user data (the platform's internal interfaces).</summary>
        public object UserDataUnknown
        {
            get => userData;
            set => Set(ref userData, value, nameof(UserDataUnknown));
        }

        /// <summary>Gets the child items.</summary>
        public object GetChildren() => new HostNavigatorItems(children);

        /// <summary>Adds the item as the last child (taking it from its former parent).</summary>
        public void AddChild(HostNavigatorItem child)
        {
            if (child == null || child == this)
            {
                return;
            }
            child.Detach();
            child.ParentItem = this;
            children.Add(child);
        }

        /// <summary>Takes the item out of its parent's children.</summary>
        public void Detach()
        {
            ParentItem?.children.Remove(this);
            ParentItem = null;
        }

        /// <summary>Gets the item and all items below it.</summary>
        public IEnumerable<HostNavigatorItem> Descendants()
        {
            yield return this;
            foreach (var child in children.ToList())
            {
                foreach (var item in child.Descendants())
                {
                    yield return item;
                }
            }
        }

        /// <summary>Gets the topmost item of the tree the item is in.</summary>
        public HostNavigatorItem Top()
        {
            var item = this;
            while (item.ParentItem != null)
            {
                item = item.ParentItem;
            }
            return item;
        }

        /// <summary>Selects or deselects the item.</summary>
        public void SetSelected(bool selected)
        {
            Selected = selected;
            if (selected)
            {
                SelectedEvent?.Invoke(this);
            }
        }

        /// <inheritdoc/>
        public override string ToString() => Kind + " " + Name;

        private void Set<T>(ref T field, T value, string property)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return;
            }
            field = value;
            Changed?.Invoke(this, property);
        }
    }

    /// <summary>Passes on the events of one navigator item while advised.</summary>
    public class HostNavigatorItemEvents : INavigatorItemSupportEvents
    {
        private readonly HostNavigatorItem item;
        private bool advised;

        /// <summary>Initializes the events object of the item.</summary>
        public HostNavigatorItemEvents(HostNavigatorItem item)
        {
            this.item = item ?? throw new ArgumentNullException(nameof(item));
        }

        /// <inheritdoc/>
        public object RelatedItem => item;

        /// <summary>Gets whether the object passes the item's events on.</summary>
        public bool IsAdvised => advised;

        /// <inheritdoc/>
        public event OnItemChangedEventHandler OnItemChanged;

        /// <inheritdoc/>
        public event OnItemChangingEventHandler OnItemChanging;

        /// <inheritdoc/>
        public event OnItemClickedEventHandler OnItemClicked;

        /// <inheritdoc/>
        public event OnItemExpandedEventHandler OnItemExpanded;

        /// <inheritdoc/>
        public event OnItemSelectedEventHandler OnItemSelected;

        /// <inheritdoc/>
        public event OnItemVisibilityChangingEventHandler OnItemVisibilityChanging;

        /// <inheritdoc/>
        public event OnItemVisibleEventHandler OnItemVisible;

        /// <inheritdoc/>
        public ItemChangedHandler ItemChangedFunctor { private get; set; }

        /// <inheritdoc/>
        public ItemSelectedHandler ItemSelectedFunctor { private get; set; }

        /// <summary>Starts passing the item's events on.</summary>
        public bool Advise()
        {
            if (!advised)
            {
                item.Changed += ItemChanged;
                item.SelectedEvent += ItemSelected;
                advised = true;
            }
            return true;
        }

        /// <summary>Stops passing the item's events on.</summary>
        public void Unadvise()
        {
            if (!advised)
            {
                return;
            }
            item.Changed -= ItemChanged;
            item.SelectedEvent -= ItemSelected;
            advised = false;
        }

        private void ItemChanged(HostNavigatorItem changedItem, string property)
        {
            if (property == nameof(HostNavigatorItem.Hidden))
            {
                OnItemVisible?.Invoke(changedItem, changedItem.Hidden ? 0 : 1);
                return;
            }
            OnItemChanged?.Invoke(changedItem, property);
            ItemChangedFunctor?.Invoke(changedItem, property);
        }

        private void ItemSelected(HostNavigatorItem selectedItem)
        {
            OnItemClicked?.Invoke(selectedItem, 1);
            OnItemSelected?.Invoke(selectedItem, 1);
            ItemSelectedFunctor?.Invoke(selectedItem, 1);
        }
    }

    /// <summary>An experiment of the stand-in's project.</summary>
    public class HostExperiment : IDSExperiment
    {
        /// <summary>Initializes the experiment with its tree (root item, platform root, hardware folder).</summary>
        public HostExperiment(string name, string workingRoot = null)
        {
            Name = name;
            WorkingRoot = workingRoot ?? name;
            RootItem = new HostNavigatorItem(HostNavigatorItemKind.Experiment, name);
            PlatformRoot = new HostNavigatorItem(HostNavigatorItemKind.PlatformRoot, "Platforms", "Platforms/Devices");
            HardwareConfigurationsFolder = new HostNavigatorItem(HostNavigatorItemKind.Folder, "HardwareConfigurations", "Hardware Configurations");
            RootItem.AddChild(PlatformRoot);
            RootItem.AddChild(HardwareConfigurationsFolder);
        }

        /// <inheritdoc/>
        public string Name { get; }

        /// <summary>Gets or sets the folder the experiment's file is in.</summary>
        public string WorkingRoot { get; set; }

        /// <summary>Gets the experiment item.</summary>
        public HostNavigatorItem RootItem { get; }

        /// <summary>Gets the platform root of the experiment.</summary>
        public HostNavigatorItem PlatformRoot { get; }

        /// <summary>Gets the hardware configurations folder of the experiment.</summary>
        public HostNavigatorItem HardwareConfigurationsFolder { get; }

        /// <summary>Gets all items of the experiment.</summary>
        public IEnumerable<HostNavigatorItem> Items => RootItem.Descendants();
    }

    /// <summary>The project open in the stand-in host.</summary>
    public class HostProject
    {
        private readonly List<HostExperiment> experiments = new List<HostExperiment>();

        /// <summary>Initializes the project with its tree (project item and project platform root).</summary>
        public HostProject(string name)
        {
            Name = name;
            RootItem = new HostNavigatorItem(HostNavigatorItemKind.Project, name);
            PlatformRoot = new HostNavigatorItem(HostNavigatorItemKind.PlatformRoot, "Platforms", "Project Platforms");
            RootItem.AddChild(PlatformRoot);
        }

        /// <summary>Gets or sets the project open in the host (null: none).</summary>
        public static HostProject Current { get; set; }

        /// <summary>Gets the name of the project.</summary>
        public string Name { get; }

        /// <summary>Gets the project item.</summary>
        public HostNavigatorItem RootItem { get; }

        /// <summary>Gets the platform root of the project.</summary>
        public HostNavigatorItem PlatformRoot { get; }

        /// <summary>Gets the experiments of the project.</summary>
        public IReadOnlyList<HostExperiment> Experiments => experiments;

        /// <summary>Gets or sets the active experiment (null: none).</summary>
        public HostExperiment ActiveExperiment { get; set; }

        /// <summary>Gets the active application of each platform, by platform name.</summary>
        public Dictionary<string, string> ActiveApplications { get; } = new Dictionary<string, string>();

        /// <summary>Gets how often the project was saved.</summary>
        public int SaveCount { get; private set; }

        /// <summary>Adds an experiment (in place of one of the same name); activate makes it the active one.</summary>
        public HostExperiment AddExperiment(string name, bool activate)
        {
            experiments.RemoveAll(x => x.Name == name);
            var experiment = new HostExperiment(name);
            experiments.Add(experiment);
            if (activate || ActiveExperiment == null)
            {
                ActiveExperiment = experiment;
            }
            return experiment;
        }

        /// <summary>Finds an experiment by name, or null.</summary>
        public HostExperiment FindExperiment(string name)
        {
            return experiments.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.Ordinal));
        }

        /// <summary>Marks the project as saved: the items are no longer modified.</summary>
        public void Save()
        {
            foreach (var item in RootItem.Descendants().Concat(experiments.SelectMany(x => x.Items)))
            {
                item.Modified = false;
            }
            SaveCount++;
        }
    }
}

namespace torneTec
{
    using torneTec.Common.FeatureManager;

    /// <summary>
    /// The host's project and experiment support: answers the plug-in from the open project's
    /// navigator tree and raises the navigator events.
    /// </summary>
    public class ProjectExperimentSupportProvider : IProjectExperimentHelper8, IProjectNavigatorItemHelper, IProjectExperimentSupportEvents
    {
        /// <summary>The purpose of the wizard pages of the add-platform wizard.</summary>
        public const int AddPlatformWizardPurpose = 2;

        private readonly HostProject fixedProject;

        /// <summary>Initializes the support of the project open in the host.</summary>
        public ProjectExperimentSupportProvider()
        {
        }

        /// <summary>Initializes the support of the given project.</summary>
        public ProjectExperimentSupportProvider(HostProject project)
        {
            fixedProject = project;
        }

        /// <summary>Gets the project (null: none is open).</summary>
        public HostProject Project => fixedProject ?? HostProject.Current;

        /// <summary>Gets or sets how the host finds the platform of a stored item by its name when no item holds it.</summary>
        public Func<string, IPlatformObject> PlatformByName { get; set; }

        /// <summary>Gets the pages of the last add-platform wizard.</summary>
        public List<IPageInfo> LastWizardPages { get; } = new List<IPageInfo>();

        private HostExperiment Active => Project?.ActiveExperiment;

        #region Events

        /// <inheritdoc/>
        public event OnCommandEventHandler OnCommand;

        /// <inheritdoc/>
        public event OnProvideCommandsEventHandler OnProvideCommands;

        /// <inheritdoc/>
        public event OnInsertItemsEventHandler OnInsertItems;

        /// <inheritdoc/>
        public event OnRemoveItemHandler OnRemoveItem;

        /// <inheritdoc/>
        public event OnProvideWizardPagesHandler OnProvideWizardPages;

        /// <inheritdoc/>
        public event OnExperimentInformationSerialisationHandler OnReadProjectInformation;

        /// <inheritdoc/>
        public event OnExperimentInformationSerialisationHandler OnSaveProjectInformation;

        /// <inheritdoc/>
        public event OnExperimentInformationSerialisationHandler OnReadExperimentInformation;

        /// <inheritdoc/>
        public event OnExperimentInformationSerialisationHandler OnSaveExperimentInformation;

        /// <inheritdoc/>
        public event OnExperimentInformationSerialisationHandler OnReadLegacyExperimentInformation;

        /// <inheritdoc/>
        public event OnItemEventHandler OnReloadItemData;

        /// <inheritdoc/>
        public event OnFocusEventHandler OnGainFocus;

        /// <inheritdoc/>
        public event EventHandler<NavigatorItemEventArgs> PlatformItemRemoved;

        /// <summary>Asks the subscribers for the context menu commands of the item.</summary>
        public ProvideCommandsEventArgs RequestCommands(HostNavigatorItem item)
        {
            var args = new ProvideCommandsEventArgs(item);
            OnProvideCommands?.Invoke(ref args);
            return args;
        }

        /// <summary>Passes the chosen command to the subscribers; true when one handled it.</summary>
        public bool ExecuteCommand(int commandId, HostNavigatorItem item)
        {
            var args = new CommandEventArgs(commandId, item, item?.Platform);
            OnCommand?.Invoke(ref args);
            return args.CommandHandled;
        }

        /// <summary>Inserts a stored item below the parent and lets the subscribers bind it; the result.</summary>
        public int InsertItem(HostNavigatorItem item, HostNavigatorItem parent)
        {
            (parent ?? Active?.PlatformRoot)?.AddChild(item);
            int result = 0;
            OnInsertItems?.Invoke(new InsertItemsEventArgs(item, item.ParentItem, 0), out result);
            if (result == 1)
            {
                item.Platform = GetCorrespondingPlatformObject(item);
            }
            return result;
        }

        /// <summary>The user removes the item: with subscribers (and always for a custom-remove item) it goes only when one agrees.</summary>
        public bool RequestRemove(HostNavigatorItem item)
        {
            if (item == null || item.NoRemove)
            {
                return false;
            }
            if (item.CustomRemove || OnRemoveItem != null)
            {
                var args = new RemoveItemEventArgs(item);
                OnRemoveItem?.Invoke(ref args);
                if (args.Result == 0)
                {
                    return false;
                }
            }
            Detach(item);
            return true;
        }

        /// <summary>Asks the subscribers to reload the data of the item.</summary>
        public void ReloadItemData(HostNavigatorItem item)
        {
            OnReloadItemData?.Invoke(new ItemEventArgs(item));
        }

        /// <summary>The navigator gains the focus with the selected items.</summary>
        public void GainFocus()
        {
            var selected = AllItems().Where(x => x.Selected).ToList();
            OnGainFocus?.Invoke(new FocusEventArgs(selected));
        }

        /// <summary>Lets the subscribers read or save project or experiment information from or to the stream.</summary>
        public void Serialize(object stream, bool experiment, bool save, bool legacy = false)
        {
            var args = new OnExperimentInformationSerialisationArgs(stream);
            if (save)
            {
                (experiment ? OnSaveExperimentInformation : OnSaveProjectInformation)?.Invoke(args);
            }
            else if (legacy)
            {
                OnReadLegacyExperimentInformation?.Invoke(args);
            }
            else
            {
                (experiment ? OnReadExperimentInformation : OnReadProjectInformation)?.Invoke(args);
            }
        }

        #endregion

        #region IProjectExperimentHelper

        /// <inheritdoc/>
        public bool IsPlatformInExperiment(IPlatformObject platform)
        {
            return FindItem(ExperimentItems(), HostNavigatorItemKind.Platform, platform) != null;
        }

        /// <inheritdoc/>
        public void AddPlatformToExperiment(IDSExperiment experiment, IPlatformObject platform)
        {
            var target = (experiment as HostExperiment) ?? Project?.FindExperiment(experiment?.Name) ?? Active;
            if (target == null || platform == null || FindItem(target.Items, HostNavigatorItemKind.Platform, platform) != null)
            {
                return;
            }
            target.PlatformRoot.AddChild(NewPlatformItem(platform, 0, 0));
        }

        /// <inheritdoc/>
        public IDSExperiment GetActiveExperiment() => Active;

        /// <inheritdoc/>
        public List<IPlatformObject> GetAllPlatformObjectsFromActiveExperiment()
        {
            return PlatformsOf(ExperimentItems());
        }

        /// <inheritdoc/>
        public List<IPlatformObject> GetAllPlatformObjectsFromActiveProject()
        {
            return PlatformsOf(ProjectItems());
        }

        /// <inheritdoc/>
        public object GetCorrespondingMpMemberItem(IPlatformObject member, bool fromProject)
        {
            return FindItem(fromProject ? ProjectItems() : ExperimentItems(), HostNavigatorItemKind.MpMember, member);
        }

        /// <inheritdoc/>
        public object GetCorrespondingPlatformItem(IPlatformObject platform, bool fromProject)
        {
            return FindItem(fromProject ? ProjectItems() : ExperimentItems(), HostNavigatorItemKind.Platform, platform);
        }

        /// <inheritdoc/>
        public IPlatformObject GetCorrespondingPlatformObject(object navigatorItem)
        {
            var item = AsItem(navigatorItem);
            if (item == null)
            {
                return null;
            }
            return item.Platform ?? FindPlatformByName(item.Name);
        }

        /// <inheritdoc/>
        public IPlatformObject GetMpGroupParent(object navigatorItem)
        {
            var item = AsItem(navigatorItem);
            if (item == null || item.Kind != HostNavigatorItemKind.MpMember)
            {
                return null;
            }
            var parent = item.ParentItem;
            while (parent != null && parent.Kind != HostNavigatorItemKind.Platform)
            {
                parent = parent.ParentItem;
            }
            return parent == null ? null : GetCorrespondingPlatformObject(parent);
        }

        /// <inheritdoc/>
        public INavigatorItemSupportEvents GetNewNavigatorEventsObject(IPlatformObject platform, bool isMpMember, bool fromProject)
        {
            var item = FindItem(fromProject ? ProjectItems() : ExperimentItems(),
                isMpMember ? HostNavigatorItemKind.MpMember : HostNavigatorItemKind.Platform, platform);
            return item == null ? null : new HostNavigatorItemEvents(item);
        }

        /// <inheritdoc/>
        public bool IsMPMemberInProject(IPlatformObject member)
        {
            return FindItem(ProjectItems(), HostNavigatorItemKind.MpMember, member) != null;
        }

        /// <inheritdoc/>
        public bool IsMpMemberItem(object navigatorItem) => AsItem(navigatorItem)?.Kind == HostNavigatorItemKind.MpMember;

        /// <inheritdoc/>
        public bool IsPlatformItem(object navigatorItem) => AsItem(navigatorItem)?.Kind == HostNavigatorItemKind.Platform;

        /// <inheritdoc/>
        public void SelectNavigatorItem(object navigatorItem)
        {
            var item = AsItem(navigatorItem);
            if (item == null)
            {
                return;
            }
            foreach (var other in item.Top().Descendants().Where(x => x.Selected && x != item))
            {
                other.SetSelected(false);
            }
            item.SetSelected(true);
        }

        #endregion

        #region IProjectExperimentHelper2 and 3

        /// <inheritdoc/>
        public bool IsMPMemberInExperiment(IPlatformObject member)
        {
            return FindItem(ExperimentItems(), HostNavigatorItemKind.MpMember, member) != null;
        }

        /// <inheritdoc/>
        public bool IsPlatformInProject(IPlatformObject platform)
        {
            return FindItem(ProjectItems(), HostNavigatorItemKind.Platform, platform) != null;
        }

        /// <inheritdoc/>
        public void SetNavigatorItemDisplayName(object navigatorItem, string displayName) => Edit(navigatorItem, x => x.DisplayName = displayName);

        /// <inheritdoc/>
        public void SetNavigatorItemEnabled(object navigatorItem, bool enabled) => Edit(navigatorItem, x => x.Enabled = enabled);

        /// <inheritdoc/>
        public void SetNavigatorItemIcon(object navigatorItem, int icon) => Edit(navigatorItem, x => x.Icon = icon);

        /// <inheritdoc/>
        public void SetNavigatorItemModified(object navigatorItem, bool modified)
        {
            var item = AsItem(navigatorItem);
            if (item != null)
            {
                item.Modified = modified;
            }
        }

        /// <inheritdoc/>
        public void SetNavigatorItemStateIcon(object navigatorItem, int stateIcon) => Edit(navigatorItem, x => x.StateIcon = stateIcon);

        /// <inheritdoc/>
        public IEnumerable<string> GetPlatformNamesFromExperiment(object experiment)
        {
            var target = ExperimentOf(experiment);
            if (target == null)
            {
                return new List<string>();
            }
            return target.Items
                .Where(x => x.Kind == HostNavigatorItemKind.Platform || x.Kind == HostNavigatorItemKind.MpMember)
                .Select(x => x.Name)
                .Distinct()
                .ToList();
        }

        #endregion

        #region IProjectExperimentHelper4

        /// <inheritdoc/>
        public ItemDomain GetItemScope(object navigatorItem) => AsItem(navigatorItem)?.Domain ?? ItemDomain.LocalExperiment;

        /// <inheritdoc/>
        public IEnumerable<IDSNavigatorItem> GetNavigatorItemChildren(object navigatorItem)
        {
            var item = AsItem(navigatorItem);
            return item == null ? new List<IDSNavigatorItem>() : item.Children.Cast<IDSNavigatorItem>().ToList();
        }

        /// <inheritdoc/>
        public string GetNavigatorItemDisplayName(object navigatorItem) => AsItem(navigatorItem)?.DisplayName;

        /// <inheritdoc/>
        public object GetNavigatorItemLinkedItem(object navigatorItem) => AsItem(navigatorItem)?.LinkedItem;

        /// <inheritdoc/>
        public string GetNavigatorItemName(object navigatorItem) => AsItem(navigatorItem)?.Name;

        /// <inheritdoc/>
        public object GetNavigatorItemUserDataUnknown(object navigatorItem) => AsItem(navigatorItem)?.UserDataUnknown;

        /// <inheritdoc/>
        public string GetPlatformTargetName(string platformName) => "Platform." + platformName;

        /// <inheritdoc/>
        public bool IsNavigatoritemLink(object navigatorItem) => AsItem(navigatorItem)?.LinkedItem != null;

        /// <inheritdoc/>
        public bool IsSyncGroupItem(object navigatorItem) => AsItem(navigatorItem)?.Kind == HostNavigatorItemKind.SyncGroup;

        /// <inheritdoc/>
        public bool NavigatorItemContainsTarget(object navigatorItem, string target)
        {
            return AsItem(navigatorItem)?.Targets.Contains(target) ?? false;
        }

        /// <inheritdoc/>
        public void SetNavigatorItemCustomRemove(object navigatorItem, bool customRemove) => Edit(navigatorItem, x => x.CustomRemove = customRemove);

        /// <inheritdoc/>
        public void SetNavigatorItemTargets(object navigatorItem, string target)
        {
            var item = AsItem(navigatorItem);
            if (item != null && target != null && !item.Targets.Contains(target))
            {
                item.Targets.Add(target);
            }
        }

        /// <inheritdoc/>
        public void SetNavigatorItemUserDataUnknown(object navigatorItem, object userData = null) => Edit(navigatorItem, x => x.UserDataUnknown = userData);

        #endregion

        #region IProjectExperimentHelper5

        /// <inheritdoc/>
        public void AddItemToExperiment(object navigatorItem, object parentItem)
        {
            var item = AsItem(navigatorItem);
            var parent = AsItem(parentItem) ?? Active?.PlatformRoot;
            if (item == null || parent == null)
            {
                return;
            }
            parent.AddChild(item);
            foreach (var added in item.Descendants())
            {
                added.Domain = ItemDomain.LocalExperiment;
            }
        }

        /// <inheritdoc/>
        public void AddItemsToExperiment(IEnumerable<object> navigatorItems, object parentItem)
        {
            foreach (var item in (navigatorItems ?? Enumerable.Empty<object>()).ToList())
            {
                AddItemToExperiment(item, parentItem);
            }
        }

        /// <inheritdoc/>
        public object CreateChildItemForSyncGroup(IPlatformObject platform, int iconOffset, int stateIconOffset)
        {
            if (platform == null)
            {
                return null;
            }
            var item = new HostNavigatorItem(HostNavigatorItemKind.SyncGroupChild, platform.PoExperimentName, platform.PoDisplayName) { Platform = platform };
            SetIcons(item, platform, iconOffset, stateIconOffset);
            return item;
        }

        /// <inheritdoc/>
        public object CreateNavigatorItemForExperimentNode(IExperimentNode node, int iconOffset, int stateIconOffset)
        {
            return node == null ? null : NewNodeItem(node, iconOffset, stateIconOffset);
        }

        /// <inheritdoc/>
        public object CreateNavigatorItemForPlatformGroupMember(IPlatformObject member, int iconOffset, int stateIconOffset)
        {
            if (member == null)
            {
                return null;
            }
            var item = new HostNavigatorItem(HostNavigatorItemKind.MpMember, member.PoExperimentName, member.PoDisplayName)
            {
                Platform = member,
                UserDataUnknown = member.PoInternalInterfaces,
            };
            SetIcons(item, member, iconOffset, stateIconOffset);
            return item;
        }

        /// <inheritdoc/>
        public object CreateNavigatorItemForPlatformObject(IPlatformObject platform, int iconOffset, int stateIconOffset)
        {
            return platform == null ? null : NewPlatformItem(platform, iconOffset, stateIconOffset);
        }

        /// <inheritdoc/>
        public object CreateNavigatorItemForSyncGroup(string displayName, int iconOffset)
        {
            return new HostNavigatorItem(HostNavigatorItemKind.SyncGroup, displayName, displayName) { Icon = iconOffset, CustomRemove = true };
        }

        /// <inheritdoc/>
        public IDictionary<IExperimentNode, object> CreateNavigatorItemsForExperimentNodes(IEnumerable<IExperimentNode> nodes, int iconOffset, int stateIconOffset)
        {
            var items = new Dictionary<IExperimentNode, object>();
            foreach (var node in nodes ?? Enumerable.Empty<IExperimentNode>())
            {
                if (node != null && !items.ContainsKey(node))
                {
                    items.Add(node, NewNodeItem(node, iconOffset, stateIconOffset));
                }
            }
            return items;
        }

        /// <inheritdoc/>
        public void DisableSyncGroupChildItem(object navigatorItem) => Edit(navigatorItem, x => x.Enabled = false);

        /// <inheritdoc/>
        public void EnableSyncGroupChildItem(object navigatorItem) => Edit(navigatorItem, x => x.Enabled = true);

        /// <inheritdoc/>
        public string GetActiveExperimentsName() => Active?.Name;

        /// <inheritdoc/>
        public object GetActiveProject() => Project;

        /// <inheritdoc/>
        public object GetCorrespondingSyncGroupItem(string syncGroupName)
        {
            var groups = ExperimentItems().Where(x => x.Kind == HostNavigatorItemKind.SyncGroup).ToList();
            return groups.FirstOrDefault(x => x.Name == syncGroupName) ?? groups.FirstOrDefault(x => x.DisplayName == syncGroupName);
        }

        /// <inheritdoc/>
        public void GetPlatformDisplayNames(bool allExperiments, bool activeExperiment, ref List<string> displayNames)
        {
            displayNames = displayNames ?? new List<string>();
            var experiments = new List<HostExperiment>();
            if (allExperiments && Project != null)
            {
                experiments.AddRange(Project.Experiments);
            }
            if (activeExperiment && Active != null && !experiments.Contains(Active))
            {
                experiments.Add(Active);
            }
            foreach (var experiment in experiments)
            {
                AddDisplayNames(experiment, displayNames);
            }
        }

        /// <inheritdoc/>
        public void GetPlatformDisplayNames(object experiment, ref List<string> displayNames)
        {
            displayNames = displayNames ?? new List<string>();
            var target = ExperimentOf(experiment);
            if (target != null)
            {
                AddDisplayNames(target, displayNames);
            }
        }

        /// <inheritdoc/>
        public object GetRootItem() => Active?.PlatformRoot;

        /// <inheritdoc/>
        public object GetSyncGroupChildItem(object syncGroupItem, string platformName)
        {
            var group = AsItem(syncGroupItem);
            if (group == null)
            {
                return null;
            }
            return group.Children.FirstOrDefault(x => x.Kind == HostNavigatorItemKind.SyncGroupChild && x.Name == platformName)
                ?? group.Children.FirstOrDefault(x => x.Kind == HostNavigatorItemKind.SyncGroupChild && x.DisplayName == platformName);
        }

        /// <inheritdoc/>
        public bool IsPlatformNameInAnyExperiment(string platformName, out IList<string> experimentNames)
        {
            experimentNames = new List<string>();
            foreach (var experiment in Project?.Experiments ?? new List<HostExperiment>())
            {
                if (experiment.Items.Any(x => (x.Kind == HostNavigatorItemKind.Platform || x.Kind == HostNavigatorItemKind.MpMember) && x.Name == platformName))
                {
                    experimentNames.Add(experiment.Name);
                }
            }
            return experimentNames.Count > 0;
        }

        /// <inheritdoc/>
        public bool IsSyncGroupChildItem(object navigatorItem) => AsItem(navigatorItem)?.Kind == HostNavigatorItemKind.SyncGroupChild;

        /// <inheritdoc/>
        public void RemoveNavigatorItem(object navigatorItem, bool fromProject = false)
        {
            var item = AsItem(navigatorItem);
            if (item == null || item.ParentItem == null)
            {
                return;
            }
            // A platform item goes only when the subscribers agree, as when the user removes it.
            if (item.Kind == HostNavigatorItemKind.Platform)
            {
                RequestRemove(item);
                return;
            }
            Detach(item);
        }

        private void Detach(HostNavigatorItem item)
        {
            item.Detach();
            if (item.Kind == HostNavigatorItemKind.Platform)
            {
                PlatformItemRemoved?.Invoke(this, new NavigatorItemEventArgs(item));
            }
        }

        /// <inheritdoc/>
        public void SaveProject() => Project?.Save();

        /// <inheritdoc/>
        public void SetSyncGroupItemName(object navigatorItem, string name)
        {
            var item = AsItem(navigatorItem);
            if (item != null)
            {
                item.Name = name;
            }
        }

        #endregion

        #region IProjectExperimentHelper6 and 8, IProjectNavigatorItemHelper

        /// <inheritdoc/>
        public void SetNavigatorItemRestoreInfoDisplayName(object navigatorItem, string platformName, string displayName)
        {
            var item = AsItem(navigatorItem);
            if (item != null && platformName != null)
            {
                item.RestoreInfoDisplayNames[platformName] = displayName;
                // An item that stands for the platform shows the name it is restored with.
                if (item.Name == platformName)
                {
                    item.DisplayName = displayName;
                }
            }
        }

        /// <inheritdoc/>
        public void CreateAndDisplayAddPlatformWizard()
        {
            RequestWizardPages(AddPlatformWizardPurpose);
            using (var wizard = new torneTec.Common.Types.Wizard.WizardDialog { Text = "Add Platform/Device" })
            {
                LastWizardPages.ForEach(x => wizard.AddWizardPane(x.PropertyObject as System.Windows.Forms.Control));
                wizard.ShowWizard();
            }
        }

        /// <summary>Asks the subscribers for the wizard pages of the purpose; they are kept, highest priority first.</summary>
        public List<IPageInfo> RequestWizardPages(int purpose)
        {
            var args = new ProvideWizardPagesEventArgs(purpose);
            OnProvideWizardPages?.Invoke(ref args);
            LastWizardPages.Clear();
            LastWizardPages.AddRange(args.WizardPages.OrderByDescending(x => x.Priority));
            return LastWizardPages;
        }

        /// <inheritdoc/>
        public void RemoveItem(IExperimentNode node)
        {
            var item = AllItems().FirstOrDefault(x => x.ExperimentNode == node);
            if (item != null)
            {
                RemoveNavigatorItem(item);
            }
        }

        #endregion

        #region Further host functions the plug-in calls

        /// <summary>Hides or shows the navigator item.</summary>
        public void SetNavigatorItemHidden(object navigatorItem, bool hidden) => Edit(navigatorItem, x => x.Hidden = hidden);

        /// <summary>Marks the navigator item to be deleted (or not).</summary>
        public void SetNavigatorItemToBeDeleted(object navigatorItem, bool toBeDeleted) => Edit(navigatorItem, x => x.ToBeDeleted = toBeDeleted);

        /// <summary>Marks the navigator item as not removable by the user (or removable).</summary>
        public void SetNavigatorItemNoRemove(object navigatorItem, bool noRemove) => Edit(navigatorItem, x => x.NoRemove = noRemove);

        /// <summary>Gets the hardware configurations folder of the active experiment, or null.</summary>
        public object GetHardwareConfigurationsFolderItem() => Active?.HardwareConfigurationsFolder;

        /// <summary>Gets the active application of the platform, or null.</summary>
        public string GetActiveApplicationForPlatform(string platformName)
        {
            if (Project == null || platformName == null)
            {
                return null;
            }
            return Project.ActiveApplications.TryGetValue(platformName, out string application) ? application : null;
        }

        /// <summary>Sets (or with null clears) the active application of the platform.</summary>
        public void SetActiveApplicationForPlatform(string platformName, string application)
        {
            if (Project == null || platformName == null)
            {
                return;
            }
            if (application == null)
            {
                Project.ActiveApplications.Remove(platformName);
            }
            else
            {
                Project.ActiveApplications[platformName] = application;
            }
        }

        /// <summary>Adds the platform (with its member items) to the project tree.</summary>
        public HostNavigatorItem AddPlatformToProject(IPlatformObject platform)
        {
            if (Project == null || platform == null)
            {
                return null;
            }
            var item = FindItem(ProjectItems(), HostNavigatorItemKind.Platform, platform);
            if (item == null)
            {
                item = NewPlatformItem(platform, 0, 0);
                foreach (var member in (platform as IPlatformGroup)?.GetChildren() ?? Enumerable.Empty<IPlatformObject>())
                {
                    item.AddChild((HostNavigatorItem)CreateNavigatorItemForPlatformGroupMember(member, 0, 0));
                }
                Project.PlatformRoot.AddChild(item);
            }
            return item;
        }

        /// <summary>Prints the project and its experiments as indented text.</summary>
        public string Dump()
        {
            var text = new StringBuilder();
            if (Project == null)
            {
                return "(no project)" + Environment.NewLine;
            }
            DumpItem(Project.RootItem, 0, text);
            foreach (var experiment in Project.Experiments)
            {
                text.Append(experiment == Active ? "* " : "  ");
                DumpItem(experiment.RootItem, 0, text);
            }
            return text.ToString();
        }

        #endregion

        #region Private helpers

        private static HostNavigatorItem AsItem(object navigatorItem) => navigatorItem as HostNavigatorItem;

        private static void Edit(object navigatorItem, Action<HostNavigatorItem> change)
        {
            var item = AsItem(navigatorItem);
            if (item != null)
            {
                change(item);
            }
        }

        private static bool Matches(HostNavigatorItem item, IPlatformObject platform)
        {
            return platform != null && (item.Platform == platform || (item.Name != null && item.Name == platform.PoExperimentName));
        }

        private static HostNavigatorItem FindItem(IEnumerable<HostNavigatorItem> items, HostNavigatorItemKind kind, IPlatformObject platform)
        {
            if (platform == null)
            {
                return null;
            }
            var candidates = items.Where(x => x.Kind == kind).ToList();
            return candidates.FirstOrDefault(x => x.Platform == platform) ?? candidates.FirstOrDefault(x => Matches(x, platform));
        }

        private static List<IPlatformObject> PlatformsOf(IEnumerable<HostNavigatorItem> items)
        {
            return items.Where(x => x.Kind == HostNavigatorItemKind.Platform && x.Platform != null)
                .Select(x => x.Platform)
                .Distinct()
                .ToList();
        }

        private static void AddDisplayNames(HostExperiment experiment, List<string> displayNames)
        {
            foreach (var item in experiment.Items.Where(x => x.Kind == HostNavigatorItemKind.Platform || x.Kind == HostNavigatorItemKind.MpMember))
            {
                var name = item.Platform?.PoDisplayName ?? item.DisplayName;
                if (name != null && !displayNames.Contains(name))
                {
                    displayNames.Add(name);
                }
            }
        }

        private static void SetIcons(HostNavigatorItem item, IPlatformObject platform, int iconOffset, int stateIconOffset)
        {
            int treeIcon = 0;
            int overlay = 0;
            if (platform.PoInternalInterfaces is INavigatorNodes nodes)
            {
                nodes.GetNodeTreeIcon("Device", out treeIcon);
                nodes.GetNodeStateOverlay("Device", out overlay);
            }
            item.Icon = iconOffset + treeIcon;
            item.StateIcon = stateIconOffset + overlay;
        }

        private static void DumpItem(HostNavigatorItem item, int depth, StringBuilder text)
        {
            text.Append(new string(' ', depth * 2))
                .Append('[').Append(item.Kind).Append("] ")
                .Append(item.Name);
            if (item.DisplayName != item.Name)
            {
                text.Append(" \"").Append(item.DisplayName).Append('"');
            }
            text.Append(" icon=").Append(item.Icon).Append(" state=").Append(item.StateIcon);
            if (!item.Enabled)
            {
                text.Append(" disabled");
            }
            if ((item.ExtendedFlags & 1024) != 0)
            {
                text.Append((item.ExtendedFlags & 2048) != 0 ? " [x]" : " [ ]");
            }
            if (item.Hidden)
            {
                text.Append(" hidden");
            }
            if (item.Modified)
            {
                text.Append(" modified");
            }
            if (item.Selected)
            {
                text.Append(" selected");
            }
            if (item.UserDataUnknown != null)
            {
                text.Append(" userdata");
            }
            if (item.Targets.Count > 0)
            {
                text.Append(" targets=").Append(string.Join(",", item.Targets));
            }
            if (item.TextMode != 0)
            {
                text.Append(" text=").Append((TextMode)item.TextMode);
            }
            text.AppendLine();
            foreach (var child in item.Children)
            {
                DumpItem(child, depth + 1, text);
            }
        }

        private IEnumerable<HostNavigatorItem> ExperimentItems()
        {
            return Active?.Items ?? Enumerable.Empty<HostNavigatorItem>();
        }

        private IEnumerable<HostNavigatorItem> ProjectItems()
        {
            return Project?.RootItem.Descendants() ?? Enumerable.Empty<HostNavigatorItem>();
        }

        private IEnumerable<HostNavigatorItem> AllItems()
        {
            if (Project == null)
            {
                return Enumerable.Empty<HostNavigatorItem>();
            }
            return Project.RootItem.Descendants().Concat(Project.Experiments.SelectMany(x => x.Items));
        }

        private IPlatformObject FindPlatformByName(string name)
        {
            if (name == null)
            {
                return null;
            }
            return AllItems().Where(x => x.Platform != null && x.Platform.PoExperimentName == name).Select(x => x.Platform).FirstOrDefault() ?? PlatformByName?.Invoke(name);
        }

        private HostExperiment ExperimentOf(object experiment)
        {
            if (experiment == null)
            {
                return Active;
            }
            if (experiment is HostExperiment hostExperiment)
            {
                return hostExperiment;
            }
            string name = (experiment as IDSExperiment)?.Name ?? experiment as string;
            return Project?.FindExperiment(name);
        }

        private HostNavigatorItem NewPlatformItem(IPlatformObject platform, int iconOffset, int stateIconOffset)
        {
            HostNavigatorItem item;
            if (platform is IExperimentTree tree && tree.Root != null)
            {
                item = NewNodeItem(tree.Root, iconOffset, stateIconOffset);
            }
            else
            {
                item = new HostNavigatorItem(HostNavigatorItemKind.Platform, platform.PoExperimentName, platform.PoDisplayName);
                SetIcons(item, platform, iconOffset, stateIconOffset);
            }
            item.Platform = platform;
            item.UserDataUnknown = platform.PoInternalInterfaces;
            return item;
        }

        private HostNavigatorItem NewNodeItem(IExperimentNode node, int iconOffset, int stateIconOffset)
        {
            // The root node of a platform's tree stands for the platform; a node with a platform as
            // source stands for a member; every other node is a plain experiment node item.
            var owner = node.OwnerExtension as IPlatformObject;
            var source = node.Source as IPlatformObject;
            HostNavigatorItem item;
            if (owner is IExperimentTree ownerTree && ownerTree.Root == node)
            {
                item = new HostNavigatorItem(HostNavigatorItemKind.Platform, owner.PoExperimentName, node.NodeDisplayText) { Platform = owner };
            }
            else if (source != null)
            {
                item = new HostNavigatorItem(HostNavigatorItemKind.MpMember, source.PoExperimentName, node.NodeDisplayText) { Platform = source };
            }
            else
            {
                item = new HostNavigatorItem(HostNavigatorItemKind.ExperimentNode, Convert.ToString(node.Name), node.NodeDisplayText);
            }
            item.ExperimentNode = node;
            item.UniqueID = Convert.ToString(node.UniqueID);
            item.Icon = iconOffset + node.NodeIcon;
            item.StateIcon = stateIconOffset + node.StateIcon;
            // The items of the root's children are added by the plug-in itself.
            foreach (IExperimentNode child in item.Kind == HostNavigatorItemKind.Platform ? Enumerable.Empty<IExperimentNode>() : node.Children ?? Enumerable.Empty<IExperimentNode>())
            {
                item.AddChild(NewNodeItem(child, iconOffset, stateIconOffset));
            }
            return item;
        }

        #endregion
    }
}
