// Stand-in for the host's feature manager: creates the providers named in the plug-in's feature
// configuration, raises the component state events in order and routes the platform events.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.Internal;
using torneTec.PlatformManagement.Foundation;

namespace torneTec.Common.FeatureManager
{
    /// <summary>The host's licence manager: it refuses every licence.</summary>
    public class HostLicenseManager : ILicenseManager
    {
        /// <inheritdoc/>
        public bool HasValidLicense(string license) => false;
    }

    /// <summary>The host's command manager: keeps the handler of each command id.</summary>
    public class HostCommandManager : ICommandManager
    {
        private readonly Dictionary<int, IXDeskCommand> handlers = new Dictionary<int, IXDeskCommand>();

        /// <summary>Gets the registered command ids.</summary>
        public IEnumerable<int> Ids => handlers.Keys;

        /// <summary>Registers a handler for a command id of the host's menus.</summary>
        public void Register(int id, IXDeskCommand handler) => handlers[id] = handler;

        /// <inheritdoc/>
        public void Register(CommandId id, IXDeskCommand handler) => Register((int)id, handler);

        /// <inheritdoc/>
        public void Register(Commands id, IXDeskCommand handler) => Register((int)id, handler);

        /// <inheritdoc/>
        public void Unregister(CommandId id, IXDeskCommand handler) => Unregister((int)id, handler);

        /// <inheritdoc/>
        public void Unregister(Commands id, IXDeskCommand handler) => Unregister((int)id, handler);

        /// <summary>Passes the command to its handler when the handler enables it; false when none is registered or it is disabled.</summary>
        public bool Execute(int id)
        {
            if (!UpdateUi(id, out bool enabled, out _) || !enabled)
            {
                return false;
            }
            handlers[id].OnCommand(id);
            return true;
        }

        /// <summary>Asks the handler for the state of the command; false when none is registered.</summary>
        public bool UpdateUi(int id, out bool enabled, out string text)
        {
            enabled = false;
            text = null;
            if (!handlers.TryGetValue(id, out IXDeskCommand handler))
            {
                return false;
            }
            handler.OnUpdateCommandUi(id, out enabled, out int check, out bool radio, out text);
            return true;
        }

        private void Unregister(int id, IXDeskCommand handler)
        {
            if (handlers.TryGetValue(id, out IXDeskCommand registered) && registered == handler)
            {
                handlers.Remove(id);
            }
        }
    }

    /// <summary>The host's coordinator: it prints the platform events the plug-in passes on.</summary>
    public class HostCoordinator : IPlatformManagementCoordinator, IPlatformManagementCoordinatorInternal
    {
        /// <summary>Gets or sets what receives the coordinator's events.</summary>
        public Action<string> Log { get; set; } = _ => { };

        /// <inheritdoc/>
        public void RaisePlatformAddedEvent(object sender, EventArgs e) => Raise("PlatformAdded", sender);

        /// <inheritdoc/>
        public void RaisePlatformRemovingEvent(object sender, EventArgs e) => Raise("PlatformRemoving", sender);

        /// <inheritdoc/>
        public void RaisePlatformRemovedEvent(object sender, EventArgs e) => Raise("PlatformRemoved", sender);

        /// <inheritdoc/>
        public void RaisePlatformConnectedEvent(object sender, EventArgs e) => Raise("PlatformConnected", sender);

        /// <inheritdoc/>
        public void RaisePlatformDisconnectedEvent(object sender, EventArgs e) => Raise("PlatformDisconnected", sender);

        private void Raise(string name, object sender)
        {
            Log("Coordinator " + name + " " + ((sender as IPlatformObject)?.PoDisplayName ?? sender?.GetType().Name));
        }

        /// <summary>Gets or sets the product context names.</summary>
        public string[] ProductContext { get; set; } = { "ControlDesk" };

        /// <inheritdoc/>
        public string[] GetProductContext() => ProductContext;

        /// <inheritdoc/>
        public object PlatformObjectManager { get; set; }

        /// <inheritdoc/>
        public object CommandManager { get; } = new HostCommandManager();

        /// <inheritdoc/>
        public ILicenseManager LicenseManager { get; } = new HostLicenseManager();
    }

    /// <summary>The host's feature manager.</summary>
    public partial class HostFeatureManager : IFeatureManager, IComponentStateEvents, IPlaformManagementEvents, IPlatformObjectEvents, IObjectFactory
    {
        private readonly Dictionary<string, object> features = new Dictionary<string, object>();
        private readonly List<KeyValuePair<string, FeatureProviderBase>> providers = new List<KeyValuePair<string, FeatureProviderBase>>();
        private readonly Action<string> log;

        /// <summary>Initializes the feature manager; log receives what it does.</summary>
        public HostFeatureManager(Action<string> log)
        {
            this.log = log ?? (_ => { });
            var platformObjectManager = new HostPlatformObjectManager(this);
            PlatformObjectAccess = platformObjectManager;
            ((HostCoordinator)Coordinator).PlatformObjectManager = platformObjectManager;
            ((HostCoordinator)Coordinator).Log = this.log;
        }

        /// <summary>Gets the plug-in's providers by feature name, in creation order.</summary>
        public IEnumerable<KeyValuePair<string, FeatureProviderBase>> Providers => providers;

        /// <inheritdoc/>
        public IPlatformManagementCoordinator Coordinator { get; } = new HostCoordinator();

