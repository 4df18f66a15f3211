// Stand-in for the host's own features and services that the plug-in looks up: platform icons,
// progress bar, property grid, interface connection refresh, proposed calibration, context menus,
// product settings, navigator, component services, platform system dialogs and measurement bookmarks.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using torneTec.CmnDSMDMInterfacesLib;
using torneTec.Common.Foundation.GUIDataStructures;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.Internal;

namespace torneTec.Common.FeatureManager
{
    /// <summary>The host's platform icons: one coloured image per icon index.</summary>
    public class HostPlatformIcons : IPlatformIconProvider
    {
        private readonly ImageList icons = new ImageList();

        /// <summary>Initializes the icons.</summary>
        public HostPlatformIcons()
        {
            foreach (Color color in new[] { Color.Gray, Color.Green, Color.Red, Color.Blue, Color.Orange, Color.Purple, Color.Brown, Color.Black })
            {
                var image = new Bitmap(16, 16);
                using (Graphics graphics = Graphics.FromImage(image))
                {
                    graphics.Clear(color);
                }
                icons.Images.Add(image);
            }
        }

        /// <inheritdoc/>
        public ImageList GetExperimentIcons() => icons;

        /// <inheritdoc/>
        public int IconOffset => 0;

        /// <inheritdoc/>
        public int StateIconOffset => icons.Images.Count / 2;
    }

    /// <summary>The host's progress bar: activities with their description, range and progress.</summary>
    public class HostProgressProvider : IAdvancedProgressProvider
    {
        /// <summary>Gets the activities by id: description, range, progress.</summary>
        public Dictionary<int, Tuple<string, int, int>> Activities { get; } = new Dictionary<int, Tuple<string, int, int>>();

        /// <inheritdoc/>
        public int AttachToGlobalActivity(int weight, string description, int range)
        {
            int id = Activities.Count + 1;
            Activities[id] = Tuple.Create(description, range, 0);
            return id;
        }

        /// <inheritdoc/>
        public void ChangeDescription(int activity, string description)
        {
            if (Activities.TryGetValue(activity, out var entry))
            {
                Activities[activity] = Tuple.Create(description, entry.Item2, entry.Item3);
            }
        }

        /// <inheritdoc/>
        public void Progress(int activity, int progress)
        {
            if (Activities.TryGetValue(activity, out var entry))
            {
                Activities[activity] = Tuple.Create(entry.Item1, entry.Item2, progress);
            }
        }
    }

    /// <summary>The host's property grid: shows the selected object.</summary>
    public class HostXGridProvider : IXGridProvider
    {
        /// <summary>Gets the object shown.</summary>
        public object SelectedObject { get; private set; }

        /// <summary>Gets or sets what receives the objects shown.</summary>
        public Action<string> Log { get; set; } = _ => { };

        /// <inheritdoc/>
        public void SetSelectedObject(object selectedObject, string typeName)
        {
            SelectedObject = selectedObject;
            Log("Property grid: " + typeName + " " + ((selectedObject as IPlatformObject)?.PoDisplayName ?? selectedObject?.GetType().Name));
        }
    }

    /// <summary>The host's interface connections: a refresh is reported to the subscribers.</summary>
    public class HostRefreshInterfaceConnectionProvider : IRefreshInterfaceConnectionProvider
    {
        /// <summary>Gets or sets what receives the refreshes.</summary>
        public Action<string> Log { get; set; } = _ => { };

        /// <inheritdoc/>
        public void RefreshInterfaceConnections(IEnumerable<IPlatformObject> platforms)
        {
            Log("Host RefreshInterfaceConnections");
            InterfaceConnectionsRefreshed?.Invoke(this, new RefreshInterfaceConnectionEventArgs());
        }

        /// <inheritdoc/>
        public event EventHandler<RefreshInterfaceConnectionEventArgs> InterfaceConnectionsRefreshed;
    }

    /// <summary>The host's proposed calibration.</summary>
    public class HostProposedCalibration : ToolAutomation.ControlDeskNG.IXaProposedCalibration
    {
    }

    /// <summary>The host's context menu provider: asks the subscribers for the items of a node's menu.</summary>
    public class HostContextMenuProvider : IProvideMenu
    {
        /// <summary>Collects the menu items the subscribers provide for the node.</summary>
        public MenuRequiredEventArgs RequestMenu(IHardwareNode node)
        {
            var args = new MenuRequiredEventArgs(node);
            MenuItemsRequired?.Invoke(this, args);
            return args;
        }

        /// <inheritdoc/>
        public event EventHandler<MenuRequiredEventArgs> MenuItemsRequired;
    }

    /// <summary>The host's product settings, kept in memory.</summary>
    public class HostProductSettings : IProductSettingsProviderInternal
    {
        private readonly Dictionary<string, object> settings = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        /// <inheritdoc/>
        public object ReadSetting(string section, string key, object defaultValue, Type type)
        {
            return settings.TryGetValue(section + "/" + key, out object value) ? Convert.ChangeType(value, type) : defaultValue;
        }

        /// <inheritdoc/>
        public void WriteSetting(string section, string key, object value)
        {
            settings[section + "/" + key] = value;
        }
    }

    /// <summary>The host's navigator of the platforms.</summary>
    public class HostNavigator : IPlatformNavigatorProvider
    {
    }

    /// <summary>The host application's services.</summary>
    public class HostComponentServices : IComponentServices
    {
        /// <summary>Gets the application variables set.</summary>
        public Dictionary<string, string> Variables { get; } = new Dictionary<string, string>();

        /// <inheritdoc/>
        public IntPtr ApplicationWindow => IntPtr.Zero;

        /// <inheritdoc/>
        public object CWinApp => this;

        /// <inheritdoc/>
        public void SetApplicationVariable(string name, string value)
        {
            Variables[name] = value;
        }
    }

    /// <summary>The host's platform system: the dialog that adds several platforms.</summary>
    public class HostPlatformSystemProvider : IPlatformSystemProvider
    {
        /// <summary>Gets how often the dialog was asked for.</summary>
        public int DialogRequests { get; private set; }

        /// <summary>Gets or sets what receives the dialog requests.</summary>
        public Action<string> Log { get; set; } = _ => { };

        /// <inheritdoc/>
        public void OpenAddMultiplePlatformsDialog()
        {
            DialogRequests++;
            Log("Host OpenAddMultiplePlatformsDialog");
        }
    }

    /// <summary>The host's measurement bookmarks.</summary>
    public class HostBookmarkManager : IDSMeasurementBookmarkManager
    {
        /// <summary>Gets the bookmarks set: caption and description.</summary>
        public List<string> Bookmarks { get; } = new List<string>();

        /// <summary>Gets or sets what receives each bookmark set.</summary>
        public Action<string> Log { get; set; }

        /// <inheritdoc/>
        public void SetBookmark(string caption, string description, int kind, object timestamp)
        {
            Bookmarks.Add(caption + ": " + description);
            Log?.Invoke("Bookmark " + kind + " at " + timestamp + ": " + caption + ": " + description);
        }
    }
}
