// Stand-in for the host's devices: the platform classes the platform-types configuration names
// (each gives its platform type), the module platform with its member processors, the experiment
// tree platform with its root node, and the small parts of a device (assignment, menu entry, page).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using torneTec.InterfaceDefinitions.CDNGPlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.Assignment;
using torneTec.InterfaceDefinitions.PlatformManagement.Internal;
using torneTec.InterfaceDefinitions.PlatformManagement.MPPlatformInterfaces;
using torneTec.InterfaceDefinitions.PlatformManagement.PlatformInterfaces;

namespace torneTec.PlatformObjects.Devices
{
    /// <summary>A simulated platform on the host PC.</summary>
    public class SimulatedPlatform : DevicePlatform
    {
        /// <summary>Initializes the platform.</summary>
        public SimulatedPlatform() : base(PfmPlatformType.SimGeneric) { }
    }

    /// <summary>A virtual ECU.</summary>
    public class VirtualEcuPlatform : DevicePlatform
    {
        /// <summary>Initializes the platform.</summary>
        public VirtualEcuPlatform() : base(PfmPlatformType.PfmPlatformVirtualEcu) { }
    }

    /// <summary>A rapid prototyping unit; also the member processor of a module platform.</summary>
    public class RapidPrototypingPlatform : DevicePlatform
    {
        /// <summary>Initializes the platform.</summary>
        public RapidPrototypingPlatform() : base(PfmPlatformType.eRapidProtoPlatformRTI1006) { }
    }

    /// <summary>A platform reached through the test interface.</summary>
    public class XilApiPlatform : DevicePlatform
    {
        /// <summary>Initializes the platform.</summary>
        public XilApiPlatform() : base(PfmPlatformType.XilApi) { }
    }

    /// <summary>A discontinued access point.</summary>
    public class AccessPointPlatform : DevicePlatform
    {
        /// <summary>Initializes the platform.</summary>
        public AccessPointPlatform() : base(PfmPlatformType.pfmPlatformTypeAccessPoint) { }
    }

    /// <summary>An ECU; its configuration is validated against the connected ECU.</summary>
    public class EcuPlatform : DevicePlatform, IDSConfigCompatibleForValidation
    {
        /// <summary>Initializes the platform.</summary>
        public EcuPlatform() : base(PfmPlatformType.Ecu) { }
    }

    /// <summary>The user interface of a simulator (VEOS); its model may run in real time or not.</summary>
    public class VeosPlatform : DevicePlatform, IVirtualValidationProperties
    {
        /// <summary>Initializes the platform.</summary>
        public VeosPlatform() : base(PfmPlatformType.VEOSUserInterface) { }

        /// <inheritdoc/>
        public bool ModelIsExecutedInRealTime { get; set; } = true;

        /// <inheritdoc/>
        public bool ModelIsExecutedInRealTimeEditable => true;
    }

    /// <summary>A module platform: a group of member processors; an experiment holds one.</summary>
    [MaximumOfExperimentInstances(1)]
    public class GenericModulePlatform : DevicePlatform, IPlatformGroup, IPlatformGroupEvents, IMPConfiguration, IMultiprocessorPlatform
    {
        private readonly List<DevicePlatform> members = new List<DevicePlatform>();
        private readonly MemberCollection collection;

        /// <summary>Initializes the platform.</summary>
        public GenericModulePlatform() : base(PfmPlatformType.GenericModulePlatform)
        {
            collection = new MemberCollection(this);
        }

        /// <summary>Gets the members without asking for missing ones.</summary>
        internal IEnumerable<DevicePlatform> Members => members;

        /// <inheritdoc/>
        protected override IEnumerable<IAssignmentInfo> MemberAssignments => members.Select(m => m.AssignmentInfo).ToList();

        /// <summary>Adds a member processor and raises ChildAdded.</summary>
        public void AddMember(DevicePlatform member)
        {
            Adopt(member);
            ChildAdded?.Invoke(this, member);
        }

        /// <summary>Gets the members; while there are none but the assignment names some, ChildrenRequested asks for them first.</summary>
        public IEnumerable<IPlatformObject> GetChildren()
        {
            if (members.Count == 0 && AssignmentInfo.Children.Any())
            {
                collection.RaiseChildrenRequested();
            }
            return members.Cast<IPlatformObject>().ToList();
        }

