/*
 * Hooks a COM-visible feature provider into a feature manager's component lifecycle and turns that
 * lifecycle into service registrations, event subscriptions and notifications. Create subscribes
 * to the lifecycle events. OnConnect then builds the coordinator object and registers it and its
 * sub-objects as services, and OnConnectToOtherComponents resolves other features and subscribes
 * to their events. OnRemoveComponentConnections undoes those subscriptions, and OnDisconnect
 * unregisters the services, destroys the coordinator and clears state. Platform add and remove
 * events from the platform access feature are turned into PlatformManagementNotify events, and
 * license-check events make the platform's device run a command with a controller and stack number
 * parsed from a unit string.
 */
namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo
{
    using System;
    using System.Runtime.InteropServices;
    using System.Collections.Generic;
    using System.Linq;

    using torneTec.InterfaceDefinitions.PlatformManagement;
    using torneTec.InterfaceDefinitions.PlatformManagement.Internal;
    using torneTec.InterfaceDefinitions.CDNGPlatformManagement;
    using torneTec.Common.ServiceProviderInterfaces;
    using torneTec.Common.MessageHandler;
    using torneTec.Common.MessageHandler.MessageWrapper;
    using torneTec.Common.MessageHandler.MessageWrapper.WinFormsReplacement;

    using torneTec.PlatformManagement.Foundation;
    using torneTec.PlatformManagement.Foundation.Utils;
    using torneTec.COORDINAOTRINTERFACESLib2;
    using torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib;
    using torneTec.Common.Foundation.NativeFunctionsImporter;
    using torneTec.VOCOORDINAOTRLib;
    using torneTec.ControlDesk.Devices;
    using torneTec.ControlDeskSequenceController.Interfaces;

    /// <summary>
    /// This class is the FeatureProvider for the VariableObjectCoordinator-component
    /// </summary>
    [ComVisible(true)]
    [ClassInterface( ClassInterfaceType.None )]
    [ComDefaultInterface( typeof( _DeviceCoordinator3 ) )]
    [ComSourceInterfaces( typeof( IPlatformManagementDataSink ) )]
    [ProgId( "torneTec.DeviceCoordinatorProvider.2" )]
    public partial class DeviceCoordinatorProvider : FeatureProviderBase,
                                             _DeviceCoordinator,
                                             _DeviceCoordinator2,
                                             _DeviceCoordinator3,
                                             _DeviceCoordinator4,
                                             _DeviceCoordinator5,
                                             _DeviceCoordinator6,
                                             _DeviceCoordinator7,
                                             IDeviceStateController,
                                             IDeviceCoordinatorDataSink,
                                             IActivatePageProvider,
                                             IMPDeserializationHelper,
                                             ICoordinatorAccess,
                                             IAdvancedPlatformVerification,
                                             IDeviceCoordinatorStartTimeAccess,
                                             ICSCClientIdentity
    {

        #region Members

        /// <summary>
        /// Set in poStates_OnStartupCompleted from the feature manager; it stays null if that
        /// feature is missing or is not an OnlineCalibrationProvider.
        /// </summary>
        private OnlineCalibrationProvider onlineCal;

        /// <summary>
        /// Created in poStates_OnConnect and cleaned up, destroyed and nulled in
        /// poStates_OnDisconnect, so it is null before connect and after disconnect.
        /// </summary>
        private _CoordinatorIFClass coordinatorSingleton;

        /// <summary>
        /// Defaults to true.
        /// </summary>
        private bool showMessageBoxes = true;

        /// <summary>
        /// Component-specific handler built with the sub-module number; Create and
        /// VerifyConfiguration report their failures through it, and it is dropped on disconnect.
        /// </summary>
        private IMessageHandler msgHandler;

        /// <summary>
        /// Handler built with zero module and sub-module numbers; it is also dropped on disconnect.
        /// </summary>
        private IMessageHandler commonMsgHandler;

        /// <summary>
        /// Created in Create; it is the registry through which this object and the coordinator's
        /// parts are published and looked up by interface GUID.
        /// </summary>
        private ISpServiceProvider serviceProvider;

        private string localizationString;

        /// <summary>
        /// Obtained from the feature manager in Create; Create fails when it cannot be obtained,
        /// and VerifyConfiguration fails while it is null.
        /// </summary>
        private IPlatformObjectAccess pomAccess;

        /// <summary>
        /// Allocated in the constructor and cleared and nulled on disconnect, so
        /// VerifyConfiguration fails after a disconnect.
        /// </summary>
        private List<string> measuredDevices;

        /// <summary>
        /// Cleared and dropped on disconnect when it is present.
        /// </summary>
        private Dictionary<string, int> deviceToStack;

        /// <summary>
        /// Fetched from the service provider in poStates_OnConnectToOtherComponents; it is non-null
        /// only if the object registered in poStates_OnConnect also implements the second
        /// interface.
        /// </summary>
        private _VariableObjectCoordinator2 voCoordinator;

        private IProductInformation productInfo;

        private IProjectExperimentHelper projectExperimentHelper;

        private IContext context;

        private const int WarningExpirationDate = 20005;
        private const int WarningExpirationToday = 20006;
        private const int WarningLicenseExpired = 20007;
        private const int WarningExpiration = 20004;

        private const int InfoString = 203;

        /// <summary>
        /// Ticks per second of the high-resolution performance counter, read once in the
        /// constructor; a difference of two counter readings divided by it gives seconds.
        /// </summary>
        private long freq;
        private long counterStart;

        /// <summary>
        /// The "AddPlatform" feature; its platform events drive the PlatformManagementNotify
        /// notifications.
        /// </summary>
        private IExperimentPlatformAccess platformAccess;

        private IProductSettingsProviderInternal pmSettingsProvider;

        /// <summary>
        /// Holds at most one TransactionHelper per platform object, because the dictionary is keyed
        /// by the platform.
        /// </summary>
        private Dictionary<IPlatformObject, TransactionHelper> pendingOnlineTransactions = new Dictionary<IPlatformObject, TransactionHelper>();

        /// <summary>
        /// A flag containing the time the calibration was last started.
        /// This flag is reset to null on platform manegement session end.
        /// </summary>
        /// <remarks>
        /// It is established as FAL /DTF that the start time of measurements are specified in the DSF-file.
        /// As there is no way by which the FeatureProviders in PlatformManagement can communicate the time the
        /// actual model files were started we here establish a communication path directly with the 
        /// FeatureProviders while depending on the knowledge that calibration and measurement in any CONTROLDESK
        /// experiment can not be taking place at the same time.
        /// </remarks>
        private object calibrationStartTime;

        /// <summary>
        /// A flag containing the time the measurements was last started.
        /// This flag is reset to null on platform manegement session end.
        /// </summary>
        /// <remarks>
        /// It is established as FAL /DTF that the start time of measurements are specified in the DSF-file.
        /// As there is no way by which the FeatureProviders in PlatformManagement can communicate the time the
        /// actual model files were started we here establish a communication path directly with the 
        /// FeatureProviders while depending on the knowledge that calibration and measurement in any CONTROLDESK
        /// experiment can not be taking place at the same time.
        /// </remarks>
        private object measurementStartTime;

        #endregion

        #region Implementation of IProductInformationDisplay

        /// <summary>
        /// Raised by SendPlatformManagementNotification with the notification id, the platform's
        /// experiment name, its device type and the info value, the last two as ints.
        /// </summary>
        public event PlatformManagementNotifyEventHandler PlatformManagementNotify;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public DeviceCoordinatorProvider() : base()
        {
            // Allocated here rather than on connect, so VerifyConfiguration passes this check any
            // time before a disconnect.
            measuredDevices = new List<string>();

            // The frequency never changes while the system runs, so reading it once here is
            // enough.
            NativeFunctionsImporter.QueryPerformanceFrequency(out freq);

            // Two handlers are kept: this one with module and sub-module 0, the next one with the
            // platform management module and this provider's sub-module number.
            commonMsgHandler = MessageHandlerFactory.CreateMessageHandler(0, 0, PlatformManagementConstants.GetComponentName());
            msgHandler = MessageHandlerFactory.CreateMessageHandler(PlatformManagementConstants.s_PlatformManagement, SubModuleNumber, PlatformManagementConstants.GetComponentName());
            // Product information comes from the component-specific handler.
            productInfo = msgHandler.ProductInfo;
        }

        #endregion

        #region Base Class Overrides

        /// <summary>
        /// Base creation must succeed first, because FeatureManager is only usable after it; any
        /// failure returns false and leaves this provider unsubscribed.
        /// </summary>
        public override bool Create( object featureManager, object configuration )
        {
            if( false == base.Create( featureManager, configuration ) )
            {
                return false;
            }

            // A null FeatureManager casts to null here, so the three-way null check below makes
            // Create fail with IDS_CONNECT_FAILED in that case.
            IComponentStateEvents componentEvents = (IComponentStateEvents)FeatureManager;
            IPlatformObjectEvents poEvents = (IPlatformObjectEvents)FeatureManager;
            IPlaformManagementEvents eventsPF = (IPlaformManagementEvents)FeatureManager;
            // The service provider is created by qualified type name; the lifecycle handlers below
            // rely on it to publish and find services.
            serviceProvider = ObjectFactory.CreateFromQualifiedName<ISpServiceProvider>(ObjectFactoryTypeNames.ServiceProvider, false);

            if( null != FeatureManager )
            {
                // Without platform object access the feature cannot work, so Create reports
                // IDS_CREATE_FEATURE_FAILED (when a handler exists) and returns false.
                object access = FeatureManager.GetPlatformObjectAccess();
                pomAccess = access as IPlatformObjectAccess;
                if( null == pomAccess )
                {
                    if( null != msgHandler )
                    {
                        Messages.IDS_CREATE_FEATURE_FAILED mSG = new Messages.IDS_CREATE_FEATURE_FAILED(PlatformManagementConstants.GetComponentName());
                        msgHandler.SubmitChildMessage( mSG.MessageCode, mSG.Severity, DialogFormat.Message, mSG.Parameters, null, null );
                    }
                    return false;
                }
            }

            // Lifecycle and platform events are subscribed only when all three interfaces are
            // present; otherwise the connect failure is reported and Create returns false.
            if( null != componentEvents && null != poEvents && null != eventsPF )
            {
                componentEvents.OnConnect += new EventHandler<ComponentStateEventArgs>(poStates_OnConnect);
                componentEvents.OnConnectToOtherComponents += new EventHandler<ComponentStateEventArgs>(poStates_OnConnectToOtherComponents);
                componentEvents.OnStartupCompleted += new EventHandler<ComponentStateEventArgs>(poStates_OnStartupCompleted);
                componentEvents.OnRemoveComponentConnections += new EventHandler<ComponentStateEventArgs>(poStates_OnRemoveComponentConnections);
                componentEvents.OnDisconnect += new EventHandler<ComponentStateEventArgs>(poStates_OnDisconnect);

                eventsPF.OnCheckPlatformLicense += new EventHandler<PlatformObjectEventArgs>(poEvents_OnCheckPlatformLicenseEvent);
                eventsPF.OnRemovePlatformObject += new EventHandler<PlatformObjectEventArgs>( poEvents_OnRemovePlatformObject );
            }
            else
            {
                if( null != msgHandler )
                {
                    Messages.IDS_CONNECT_FAILED mSG = new Messages.IDS_CONNECT_FAILED();
                    msgHandler.SubmitChildMessage( mSG.MessageCode, mSG.Severity, DialogFormat.Message, mSG.Parameters, null, null );
                }
                return false;
            }

            return( true );
        }

        /// <summary>
        /// Overridden method.
        /// </summary>
        public override long VerifyConfiguration()
        {
            // Returns 2 when the base check is non-zero or either required member is null (for
            // example after poStates_OnDisconnect), and 0 otherwise.
            if (base.VerifyConfiguration() != 0 ||
                null == pomAccess || 
                null == measuredDevices)
            {
                if (null != msgHandler)
                {
                    var mSG = new Messages.IDS_VALIDATION_FAILED(PlatformManagementConstants.GetComponentName());
                    msgHandler.SubmitChildMessage(mSG.MessageCode, mSG.Severity, DialogFormat.Message, mSG.Parameters, null, null);
                }
                return 2;
            }
            return 0;
        }

        #endregion

        #region Properties

        protected override int SubModuleNumber
        {
            // Parsed from the resource string on every read; int.Parse throws FormatException if
            // the resource is not an integer, and the constructor already reads it.
            get { return int.Parse(Properties.Resources.IDS_SUBMODULENUMBER); }
        }

        #endregion

        #region Event methods

        /// <summary>
        /// AddComponentConnections
        /// </summary>
        private void poStates_OnConnect(object sender, ComponentStateEventArgs e)
        {
            // Nothing is registered or created when the service provider is missing.
            if( null != serviceProvider )
            {
                // This object is published under two interface GUIDs so other components can find
                // it; poStates_OnDisconnect unregisters both.
                serviceProvider.RegisterService(this, typeof(_DeviceCoordinator).GUID);
                serviceProvider.RegisterService(this, typeof(IDeviceCoordinatorStartTimeAccess).GUID);

                // Create CoordinatorIFClass
                coordinatorSingleton = new CoordinatorIFClassClass();
                if( null != coordinatorSingleton )
                {
                    if( null != e && null != e.m_Parameters )
                    {
                        // Create, PreInit and Initialize run in that order, and only when connect
                        // parameters exist; the first parameter is passed on.
                        coordinatorSingleton.Create( e.m_Parameters[ 0 ] );
                        coordinatorSingleton.PreInit();
                        coordinatorSingleton.Initialize();
                    }

                    // The variable object coordinator and the modify handler are published only
                    // when they implement the expected interfaces, so later lookups may return
                    // null.
                    _VariableObjectCoordinator voCoord = coordinatorSingleton.GetVOCoordinator() as _VariableObjectCoordinator;
                    if( null != voCoord )
                    {
                        serviceProvider.RegisterService(voCoord, typeof(_VariableObjectCoordinator).GUID);
                    }

                    _ModifyHandler modifyHandler = coordinatorSingleton.GetModifyHandlerInterface() as _ModifyHandler;
                    if( null != modifyHandler )
                    {
                        serviceProvider.RegisterService(modifyHandler, typeof(_ModifyHandler).GUID);
                    }
                }
            }
        }

        private void poStates_OnConnectToOtherComponents(object sender, ComponentStateEventArgs e)
        {
            // Runs after every component has connected, so services registered by others in their
            // connect step can be looked up here.
            registerAtSequenceController();

            // Global state changes and notifications are subscribed here and removed in
            // poStates_OnRemoveComponentConnections.
            IGlobalStateProvider gsmProvider = FeatureManager.GetFeature(PlatformManagementConstants.s_FeatureProviderGlobaleStateManager) as IGlobalStateProvider;
            if( null != gsmProvider )
            {
                gsmProvider.StateChanged += new GlobalStateEventHandler(gsm_StateChanged);
                gsmProvider.StateChanging += new GlobalStateEventHandler(gsm_StateChanging);
                gsmProvider.GlobalNotification += new GlobalStateEventHandler(gsm_GlobalNotification);
                gsmProvider = null;
            }

            // Reads back the service registered in poStates_OnConnect, so that handler must have
            // run first.
            object voCoordProvider = serviceProvider.GetService(typeof(_VariableObjectCoordinator).GUID);
            voCoordinator = voCoordProvider as _VariableObjectCoordinator2;

            if( null != coordinatorSingleton )
            {
                coordinatorSingleton.ConnectToOtherComponents();
            }

            projectExperimentHelper = FeatureManager.GetFeature(PlatformManagementConstants.s_FeatureProviderProjectExperimentSupport) as IProjectExperimentHelper;
            platformAccess = FeatureManager.GetFeature("AddPlatform") as IExperimentPlatformAccess;

            if (null != platformAccess)
            {
                platformAccess.PlatformAdded += platformAccess_PlatformAdded;
                platformAccess.PlatformRemoving += platformAccess_PlatformRemoving;
                platformAccess.PlatformsCreated += platformAccess_PlatformsCreated;
                platformAccess.PlatformsDestroying += platformAccess_PlatformsDestroying;
            }

            // The license check is also subscribed on the platform access feature's internal
            // interface, so platforms added through it get the same handling.
            IAddPlatformProviderInternal addition = platformAccess as IAddPlatformProviderInternal;
            if (null != addition)
            {
                addition.OnCheckPlatformLicense += poEvents_OnCheckPlatformLicenseEvent;
            }

            pmSettingsProvider = FeatureManager.GetFeature(PlatformManagementConstants.ProductSettingsProvider) as IProductSettingsProviderInternal;

            // When component services are available, the application window becomes the parent for
            // dialogs shown through MessageWrapper.
            IWin32Window parent = null;
            Guid refPlatformGUID = typeof(IComponentServices).GUID;
            if (Guid.Empty != refPlatformGUID)
            {
                IComponentServices componentServices = serviceProvider.GetService(refPlatformGUID) as IComponentServices;
                if( null != componentServices)
                {
                    parent = new Win32WindowImpl( componentServices.ApplicationWindow );
                    MessageWrapper.SetParentWindowHandle( parent );
                }
            }

			// Transaction state events come from the feature manager and are removed again in
			// poStates_OnRemoveComponentConnections.
			var transSource = FeatureManager as ITransactionStateEvents;
			transSource.TransactionStateChanging += TransactionStateChanging;
			transSource.TransactionStateChanged += TransactionStateChanged;

            if (platformAccess is AddPlatformProvider ap)
            {
                ap.registerAtSequenceController();
            }
        }

        private void poStates_OnStartupCompleted(object sender, ComponentStateEventArgs e)
        {
            StartupCompleted(0);
            // Looked up only after startup completes, once that feature has been created.
            onlineCal = FeatureManager.GetFeature( "OnlineCalibrationProvider" ) as OnlineCalibrationProvider;
        }

        private void SendPlatformManagementNotification(PlatformManagementNotifyID iD, IPlatformObject platform, PlatformManagementNotifyInfo info)
        {
            // Maps the platform's provided type to a device type, which the event carries as an
            // int.
            var nPlatformType = PlatformObjectTypeConverter.GetDeviceType((long)((IPlatformObjectBase)platform).ProvidedPlatformType);
            // Nothing is raised when no handler is attached.
            if (null != PlatformManagementNotify)
            {
                PlatformManagementNotify(iD, platform.PoExperimentName, (int)nPlatformType, (int)info);
            }
        }

        private void platformAccess_PlatformAdded(object sender, ExperimentPlatformAccessEventArgs e)
        {
            IExperimentPlatformAccess access = sender as IExperimentPlatformAccess;
            if (null != access)
            {
                IPlatformObject platform = access.GetPlatform(e.PlatformName);
                // Only platforms added with the Experiment scope flag produce notifications, and
                // each sends Adding then Added back to back.
                if (null != platform && e.Scope.HasFlag(ExperimentPlatformAccessScope.Experiment))
                {
                    SendPlatformManagementNotification(PlatformManagementNotifyID.eComponentStateAdding, platform, PlatformManagementNotifyInfo.ComponentStateNone);
                    SendPlatformManagementNotification(PlatformManagementNotifyID.eComponentStateAdded, platform, PlatformManagementNotifyInfo.ComponentStateNone);
                }
            }
        }

        private void platformAccess_PlatformRemoving(object sender, ExperimentPlatformAccessEventArgs e)
        {
            IExperimentPlatformAccess access = sender as IExperimentPlatformAccess;
            if (null != access)
            {
                IPlatformObject platform = access.GetPlatform(e.PlatformName);
                // Unlike the add handler, removal notifies without checking the scope.
                if (null != platform)
                {
                    PlatformManagementNotifyInfo info = PlatformManagementNotifyInfo.ComponentStateNone;
                    SendPlatformManagementNotification(PlatformManagementNotifyID.eComponentStateRemoving, platform, info);
                }
            }
        }

        private void platformAccess_PlatformsCreated(object sender, ExperimentPlatformAccessBaseEventArgs e)
        {
            IExperimentPlatformAccess access = sender as IExperimentPlatformAccess;
            if (null != access)
            {
                // Every platform the sender reports for the event's scope gets Adding then Added;
                // no Experiment-flag check is made here.
                IEnumerable<IPlatformObject> platforms = access.GetPlatforms(e.Scope);
                foreach (var platform in platforms)
                {
                    PlatformManagementNotifyInfo info = PlatformManagementNotifyInfo.ComponentStateNone;
                    SendPlatformManagementNotification(PlatformManagementNotifyID.eComponentStateAdding, platform, info);
                    SendPlatformManagementNotification(PlatformManagementNotifyID.eComponentStateAdded, platform, info);
                }
            }
        }

        private void platformAccess_PlatformsDestroying(object sender, ExperimentPlatformAccessBaseEventArgs e)
        {
            IExperimentPlatformAccess access = sender as IExperimentPlatformAccess;
            if (null != access)
            {
                // Every platform in the scope gets a Removing notification before being destroyed.
                IEnumerable<IPlatformObject> platforms = access.GetPlatforms(e.Scope);
                foreach (var platform in platforms)
                {
                    PlatformManagementNotifyInfo info = PlatformManagementNotifyInfo.ComponentStateNone;
                    SendPlatformManagementNotification(PlatformManagementNotifyID.eComponentStateRemoving, platform, info);
                }
            }
        }

        /// <summary>
        /// Method is called when the component has to be deconnected.
        /// </summary>
        public void poStates_OnDisconnect(object sender, ComponentStateEventArgs e)
        {
            // Reverses the sequence controller registration made at the end of
            // poStates_OnConnectToOtherComponents.
            if (platformAccess is AddPlatformProvider ap)
            {
                ap.unregisterFromSequenceController();
            }

            if (null != serviceProvider)
            {
                // All four GUIDs registered in poStates_OnConnect are removed before the
                // coordinator is destroyed, so lookups no longer return its parts once it is torn
                // down.
                serviceProvider.UnregisterService(typeof(_DeviceCoordinator).GUID);
                serviceProvider.UnregisterService(typeof(IDeviceCoordinatorStartTimeAccess).GUID);
                serviceProvider.UnregisterService(typeof(_VariableObjectCoordinator).GUID);
                serviceProvider.UnregisterService(typeof(_ModifyHandler).GUID);

                if( null != coordinatorSingleton )
                {
                    // Cleanup comes before Destroy.
                    coordinatorSingleton.Cleanup();
                    coordinatorSingleton.Destroy();
                    coordinatorSingleton = null;
                }
                serviceProvider = null;
            }

            if (null != msgHandler)
            {
                msgHandler = null;
            }

            if (null != commonMsgHandler)
            {
                commonMsgHandler = null;
            }

            // Nulling the list makes a later VerifyConfiguration fail.
            if (null != measuredDevices)
            {
                measuredDevices.Clear();
                measuredDevices = null;
            }

            if (null != deviceToStack)
            {
                deviceToStack.Clear();
                deviceToStack = null;
            }

            IComponentStateEvents componentEvents = FeatureManager as IComponentStateEvents;
            if( null != componentEvents )
            {
                // Removing with a new delegate works because delegate equality compares target and
                // method, so these match the delegates added in Create.
                componentEvents.OnConnect -= new EventHandler<ComponentStateEventArgs>(poStates_OnConnect);
                componentEvents.OnConnectToOtherComponents -= new EventHandler<ComponentStateEventArgs>(poStates_OnConnectToOtherComponents);
                componentEvents.OnStartupCompleted -= new EventHandler<ComponentStateEventArgs>(poStates_OnStartupCompleted);
                componentEvents.OnRemoveComponentConnections -= new EventHandler<ComponentStateEventArgs>(poStates_OnRemoveComponentConnections);
                componentEvents.OnDisconnect -= new EventHandler<ComponentStateEventArgs>(poStates_OnDisconnect);
            }

            IPlaformManagementEvents eventsPF = FeatureManager as IPlaformManagementEvents;
            if( null != eventsPF )
            {
                eventsPF.OnCheckPlatformLicense -= new EventHandler<PlatformObjectEventArgs>( poEvents_OnCheckPlatformLicenseEvent );
                eventsPF.OnRemovePlatformObject -= poEvents_OnRemovePlatformObject;
            }

            // These references are dropped last, after the handlers above no longer reach them.
            pomAccess = null;
            voCoordinator = null;
            platformAccess = null;
        }

        /// <summary>
        /// Method is called when the component has to be removed from all connections.
        /// </summary>
        private void poStates_OnRemoveComponentConnections(object sender, ComponentStateEventArgs e)
        {
            // Reverses poStates_OnConnectToOtherComponents: the sequence controller, global state,
            // coordinator connections, platform access, license check, settings provider and
            // transaction subscriptions.
            unregisterFromSequenceController();

            IGlobalStateProvider gsmProvider = FeatureManager.GetFeature(PlatformManagementConstants.s_FeatureProviderGlobaleStateManager) as IGlobalStateProvider;
            if( null != gsmProvider )
            {
                gsmProvider.StateChanged -= new GlobalStateEventHandler(gsm_StateChanged);
                gsmProvider.StateChanging -= new GlobalStateEventHandler(gsm_StateChanging);
                gsmProvider.GlobalNotification -= new GlobalStateEventHandler(gsm_GlobalNotification);
                gsmProvider = null;
            }

            if( null != coordinatorSingleton )
            {
                coordinatorSingleton.RemoveComponentConnections();
            }

            if (null != platformAccess)
            {
                platformAccess.PlatformAdded -= platformAccess_PlatformAdded;
                platformAccess.PlatformRemoving -= platformAccess_PlatformRemoving;
                platformAccess.PlatformsCreated -= platformAccess_PlatformsCreated;
                platformAccess.PlatformsDestroying -= platformAccess_PlatformsDestroying;
            }
            // Removes the license-check subscription added through the same interface on connect.
            IAddPlatformProviderInternal addition = platformAccess as IAddPlatformProviderInternal;
            if( null != addition )
            {
                addition.OnCheckPlatformLicense -= new EventHandler<PlatformObjectEventArgs>( poEvents_OnCheckPlatformLicenseEvent );
            }

            pmSettingsProvider = null;

			var transSource = FeatureManager as ITransactionStateEvents;
			transSource.TransactionStateChanging -= TransactionStateChanging;
			transSource.TransactionStateChanged -= TransactionStateChanged;
        }

        #endregion

        private void poEvents_OnCheckPlatformLicenseEvent(object sender, PlatformObjectEventArgs e)
        {
            // A call without arguments is ignored.
            if (null == e)
                return;

            PlatformObjectTypeConverter.GetDeviceType((long)e.PlatformType);

            IPlatformObject pObject = e.PlatformObject;
            if (null != pObject)
            {
                // The command is sent only when the platform exposes a device interface and a unit
                // string can be found.
                _Device controlDeskDevice = pObject.PoInternalInterfaces as _Device;
                // The unit comes from the event tag; when it is empty, the first configured entry
                // for the platform type in the supported platforms table is used.
                string unit = e.Tag as string;
                if (string.IsNullOrEmpty(unit))
                {
                    var supportedPlatforms = FeatureManager.SupportedPlatforms as Dictionary<PfmPlatformType, string[]>;
                    if(supportedPlatforms.ContainsKey(e.PlatformType) && supportedPlatforms[e.PlatformType].Length > 0)
                    {
                        unit = supportedPlatforms[e.PlatformType][0];
                    }
                }
                if (null != controlDeskDevice && !string.IsNullOrEmpty(unit))
                {
                    object Instance = null;
                    object Result = null;

                    ulong controller = 0;
                    ulong stackNr = 0;
                    // Unit format is "controller;stack": "2;1" gives controller 2 and stack 1,
                    // while "3" gives controller 3 and stack 0; Convert.ToUInt64 throws
                    // FormatException for a non-numeric part.
                    string[] tmpIndex = unit.Split(';');

                    controller = Convert.ToUInt64(tmpIndex[0]);
                    if (tmpIndex.Count() > 1)
                        stackNr = Convert.ToUInt64(tmpIndex[1]);

                    // The numbers are boxed into objects because ExecuteCommand takes its
                    // arguments as object references.
                    object oController = controller;
                    object oStackNr = stackNr;

                    controlDeskDevice.ExecuteCommand(135, ref Instance, ref Result, ref oController, ref oStackNr);
                }
            }
        }

        private void poEvents_OnRemovePlatformObject( object sender, PlatformObjectEventArgs e )
        { 
            // Platform objects that do not implement IBasePlatform are passed over; the others
            // release their resources through HandleRessources(false).
            IBasePlatform basePlatform = e.PlatformObject as IBasePlatform;
            if (null != basePlatform)
            {
                basePlatform.HandleRessources( false );
            }
        }

		/// <summary>
		/// Subscribed in poStates_OnConnectToOtherComponents together with TransactionStateChanged,
		/// and removed with it in poStates_OnRemoveComponentConnections.
		/// </summary>
		private void TransactionStateChanging(object sender, TransactionStateEventArgs e)
		{
			_ = e.Transaction;
		}
	}

}