        /// <summary>Gets or sets the host's platform object access.</summary>
        public object PlatformObjectAccess { get; set; }

        /// <summary>Gets the help ids asked for.</summary>
        public List<uint> HelpRequests { get; } = new List<uint>();

        /// <summary>Adds a feature of the host itself.</summary>
        public void AddFeature(string name, object feature)
        {
            features[name] = feature;
        }

        /// <summary>
        /// Creates the providers of the plug-in's feature configuration in their order. A provider
        /// whose Create fails is logged and left out.
        /// </summary>
        public void LoadConfiguration()
        {
            var assembly = typeof(FeatureProviderBase).Assembly;
            var document = new XmlDocument();
            using (Stream stream = assembly.GetManifestResourceStream("Features.xml"))
            {
                document.Load(stream);
            }
            foreach (XmlElement feature in document.DocumentElement.GetElementsByTagName("Feature"))
            {
                string name = feature.GetAttribute("Name");
                var provider = (FeatureProviderBase)Activator.CreateInstance(assembly.GetType(feature.GetAttribute("Class"), true), true);
                if (!provider.Create(this, feature))
                {
                    log("Create failed: " + name);
                    continue;
                }
                features[name] = provider;
                providers.Add(new KeyValuePair<string, FeatureProviderBase>(name, provider));
                log("Created " + name);
            }
        }

        /// <summary>
        /// Raises OnConnect and OnConnectToOtherComponents, verifies the configuration of each
        /// provider (logging failures), raises OnStartupCompleted and OnInsertGUIElements.
        /// </summary>
        public void Start()
        {
            log(nameof(OnConnect));
            OnConnect?.Invoke(this, new ComponentStateEventArgs(this));
            Raise(nameof(OnConnectToOtherComponents), OnConnectToOtherComponents);
            foreach (var provider in providers)
            {
                long verified = provider.Value.VerifyConfiguration();
                if (verified != 0)
                {
                    log("VerifyConfiguration failed (" + verified + "): " + provider.Key);
                }
            }
            Raise(nameof(OnStartupCompleted), OnStartupCompleted);
            InsertGUIElements();
        }

        /// <inheritdoc/>
        public T CreateFromQualifiedName<T>(string typeName, bool silent = false, params object[] args) where T : class
        {
            return ObjectFactory.CreateFromQualifiedName<T>(typeName, silent, args);
        }

        /// <summary>Raises OnStartShutDown, OnRemoveComponentConnections, OnRemoveGUIElements and OnDisconnect, then disposes the providers.</summary>
        public void ShutDown()
        {
            Raise(nameof(OnStartShutDown), OnStartShutDown);
            Raise(nameof(OnRemoveComponentConnections), OnRemoveComponentConnections);
            RemoveGUIElements();
            Raise(nameof(OnDisconnect), OnDisconnect);
            foreach (var provider in Enumerable.Reverse(providers).ToList())
            {
                provider.Value.Dispose();
            }
            providers.Clear();
            features.Clear();
        }

        /// <summary>Raises OnNewPlatformObject.</summary>
        public void RaiseNewPlatformObject(IPlatformObject platform)
        {
            OnNewPlatformObject?.Invoke(this, new PlatformObjectEventArgs(platform, PlatformObjectEventArgs.EventReason.Added));
        }

        /// <summary>Raises OnRemovePlatformObject.</summary>
        public void RaiseRemovePlatformObject(IPlatformObject platform)
        {
            OnRemovePlatformObject?.Invoke(this, new PlatformObjectEventArgs(platform, PlatformObjectEventArgs.EventReason.Removed));
        }

        /// <inheritdoc/>
        public object GetFeature(string featureName)
        {
            return featureName != null && features.TryGetValue(featureName, out object feature) ? feature : null;
        }

        /// <inheritdoc/>
        public object GetPlatformObjectAccess() => PlatformObjectAccess;

        /// <inheritdoc/>
        public void UpdateGUI(FeatureManagerUpdate update, EventArgs args)
        {
            log("UpdateGUI " + update);
        }

        /// <inheritdoc/>
        public void DisplayHelpMessage(string helpFile, uint helpId, IntPtr parentHandle)
        {
            HelpRequests.Add(helpId);
            log("Help " + helpId);
        }

        private void Raise(string name, EventHandler<ComponentStateEventArgs> handler)
        {
            log(name);
            handler?.Invoke(this, new ComponentStateEventArgs());
        }

        /// <inheritdoc/>
        public event EventHandler<ComponentStateEventArgs> OnConnect;

        /// <inheritdoc/>
        public event EventHandler<ComponentStateEventArgs> OnConnectToOtherComponents;

        /// <inheritdoc/>
        public event EventHandler<ComponentStateEventArgs> OnStartupCompleted;

        /// <inheritdoc/>
        public event EventHandler<ComponentStateEventArgs> OnStartShutDown;

        /// <inheritdoc/>
        public event EventHandler<ComponentStateEventArgs> OnRemoveComponentConnections;

        /// <inheritdoc/>
        public event EventHandler<ComponentStateEventArgs> OnDisconnect;

        /// <inheritdoc/>
        public event EventHandler<PlatformObjectEventArgs> OnNewPlatformObject;

        /// <inheritdoc/>
        public event EventHandler<PlatformObjectEventArgs> OnRemovePlatformObject;

        /// <inheritdoc/>
        public event EventHandler<PlatformDirtyEventArgs> OnPlatformDirty;
    }
}
