/*
 * Carries out this provider's steps in sequence-controller runs. Most handlers cast the
 * ICSCContext to the context type of their sequence and look the platform up by id in
 * ExperimentPlatforms. Publishing gives the new variable description to the device, records
 * multi-core member assignments and creates a raster service, which is kept in rasterServices.
 * Withdrawing clears the device's description and removes and disposes that same raster service.
 * Reload, activate and add run in two steps: a prepare step disconnects the platform when needed
 * and stores the result on the context, and a later step reconnects based on that flag.
 */
using torneTec.ControlDesk.Devices.Licensing;
using torneTec.ControlDesk.Devices.Prerequisites;
using torneTec.ControlDesk.VariablesManagementInterfaces.Model;
using torneTec.ControlDeskNG.Automation;
using torneTec.ControlDeskNG.Automation.AutomationExceptions;
using torneTec.ControlDeskNG.Foundation.DataTypes;
using torneTec.ControlDeskNG.Foundation.DataTypes.GUID;
using torneTec.ControlDeskNG.Foundation.DataTypes.Info;
using torneTec.ControlDeskNG.GlobalStateManagement.Interfaces.Foundation;
using torneTec.ControlDeskNG.Misc;
using torneTec.ControlDeskNG.SequenceControllerInterfaces;
using torneTec.ControlDeskNG.VariableFramework.Interfaces.Import;
using torneTec.Common.VariableFramework.RasterService.Interfaces.Consumer;
using torneTec.ControlDeskSequenceController.Interfaces;
using torneTec.ControlDeskSequenceController.Interfaces.Context;
using torneTec.Foundation.DataTypes.DataStructures;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.Internal;
using torneTec.PlatformManagement.Automation;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.Messages.Hints;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.Messages.Warnings;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.ModuleReset;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.Options;
using torneTec.PlatformManagement.MessageAdaptors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo;
using static torneTec.PlatformManagement.FeatureProvider.IxvaZo.ControlDeskErrorHelper;
using torneTec.PlatformManagement.Foundation;
using torneTec.ControlDeskNG.Dialogs.Dialogs;
using torneTec.InterfaceDefinitions.CDNGPlatformManagement;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.IxvaZoAdapter;
using torneTec.Common.Message;
using torneTec.Common.MessageHandler;
using torneTec.Common.PlatformServices;
using torneTec.Common.Automation.Implementation;
using torneTec.Common.BasicVarDesc;
using torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo
{
    public partial class AddPlatformProvider : FeatureProviderBase, IAddPlatformProvider, IAddPlatformProviderInternal, IXDeskCommand, IExperimentPlatformAccess, IAddPlatformPropertyObjectInternal,
        IExperimentPlatformCOMAccess, IPlatformNameProvider, IPlatformNameProviderEvents, PlatformObjects.Common.ISimulationTimeGroupProvider, IRenamePlatformProvider,
        IAutomationObjectProviderWithContext,
        IDiscontinuedPlatformProvider,
        ICSCClientIdentity
    {
        #region NLog Support
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();
        #endregion

        #region Private fields    
        private readonly object syncRoot = new object();

        private bool GetAutomaticAssignmentOnRegister()
        {
            return automaticAssignmentOnRegister;
        }

        private void SetAutomaticAssignmentOnRegister(bool flag)
        {
            automaticAssignmentOnRegister = flag;
        }

        private string[] hexFileExtensions = new string[] { ".hex", ".mot", ".s19" };


        private bool automaticAssignmentOnRegister = true;
        private bool raisePlatformAddedEvent = true;

        /// <summary>
        /// Used to invoke external methods in another STA thread
        /// </summary>
        private torneTec.Common.Automation.STAInvoker invoker = new torneTec.Common.Automation.STAInvoker();

        /// <summary>
        /// Contains the names of all platforms that have been disconnected just before AutomationGui has been destroyed.
        /// </summary>
        private HashSet<string> discontinuedPlatforms = new HashSet<string>();

        /// <summary>
        /// Raster services created during publishing, keyed by the variable description wrapper, so
        /// that the withdraw step can find the same instance to dispose; an entry exists from
        /// publish until withdraw.
        /// </summary>
        private Dictionary<IVDVariableDescription, IRasterService> rasterServices = new Dictionary<IVDVariableDescription, IRasterService>();
        #endregion

        /// <summary>
        /// Destroys all experiment platforms. This method is called by CD.
        /// </summary>
        /// <param name="context">The sequence context.</param>
        private void RemovePlatforms(ICSCContext context)
        {
            // RemovePlatforms clears suppressDialogs once the platforms are removed, the reverse
            // of CloseExperimentPreperation, which sets it.
            Log.Info(System.Reflection.MethodBase.GetCurrentMethod());
            // Clears the platform names that were noted as discontinued before the sync groups and
            // the obsolete experiment platforms are removed, so none carries over into the next
            // experiment.
            discontinuedPlatforms.Clear();
            this.SyncGroupManager.DeleteSyncGroups();
            // Removes platforms from the experiment scope only; fromProject is false, so project
            // membership stays untouched.
            RemoveObsoletePlatforms(fromExperiment: true, fromProject: false);

            // Inform ExperimentManager to deistanciate UpDownToolButton proxies ...
            if (PlatformsDestroyed != null)
            {
                // The scope is set to Experiment so that listeners can tell this event apart from
                // project-wide destruction.
                ExperimentPlatformAccessBaseEventArgs EventArgs = new ExperimentPlatformAccessBaseEventArgs();
                EventArgs.Scope = ExperimentPlatformAccessScope.Experiment;

                torneTec.Common.Foundation.Misc.DynamicDelegateInvoker.InvokeEvent(PlatformsDestroyed, this, EventArgs);
            }
            this.suppressDialogs = false;
        }

        private void CloseExperimentPreperation(ICSCContext context)
        {
            Log.Info(System.Reflection.MethodBase.GetCurrentMethod());
            // No internal GUI diagram should be visible after the experiment has been closed.
            suppressDialogs = true;

            //Invoke Removing Experiment.
            if (PlatformsDestroying != null)
            {
                var eventArgs = new ExperimentPlatformAccessBaseEventArgs
                {
                    Scope = ExperimentPlatformAccessScope.Experiment
                };

                torneTec.Common.Foundation.Misc.DynamicDelegateInvoker.InvokeEvent(PlatformsDestroying, this, eventArgs);
            }

            // Loops over a copied list, so the loop does not depend on the live platform
            // collection staying unchanged while each membership property is set to false.
            foreach (IPlatformObject platform in new List<IPlatformObject>(this.GetPlatforms(ExperimentPlatformAccessScope.Experiment)))
            {
                UpdatePlatformProjectExperimentMembershipProperty(platform, false);
            }

            List<string> names = new List<string>();
            // The helper fills names by reference; the collected display names are then handed to
            // the name server as inactive names, if it supports that interface.
            projectExperimentHelper.GetPlatformDisplayNames(false, true, ref names);

            (nameServer as IInactivePlatformNameServer)?.AddPlatformNames(names);
        }

        /// <summary>
        /// determine list of members for multicore variable description
        /// </summary>
        /// <param name="context"></param>
        private void SequencePublishVariableDescription_ProcessPlatformInformation(ICSCContext context)
        {
            var publishContext = context as ICSCContextPublishVariableDescription;
            // Does nothing when the context is not a publish context or the platform id is
            // unknown; no exception is raised in either case.
            if (publishContext != null && this.ExperimentPlatforms.ContainsKey(publishContext.PlatformId))
            {
                var platformObject = ExperimentPlatforms[publishContext.PlatformId];
                if (platformObject.PoInternalInterfaces is _Device device)
                {
                    IVariableDescription variableDescription = publishContext.NewVariableDescription;
                    device.PutVariableDescription(variableDescription, context);
                    // For a multi-core description the platform is treated as a group, and each
                    // child's own variable description name is mapped to that child's experiment
                    // name.
                    if (publishContext.NewVariableDescription.IsMultiCore)
                    {
                        IPlatformObject[] childs = (platformObject as IPlatformGroup).GetChildren(ChildrenSelection.All);

                        Dictionary<string, string> memberPlatformAssignment = new Dictionary<string, string>();
                        foreach (var member in childs)
                        {
                            var variableName = ((IVDVariableDescription)((_Device)member.PoInternalInterfaces).VariableDescription)?.Information.Name;
                            // Children without a variable description are skipped. Dictionary.Add
                            // throws if two children carry the same description name. Example:
                            // children "P1" and "P2" with descriptions named "A" and "B" give {
                            // A→P1, B→P2 }.
                            if (variableName != null)
                            {
                                memberPlatformAssignment.Add(variableName, member.PoExperimentName);
                            }
                        }
                        publishContext.MemberPlatformAssignment = memberPlatformAssignment;
                    }
                }
            }
        }


        private void RemoveAndDisposeRasterService(IVDVariableDescription newVariableDescription)
        {
            // The indexer throws KeyNotFoundException if no raster service was stored for this
            // description, for example when publishing never ran for it.
            var rasterService = rasterServices[newVariableDescription];

            // The entry is removed before Dispose runs, so the dictionary no longer holds the
            // instance even if disposal throws.
            rasterServices.Remove(newVariableDescription);
            ((IDisposable)rasterService).Dispose();
        }

        private void SequenceWithdrawVariableDescription_RemoveRasterProvider(ICSCContext context)
        {
            var withdrawContext = context as ICSCContextWithdrawVariableDescription;
            if (withdrawContext != null && this.ExperimentPlatforms.ContainsKey(withdrawContext.PlatformId))
            {
                var platformObject = ExperimentPlatforms[withdrawContext.PlatformId];
                if (platformObject != null)
                {
                    var variableDescription = withdrawContext.OldVariableDescription as IVDVariableDescription;
                    variableDescription = withdrawContext.OldVariableDescription.VarDescWrapper;

                    // Without a wrapper there is no key for the raster service, so the step stops
                    // with ArgumentException before it touches the platform.
                    if (variableDescription == null)
                        throw new ArgumentException();

                    (platformObject as ControlDesk.Devices.Raster.IRasterServiceProvider).RemoveRasterService(variableDescription);

                    // The platform drops its reference first; only after that is the stored
                    // service taken out of rasterServices and disposed.
                    RemoveAndDisposeRasterService(variableDescription);
                }
            }
        }

        private void SequencePublishVariableDescription_CreateRasterProvider(ICSCContext context)
        {
            var publishContext = context as ICSCContextPublishVariableDescription;
            var publishContextRaster = context as ICSCContextCreateRasterService;

            if (publishContext != null && this.ExperimentPlatforms.ContainsKey(publishContext.PlatformId))
            {
                var platformObject = ExperimentPlatforms[publishContext.PlatformId];
                if (platformObject != null)
                {
                    var variableDescription = publishContext.NewVariableDescription as IVDVariableDescription;
                    // The wrapper is used as the key in rasterServices, so publish and withdraw
                    // must both resolve the same wrapper object for the lookup to match.
                    variableDescription = publishContext.NewVariableDescription.VarDescWrapper;
                    if (variableDescription == null)
                        throw new ArgumentException();

                    (platformObject as ControlDesk.Devices.Raster.IRasterServiceProvider).CreateRasterService(variableDescription, publishContextRaster);
                    // Stores the service that CreateRasterService left on the raster context. Add
                    // throws if this wrapper is already registered, so a description can be
                    // published only once until it is withdrawn.
                    rasterServices.Add(variableDescription, publishContextRaster.RasterService);

                    (platformObject.PoInternalInterfaces as _Device).UpdateRasters(variableDescription);
                }
            }
        }

        private void SequenceWithdrawVariableDescription_DisengageFromVariableDescription(ICSCContext context)
        {
            var withdrawContext = context as ICSCContextWithdrawVariableDescription;

            if (withdrawContext != null && this.ExperimentPlatforms.ContainsKey(withdrawContext.PlatformId))
            {
                if (this.ExperimentPlatforms[withdrawContext.PlatformId].PoInternalInterfaces is _Device device)
                {
                    // Passing null detaches the device from its current variable description;
                    // unknown platforms and non-device platforms are ignored.
                    device.PutVariableDescription(null, context);
                }
            }
        }

        private void SequenceChangeTransportLayer_SwitchTransportLayer(ICSCContext context)
        {
            var transportlayerContext = context as ICSCContextChangeTransportLayer;
            var platformId = transportlayerContext.PlatformId;
            // Unlike the publish and withdraw steps, an unknown platform id is an error here and
            // aborts the sequence.
            if (!this.ExperimentPlatforms.ContainsKey(platformId))
            {
                throw new InvalidOperationException();
            }
            var platformObject = ExperimentPlatforms[platformId];
            var platform = platformObject as ControlDesk.Devices.Raster.ISupportTransportLayerSwitch;
            platform.SwitchTransportLayer(transportlayerContext);

            var device = platformObject.PoInternalInterfaces as _Device;
            // Rasters are updated only after the switch, so they reflect the new transport layer
            // of the given description.
            device.UpdateRasters(transportlayerContext.VariableDescription);
        }

        /// <summary>
        /// Returns true only when the device's prerequisites require a disconnect before replacing
        /// the description and the platform is currently Connected; only then is Disconnect called.
        /// The caller stores the result so that the matching later step knows whether to reconnect.
        /// </summary>
        private bool disconnectIfNecessary(string platformId)
        {
            bool mustReconnect = false;

            if (this.ExperimentPlatforms.ContainsKey(platformId))
            {
                var platformObject = ExperimentPlatforms[platformId];
                var prerequisites = platformObject.PoInternalInterfaces as IDevicePrerequisites;
                var basePlatform = platformObject as IBasePlatform;

                // Platforms lacking either interface are left connected and report false.
                if ((prerequisites is IDevicePrerequisites) && (basePlatform is IBasePlatform))
                {
                    if (prerequisites.MustDisconnectBeforeVariableDescriptionReplacement &&
                        ((ConnectionState)basePlatform.GetPlatformState(PlatformStates.Connection) == ConnectionState.Connected))
                    {
                        mustReconnect = true;
                        // disconnect;
                        basePlatform.Disconnect();
                    }
                }
            }
            return mustReconnect;
        }

        /// <summary>
        /// A COMException during Connect is not rethrown; it becomes a device-disconnected message
        /// added to the context's messages, so the sequence goes on with the platform offline.
        /// </summary>
        private void tryToConnectPlatform(string platformId, ICSCContext context)
        {
            if (this.ExperimentPlatforms.ContainsKey(platformId))
            {
                var platformObject = ExperimentPlatforms[platformId];
                var basePlatform = platformObject as IBasePlatform;
                if (basePlatform is IBasePlatform)
                {
                    try
                    {
                        // reconnect;
                        basePlatform.Connect();
                    }
                    catch (COMException)
                    {
                        var message = new Messages.IDS_DEVICE_DISCONNECTED(platformObject.PoDisplayName);
                        message.ModuleName = platformObject.PoDisplayName;

                        // The message is submitted through the provider's message wrapper and also
                        // recorded in the sequence context.
                        var messageWrapper = MessageWrapper.Submit(message) as IMessage;
                        context.Messages.AddMessage(messageWrapper);
                    }
                }
            }
        }

        private void SequenceReloadVariableDescription_PrepareReloadVariableDescription(ICSCContext context)
        {
            var reloadContext = context as ICSCContextReloadVariableDescription;
            if (reloadContext is not null)
            {
                // The flag travels on the context to the reloaded step, which reconnects only if
                // this step actually disconnected the platform.
                reloadContext.ReconnectPlatform = disconnectIfNecessary(reloadContext.PlatformId);
            }
        }

        private void SequenceReloadVariableDescription_VariableDescriptionReloaded(ICSCContext context)
        {
            var reloadContext = context as ICSCContextReloadVariableDescription;
            // Skips reconnecting when the prepare step found no need to disconnect, which leaves a
            // platform that was already offline offline.
            if ((reloadContext is not null) && (reloadContext.ReconnectPlatform))
            {
                tryToConnectPlatform(reloadContext.PlatformId, context);
            }
        }

        private void SequenceActivateVariableDescription_PrepareActivateVariableDescription(ICSCContext context)
        {
            var activateContext = context as ICSCContextActivateVariableDescription;
            if (activateContext is not null)
            {
                // Same prepare/restore pairing as reload: the disconnect decision is stored on the
                // activate context for the activated step.
                activateContext.ReconnectPlatform = disconnectIfNecessary(activateContext.PlatformId);
            }
        }

        private void SequenceActivateVariableDescription_VariableDescriptionActivateded(ICSCContext context)
        {
            var activateContext = context as ICSCContextActivateVariableDescription;
            if ((activateContext is not null) && (activateContext.ReconnectPlatform))
            {
                tryToConnectPlatform(activateContext.PlatformId, context);
            }
        }

        private void SequenceAddVariableDescription_PrepareAddVariableDescription(ICSCContext context)
        {
            var addContext = context as ICSCContextAddVariableDescription;
            if (addContext is not null)
            {
                // Same prepare/restore pairing for adding a description; the result of the
                // disconnect is read back by the added step.
                addContext.ReconnectPlatform = disconnectIfNecessary(addContext.PlatformId);
            }
        }

        private void SequenceAddVariableDescription_VariableDescriptionAdded(ICSCContext context)
        {
            var addContext = context as ICSCContextAddVariableDescription;
            if ((addContext is not null) && (addContext.ReconnectPlatform))
            {
                tryToConnectPlatform(addContext.PlatformId, context);
            }
        }

        private void SequenceDeleteVariableDescription_DeleteVariableDescription(ICSCContext context)
        {
            var deleteContext = context as ICSCContextDeleteVariableDescription;
            var platformId = deleteContext.PlatformId;
            // An unknown platform id aborts the delete sequence; platforms without the clean-up
            // interface are simply left alone.
            if (!this.ExperimentPlatforms.ContainsKey(platformId))
            {
                throw new InvalidOperationException();
            }

            var platformObject = ExperimentPlatforms[platformId];
            var cleanupInterface = platformObject as ControlDesk.Devices.VariableDescription.ISupportingCleanUpOnDeleteVariableDescription;
            if (cleanupInterface is not null)
            {
                cleanupInterface.CleanUpOnDeleteVariableDescription(deleteContext);
            }
        }

        /// <summary>
        /// Identifies this client to the sequence controller by the class name
        /// "AddPlatformProvider".
        /// </summary>
        string ICSCClientIdentity.Name => nameof(AddPlatformProvider);
    }
}
