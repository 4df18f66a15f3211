/*
 * Adds platform commands to the platform tree. Create hooks only the feature manager's
 * component-state events. When the connect-to-other-components event fires, the handler looks up
 * the add-platform provider, the context menu provider and the project/experiment helper. It then
 * subscribes to per-node menu requests and experiment commands, and registers a global menu entry
 * with this object as callback. proExp_OnCommand dispatches commands by ID to connect, disconnect,
 * enable, disable, configure, rename and sync-group operations. The IContextMenuCallback and
 * IContextMenuInvoke members decide visibility, enabling, text and execution of the
 * add-to-experiment entry for the feature manager's selected platform, and rely on the connect
 * event having filled the shared fields first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using System.Xml;
using torneTec.Common.MessageHandler;
using torneTec.ControlDesk.Devices.Connect;
using torneTec.ControlDesk.ProgressBar;
using torneTec.ControlDesk.well_known_ids;
using torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.Internal;
using torneTec.InterfaceDefinitions.PlatformManagement.PlatformInterfaces;
using torneTec.InterfaceDefinitions.PlatformManagement.VariableManagement;
using torneTec.PlatformManagement.Dialogs;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.Messages;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.Properties;
using torneTec.PlatformManagement.Foundation;
using torneTec.PlatformManagement.Foundation.Utils;
using torneTec.Common.Foundation.BasicDataStructureInterfaces.TypeFactories;
using torneTec.Common.Foundation.BasicDataStructureInterfaces;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo
{
  /// <summary>
  /// Serves both as a feature provider, with its lifecycle in Create, VerifyConfiguration and
  /// Dispose, and as the callback object handed to the context menu provider. The menu provider
  /// therefore calls back into this same instance for the global entry it registers.
  /// </summary>
  public class DMContextMenuProvider : FeatureProviderBase, IContextMenuCallback, IContextMenuInvoke
  {

    /// <summary>
    /// message handler instance.
    /// </summary>
    private IMessageHandler msgHandler;
    /// <summary>
    /// Looked up by the name "AddPlatform" during the connect event. Each use casts it to
    /// IAddPlatformProvider, IAddPlatformProviderInternal or the concrete AddPlatformProvider, and
    /// the first two casts give null if the feature is missing or of another type.
    /// </summary>
    IExperimentPlatformAccess platformAccess;

    /// <summary>
    /// Filled during the connect event from the project/experiment support feature.
    /// ConnectPlatform, DisconnectPlatform and GetMenuItemEnabled call it without a null check, so
    /// they depend on that event having supplied it.
    /// </summary>
    IProjectExperimentHelper2 projectExperimentHelper;

    /// <summary>
    /// Compared against the command ID in all four add-to-experiment callbacks. Any other ID gets
    /// empty text, a disabled state, default visibility and no action.
    /// </summary>
    private const int CommandAddToExperiment = 336; // the command number within the node tree context menu for a DM node

    public DMContextMenuProvider()
    {
      // Created once and reused for every message this instance submits; SubModuleNumber is read
      // from the resources at this point.
      msgHandler = torneTec.Common.MessageHandler.MessageHandlerFactory.CreateMessageHandler(PlatformManagementConstants.s_PlatformManagement, this.SubModuleNumber, PlatformManagementConstants.GetComponentName());
    }

    /// <summary>
    /// Succeeds only if the base creation succeeds, a feature manager is present and it implements
    /// IComponentStateEvents. Each failure after the base call submits a message when a handler
    /// exists, then returns false without subscribing anything.
    /// </summary>
    public override bool Create(object featureManager, object configuration)
    {
      if (false == base.Create(featureManager, configuration))
        return false;

      if (this.FeatureManager == null)
      {
        if (msgHandler != null)
        {
          IDS_CREATE_FEATURE_FAILED msg = new IDS_CREATE_FEATURE_FAILED(PlatformManagementConstants.GetComponentName());
          msgHandler.SubmitChildMessage(msg.MessageCode, msg.Severity, torneTec.Common.MessageHandler.DialogFormat.None, msg.Parameters, null, null);
        }
        return false;
      }

      // Only the two state events are hooked here; the menu and command subscriptions are made
      // later, in poStates_OnConnectToOtherComponents.
      IComponentStateEvents cse = this.FeatureManager as IComponentStateEvents;
      if (null != cse)
      {
        cse.OnConnectToOtherComponents += new EventHandler<ComponentStateEventArgs>(poStates_OnConnectToOtherComponents);
        cse.OnRemoveComponentConnections += new EventHandler<ComponentStateEventArgs>(poStates_OnRemoveComponentConnections);
      }
      else
      {
        if (msgHandler != null)
        {
          IDS_CONNECT_FAILED msg = new IDS_CONNECT_FAILED();
          msgHandler.SubmitChildMessage(msg.MessageCode, msg.Severity, torneTec.Common.MessageHandler.DialogFormat.None, msg.Parameters, null, null);
        }
        return false;
      }

      return true;
    }

    public override long VerifyConfiguration()
    {
      long lRes = base.VerifyConfiguration();

      // Any non-zero base result is reported and replaced by 2, while zero passes through. For
      // example, a base result of 1 returns 2, and 0 returns 0.
      if (0 != lRes)
      {
        if (MessageWrapper != null)
          MessageWrapper.SubmitAndForget(new IDS_VALIDATION_FAILED(PlatformManagementConstants.GetComponentName()));
        return 2; // FatalError, not valid, not skipped
      }
      return lRes;
    }

    protected override int SubModuleNumber
    {
      get
      {
        // Parsed from the resource string on every read; int.Parse throws FormatException if that
        // resource is not an integer.
        return int.Parse(Resources.IDS_SUBMODULENUMBER);
      }
    }

    /// <summary>
    /// Provides dispose.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // The state handlers are detached only while not yet disposed. The delegates built here
      // compare equal to those added in Create because they wrap the same instance method on the
      // same object.
      if (!Disposed)
      {
        IComponentStateEvents cse = this.FeatureManager as IComponentStateEvents;
        if (null != cse)
        {
          cse.OnConnectToOtherComponents -= new EventHandler<ComponentStateEventArgs>(poStates_OnConnectToOtherComponents);
          cse.OnRemoveComponentConnections -= new EventHandler<ComponentStateEventArgs>(poStates_OnRemoveComponentConnections);
        }
      }

      base.Dispose(disposing);
    }
    /// <summary>
    /// When component connections are removed, both state handlers and the menu and command
    /// handlers are detached so later state changes, menus and commands are ignored.
    /// </summary>
    private void poStates_OnRemoveComponentConnections(object sender, ComponentStateEventArgs e)
    {

      IComponentStateEvents cse = this.FeatureManager as IComponentStateEvents;
      if (null != cse)
      {
        cse.OnConnectToOtherComponents -= new EventHandler<ComponentStateEventArgs>(poStates_OnConnectToOtherComponents);
        cse.OnRemoveComponentConnections -= new EventHandler<ComponentStateEventArgs>(poStates_OnRemoveComponentConnections);
      }

      // The pattern matches skip the detach when a feature is missing or does not implement the
      // expected interface.
      if (FeatureManager.GetFeature(PlatformManagementConstants.s_FeatureProviderContextmenuProvider) is IProvideMenu imenuProv)
        imenuProv.MenuItemsRequired -= new EventHandler<MenuRequiredEventArgs>(contextMenuProvider_MenuItemsRequired);
      if (FeatureManager.GetFeature(PlatformManagementConstants.s_FeatureProviderProjectExperimentSupport) is IProjectExperimentSupportEvents pesEvent)
        pesEvent.OnCommand -= new OnCommandEventHandler(proExp_OnCommand);
    }

    private void poStates_OnConnectToOtherComponents(object sender, ComponentStateEventArgs e)
    {
      // Fetched by name each time the event fires. If it is missing, the add-platform command
      // cases fall through without setting CommandHandled, except configure, which sets it
      // regardless.
      platformAccess = FeatureManager.GetFeature("AddPlatform") as IExperimentPlatformAccess;

      IProvideMenu imenuProv = FeatureManager.GetFeature(PlatformManagementConstants.s_FeatureProviderContextmenuProvider) as IProvideMenu;
      // Per-node menu requests from the tree are answered by
      // contextMenuProvider_MenuItemsRequired.
      if (imenuProv != null)
        imenuProv.MenuItemsRequired += new EventHandler<MenuRequiredEventArgs>(contextMenuProvider_MenuItemsRequired);

      // With the extended provider interface, the same XML resource is also registered as a global
      // entry with this object as callback, so the IContextMenuCallback members answer for it.
      // LoadXml throws XmlException if the resource is malformed.
      if (imenuProv is IContextMenuProvider2)
      {
        XmlDocument menu = new XmlDocument();
        menu.LoadXml(Resources.AddPlatformMenuItem);
        ((IContextMenuProvider2)imenuProv).AddGlobalMenuEntries(menu, this);
      }

      // The helper and the event interface come from the same feature but are cast separately, so
      // either can be null while the other is set.
      projectExperimentHelper = FeatureManager.GetFeature(PlatformManagementConstants.s_FeatureProviderProjectExperimentSupport) as IProjectExperimentHelper2;

      // register the OnCommand handler for experiment
      IProjectExperimentSupportEvents pesEvent = FeatureManager.GetFeature(PlatformManagementConstants.s_FeatureProviderProjectExperimentSupport) as IProjectExperimentSupportEvents;
      if (pesEvent != null)
      {
        // Experiment support commands now reach proExp_OnCommand;
        // poStates_OnRemoveComponentConnections removes this subscription again.
        pesEvent.OnCommand += new OnCommandEventHandler(proExp_OnCommand);
      }
    }

    private void contextMenuProvider_MenuItemsRequired(object sender, MenuRequiredEventArgs e)
    {
      // Only processor board and MP system nodes receive the add-platform menu, and every other
      // hardware type gets nothing from this provider. A new XmlDocument is loaded per request, so
      // each request's menu collection gets its own instance.
      string nodeType = e.HardwareNode.HardwareType;
      switch (nodeType)
      {
        case "ProcessorBoard":
        case "MpSystem":
          XmlDocument menu = new XmlDocument();
          menu.LoadXml(Resources.AddPlatformMenuItem);
          e.MenuItems.Add(this, menu);
          break;
      }
    }

    /// <summary>
    /// Uses the tree selection when no platform is passed. It refuses while the simulation flag
    /// below is set or the platform is disabled, and otherwise acts only on platforms known to the
    /// experiment or project. Most types get a quick connect first. If the platform is still not
    /// connected, the seeker's assignment is applied and the connect is retried, and a remaining
    /// failure is shown in a states dialog. Platforms that pass the experiment/project check end
    /// with a GUI refresh.
    /// </summary>
    private void ConnectPlatform(IPlatformObject platform)
    {
      if (platform == null)
        platform = PlatformHelper.GetSelectedPlatform();
      if (platform != null)
      {
        // A Medini platform is not used as passed in. It is replaced by the platform currently
        // selected in the tree; with none selected there is nothing to connect.
        if (platform is IPlatformInformation && ((IPlatformInformation)platform).HasPlatformInformation(PlatformInformation.IsMedini))
        {
          // The initial object is overwritten at once. A non-null result is unboxed as bool, so it
          // must be a boxed bool.
          Object o = new Object();
          o = ((IPlatformInformation)platform).GetPlatformInformation(PlatformInformation.IsMedini);
          if (o != null && ((bool)o) == true)
          {
            platform = PlatformHelper.GetSelectedPlatform();
            if (platform == null)
              return;
          }
        }
        // Messages raised during the attempt are gathered under this context; in the failure
        // branch its children are re-parented to the disconnected message shown in the dialog.
        using (var messageContext = MessageWrapper.CreateContext(new IDS_INFO_CONNECT(platform.PoDisplayName)))
        {
          bool isSimulationActive = false;
          IDeviceState ids = platform.PoInternalInterfaces as IDeviceState;
          if (ids != null)
          {
            object objState;
            // The value read with index 3 is compared with DEVICESTATE_SIMSTATE values and the one
            // read with index 2 with DEVICESTATE_SIMSUBSTATE values. Both are unboxed as uint, so
            // the device must return boxed uint values.
            ids.GetState(3, out objState);
            object objSimSubState;
            ids.GetState(2, out objSimSubState);
            // The flag is set when the sub-state equals either simulation value, or otherwise when
            // the main state is neither SS_INIT_SIMULATION nor SS_SIMULATION. For example, a
            // non-simulation sub-state with main state SS_SIMULATION gives false and the connect
            // goes ahead. Without IDeviceState the flag stays false.
            isSimulationActive = ((uint)DEVICESTATE_SIMSUBSTATE.SS_SIMULATION == (uint)objSimSubState || (uint)DEVICESTATE_SIMSUBSTATE.SS_SIMULATION_POD == (uint)objSimSubState);
            if (!isSimulationActive)
            {
              isSimulationActive = ((uint)DEVICESTATE_SIMSTATE.SS_INIT_SIMULATION != (uint)objState && (uint)DEVICESTATE_SIMSTATE.SS_SIMULATION != (uint)objState);
            }
          }

          if (isSimulationActive)
          {
            // The message is submitted and displayed immediately, and no connection is attempted
            // on this path.
            IDS_CONNECT_IMPOSSIBLE msg = new IDS_CONNECT_IMPOSSIBLE();
            var ret = msgHandler.SubmitChildMessage(msg.MessageCode, msg.Severity, msg.DialogFormat, msg.Parameters, null, null);
            msgHandler.DisplayMessages(ret, null, PlatformManagementConstants.GetComponentName());
          }
          else if (!PlatformHelper.IsPlatformEnabled(platform))
          {
            IDS_CONNECT_IMPOSSIBLE2 msg = new IDS_CONNECT_IMPOSSIBLE2();
            var ret = msgHandler.SubmitChildMessage(msg.MessageCode, msg.Severity, msg.DialogFormat, msg.Parameters, null, null);
            msgHandler.DisplayMessages(ret, null, PlatformManagementConstants.GetComponentName());
          }
          else if (platform != null)
          {
            // A platform in neither the experiment nor the project returns here without any
            // message and without the GUI refresh at the end.
            if (!projectExperimentHelper.IsPlatformInExperiment(platform) && !projectExperimentHelper.IsPlatformInProject(platform))
              return;  // no experiment with that name, nothing to do!

            // The seeker is chosen by the platform type as an int and may be null. The connection
            // state is captured before any assignment, so the forgotten-platform branch can tell
            // whether this call changed it.
            IPlatformSeeker seeker = PlatformHelper.GetSeeker((int)platform.ProvidedPlatformType);
            bool connectedBeforeAssignment = PlatformHelper.IsPlatformConnected(platform);

            // Motion physical devices and PCs skip this first attempt and reach a connection only
            // through the seeker assignment below.
            if (platform.ProvidedPlatformType != PfmPlatformType.MotionPhysicalDevice &&
                platform.ProvidedPlatformType != PfmPlatformType.Pc)
            {
              PlatformHelper.ConnectPlatform(platform, FeatureManager, ConnectContext.VerificationQuick);
            }

            if (!PlatformHelper.IsPlatformConnected(platform))
            {
              // The assignment is called with null as the first argument. A non-null result counts
              // as an applied assignment and triggers a second quick connect.
              if ((seeker != null) && (seeker.ApplyPlatformAssignment(null, platform) != null))
              {
                PlatformHelper.ConnectPlatform(platform, FeatureManager, ConnectContext.VerificationQuick);
              }

              if (!PlatformHelper.IsPlatformConnected(platform))
              {
                IDS_DEVICE_DISCONNECTED msg = new IDS_DEVICE_DISCONNECTED(platform.PoDisplayName);
                var ret = msgHandler.SubmitChildMessage(msg.MessageCode, msg.Severity, torneTec.Common.MessageHandler.DialogFormat.None, msg.Parameters, null, PlatformManagementConstants.s_PlatformManagement, this.SubModuleNumber, platform.PoDisplayName);
                // One row is built for the failed platform, holding the message text, the platform
                // object and false.
                List<object[]> cols = new List<object[]>();
                string text = ret.GetMessageText();
                List<IMessage> messages = new List<IMessage>();
                cols.Add(new object[] { text, platform, false });

                foreach (var childMessage in messageContext.ContextMessage.Children)
                {
                  childMessage.Parent = ret;
                }
                messages.Add(ret);

                PlatformStatesDlg dlg = new PlatformStatesDlg();
                dlg.FeatureManager = this.FeatureManager;
                dlg.CheckedPlatforms(cols);
                dlg.AddDetails(messages);
                // The style is read only when the feature manager service is available. A
                // non-string value reaches SetTreeListStyle as null.
                Guid idsFeatureManagerGuid = typeof(torneTec.Common.FeatureManager.IDSFeatureManager).GUID;
                if (System.Guid.Empty != idsFeatureManagerGuid)
                {
                  torneTec.Common.FeatureManager.IDSFeatureManager featureManager = ServiceProviderAccess.GetType<torneTec.Common.FeatureManager.IDSFeatureManager>();
                  if (featureManager != null)
                  {
                    object streamLineStyleValue = featureManager.GetFeatureValue("PlatformManagement.TreeListViewStyle");
                    dlg.SetTreeListStyle(streamLineStyleValue as string);
                  }
                }
                // The performance timers are paused around the modal dialog and resumed after it
                // closes, before the dialog is disposed.
                torneTec.Common.Foundation.GUIDataStructures.Misc.DSPerformanceTimer.PauseAllTimers();
                IComponentServices cs = ServiceProviderAccess.GetType<IComponentServices>();
                // The dialog is owned by the application window when one is known; otherwise
                // ShowDialog is called without an explicit owner.
                if (cs != null && cs.ApplicationWindow != System.IntPtr.Zero)
                {
                  NativeWindowWrapper hwnd = new NativeWindowWrapper(cs.ApplicationWindow);
                  dlg.ShowDialog(hwnd);
                }
                else
                {
                  dlg.ShowDialog();
                }
                torneTec.Common.Foundation.GUIDataStructures.Misc.DSPerformanceTimer.ResumeAllTimers();
                dlg.Dispose();
              }
            }
            else if (!connectedBeforeAssignment && seeker == null && PlatformHelper.IsForgottenPlatform(platform))
            {
              PlatformHelper.AddForgottenPlatformObject(platform);
            }

            // Runs on every path that passed the experiment/project check, whether the connect
            // succeeded or not.
            FeatureManager.UpdateGUI(FeatureManagerUpdate.Platforms, EventArgs.Empty);
          }
        }
      }
    }

    /// <summary>
    /// Follows ConnectPlatform's selection and simulation handling. A Medini platform is replaced
    /// by the current selection, and with nothing selected the method ends without a message.
    /// Platforms outside both experiment and project are left untouched. Otherwise it disconnects
    /// the platform, passes the platform's name to RemoveFromPomIfObsolete, then refreshes the
    /// platform GUI. Unlike connect, no dialog is shown on this path.
    /// </summary>
    private void DisconnectPlatform(IPlatformObject platform)
    {
      if (platform == null)
        platform = PlatformHelper.GetSelectedPlatform();

      if (platform != null)
      {
        if (platform is IPlatformInformation && ((IPlatformInformation)platform).HasPlatformInformation(PlatformInformation.IsMedini))
        {
          Object o = new Object();
          o = ((IPlatformInformation)platform).GetPlatformInformation(PlatformInformation.IsMedini);
          if (o != null && ((bool)o) == true)
          {
            platform = PlatformHelper.GetSelectedPlatform();
          }
        }
      }

      if (platform != null)
      {
        bool isSimulationActive = false;
        IDeviceState ids = platform.PoInternalInterfaces as IDeviceState;
        if (ids != null)
        {
          object objState;
          ids.GetState(3, out objState);
          object objSimSubState;
          ids.GetState(2, out objSimSubState);
          isSimulationActive = ((uint)DEVICESTATE_SIMSUBSTATE.SS_SIMULATION == (uint)objSimSubState || (uint)DEVICESTATE_SIMSUBSTATE.SS_SIMULATION_POD == (uint)objSimSubState);
          if (!isSimulationActive)
          {
            // Same rule as in ConnectPlatform: either simulation sub-state, or a main state other
            // than both SS_INIT_SIMULATION and SS_SIMULATION, blocks the disconnect.
            isSimulationActive = ((uint)DEVICESTATE_SIMSTATE.SS_INIT_SIMULATION != (uint)objState && (uint)DEVICESTATE_SIMSTATE.SS_SIMULATION != (uint)objState);
          }
        }

        if (isSimulationActive)
        {
          IDS_DISCONNECT_IMPOSSIBLE msg = new IDS_DISCONNECT_IMPOSSIBLE();
          var ret = msgHandler.SubmitChildMessage(msg.MessageCode, msg.Severity, msg.DialogFormat, msg.Parameters, null, null);
          msgHandler.DisplayMessages(ret, null, PlatformManagementConstants.GetComponentName());
        }
        else if (platform != null)
        {
          if (projectExperimentHelper.IsPlatformInExperiment(platform) || projectExperimentHelper.IsPlatformInProject(platform))
          {
            PlatformHelper.DisconnectPlatform(platform, FeatureManager);

            PlatformHelper.RemoveFromPomIfObsolete(platform.PoName);

            FeatureManager.UpdateGUI(FeatureManagerUpdate.Platforms, EventArgs.Empty);
          }
        }
      }
    }


    /// <summary>
    /// Dispatches experiment support commands by ID and leaves unknown IDs untouched. Most cases
    /// set CommandHandled after acting, but some set it only when their provider or service was
    /// found.
    /// </summary>
    private void proExp_OnCommand(ref CommandEventArgs commandEventArgs)
    {
      int id = commandEventArgs.CommandID;
      switch (id)
      {
        case (int)PlatformMenuCommands.IDT_PLATFORM_DISABLE:
          // The platform object from the arguments is passed as given, including null.
          PlatformHelper.EnableOrDisablePlatform(commandEventArgs.PlatformObject, false, FeatureManager);
          commandEventArgs.CommandHandled = true;
          break;

        case (int)PlatformMenuCommands.IDT_PLATFORM_ENABLE:
          PlatformHelper.EnableOrDisablePlatform(commandEventArgs.PlatformObject, true, FeatureManager);
          commandEventArgs.CommandHandled = true;
          break;

        case (int)PlatformMenuCommands.IDT_PLATFORM_CONNECT:
          {
            // ConnectPlatform replaces a null platform with the tree selection, so this command
            // also works without an explicit target.
            var platform = commandEventArgs.PlatformObject;
            ConnectPlatform(platform);
            commandEventArgs.CommandHandled = true;
            break;
          }

        case (int)PlatformMenuCommands.IDT_PLATFORM_DISCONNECT:
          {
            var platform = commandEventArgs.PlatformObject;
            DisconnectPlatform(platform);
            commandEventArgs.CommandHandled = true;
            break;
          }

        case (int)PlatformMenuCommands.IDT_PLATFORM_FORCE_REFRESH:
          {
            // Refresh is called with a null argument, and the command counts as handled even when
            // the feature is absent.
            IRefreshInterfaceConnectionProvider riConn = FeatureManager.GetFeature("RefreshInterfaceConnectionProvider") as IRefreshInterfaceConnectionProvider;
            if (riConn != null)
              riConn.RefreshInterfaceConnections(null);
            commandEventArgs.CommandHandled = true;
            break;
          }
        case (int)PlatformMenuCommands.IDT_PLATFORM_CONFIGURE:
          {
            var platform = commandEventArgs.PlatformObject;
            // Configure sets CommandHandled even when the internal provider cast fails and nothing
            // was done.
            IAddPlatformProviderInternal addplatformProvider = platformAccess as IAddPlatformProviderInternal;
            if (addplatformProvider != null)
            {
              addplatformProvider.ConfigurePlatform(platform);
            }
            commandEventArgs.CommandHandled = true;
            break;
          }

        case (int)PlatformMenuCommands.IDT_PLATFORM_CONNECT_TO_EXPERIMENT:
          {
            // The provider's own add flow is started with a null platform.
            IAddPlatformProvider addplatformProvider = platformAccess as IAddPlatformProvider;
            if (addplatformProvider != null)
            {
              addplatformProvider.AddPlatformToExperiment(null);
              commandEventArgs.CommandHandled = true;
            }
            break;
          }
        case (int)PlatformMenuCommands.IDT_PLATFORM_ADD_SYNCGROUP:
          {
            // The sync-group cases use the concrete AddPlatformProvider's SyncGroupManager.
            // Configure, delete and rename pass the arguments by reference, so the manager can
            // read or change them before CommandHandled is set.
            IAddPlatformProvider addplatformProvider = platformAccess as IAddPlatformProvider;
            if (addplatformProvider != null)
            {
              (addplatformProvider as AddPlatformProvider).SyncGroupManager.AddSyncGroup(null);
              commandEventArgs.CommandHandled = true;
            }                 
            break;
          }

        case (int)PlatformMenuCommands.IDT_PLATFORM_CONFIGURE_SYNCGROUP:
          {
            IAddPlatformProvider addplatformProvider = platformAccess as IAddPlatformProvider;
            if (addplatformProvider != null)
            {
              (addplatformProvider as AddPlatformProvider).SyncGroupManager.ConfigureSyncGroup(ref commandEventArgs);
              commandEventArgs.CommandHandled = true;
            }
            break;
          }

        case (int)PlatformMenuCommands.IDT_PLATFORM_DELETE_SYNCGROUP:
          {
            IAddPlatformProvider addplatformProvider = platformAccess as IAddPlatformProvider;
            if (addplatformProvider != null)
            {
              (addplatformProvider as AddPlatformProvider).SyncGroupManager.DeleteSyncGroup(ref commandEventArgs);
              commandEventArgs.CommandHandled = true;
            }
            break;
          }

        case (int)PlatformMenuCommands.IDT_PLATFORM_RENAME_SYNCGROUP:
          {
            IAddPlatformProvider addplatformProvider = platformAccess as IAddPlatformProvider;
            if (addplatformProvider != null)
            {
              (addplatformProvider as AddPlatformProvider).SyncGroupManager.RenameSyncGroup(ref commandEventArgs);
              commandEventArgs.CommandHandled = true;
            }
            break;
          }

        case (int)PlatformMenuCommands.IDT_PLATFORM_RENAME:
          {
            IAddPlatformProvider addplatformProvider = platformAccess as IAddPlatformProvider;
            if (addplatformProvider != null)
            {
              // Rename needs both a provider and a platform object; without either, the command
              // stays unhandled.
              var platformObj = commandEventArgs.PlatformObject;
              if (platformObj != null)
              {
                (addplatformProvider as AddPlatformProvider).RenamePlatformName(platformObj);
                commandEventArgs.CommandHandled = true;
              }
            }
            break;
          }

        case (int)PlatformMenuCommands.IDT_PLATFORM_MULTIPLE_CONNECTION:
          {
            // The multi-platform dialog comes from the type factory service rather than the
            // feature manager; without that service the command stays unhandled.
            var typeFactory = TypeFactoryHelper.ServiceProvider;
            if (typeFactory != null)
            {
              IPlatformSystemProvider platformSystemProv = typeFactory.GetService(typeof(IPlatformSystemProvider).GUID) as IPlatformSystemProvider;
              if (platformSystemProv != null)
              {
                platformSystemProv.OpenAddMultiplePlatformsDialog();
                commandEventArgs.CommandHandled = true;
              }
            }
            break;
          }
      }
    }

    #region IContextMenuInvoke Members

    /// <summary>
    /// Only menuCommand is used, and the platform is always the feature manager's current
    /// selection. The entry is enabled only when an experiment is active, the internal provider
    /// deems the platform assignable, and the platform is not a registered MP member. For example,
    /// an open experiment with an assignable but registered MP member gives false.
    /// </summary>
    public bool GetMenuItemEnabled(object source, string nodeType, string platformName, int menuCommand, int menuItemId)
    {
      bool bMenuEnabled = false;

      if (menuCommand == CommandAddToExperiment) // the DM node menu commands
      {
        string strPlatformName = FeatureManager.SelectedPlatform;

        // The cast result is dereferenced directly, so GetPlatformObjectAccess must return an
        // IPlatformObjectAccess.
        IPlatformObject platform = (FeatureManager.GetPlatformObjectAccess() as IPlatformObjectAccess).GetPlatformObject(strPlatformName);
        if (platform != null)
        {
          // for the 'connect' command we must ensure platforms should only added if there is an open experiment
          bool isExperimentOpen = (projectExperimentHelper.GetActiveExperiment() != null) ? true : false;

          // The null-conditional call compared with true turns a missing internal provider into
          // false instead of an exception.
          bool isPlatformAssignable = ((platformAccess as IAddPlatformProviderInternal)?.IsAssignablePlatform(platform) == true);

          bool isPlatformMPMemberRegistered = PlatformHelper.IsRegisteredPlatformMpMember(strPlatformName);

          bMenuEnabled = isExperimentOpen && isPlatformAssignable && !isPlatformMPMemberRegistered;
        }
      }
      return bMenuEnabled;
    }

    /// <summary>
    /// Returns the resource text for the add command and an empty string for every other ID; the
    /// node type, platform name and item ID are not read.
    /// </summary>
    public string GetMenuItemText(string nodeType, string platformName, int menuCommand, int menuItemId)
    {
      string strMenuText = string.Empty;

      if (menuCommand == CommandAddToExperiment) // the DM node menu commands
      {
        strMenuText = Resources.IDS_ADD_DEVICE_EXP;
      }
      return strMenuText;
    }

    /// <summary>
    /// Proposes a default name for the platform type, passes it through the name server's
    /// CreatePlatformName, and shows the naming dialog with the other used names as invalid and a
    /// validator for the entry. A non-null result adds the selected platform to the experiment
    /// under that name; a null result adds nothing.
    /// </summary>
    public void InvokeMenuCommand(string nodeType, string platformName, long lMenuCommand, long lMenuItemId)
    {
      if (lMenuCommand == (long)CommandAddToExperiment) // the DM node menu commands
      {
        string platformNameTemp = FeatureManager.SelectedPlatform;
        IPlatformObject platform = (FeatureManager.GetPlatformObjectAccess() as IPlatformObjectAccess).GetPlatformObject(platformNameTemp);
        if (platform != null)
        {
          IAddPlatformProvider addPlatformProv = platformAccess as IAddPlatformProvider;
          if (addPlatformProv != null)
          {
            string platformName1 = (addPlatformProv as IAddPlatformProviderInternal).PlatformNameServer.GetDefaultExperimentName(platform.ProvidedPlatformType);
            platformName1 = (addPlatformProv as IAddPlatformProviderInternal).PlatformNameServer.CreatePlatformName(platformName1, null, false);
            // The controller is disposed by the using block; a null from the factory skips the
            // dialog entirely.
            using (IPlatformNameDlgController dlgPlatformName = Factory.CreateObjectQualified<IPlatformNameDlgController>(ObjectFactoryTypeNames.DefinePlatformNameController, false, FeatureManager))
            {
              if (dlgPlatformName != null)
              {
                IComponentServices cs = TypeFactoryHelper.ServiceProvider.GetService(typeof(IComponentServices).GUID) as IComponentServices;
                if (cs != null)
                {
                  List<string> invalidPlatformNames = new List<string>();
                  // The proposed name itself stays out of the invalid list, so the dialog does not
                  // reject its own starting value. For example, used names A and B with proposal B
                  // give the invalid list A.
                  foreach (string s in (addPlatformProv as IAddPlatformProviderInternal).PlatformNameServer.UsedPlatformNames)
                  {
                    if (!platformName1.Equals(s))
                      invalidPlatformNames.Add(s);
                  }

                  var platformNameValidator = new PlatformNameValidator(addPlatformProv, this.MessageWrapper);

                  // The dialog is parented to the application window, and the last argument opens
                  // the help topic for defining a platform name.
                  platformName1 = dlgPlatformName.ShowPlatformNameDlg(
                    platformName1,
                    invalidPlatformNames,
                    cs.ApplicationWindow,
                    Resources.IDS_DLG_TITLE_PLATFORM_NAME,
                    platformNameValidator.IsValidPlatformName,
                    () => { FeatureManager.DisplayHelpMessage(null, (uint)HelpIds.IDH_DEFINE_PLATFORM_NAME, System.IntPtr.Zero); return; });
                  if (platformName1 != null)
                  {
                    addPlatformProv.AddPlatformToExperiment(platform, platformName1);
                  }
                }
              }
            }
          }
        }
      }
    }
    #endregion

    #region IContextMenuCallback Members
    /// <summary>
    /// Forwards to the IContextMenuInvoke overload with empty strings and item ID 0, which that
    /// overload does not read.
    /// </summary>
    public bool GetMenuItemEnabled(object source, int commandId)
    {
      return (GetMenuItemEnabled(null, string.Empty, string.Empty, commandId, 0));
    }

    public int GetMenuItemImage(object source, int commandId)
    {
      return 0; // no images available at the moment
    }

    /// <summary>
    /// Same forwarding as the enabled check; the source argument is dropped.
    /// </summary>
    public string GetMenuItemText(object source, int commandId)
    {
      return (GetMenuItemText(null, string.Empty, commandId, 0));
    }

    /// <summary>
    /// Commands other than the add entry are always visible.
    /// </summary>
    public bool GetMenuItemVisible(object source, int commandId)
    {
      bool bMenuVisible = true;
      if (commandId == CommandAddToExperiment) // the DM node menu commands
      {
        string platformName = FeatureManager.SelectedPlatform;
        // The cast is dereferenced directly, but both visibility checks below use null-conditional
        // access, so a missing platform object does not throw there.
        IPlatformObject platform = (FeatureManager.GetPlatformObjectAccess() as IPlatformObjectAccess).GetPlatformObject(platformName);

        // The entry is hidden for a platform already bound to an experiment or having a non-empty
        // identity string. Without a selected platform it stays visible (and disabled).
        if (!string.IsNullOrEmpty(platform?.PoExperimentName))
        {
          bMenuVisible = false;
        }
        else
        {
          // A non-string identity value counts as empty, because the as-cast yields null.
          if (!string.IsNullOrEmpty((platform as IPlatformInformation)?.GetPlatformInformation(PlatformInformation.IdentityString) as string))
          {
            bMenuVisible = false;
          }
        }
      }
      return bMenuVisible;
    }

    /// <summary>
    /// Runs the add-to-experiment flow synchronously and always returns null; commandId widens to
    /// long for the other overload.
    /// </summary>
    public object InvokeMenuCommand(object source, int commandId)
    {
      InvokeMenuCommand(string.Empty, string.Empty, commandId, 0);
      return null;
    }
    #endregion
  }
}
