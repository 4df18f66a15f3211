/*
 * Renames platforms and connects this provider to the other platform-management components at
 * runtime. RenamePlatformName runs the checks in IsRenamePlatformNameAllowed, shows a name dialog,
 * and hands the result to RenamePlatform. RenamePlatform registers the new name with the name
 * server, applies it, releases the old name, then notifies PlatformRenamed subscribers and updates
 * sync groups, the experiment view and the message log. The feature-flag checks share one
 * AppDomain data slot, appDataConfigurationAllowed, and the last check to run overwrites it. The
 * component-state handlers subscribe to or detach from the provider's events, and the transaction
 * handler acts on committed or reverted transactions.
 */
using torneTec.Common.Automation;
using torneTec.ExceptionLogger;
using torneTec.GlobalStateManagerNXInternalLib;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.Automation;
using torneTec.InterfaceDefinitions.PlatformManagement.Automation.Async;
using torneTec.InterfaceDefinitions.CDNGPlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.Internal;
using torneTec.LegacyRasterService.Interfaces;
using torneTec.PlatformManagement.ConfigurationAccess;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.ConfigurationAccess;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.ConfigurationAccess.ComponentManagement;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.COMRenameSupport.Experiment;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.COMRenameSupport.Hardware;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.COMRenameSupport.SetupTable;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.Discontinued;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.Messages;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.Messages.CommandServer;
using torneTec.PlatformManagement.Foundation;
using torneTec.PlatformManagement.MessageAdaptors.Event;
using torneTec.PlatformObjects.InterfaceConnections.IxvaZo;
using Platform_Object = torneTec.InterfaceDefinitions.PlatformManagement.PlatformObject;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using torneTec.Common.MessageHandlerInterfaces;
using IODMessageAdaptersEvent = EventMessagesPlatformManagement.Common.MessageAdapters.Event;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo
{
    public partial class AddPlatformProvider : torneTec.PlatformManagement.Foundation.FeatureProviderBase,
        IAddPlatformProvider, IAddPlatformProviderInternal, IXDeskCommand, IExperimentPlatformAccess,
        torneTec.InterfaceDefinitions.PlatformManagement.Internal.IAddPlatformPropertyObjectInternal, IExperimentPlatformCOMAccess,
        torneTec.Common.PlatformServices.IPlatformNameProvider, torneTec.Common.PlatformServices.IPlatformNameProviderEvents,
        torneTec.PlatformObjects.Common.ISimulationTimeGroupProvider,
        IRenamePlatformProvider,
        torneTec.Common.Automation.Implementation.IAutomationObjectProviderWithContext, IDiscontinuedPlatformProvider,
        torneTec.ControlDeskSequenceController.Interfaces.ICSCClientIdentity
    {
        #region public methods, and providers (IAddPlatformProvider etc..)

        /// <summary>
        /// rename a platform
        /// </summary>
        /// <param name="po"></param>
        /// <param name="newDisplayName"></param>
        private void RenamePlatform(IPlatformObject po, string newDisplayName)
        {
            // Set to true only under automation and never changed afterwards, so in that mode the
            // wait cursor is neither set nor restored.
            bool locked = false;
            Cursor prevCursor = null;

            // Automated runs skip all cursor handling, both the switch to the wait cursor and the
            // restore in the finally block.
            if (AutomationFlag.IsAutomated)
            {
                locked = true;
            }

            string oldDisplayName = po.PoDisplayName;
            // This string is the category passed to the name server. It stays "experiment" unless
            // the platform is an MP member in the experiment, in which case "hidden" is used.
            string nameServerType = "experiment";

            if (projectExperimentHelper.IsMPMemberInExperiment(po))
            {
                nameServerType = "hidden";
            }

            // The new name is registered before anything else changes. If AddPlatformName returns
            // false, the platform keeps its old name and the else branch throws a COMException
            // that names the rejected display name.
            if (PlatformNameServer.AddPlatformName(newDisplayName, nameServerType))
            {
                po.PoDisplayName = newDisplayName;
                // The old name is released only after the platform has taken the new one. The name
                // server therefore holds at least one of the two names at every step.
                PlatformNameServer.RemovePlatformNames(new string[] { oldDisplayName });
                object correspondingPlatformItem;

                // Passing false to GetCorrespondingPlatformItem asks for the experiment-side item.
                // When one exists, its navigator restore information gets the new display name
                // under the platform's experiment name.
                correspondingPlatformItem = projectExperimentHelper.GetCorrespondingPlatformItem(po, false);
                if (correspondingPlatformItem != null)
                {
                    ((IProjectExperimentHelper6)projectExperimentHelper).SetNavigatorItemRestoreInfoDisplayName(correspondingPlatformItem, po.PoExperimentName, newDisplayName);
                }

                // All of the following steps run only when PlatformRenamed has at least one
                // subscriber: notification, sync-group rename, experiment display update, success
                // message and cursor restore. With no subscribers, the rename ends after the
                // name-server and navigator updates.
                if (PlatformRenamed != null)
                {
                    if (!locked)
                    {
                        // The current cursor is saved before it is replaced, so the finally block
                        // can put it back.
                        prevCursor = Cursor.Current;
                    }
                    try
                    {
                        if (!locked)
                        {
                            Cursor.Current = Cursors.WaitCursor;
                        }

                        // Each subscriber is invoked separately after a cast to
                        // PlatformRenameHandler, with the experiment name, the old name and the
                        // new name. If one handler throws, the remaining handlers are not called.
                        // The exception is logged and rethrown through ExceptionDispatchInfo,
                        // which keeps its original stack trace.
                        foreach (var item in PlatformRenamed.GetInvocationList())
                        {
                            ((torneTec.Common.PlatformServices.PlatformRenameHandler)item)(po.PoExperimentName, oldDisplayName, newDisplayName);
                        }
                    }
                    catch (Exception ex)
                    {
                        UnexpectedExceptionLogFactory.CreateLogger(MethodBase.GetCurrentMethod().DeclaringType?.Name).Error(ex);
                        ExceptionDispatchInfo.Capture(ex).Throw();
                    }
                    finally
                    {
                        // This finally block runs whether or not a handler threw. The sync group,
                        // experiment view, message log and cursor are updated in both cases before
                        // any exception leaves the method.
                        SyncGroupManager.RenameSyncGroupMember(po, newDisplayName);

                        // Platforms that are NG extensions are refreshed through their
                        // project/experiment membership property. All others get their experiment
                        // display name and icons updated through PlatformHelper.
                        if (PlatformHelper.IsPlatformExtensionNG(po))
                        {
                            UpdatePlatformProjectExperimentMembershipProperty(po, true);
                        }
                        else
                        {
                            PlatformHelper.UpdateExperimentDisplayName(po, FeatureManager);
                            PlatformHelper.UpdateExperimentIcons(po, FeatureManager);
                        }

                        MessageWrapper.Submit(new IDS_RENAMED_DEVICE_SUCCESSFULLY(po.ProvidedPlatformType.ToString(), oldDisplayName, newDisplayName));

                        if (!locked)
                        {
                            Cursor.Current = prevCursor;
                        }
                    }
                }
            }
            else
            {
                // Reached only when the name server refuses the new name. The resource text is
                // formatted with that name as its only argument.
                throw new COMException(string.Format(torneTec.PlatformManagement.FeatureProvider.IxvaZo.Properties.Resources.IDS_RENAMED_DEVICENAME_FAILED, newDisplayName));
            }
        }

        /// <summary>
        /// checks if a platform can be renamed.
        /// </summary>
        /// <param name="po"></param>
        /// <param name="showMessageBoxes"></param>
        /// <returns></returns>
        public bool IsRenamePlatformNameAllowed(IPlatformObject po, bool showMessageBoxes)
        {
            // Three checks run in order, and the first one that fails decides: the rename feature
            // flag, the online state, then project membership. For example, a platform that is
            // neither in the project nor an MP member in the project, with the flag on and online
            // state off, yields true. The same platform already in the project yields false.
            bool ret = true;

            // Besides returning the flag, IsRenamePlatformAllowed also writes the flag and a
            // not-allowed message into the AppDomain slot.
            if (IsRenamePlatformAllowed() == false)
            {
                if (showMessageBoxes)
                {
                    MessageWrapper.Submit(new ErrorNotAllowed());
                }

                ret = false;
            }
            else if (IsOnlineStateActive())
            {
                // Renaming is refused while online state is active. The message is sent only when
                // dialogs are wanted and a message wrapper exists.
                if (showMessageBoxes && MessageWrapper != null)
                {
                    MessageWrapper.Submit(new IDS_RENAME_IMPOSSIBLE_STATE());
                }

                ret = false;
            }
            else if (po != null && projectExperimentHelper != null)
            {
                // MP, the mp is part of the experiment indirect via MP-Member?
                // If the user try to rename it while the MP is not part of the experiment, then there is an
                // inconsistency between the node item and the platform name-server, i.e. the item platformname and the
                // corresponding name on the nameserver will diverge and the mechanism getting the name via the nameserver
                // with the node item as parameter will fail. Therefore tell the error to the user and back of.
                if (projectExperimentHelper.IsPlatformInProject(po) || projectExperimentHelper.IsMPMemberInProject(po))
                {
                    if (showMessageBoxes)
                    {
                        if (MessageWrapper != null)
                        {
                            MessageWrapper.Submit(new IDS_RENAME_IMPOSSIBLE_GLOBAL());
                        }
                    }

                    ret = false;
                }
            }
            else
            {
                // A null platform or a missing project-experiment helper also returns false, and
                // no message is sent. The helper is only set once
                // poStates_OnConnectToOtherComponents has run.
                ret = false;
            }
            return ret;
        }

        public void RenamePlatformName(IPlatformObject po)
        {
            // Passing true means any refusal reason is shown to the user. When the rename is not
            // allowed, no dialog is created.
            if (IsRenamePlatformNameAllowed(po, true))
            {
                string oldDisplayName = po.PoDisplayName;
                // The dialog controller comes from the type factory, registered under the
                // DefinePlatformNameController name. If the factory returns null, the method does
                // nothing.
                IPlatformNameDlgController dlgCtrl = torneTec.Common.Foundation.BasicDataStructureInterfaces.TypeFactories.Factory.CreateObjectQualified<IPlatformNameDlgController>(torneTec.InterfaceDefinitions.PlatformManagement.ObjectFactoryTypeNames.DefinePlatformNameController, false, this.FeatureManager);
                if (dlgCtrl != null)
                {
                    try
                    {
                        // The component services supply the application window that owns the
                        // dialog. If they are unavailable, no dialog is shown, but the finally
                        // block still disposes the controller.
                        var compSrv = TypeFactoryHelper.ServiceProvider.GetService(typeof(IComponentServices).GUID) as IComponentServices;
                        if (compSrv != null)
                        {
                            PlatformNameValidator validator = new PlatformNameValidator(this, MessageWrapper);
                            // The dialog starts with the old name and gets the names already used
                            // on the name server. It also gets the owner window, a title, the
                            // validator's IsValidPlatformName as its check, and a help callback
                            // that forwards to FeatureManager.DisplayHelpMessage.
                            var newDisplayName = dlgCtrl.ShowPlatformNameDlg(oldDisplayName, ((torneTec.InterfaceDefinitions.PlatformManagement.Internal.IPlatformNameServer)nameServer).UsedPlatformNames, compSrv.ApplicationWindow,
                                "Rename Platform/Device", validator.IsValidPlatformName, () =>
                                {
                                    FeatureManager.DisplayHelpMessage(null, 0x00002BC0, IntPtr.Zero);
                                });
                            // A null result leaves the platform unchanged. Any other value goes
                            // through RenamePlatform, which can still throw if the name server
                            // rejects the name.
                            if (newDisplayName != null)
                            {
                                RenamePlatform(po, newDisplayName);
                            }
                        }
                    }
                    finally
                    {
                        ((IDisposable)dlgCtrl).Dispose();
                    }
                }
            }
        }

        private bool IsRenamePlatformAllowed()
        {
            // The result defaults to true, so renaming stays allowed when neither the service
            // provider nor the feature manager can be resolved. Otherwise the value of the
            // PlatformManagement.RenamePlatform feature decides.
            bool isRenameAllowed = true;
            var spSrv = TypeFactoryHelper.ServiceProvider;
            if (spSrv != null)
            {
                var dsFeatureManager = spSrv.GetService(typeof(torneTec.Common.FeatureManager.IDSFeatureManager).GUID) as torneTec.Common.FeatureManager.IDSFeatureManager;
                if (dsFeatureManager != null)
                {
                    isRenameAllowed = (bool)dsFeatureManager.GetFeatureValue("PlatformManagement.RenamePlatform");
                }
            }

            // We need a restriction if the automation is used in a context without full GUI and with no dialogs available,
            // eg. in some kind of web-server context. There we can't support this type of command. The user has to ignore
            // the warning message dialog using IAutomationSession.MessageHandler.IgnoreDialogs to use the function.
            AppDomain.CurrentDomain.SetData(appDataConfigurationAllowed, new object[] {
                    isRenameAllowed, torneTec.PlatformManagement.FeatureProvider.IxvaZo.Properties.Resources.IDS_NOT_ALLOWED
                });

            return isRenameAllowed;
        }

        private bool IsAddPlatformAllowed()
        {
            // This follows the same pattern as IsRenamePlatformAllowed but reads the
            // PlatformManagement.AddPlatforms feature. It also defaults to true when no feature
            // manager is available.
            bool isCommandAllowed = true;
            var spSrv = TypeFactoryHelper.ServiceProvider;
            if (spSrv != null)
            {
                var dsFeatureManager = spSrv.GetService(typeof(torneTec.Common.FeatureManager.IDSFeatureManager).GUID) as torneTec.Common.FeatureManager.IDSFeatureManager;
                if (dsFeatureManager != null)
                {
                    isCommandAllowed = (bool)dsFeatureManager.GetFeatureValue("PlatformManagement.AddPlatforms");
                }
            }

            // We need a restriction if the automation is used in a context without full GUI and with no dialogs available,
            // eg. in some kind of web-server context. There we can't support this type of command. The user has to ignore
            // the warning message dialog using IAutomationSession.MessageHandler.IgnoreDialogs to use the function.
            AppDomain.CurrentDomain.SetData(appDataConfigurationAllowed, new object[] {
                    isCommandAllowed, torneTec.PlatformManagement.FeatureProvider.IxvaZo.Properties.Resources.IDS_NOT_ALLOWED
                });

            return isCommandAllowed;
        }

        private bool IsRemoveSimulationTimeGroupsAllowed()
        {
            // Here the feature is read with IsFeatureEnabled instead of casting GetFeatureValue to
            // bool. The default of true and the write to the shared AppDomain slot are the same as
            // in the other checks.
            bool isRemoveSimulationTimeGroupsAllowed = true;
            var spSrv = TypeFactoryHelper.ServiceProvider;
            if (spSrv != null)
            {
                var dsFeatureManager = spSrv.GetService(typeof(torneTec.Common.FeatureManager.IDSFeatureManager).GUID) as torneTec.Common.FeatureManager.IDSFeatureManager;
                if (dsFeatureManager != null)
                {
                    isRemoveSimulationTimeGroupsAllowed = dsFeatureManager.IsFeatureEnabled("PlatformManagement.RemoveSimulationTimeGroups");
                }
            }

            AppDomain.CurrentDomain.SetData(appDataConfigurationAllowed, new object[] {
                    isRemoveSimulationTimeGroupsAllowed, torneTec.PlatformManagement.FeatureProvider.IxvaZo.Properties.Resources.IDS_NOT_ALLOWED
                });

            return isRemoveSimulationTimeGroupsAllowed;
        }

        #endregion public methods, and providers (IAddPlatformProvider etc..)

        protected override void Dispose(bool disposing)
        {
            // Service unregistration and name-server disposal happen only while Disposed is still
            // false. The base Dispose is called on every call.
            if (!Disposed)
            {
                // The services are unregistered only if a service provider exists. The name server
                // is disposed in either case.
                var spSrv = TypeFactoryHelper.ServiceProvider;
                if (spSrv != null)
                {
                    spSrv.UnregisterService(typeof(IExperimentPlatformAccess).GUID);
                    spSrv.UnregisterService(typeof(IExperimentPlatformCOMAccess).GUID);
                    spSrv.UnregisterService(typeof(torneTec.Common.PlatformServices.IPlatformNameProvider).GUID);
                    spSrv.UnregisterService<ILegacyRasterService>();
                    // Remark: The global raster service provider will be unregistered at a global place somewhere
                    //  in XIL API.
                }
                ((IDisposable)nameServer).Dispose();
            }

            // Call the default implementation
            base.Dispose(disposing);
        }

        protected override int SubModuleNumber
        {
            get
            {
                // The number is parsed from the resource string on every read. Int32.Parse throws
                // a FormatException if that resource does not hold an integer.
                return Int32.Parse(Properties.Resources.IDS_SUBMODULENUMBER);
            }
        }

        #region State management and registration

        /// <summary>
        /// Called when this state connects to other components in runtime state.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="torneTec.InterfaceDefinitions.PlatformManagement.ComponentStateEventArgs"/> instance containing the event data.</param>
        internal void poStates_OnConnectToOtherComponents(object sender, torneTec.InterfaceDefinitions.PlatformManagement.ComponentStateEventArgs e)
        {
            // All wiring sits in one try block. An exception is logged and swallowed, so every
            // step after the failing one is skipped. For example, a failure before the end leaves
            // confReader unset.
            try
            {
                if (FeatureManager != null)
                {
                    if (FeatureManager.GetPlatformObjectAccess() is IPlatformObjectAccessInternal pom)
                    {
                        // Platform-object access gets this provider's IsAssignablePlatform as its
                        // assignability predicate. The remove handler resets it to null.
                        pom.IsAssignablePlatform = new Predicate<IPlatformObject>(IsAssignablePlatform);
                    }

                    if (FeatureManager is IPlaformManagementEvents pmEvents)
                    {
                        pmEvents.OnNewPlatformObject += new EventHandler<PlatformObjectEventArgs>(pmEvents_OnNewPlatformObject);
                        pmEvents.OnRemovingPlatform += new EventHandler<RemovingPlatformEventArgs>(pmEvents_OnRemovingPlatform);
                        pmEvents.OnRemovePlatformObject += new EventHandler<PlatformObjectEventArgs>(pmEvents_OnRemovePlatformObject);
                        pmEvents.OnRegisterPlatform += new EventHandler<PlatformObjectEventArgs>(pmEvents_OnRegisterPlatform);
                    }

                    var peEventsProvider = FeatureManager.GetFeature(PlatformManagementConstants.s_FeatureProviderProjectExperimentSupport) as IProjectExperimentSupportEvents;
                    if (peEventsProvider != null)
                    {
                        peEventsProvider.OnProvideWizardPages += new OnProvideWizardPagesHandler(peEventsProvider_OnProvideWizardPages);
                        peEventsProvider.OnRemoveItem += new OnRemoveItemHandler(peEventsProvider_OnRemoveItem);

                        // The subscription to transaction-state changes happens only inside this
                        // branch, that is, only when the project-experiment support feature
                        // provides its events interface.
                        if (FeatureManager is ITransactionStateEvents state)
                        {
                            state.TransactionStateChanged += new EventHandler<TransactionStateEventArgs>(taEvents_TransactionStateChanged);
                        }
                    }

                    // project experiment synchronization support:
                    projectExperimentHelper = FeatureManager.GetFeature(PlatformManagementConstants.s_FeatureProviderProjectExperimentSupport) as IProjectExperimentHelper5;

                    // GlobalState events
                    var globalStateProvider = FeatureManager.GetFeature(PlatformManagementConstants.s_FeatureProviderGlobaleStateManager) as IGlobalStateProvider;
                    if (globalStateProvider != null)
                    {
                        globalStateProvider.GlobalNotification += new GlobalStateEventHandler(globalStateEvents_GlobalNotification);
                    }

                    var refreshProvider = FeatureManager.GetFeature("RefreshInterfaceConnectionProvider") as torneTec.InterfaceDefinitions.PlatformManagement.Internal.IRefreshInterfaceConnectionProvider;
                    if (refreshProvider != null)
                    {
                        refreshProvider.InterfaceConnectionsRefreshed += new EventHandler<RefreshInterfaceConnectionEventArgs>(refreshProvider_InterfaceConnectionsRefreshed);
                    }

                    // The provider registers itself as the handler for the
                    // change-ECU-assigned-configuration command. The remove handler unregisters
                    // it.
                    var cmdManager = FeatureManager.Coordinator.CommandManager as ICommandManager;
                    if (cmdManager != null)
                    {
                        // provided commands
                        cmdManager.Register(CommandId.c_provideChangeEcuAssignedConfiguration, this);
                    }

                    // configuration access
                    var contextInfo = FeatureManager.Coordinator.GetProductContext();
                    // A new configuration reader is built from the coordinator's product context
                    // each time this handler runs.
                    confReader = new ConfigurationReader(contextInfo);
                }
            }
            catch (Exception ex)
            {
                UnexpectedExceptionLogFactory.CreateLogger(MethodBase.GetCurrentMethod().DeclaringType?.Name).Error(ex);
            }
        }

        /// <summary>
        /// Called when [remove component connections].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="torneTec.InterfaceDefinitions.PlatformManagement.ComponentStateEventArgs"/> instance containing the event data.</param>
        internal void poStates_OnRemoveComponentConnections(object sender, torneTec.InterfaceDefinitions.PlatformManagement.ComponentStateEventArgs e)
        {
            // These steps mirror the subscriptions made on connect. Removing with a newly created
            // delegate works because delegate equality compares the target object and the method,
            // not the instance. Exceptions are logged and swallowed, so steps after a failing one
            // are skipped.
            try
            {
                if (FeatureManager is IPlaformManagementEvents pmEvents)
                {
                    pmEvents.OnNewPlatformObject -= new EventHandler<PlatformObjectEventArgs>(pmEvents_OnNewPlatformObject);
                    pmEvents.OnRemovingPlatform -= new EventHandler<RemovingPlatformEventArgs>(pmEvents_OnRemovingPlatform);
                    pmEvents.OnRemovePlatformObject -= new EventHandler<PlatformObjectEventArgs>(pmEvents_OnRemovePlatformObject);
                    pmEvents.OnRegisterPlatform -= new EventHandler<PlatformObjectEventArgs>(pmEvents_OnRegisterPlatform);
                }

                var globalStateProvider = FeatureManager.GetFeature(PlatformManagementConstants.s_FeatureProviderGlobaleStateManager) as IGlobalStateProvider;
                if (globalStateProvider != null)
                {
                    globalStateProvider.GlobalNotification -= new GlobalStateEventHandler(globalStateEvents_GlobalNotification);
                }

                if (FeatureManager.GetFeature(PlatformManagementConstants.s_FeatureProviderProjectExperimentSupport) is IProjectExperimentSupportEvents peEventsProvider)
                {
                    peEventsProvider.OnProvideWizardPages -= new OnProvideWizardPagesHandler(peEventsProvider_OnProvideWizardPages);
                    peEventsProvider.OnRemoveItem -= new OnRemoveItemHandler(peEventsProvider_OnRemoveItem);
                }

                var cmdManager = FeatureManager.Coordinator.CommandManager as ICommandManager;
                if (cmdManager != null)
                {
                    cmdManager.Unregister(CommandId.c_provideChangeEcuAssignedConfiguration, this);
                }

                var refreshProvider = FeatureManager.GetFeature("RefreshInterfaceConnectionProvider") as torneTec.InterfaceDefinitions.PlatformManagement.Internal.IRefreshInterfaceConnectionProvider;
                if (refreshProvider != null)
                {
                    refreshProvider.InterfaceConnectionsRefreshed -= new EventHandler<RefreshInterfaceConnectionEventArgs>(refreshProvider_InterfaceConnectionsRefreshed);
                }

                if (FeatureManager.GetPlatformObjectAccess() is IPlatformObjectAccessInternal pom)
                {
                    // Clearing the predicate detaches this provider from platform-object access.
                    // The projectExperimentHelper and confReader fields are left as they are.
                    pom.IsAssignablePlatform = null;
                }

                // Unsubscribing does not depend on the project-experiment events provider, unlike
                // the subscription on connect.
                if (FeatureManager is ITransactionStateEvents state)
                {
                    state.TransactionStateChanged -= new EventHandler<TransactionStateEventArgs>(taEvents_TransactionStateChanged);
                }
            }
            catch (Exception ex)
            {
                UnexpectedExceptionLogFactory.CreateLogger(MethodBase.GetCurrentMethod().DeclaringType?.Name).Error(ex);
            }
        }

        /// <summary>
        /// Called when [transaction state changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="torneTec.InterfaceDefinitions.PlatformManagement.TransactionStateEventArgs"/> instance containing the event data.</param>
        private void taEvents_TransactionStateChanged(object sender, TransactionStateEventArgs e)
        {
            // Only the Committed and Reverted states are handled. Every other transaction state is
            // ignored.
            if ((e.NewValue == TransactionState.Committed) || (e.NewValue == TransactionState.Reverted))
            {
                switch (e.Transaction)
                {
                    // After a configuration or programming transaction, local-experiment ECU
                    // platforms that implement either validation interface are looked up again by
                    // their original PoName. If the lookup finds nothing, the platform is handed
                    // back through AddForgottenPlatformObject so it becomes reachable again.
                    case TransactionType.Configuration:
                    case TransactionType.Programming:
                        {
                            var pom = FeatureManager.GetPlatformObjectAccess() as IPlatformObjectManager2;
                            foreach (var po in this.GetPlatforms(ExperimentPlatformAccessScope.LocalExperiment).Where(p => { return ((p is IAssignedPlatformValidateTokenProvider) || (p is IDSConfigCompatibleForValidation)) && p.ProvidedPlatformType == (PfmPlatformType)PlatformType.Ecu; }))
                            {
                                // Platform assignment may have done platform-name-mapping changed for ecu-configuration parameters while the platform
                                // was not member of the experiment, so a cpu-access by displayname will fail. Therefore get a reference to
                                // the platform using its original name.
                                var polocal = (pom as IPlatformObjectAccess).GetPlatformObject(po.PoName);
                                if (polocal == null)
                                {
                                    (pom as torneTec.InterfaceDefinitions.PlatformManagement.Internal.IPlatformObjectAccessInternal).AddForgottenPlatformObject(po);
                                }
                            }
                        }
                        break;

                    case TransactionType.DeviceRename:
                        {
                            // Device-rename work happens only on commit and only when at least one
                            // platform name is affected. A reverted rename falls through with no
                            // action.
                            if ((e.NewValue == TransactionState.Committed) && (e.AffectedPlatforms != null) && (e.AffectedPlatforms.Count() > 0))
                            {
                                // The affected names are copied into a list and matched against
                                // PoName, not the display name. For example, with affected names
                                // {"A"} and experiment platforms named "A" and "B", only "A" gets
                                // the message and has its assignment cleared.
                                var affectedPlatforms = new List<string>();
                                foreach (var affectedPlatform in e.AffectedPlatforms)
                                {
                                    affectedPlatforms.Add(affectedPlatform);
                                }
                                if(affectedPlatforms.Count > 0)
                                {
                                foreach (var po in this.ExperimentPlatforms.Values)
                                {
                                    var name = po.PoName;
                                    if (affectedPlatforms.Contains(name))
                                    {
                                        // Renames from a local transaction submit the message with
                                        // its default settings. Renames from elsewhere use the
                                        // info dialog format and severity Level5.
                                        if (e.IsLocalTransaction)
                                        {
                                            MessageWrapper.Submit(new IDS_INFO_CPU_NAME_CHANGED(name));
                                        }
                                        else
                                        {
                                            var msg = new IDS_INFO_CPU_NAME_CHANGED(name);
                                            msg.DialogFormat = torneTec.Common.MessageHandler.DialogFormat.DialogFlagInfo;
                                            msg.Severity = torneTec.Common.MessageHandler.Severity.Level5;

                                            MessageWrapper.Submit(msg);
                                        }

                                        // Platforms that support IPlatformAssignment2 lose their
                                        // assignment. The extension link on the assigned platform
                                        // is cleared first, while it can still be reached through
                                        // AssignedPlatform, and then SetAssignedPlatform(null)
                                        // drops the assignment.
                                        var pfa = po as torneTec.InterfaceDefinitions.PlatformManagement.Assignment.IPlatformAssignment2;
                                        if (pfa != null)
                                        {
                                            if (pfa.AssignedPlatform is torneTec.InterfaceDefinitions.PlatformManagement.PlatformInterfaces.IAssignedPlatform)
                                            {
                                                var assignedPlatform = pfa.AssignedPlatform as torneTec.InterfaceDefinitions.PlatformManagement.PlatformInterfaces.IAssignedPlatform;
                                                if(assignedPlatform != null)
                                                {
                                                    assignedPlatform.AssociatedExtension = null;
                                                }
                                            }
                                            pfa.SetAssignedPlatform(null);
                                        }
                                    }
                                }
                            }
                        }
                        }
                        break;

                    default:
                        break;
                }
            }
        }

        private void refreshProvider_InterfaceConnectionsRefreshed(object sender, RefreshInterfaceConnectionEventArgs e)
        {
        }

        private void RefreshSubNode(torneTec.InterfaceDefinitions.PlatformManagement.IExperimentNode subItem)
        {
            // Only nodes whose type is exactly "Substitute" are handled. Null nodes and nodes with
            // an empty or different type are ignored.
            if (subItem != null && !string.IsNullOrEmpty(subItem.NodeType) && subItem.NodeType.Equals("Substitute"))
            {
                // Whether the source platform is in the project decides which MP member item is
                // looked up. If the source is not an IPlatformObject, it is passed on as null.
                bool isAssigned = projectExperimentHelper.IsPlatformInProject(subItem.Source as IPlatformObject);
                object mpMemberItem = projectExperimentHelper.GetCorrespondingMpMemberItem(subItem.Source as IPlatformObject, isAssigned);
                if (mpMemberItem != null)
                {
                    // The MP member item copies the node's enabled state, so the navigator shows
                    // it enabled or disabled to match the substitute.
                    projectExperimentHelper.SetNavigatorItemEnabled(mpMemberItem, subItem.EnabledState);
                }
            }
        }

        #endregion State management and registration
    }
}