        /// <inheritdoc/>
        public IPlatformObject[] GetChildren(ChildrenSelection selection) => GetChildren().Where(m => selection == ChildrenSelection.All || m.PoActive).ToArray();

        /// <inheritdoc/>
        public IPlatformObject GetChild(string name) => GetChildren().FirstOrDefault(m => m.PoExperimentName == name);

        /// <inheritdoc/>
        IMPPlatformCollection IMPConfiguration.Platforms => collection;

        /// <inheritdoc/>
        List<IPlatformObject> IMultiprocessorPlatform.Platforms => GetChildren().ToList();

        /// <summary>Connects the group, then each member that finds its hardware.</summary>
        public override void Connect()
        {
            base.Connect();
            foreach (DevicePlatform member in GetChildren().OfType<DevicePlatform>())
            {
                try
                {
                    member.Connect();
                }
                catch (COMException)
                {
                }
            }
        }

        /// <summary>Disconnects the members, then the group.</summary>
        public override void Disconnect()
        {
            members.ForEach(m => m.Disconnect());
            base.Disconnect();
        }

        /// <summary>Tells the visibility of a member when it becomes active or inactive.</summary>
        internal void MemberVisibilityChanged(DevicePlatform member) => collection.RaiseSetPlatformVisibility(member);

        private void Adopt(DevicePlatform member)
        {
            member.Parent = this;
            member.SetProperty(PlatformProperty.ModulePlatformMember, true);
            members.Add(member);
        }

        /// <inheritdoc/>
        public event PlatformGroupChildEventHandler ChildAdded;

        /// <inheritdoc/>
        public event PlatformGroupChildEventHandler ChildRemoved;

        /// <summary>The member collection of the module platform.</summary>
        private sealed class MemberCollection : IMPPlatformCollection
        {
            private readonly GenericModulePlatform group;

            public MemberCollection(GenericModulePlatform group)
            {
                this.group = group;
            }

            public event EventHandler<CollectionEventArgs> ChildrenRequested;
            public event EventHandler<SetVisibilityEventArgs> SetPlatformVisibility;
            public void RaiseChildrenRequested() => ChildrenRequested?.Invoke(group, new CollectionEventArgs(group));
            public void RaiseSetPlatformVisibility(DevicePlatform member) => SetPlatformVisibility?.Invoke(group, new SetVisibilityEventArgs(member, member.PoActive));
            public void InsertNoAddChildEvent(IPlatformObject platform) => group.Adopt((DevicePlatform)platform);

            public void Remove(IPlatformObject platform)
            {
                if (group.members.Remove(platform as DevicePlatform))
                {
                    ((DevicePlatform)platform).Parent = null;
                    group.ChildRemoved?.Invoke(group, platform);
                }
            }

            public IEnumerator<IPlatformObject> GetEnumerator() => group.GetChildren().GetEnumerator();
            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }
    }

    /// <summary>An experiment tree application: shows itself as the root node of its own tree, with its loaded application below.</summary>
    public class ExperimentTreePlatform : DevicePlatform, IExperimentTree, IHardwareTree
    {
        private readonly ExperimentNode root;

        /// <summary>Initializes the platform.</summary>
        public ExperimentTreePlatform() : base(PfmPlatformType.ExperimentTreeApplication)
        {
            root = new ExperimentNode(this, "Extension", new ExperimentNode(this, "LoadableApplication"));
        }

        /// <inheritdoc/>
        public IExperimentNode Root => root;

        /// <summary>Gets the nodes the predicate accepts: the root node and the application node.</summary>
        public IEnumerable<IExperimentNode> FindNodes(Func<IExperimentNode, bool> predicate) => new IExperimentNode[] { root }.Concat(root.Children).Where(predicate).ToList();

        /// <summary>Tells the root node's subscribers that name, icons or enable state changed.</summary>
        protected override void OnChanged() => root?.RaiseModified();

        /// <summary>A node: the root shows the platform, the application node its application; both have the device's menu entries as context menu.</summary>
        private sealed class ExperimentNode : IExperimentNode, IExperimentNodeContextMenu
        {
            private readonly ExperimentTreePlatform platform;
            private readonly ExperimentNode[] children;

