/*
 * Tracks discontinued platform ids and hooks this provider's handlers into the sequence
 * controller's lifecycle sequences: variable description publish, withdraw, reload, activate, add
 * and delete, transport layer change, and project and experiment load, close, remove and import.
 * registerAtSequenceController subscribes the handlers and unregisterFromSequenceController
 * detaches the same handlers. Both do nothing when no sequence controller is available. The
 * private handlers shown keep the name server's inactive platform names in step with the
 * experiment lifecycle: names are added at pre-load and import, removed once platforms are
 * initialized or an experiment is removed, and cleared after a project closes. ProjectClosing sets
 * suppressDialogs and PostCloseProject clears it, so dialogs stay suppressed between those two
 * events.
 */
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.PlatformManagement.Foundation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using torneTec.ControlDeskSequenceController.Enums;
using torneTec.ControlDeskSequenceController.Interfaces;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo
{
    using CDNGPlatformManagement = torneTec.InterfaceDefinitions.CDNGPlatformManagement;
    using Internal = torneTec.InterfaceDefinitions.PlatformManagement.Internal;
    using LSequenceTypes = torneTec.ControlDeskSequenceController.Enums.SequenceTypes;

    public partial class AddPlatformProvider : PlatformManagement.Foundation.FeatureProviderBase, IAddPlatformProvider, Internal.IAddPlatformProviderInternal, torneTec.InterfaceDefinitions.PlatformManagement.IXDeskCommand, IExperimentPlatformAccess, Internal.IAddPlatformPropertyObjectInternal, IExperimentPlatformCOMAccess, torneTec.Common.PlatformServices.IPlatformNameProvider, torneTec.Common.PlatformServices.IPlatformNameProviderEvents, PlatformObjects.Common.ISimulationTimeGroupProvider, CDNGPlatformManagement.IRenamePlatformProvider, Common.Automation.Implementation.IAutomationObjectProviderWithContext, CDNGPlatformManagement.IDiscontinuedPlatformProvider, ICSCClientIdentity
    {
        /// <summary>
        /// Pure membership test against discontinuedPlatforms; the id is passed through unchanged,
        /// so matching follows that collection's own comparison.
        /// </summary>
        public bool IsPlatformDiscontinued(string platformId)
        {
            return this.discontinuedPlatforms.Contains(platformId);
        }

        /// <summary>
        /// Adds the id without any check; whether a repeated id is stored twice depends on the
        /// collection type of discontinuedPlatforms.
        /// </summary>
        public void AddDiscontinuedPlatform(string platformId)
        {
            this.discontinuedPlatforms.Add(platformId);
        }

        #region Sequence Controller

        /// <summary>
        /// Each call adds another delegate to every event, so calling it twice without
        /// unregisterFromSequenceController in between makes each handler run twice per event.
        /// </summary>
        public void registerAtSequenceController()
        {
            // The controller is resolved by the interface GUID; if the service is missing or is
            // not an ISequenceController, the as-cast yields null and nothing is subscribed.
            var sequenceController = TypeFactoryHelper.ServiceProvider.GetService(typeof(ISequenceController).GUID) as ISequenceController;
            if (sequenceController != null)
            {
                // publish variable description
                var publishVs = sequenceController.GetSequence(LSequenceTypes.PublishVariableDescription) as ICSCSequenceEventsPublishVariableDescription;
                // A sequence that does not implement the expected events interface yields null
                // from the cast and is skipped, so the other sequences can still be hooked.
                if (publishVs != null)
                {
                    publishVs.ProcessPlatformInformation += SequencePublishVariableDescription_ProcessPlatformInformation;
                    publishVs.CreateRasterService += SequencePublishVariableDescription_CreateRasterProvider;
                }
                // withdraw variable descriptions
                var withdrawVs = sequenceController.GetSequence(LSequenceTypes.WithdrawVariableDescription) as ICSCSequenceEventsWithdrawVariableDescription;
                if (withdrawVs != null)
                {
                    withdrawVs.DisengageFromVariableDescription += SequenceWithdrawVariableDescription_DisengageFromVariableDescription;
                    // Two handlers share one event; multicast delegates run in subscription order,
                    // so disengaging from the variable description happens before the raster
                    // provider is removed.
                    withdrawVs.DisengageFromVariableDescription += SequenceWithdrawVariableDescription_RemoveRasterProvider;
                }
                // change transport layer
                var changeTL = sequenceController.GetSequence(LSequenceTypes.ChangeTransportLayer) as ICSCSequenceEventsChangeTransportLayer;
                if (changeTL != null)
                {
                    changeTL.SwitchTransportLayer += SequenceChangeTransportLayer_SwitchTransportLayer;
                }
                // reload variable description
                var reloadVs = sequenceController.GetSequence(LSequenceTypes.ReloadVariableDescription) as ICSCSequenceEventsReloadVariableDescription;
                if (reloadVs != null)
                {
                    reloadVs.PrepareReloadVariableDescription += SequenceReloadVariableDescription_PrepareReloadVariableDescription;
                    reloadVs.VariableDescriptionReloaded += SequenceReloadVariableDescription_VariableDescriptionReloaded;
                }
                // activate variable description
                var activateVs = sequenceController.GetSequence(LSequenceTypes.ActivateVariableDescription) as ICSCSequenceEventsActivateVariableDescription;
                if (activateVs != null)
                {
                    activateVs.PrepareActivateVariableDescription += SequenceActivateVariableDescription_PrepareActivateVariableDescription;
                    activateVs.VariableDescriptionActivateded += SequenceActivateVariableDescription_VariableDescriptionActivateded;
                }
                // add variable description
                var addVs = sequenceController.GetSequence(LSequenceTypes.AddVariableDescription) as ICSCSequenceEventsAddVariableDescription;
                if (addVs != null)
                {
                    addVs.PrepareAddVariableDescription += SequenceAddVariableDescription_PrepareAddVariableDescription;
                    addVs.VariableDescriptionAdded += SequenceAddVariableDescription_VariableDescriptionAdded;
                }
                // delete variable description
                var deleteVarDesc = sequenceController.GetSequence(LSequenceTypes.DeleteVariableDescription) as ICSCSequenceEventsDeleteVariableDescription;
                if (deleteVarDesc != null)
                {
                    deleteVarDesc.DeleteVariableDescription += SequenceDeleteVariableDescription_DeleteVariableDescription;
                }
                
                // The remaining sequences are hooked through a helper that takes the sequence type
                // and an action applied to the typed sequence events.
                CSCUtility.ApplyActionOnSequence<ICSCSequenceEventsCloseProject>(LSequenceTypes.CloseProject, sequence =>
                {
                    // ProjectClosing turns dialogs off; the two PostCloseProject handlers then run
                    // in this order, platform cleanup first, then removal of the device message
                    // adaptor.
                    sequence.CloseProject += ProjectClosing;
                    sequence.PostCloseProject += PostCloseProject;
                    sequence.PostCloseProject += RemoveDeviceMessageAdaptor;
                });


                // post load project
                CSCUtility.ApplyActionOnSequence<ICSCSequenceEventsLoadProject>(LSequenceTypes.LoadProject, sequence =>
                {
                    sequence.PostLoadProject += SubscribeDeviceMessageAdaptor;
                });
                CSCUtility.ApplyActionOnSequence<ICSCSequenceEventsLoadExperiment>(LSequenceTypes.LoadExperiment, (sequence) =>
                {
                    // Ordering within one experiment load: pre-load seeds the inactive name list,
                    // platform initialization prunes it again, and post-load updates the device
                    // display state.
                    sequence.PreLoadExperiment += InitializeInactivePlatformNames;
                    sequence.LoadExperimentInitializePlatforms += InitializePlatforms;
                    sequence.PostLoadExperiment += UpdateDisableEnabledDeviceDisplayState;
                });
                CSCUtility.ApplyActionOnSequence<ICSCSequenceEventsCloseExperiment>(LSequenceTypes.CloseExperiment, (sequence) =>
                {
                    sequence.PreCloseExperimentPreparation += CloseExperimentPreperation;
                    sequence.RemovePlatforms += RemovePlatforms;
                    // The same display-state handler is attached after load, close and import, so
                    // the disable/enabled state is refreshed after each of these operations.
                    sequence.PostCloseExperiment += UpdateDisableEnabledDeviceDisplayState;
                });
                CSCUtility.ApplyActionOnSequence<ICSCSequenceEventsRemoveExperiment>(LSequenceTypes.RemoveExperiment, (sequence) =>
                {
                    sequence.RemoveExperimentPreparation += RemoveInactivePlatformNames;
                });
                CSCUtility.ApplyActionOnSequence<ICSCSequenceEventsImportExperiment>(LSequenceTypes.ImportExperiment, (sequence) =>
                {
                    sequence.PostImportExperiment += AddInactivePlatformNames;
                    sequence.PostImportExperiment += UpdateDisableEnabledDeviceDisplayState;
                });
            }
        }
        /// <summary>
        /// Mirrors registerAtSequenceController with the same method groups, since delegate removal
        /// matches on target and method; removing a handler that was never added is a no-op in C#.
        /// </summary>
        public void unregisterFromSequenceController()
        {
            // Same lookup as in registration; without a controller there is nothing to detach and
            // the method returns silently.
            var sequenceController = TypeFactoryHelper.ServiceProvider.GetService(typeof(ISequenceController).GUID) as ISequenceController;
            if (sequenceController != null)
            {
                // publish variable description
                var publishVs = sequenceController.GetSequence(LSequenceTypes.PublishVariableDescription) as ICSCSequenceEventsPublishVariableDescription;
                if (publishVs != null)
                {
                    publishVs.ProcessPlatformInformation -= SequencePublishVariableDescription_ProcessPlatformInformation;
                    publishVs.CreateRasterService -= SequencePublishVariableDescription_CreateRasterProvider;
                }
                // withdraw variable descriptions
                var withdrawVs = sequenceController.GetSequence(LSequenceTypes.WithdrawVariableDescription) as ICSCSequenceEventsWithdrawVariableDescription;
                if (withdrawVs != null)
                {
                    withdrawVs.DisengageFromVariableDescription -= SequenceWithdrawVariableDescription_DisengageFromVariableDescription;
                    withdrawVs.DisengageFromVariableDescription -= SequenceWithdrawVariableDescription_RemoveRasterProvider;
                }
                // change transport layer
                var changeTL = sequenceController.GetSequence(LSequenceTypes.ChangeTransportLayer) as ICSCSequenceEventsChangeTransportLayer;
                if (changeTL != null)
                {
                    changeTL.SwitchTransportLayer -= SequenceChangeTransportLayer_SwitchTransportLayer;
                }
                // reload variable description
                var reloadVs = sequenceController.GetSequence(LSequenceTypes.ReloadVariableDescription) as ICSCSequenceEventsReloadVariableDescription;
                if (reloadVs != null)
                {
                    reloadVs.PrepareReloadVariableDescription -= SequenceReloadVariableDescription_PrepareReloadVariableDescription;
                    reloadVs.VariableDescriptionReloaded -= SequenceReloadVariableDescription_VariableDescriptionReloaded;
                }
                // activate variable description
                var activateVs = sequenceController.GetSequence(LSequenceTypes.ActivateVariableDescription) as ICSCSequenceEventsActivateVariableDescription;
                if (activateVs != null)
                {
                    activateVs.PrepareActivateVariableDescription -= SequenceActivateVariableDescription_PrepareActivateVariableDescription;
                    activateVs.VariableDescriptionActivateded -= SequenceActivateVariableDescription_VariableDescriptionActivateded;
                }
                // add variable description
                var addVs = sequenceController.GetSequence(LSequenceTypes.AddVariableDescription) as ICSCSequenceEventsAddVariableDescription;
                if (addVs != null)
                {
                    addVs.PrepareAddVariableDescription -= SequenceAddVariableDescription_PrepareAddVariableDescription;
                    addVs.VariableDescriptionAdded -= SequenceAddVariableDescription_VariableDescriptionAdded;
                }
                // delete variable description
                var deleteVarDesc = sequenceController.GetSequence(LSequenceTypes.DeleteVariableDescription) as ICSCSequenceEventsDeleteVariableDescription;
                if (deleteVarDesc != null)
                {
                    deleteVarDesc.DeleteVariableDescription -= SequenceDeleteVariableDescription_DeleteVariableDescription;
                }

                // Must stay in step with the registration block: any handler added there but not
                // removed here keeps this instance referenced by the sequence.
                CSCUtility.ApplyActionOnSequence<ICSCSequenceEventsCloseProject>(LSequenceTypes.CloseProject, sequence =>
                {
                    sequence.CloseProject -= ProjectClosing;
                    sequence.PostCloseProject -= PostCloseProject;
                    sequence.PostCloseProject -= RemoveDeviceMessageAdaptor;
                });


                // post load project
                CSCUtility.ApplyActionOnSequence<ICSCSequenceEventsLoadProject>(LSequenceTypes.LoadProject, sequence =>
                {
                    sequence.PostLoadProject -= SubscribeDeviceMessageAdaptor;
                });
                CSCUtility.ApplyActionOnSequence<ICSCSequenceEventsLoadExperiment>(LSequenceTypes.LoadExperiment, (sequence) =>
                {
                    sequence.PreLoadExperiment -= InitializeInactivePlatformNames;
                    sequence.LoadExperimentInitializePlatforms -= InitializePlatforms;
                    sequence.PostLoadExperiment -= UpdateDisableEnabledDeviceDisplayState;
                });
                CSCUtility.ApplyActionOnSequence<ICSCSequenceEventsCloseExperiment>(LSequenceTypes.CloseExperiment, (sequence) =>
                {
                    sequence.PreCloseExperimentPreparation -= CloseExperimentPreperation;
                    sequence.RemovePlatforms -= RemovePlatforms;
                    sequence.PostCloseExperiment -= UpdateDisableEnabledDeviceDisplayState;
                });
                CSCUtility.ApplyActionOnSequence<ICSCSequenceEventsRemoveExperiment>(LSequenceTypes.RemoveExperiment, (sequence) =>
                {
                    sequence.RemoveExperimentPreparation -= RemoveInactivePlatformNames;
                });
                CSCUtility.ApplyActionOnSequence<ICSCSequenceEventsImportExperiment>(LSequenceTypes.ImportExperiment, (sequence) =>
                {
                    sequence.PostImportExperiment -= AddInactivePlatformNames;
                    sequence.PostImportExperiment -= UpdateDisableEnabledDeviceDisplayState;
                });

            }
        }
        
        /// <summary>
        /// Handles post-import; expects an ICSCContextImportExperiment, whose experiment is the
        /// imported one.
        /// </summary>
        private void AddInactivePlatformNames(ICSCContext context)
        {
            Log.Info(System.Reflection.MethodInfo.GetCurrentMethod());

            var context_ = context as ICSCContextImportExperiment;
            var platformNames = new List<string>();
            // Fills platformNames through the ref parameter with the imported experiment's
            // platform display names, which are then added to the inactive name list.
            projectExperimentHelper.GetPlatformDisplayNames(context_.Experiment, ref platformNames);
            (nameServer as Internal.IInactivePlatformNameServer).AddPlatformNames(platformNames);
        }
        private void RemoveInactivePlatformNames(ICSCContext context)
        {
            Log.Info(System.Reflection.MethodInfo.GetCurrentMethod());

            // Expects an ICSCContextRemoveExperiment; the removed experiment is read from it twice
            // below.
            var context_ = context as ICSCContextRemoveExperiment;

            // The project/experiment support feature is optional; when it does not provide
            // IProjectExperimentHelper3, only the inactive names are removed.
            var expPlatformAccess = FeatureManager.GetFeature(PlatformManagementConstants.s_FeatureProviderProjectExperimentSupport) as IProjectExperimentHelper3;
            if (expPlatformAccess != null)
            {
                // Names found in the experiment are removed from the general name server before
                // the display names are removed from the inactive list.
                var names = expPlatformAccess.GetPlatformNamesFromExperiment(context_.Experiment);
                nameServer.RemovePlatformNames(names);
            }

            var platformNames = new List<string>();
            projectExperimentHelper.GetPlatformDisplayNames(context_.Experiment, ref platformNames);
            (nameServer as Internal.IInactivePlatformNameServer).RemovePlatformNames(platformNames);
        }

        /// <summary>
        /// Runs after the project has closed and resets all platform name state for the next
        /// project.
        /// </summary>
        private void PostCloseProject(ICSCContext context)
        {
            Log.Info(System.Reflection.MethodInfo.GetCurrentMethod());

            // Re-enables dialogs that ProjectClosing turned off at the start of the close.
            this.suppressDialogs = false;
            // Obsolete platforms are removed in two passes, first the platforms of the project,
            // then those that are in neither the experiment nor the project.
            RemoveObsoletePlatforms(fromExperiment: false, fromProject: true);
            // Second pass, with both flags false, covers platforms belonging to neither experiment
            // nor project.
            RemoveObsoletePlatforms(fromExperiment: false, fromProject: false);
            // With obsolete platforms gone, the name server is reset in order: names through a
            // null argument, then ids, then the inactive name list.
            nameServer.RemovePlatformNames(null);
            nameServer.ClearPlatformIds();
            (nameServer as Internal.IInactivePlatformNameServer).ClearAll();
            // Disconnected platforms are removed last, after name state has been cleared.
            PlatformHelper.RemoveDisconnectedPlatformsFromPom();
        }

        /// <summary>
        /// Pre-load step; the display names selected by the flags (true, false) are registered as
        /// inactive before any platform of the experiment is created.
        /// </summary>
        private void InitializeInactivePlatformNames(ICSCContext context)
        {
            Log.Info(System.Reflection.MethodInfo.GetCurrentMethod());

            var platformNames = new List<string>();
            // Uses the opposite flag pair from the one InitializePlatforms passes when it removes
            // names from the inactive list.
            projectExperimentHelper.GetPlatformDisplayNames(true, false, ref platformNames);
            (nameServer as Internal.IInactivePlatformNameServer).AddPlatformNames(platformNames);
        }

        /// <summary>
        /// Initialization order: raise PlatformsCreated, report the experiment names of available
        /// platforms, attach experiment tree node handlers, prune inactive names, check sync
        /// groups, then pin the hardware configurations folder.
        /// </summary>
        private void InitializePlatforms(ICSCContext context)
        {
            Log.Info(System.Reflection.MethodInfo.GetCurrentMethod());

            // The event is raised only when it has subscribers; the arguments limit the scope to
            // available platforms.
            if (this.PlatformsCreated != null)
            {
                var args = new ExperimentPlatformAccessBaseEventArgs();
                args.Scope = ExperimentPlatformAccessScope.Available;
                torneTec.Common.Foundation.Misc.DynamicDelegateInvoker.InvokeEvent(this.PlatformsCreated, this, args);
            }
            
            // Collects PoExperimentName of each available platform into an untyped list that is
            // handed to the ExperimentPlatformsInitialized notification.
            var names = new ArrayList();

            GetPlatforms(ExperimentPlatformAccessScope.Available).ToList().ForEach(po => names.Add(po.PoExperimentName));

            OnExperimentPlatformsEvent(this.ExperimentPlatformsInitialized, names);

            // Only platforms that are IExperimentTree take part; the always-true predicate selects
            // every node, and each gets a NodeModified handler plus an initial refresh. If this
            // method runs again for the same nodes, the handler is attached a second time.
            foreach (var expTree in GetPlatforms(ExperimentPlatformAccessScope.Available).Where(x => x is IExperimentTree))
            {
                foreach (var expTreeNode in (expTree as IExperimentTree).FindNodes(node => true))
                {
                    expTreeNode.NodeModified += ExperimentNode_NodeModified;
                    RefreshSubNode(expTreeNode);
                }
            }

            var platformNames = new List<string>();
            // Flags (false, true) select the names to drop from the inactive list now that
            // platforms exist, the counterpart of InitializeInactivePlatformNames.
            projectExperimentHelper.GetPlatformDisplayNames(false, true, ref platformNames);
            (nameServer as Internal.IInactivePlatformNameServer).RemovePlatformNames(platformNames);

            // Reference clock handling for sync groups is run once all platforms exist; the None
            // output type is passed to the consistency check.
            SyncGroupManager.ManageSyncGroupReferenceClockHandling(SyncGroupManager.ConsistencyCheckSyncGroupOutputType.None);

            // Optional interface; when the helper does not implement IProjectExperimentHelper9,
            // the navigator item is left as it is.
            var projectHelper = projectExperimentHelper as torneTec.InterfaceDefinitions.PlatformManagement.IProjectExperimentHelper9;
            if (projectHelper != null)
            {
                //Get the hardware configurations folder item that we would like to make persistent in the navigator
                var element = projectHelper.GetHardwareConfigurationsFolderItem();
                if (element != null)
                {
                    // Only applied when a folder item exists; marks it as not removable in the
                    // navigator.
                    projectHelper.SetNavigatorItemNoRemove(element, true);
                }
            }    
        }

        /// <summary>
        /// Runs when the project starts closing, before PostCloseProject.
        /// </summary>
        private void ProjectClosing(ICSCContext context)
        {
            Log.Info(System.Reflection.MethodInfo.GetCurrentMethod());

            // Stays true until PostCloseProject resets it, so dialogs are suppressed for the whole
            // close.
            this.suppressDialogs = true;
            // Scope All includes platforms not available in the current experiment; each is marked
            // as no longer a project/experiment member before the post-close cleanup.
            foreach (IPlatformObject obj in GetPlatforms(ExperimentPlatformAccessScope.All))
            {
                UpdatePlatformProjectExperimentMembershipProperty(obj, false);
            }
        }

        #endregion
    }
}