            public ExperimentNode(ExperimentTreePlatform platform, string nodeType, params ExperimentNode[] children)
            {
                this.platform = platform;
                NodeType = nodeType;
                this.children = children;
            }

            public event EventHandler<ExperimentNodeModifiedEventArgs> NodeModified;
            public int NodeIcon => platform.TreeIcon;
            public int StateIcon => platform.StateOverlay == 5 ? 1 : platform.StateOverlay == 6 ? 2 : 0;
            public IEnumerable<IExperimentNode> Children => children;
            public IExperimentNodeContextMenu ContextMenu => this;
            public IEnumerable<IExperimentNodeContextMenuItem> MenuItems => platform.MenuEntries;
            public bool EnabledState => platform.EnablePlatform;
            private bool IsRoot => NodeType == "Extension";
            public string NodeDisplayText => IsRoot ? platform.PoDisplayName : "Application";
            public string NodeType { get; }
            public IPlatformObject OwnerExtension => platform;
            public object Source => IsRoot ? platform : null;
            public string Name => IsRoot ? platform.PoExperimentName : "Application";
            public string UniqueID => (IsRoot ? "Node" : "Application") + platform.DeviceId;
            public void RaiseModified() => NodeModified?.Invoke(this, new ExperimentNodeModifiedEventArgs(this, null, null));
        }
    }

    /// <summary>The assignment of a platform to hardware.</summary>
    internal sealed class DeviceAssignment : IAssignmentInfo
    {
        public PfmAssignmentMode Mode { get; set; }
        public PfmInterfaceConnectionType ConnectionType { get; set; }
        public string NetClient { get; set; }
        public string BoardName { get; set; }
        public int PortAddress { get; set; }
        public string SerialNumber { get; set; }
        public string ProcessorName { get; set; }
        /// <summary>Gets or sets the platform type name of the assigned processor (read by the register information).</summary>
        public string PlatformType { get; set; }
        public IEnumerable<IAssignmentInfo> Children { get; set; } = new IAssignmentInfo[0];
    }

    /// <summary>A context menu entry of a device with its handler.</summary>
    internal sealed class MenuEntry : IExperimentNodeContextMenuItem
    {
        public MenuEntry(int commandId, string displayText, Action handler)
        {
            CommandID = commandId;
            DisplayText = displayText;
            Handler = handler;
        }

        public Action Handler { get; }
        public bool ShowsWizard { get; set; }
        /// <summary>Gets or sets what an experiment node shows after the handler of an entry that shows a wizard.</summary>
        public Action Wizard { get; set; }
        public IEnumerable<IExperimentNodeContextMenuItem> SubItems => new IExperimentNodeContextMenuItem[0];
        public int CommandID { get; }
        public string DisplayText { get; }
        public bool Enabled => true;
        public bool Visible => true;

        /// <summary>Chosen on an experiment node: the handler runs, then the entry's wizard.</summary>
        public void Execute()
        {
            Handler();
            Wizard?.Invoke();
        }
    }

    /// <summary>The configuration page of a device: its description in a text box.</summary>
    internal sealed class DevicePage : UserControl
    {
        public DevicePage(DevicePlatform device)
        {
            Name = "DevicePage";
            device.GetProperty(PlatformProperty.PoDescription, out object description);
            var box = new TextBox { Name = "Description", Text = description as string, Dock = DockStyle.Top };
            box.TextChanged += (s, e) => device.SetProperty(PlatformProperty.PoDescription, box.Text);
            Controls.Add(box);
            Controls.Add(new Label { Text = "Description of " + device.PoDisplayName + ":", Dock = DockStyle.Top });
        }

        /// <summary>Shows the page of the device in a dialog: OK keeps the edited description, Cancel restores it.</summary>
        public static void Edit(DevicePlatform device)
        {
            device.GetProperty(PlatformProperty.PoDescription, out object description);
            using (var form = new Form { Text = "Edit Description" })
            {
                form.Controls.Add(new DevicePage(device) { Dock = DockStyle.Fill });
                form.Controls.Add(new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom });
                form.Controls.Add(new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom });
                if (form.ShowDialog() != DialogResult.OK)
                {
                    device.SetProperty(PlatformProperty.PoDescription, description);
                }
            }
        }
    }
}
