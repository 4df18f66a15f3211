/*
 * Pushes experiment and project state changes out to platform objects. SetAssignInfo gathers every
 * device from the device list plus the experiment's hardware container platforms and sets each
 * one's routing state while its resource handling is turned off. It then turns resource handling
 * back on and aligns the routing alias with the routing id. The fire* helpers turn platform names
 * into platform objects and call a delegate on their internal interface. The Sequence* handlers
 * build the name list for one sequence step and choose the callback the platforms receive.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using torneTec.COORDINAOTRINTERFACESLib2;
using torneTec.Common.DataTypes;
using torneTec.Common.InterfaceDefinitions.DeviceInterfacesEnums;
using torneTec.ControlDesk.Devices;
using torneTec.ControlDesk.StateChanges;
using torneTec.ControlDeskSequenceController.Interfaces;
using torneTec.InterfaceDefinitions.CDNGPlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.Internal;
using torneTec.PlatformManagement.Foundation;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo;

/// <summary>
/// DeviceCoordinator provider implementation
/// </summary>
public partial class DeviceCoordinatorProvider : FeatureProviderBase, _DeviceCoordinator, _DeviceCoordinator2, _DeviceCoordinator3, _DeviceCoordinator4, _DeviceCoordinator5, _DeviceCoordinator6, _DeviceCoordinator7, IDeviceStateController, IDeviceCoordinatorDataSink, IActivatePageProvider, IMPDeserializationHelper, ICoordinatorAccess, IAdvancedPlatformVerification, IDeviceCoordinatorStartTimeAccess, ICSCClientIdentity
{

    #region CSC methods

    /// <summary>
    /// Two passes over one deduplicated platform list: the first sets the routing state with
    /// resources held, and the second releases resources and fixes the routing alias, so no
    /// platform gets its resources back until every platform's state has been set.
    /// </summary>
    private void SetAssignInfo(ICSCContext context)
    {
        // Holds each platform once; a platform found in both sources below is added only the first
        // time, so its state is set once.
        List<IPlatformObject> policyCheckPlatformList = new();

        // firstly collect platforms marked for explicit verification
        // This is necessary because the CSC calls PolicyCheck upfront and we have to ensure that all devices are available
        // before the policy check is executed (see OnPolicyRemoveAffectedSets for more information).
        object deviceListElement = GetDeviceListByAttribute(Device.DevAttrib.DA_ALL);
        // If the attribute query returns something other than IStrings, or null, this step adds
        // nothing and only experiment hardware platforms are handled.
        if (deviceListElement is IStrings devices)
        {
            for (int i = 0; i < devices.Count; i++)
            {
                // The result is added without a null check; a null entry drops out later because
                // both `as` casts below turn it into null.
                IPlatformObject platformObject = pomAccess.GetPlatformObject(devices.Item(i));
                policyCheckPlatformList.Add(platformObject);
            }
        }

        // collect platforms assigned to an experiment
        foreach (IPlatformObject platformObject in platformAccess.GetPlatforms(ExperimentPlatformAccessScope.HardwareContainerItems))
        {
            // Contains uses the default equality comparer for IPlatformObject, so a platform
            // already taken from the device list is not added again.
            if (!policyCheckPlatformList.Contains(platformObject))
            {
                policyCheckPlatformList.Add(platformObject);
            }
        }

        foreach (IPlatformObject platformObject in policyCheckPlatformList)
        {
            // Experiment membership alone picks which of the two state values is passed below.
            bool platformIsAssignedToExperiment = projectExperimentHelper.IsPlatformInExperiment(platformObject);
            IBasePlatform basePlatform = platformObject as IBasePlatform;
            if (basePlatform != null)
            {
                // For now the hardware resources can be kept if the platform is assigned to the experiment.
                // This ensures that a disable / enable will keep all connections that were setup when importing the experiment.
                // Note: This only applies if a direct cast to the basePlatform is used to set the platform state. Otherwise the state change will inherently free the resources.
                object state = null;
                // Example: a platform in the experiment gets DEVICESTATE_CHECK_ASSIGN_INFO; a
                // device that is only in the device list gets
                // DEVICESTATE_REMOVE_CHECK_ASSIGN_INFO.
                if (platformIsAssignedToExperiment)
                {
                    state = DeviceActivationStateValues.DEVICESTATE_CHECK_ASSIGN_INFO;
                }
                else
                {
                    state = DeviceActivationStateValues.DEVICESTATE_REMOVE_CHECK_ASSIGN_INFO;
                }
                // Resource handling is switched off before the state change, so that per the note
                // above the hardware connections stay in place through the routing-needed
                // transition.
                basePlatform.HandleRessources(false);
                // Every base platform in the list gets the same routing-needed state; only the
                // attached value differs.
                basePlatform.SetPlatformState(PlatformStates.ExperimentPlatformState_routing_needed, state);
            }
        }

        //After all devices have been "activated", restore the hardware ressources
        foreach (IPlatformObject platformObject in policyCheckPlatformList)
        {
            IBasePlatform basePlatform = platformObject as IBasePlatform;
            if (basePlatform != null)
            {
                // Re-enabled here, in a separate loop, so it happens only after the first loop has
                // changed the state of every platform in the list.
                basePlatform.HandleRessources(true);
            }

            // Platforms that do not expose IPlatformProperties skip the alias step but still had
            // their resources restored above.
            IPlatformProperties platform = platformObject as IPlatformProperties;
            // The value must be a boxed int exactly; a boxed enum or a long fails the GetType
            // check, and the platform is skipped instead of being cast below.
            if (platform != null && platform.GetProperty(PlatformProperty.AssignInfoType, out object val) && val.GetType() == typeof(int))
            {
                // Only the VirtualE1 and All assign types go on to the alias step; any other type
                // leaves the routing properties alone.
                if (DeviceAssignHWType.PlatformAssignHWType_VirtualE1 == (DeviceAssignHWType)val ||
                    (DeviceAssignHWType)val == DeviceAssignHWType.PlatformAssignHWType_All)
                {
                    string selfId, selfAlias;
                    object tmp = null;
                    // val is reused as the out target for the routing id, and tmp receives the
                    // alias.
                    val = null;

                    /** DSM<->VRI communication **/
                    //Alias
                    platform.GetProperty(PlatformProperty.RoutingSelfId, out val);
                    platform.GetProperty(PlatformProperty.RoutingSelfAlias, out tmp);
                    selfId = val as string; // VRI/API
                    selfAlias = tmp as string; // VLWT/MIXED VEOS

                    // The alias is replaced only when both values are non-empty and differ
                    // regardless of case. Example: id "X1" with alias "x1" is left alone; id "X1"
                    // with alias "Y" sets the alias to "X1".
                    if (!string.IsNullOrEmpty(selfAlias) && !string.IsNullOrEmpty(selfId) && (string.Compare(selfAlias, selfId, ignoreCase: true) != 0))
                    {
                        // val is written rather than selfId; selfId was non-empty, so val is that
                        // same string.
                        platform.SetProperty(PlatformProperty.RoutingSelfAlias, val);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each name is resolved through GetPlatform and names that do not resolve are skipped. The
    /// internal interfaces are cast with `as`, so the delegate can receive null and has to handle
    /// it itself.
    /// </summary>
    private void fireCalibrationStateChangeEvent(ICSCContext context, IEnumerable<string> affectedPlatforms, Action<ICalibrationStateChanges, ICSCContext> evt)
    {
        foreach (string device in affectedPlatforms)
        {
            IPlatformObject pObj = platformAccess.GetPlatform(device);
            if (pObj != null)
            {
                evt(pObj.PoInternalInterfaces as ICalibrationStateChanges, context);
            }
        }
    }

    /// <summary>
    /// Same lookup and dispatch as the calibration helper, with the measurement interface as the
    /// cast target.
    /// </summary>
    private void fireMeasurementStateChangeEvent(ICSCContext context, IEnumerable<string> affectedPlatforms, Action<IMeasurementStateChanges, ICSCContext> evt)
    {
        foreach (string device in affectedPlatforms)
        {
            IPlatformObject pObj = platformAccess.GetPlatform(device);
            if (pObj != null)
            {
                evt(pObj.PoInternalInterfaces as IMeasurementStateChanges, context);
            }
        }
    }

    /// <summary>
    /// Resolves names to platforms and hands each one's delayed-adjustment interface to the
    /// delegate; the delegates in this file use ?. and so do nothing for platforms without it.
    /// </summary>
    private void fireDelayedAdjustmentStateChangeEvent(ICSCContext context, IEnumerable<string> affectedPlatforms, Action<IDelayedAdjustmentStateChanges, ICSCContext> evt)
    {
        foreach (string device in affectedPlatforms)
        {
            IPlatformObject pObj = platformAccess.GetPlatform(device);
            if (pObj != null)
            {
                evt(pObj.PoInternalInterfaces as IDelayedAdjustmentStateChanges, context);
            }
        }
    }

    /// <summary>
    /// Used by every project and experiment handler below; the names passed in come from each
    /// platform's PoExperimentName.
    /// </summary>
    private void fireProjectExperimentStateChangeEvent(ICSCContext context, IEnumerable<string> affectedPlatforms, Action<IProjectExperimentStateChanges, ICSCContext> evt)
    {
        foreach (string device in affectedPlatforms)
        {
            IPlatformObject pObj = platformAccess.GetPlatform(device);
            if (pObj != null)
            {
                evt(pObj.PoInternalInterfaces as IProjectExperimentStateChanges, context);
            }
        }
    }

    /// <summary>
    /// Same lookup and cast as fireDelayedAdjustmentStateChangeEvent, including the null interface
    /// reaching the delegate.
    /// </summary>
    private void fireInternalDelayedAdjustmentStateChangeEvent(ICSCContext context, IEnumerable<string> affectedPlatforms, Action<IDelayedAdjustmentStateChanges, ICSCContext> evt)
    {
        foreach (string device in affectedPlatforms)
        {
            IPlatformObject pObj = platformAccess.GetPlatform(device);
            if (pObj != null)
            {
                evt(pObj.PoInternalInterfaces as IDelayedAdjustmentStateChanges, context);
            }
        }
    }

    #region experiment methods
    /// <summary>
    /// The direct cast throws InvalidCastException if the context is not a start context; the
    /// affected platform names come from that context, not from the experiment.
    /// </summary>
    private void SequenceStartDelayedAdjustment_StartDelayedAdjustment(ICSCContext context)
    {
        ICSCContextStartDelayedAdjustment ctx = (ICSCContextStartDelayedAdjustment)context;
        fireDelayedAdjustmentStateChangeEvent(context,
                                              ctx.AffectedPlatforms,
                                              (IDelayedAdjustmentStateChanges x, ICSCContext y) => { x?.StartDelayedAdjustment(y); });
    }

    /// <summary>
    /// Uses the stop context's platform list and calls StopDelayedAdjustment on each platform that
    /// has the interface.
    /// </summary>
    private void SequenceStopDelayedAdjustment_StopDelayedAdjustment(ICSCContext context)
    {
        ICSCContextStopDelayedAdjustment ctx = (ICSCContextStopDelayedAdjustment)context;
        fireDelayedAdjustmentStateChangeEvent(context,
                                              ctx.AffectedPlatforms,
                                              (IDelayedAdjustmentStateChanges x, ICSCContext y) => { x?.StopDelayedAdjustment(y); });
    }

    /// <summary>
    /// Takes the same stop context as the stop step, but calls CleanupDelayedAdjustment instead of
    /// StopDelayedAdjustment.
    /// </summary>
    private void SequenceStopDelayedAdjustment_FinalizeDelayedAdjustment(ICSCContext context)
    {
        ICSCContextStopDelayedAdjustment ctx = (ICSCContextStopDelayedAdjustment)context;
        fireDelayedAdjustmentStateChangeEvent(context,
                                              ctx.AffectedPlatforms,
                                              (IDelayedAdjustmentStateChanges x, ICSCContext y) => { x?.CleanupDelayedAdjustment(y); });
    }

    /// <summary>
    /// Platforms are turned into PoExperimentName strings and then resolved again by name in the
    /// helper, so a platform is notified only if GetPlatform finds it under that name.
    /// </summary>
    private void SequenceLoadExperiment_PreLoadExperiment(ICSCContext context)
    {
        Log.Info(System.Reflection.MethodBase.GetCurrentMethod());
        // Copies the enumeration into a list; the Select projection over it runs lazily while the
        // helper iterates.
        var platforms = new List<IPlatformObject>(platformAccess.GetPlatforms(ExperimentPlatformAccessScope.HardwareContainerItems));

        fireProjectExperimentStateChangeEvent(context,
                                              platforms.Select((p) => { return p.PoExperimentName; }),
                                              (IProjectExperimentStateChanges x, ICSCContext y) => { x?.OnPreLoadExperiment(y); });
    }

    /// <summary>
    /// Same collection and name mapping as the pre-load step; only the callback differs
    /// (OnLoadExperiment).
    /// </summary>
    private void SequenceLoadExperiment_LoadExperiment(ICSCContext context)
    {
        Log.Info(System.Reflection.MethodBase.GetCurrentMethod());
        var platforms = new List<IPlatformObject>(platformAccess.GetPlatforms(ExperimentPlatformAccessScope.HardwareContainerItems));

        fireProjectExperimentStateChangeEvent(context,
                                              platforms.Select((p) => { return p.PoExperimentName; }),
                                              (IProjectExperimentStateChanges x, ICSCContext y) => { x?.OnLoadExperiment(y); });
    }

    /// <summary>
    /// Final load step; platforms receive OnPostLoadExperiment.
    /// </summary>
    private void SequenceLoadExperiment_NotifyPlatforms(ICSCContext context)
    {
        Log.Info(System.Reflection.MethodBase.GetCurrentMethod());
        var platforms = new List<IPlatformObject>(platformAccess.GetPlatforms(ExperimentPlatformAccessScope.HardwareContainerItems));

        fireProjectExperimentStateChangeEvent(context,
                                              platforms.Select((p) => { return p.PoExperimentName; }),
                                              (IProjectExperimentStateChanges x, ICSCContext y) => { x?.OnPostLoadExperiment(y); });
    }

    /// <summary>
    /// Threads of online enabled devices that are not supervised are finalized first, so this
    /// happens before any platform receives OnPreCloseExperiment.
    /// </summary>
    private void SequenceCloseExperiment_PreCloseExperiment(ICSCContext context)
    {
        Log.Info(System.Reflection.MethodBase.GetCurrentMethod());
        IStrings devices = GetDeviceListByAttribute(Device.DevAttrib.DA_ONLINE_ENABLED_NOT_SUPERVISED) as IStrings;
        FinalizeZombifiedThreads(devices.ToArray());

        var platforms = new List<IPlatformObject>(platformAccess.GetPlatforms(ExperimentPlatformAccessScope.HardwareContainerItems));

        fireProjectExperimentStateChangeEvent(context,
                                              platforms.Select((p) => { return p.PoExperimentName; }),
                                              (IProjectExperimentStateChanges x, ICSCContext y) => { x?.OnPreCloseExperiment(y); });
    }

    /// <summary>
    /// Same pattern as the other experiment steps, calling OnCloseExperiment.
    /// </summary>
    private void SequenceCloseExperiment_CloseExperiment(ICSCContext context)
    {
        Log.Info(System.Reflection.MethodBase.GetCurrentMethod());
        var platforms = new List<IPlatformObject>(platformAccess.GetPlatforms(ExperimentPlatformAccessScope.HardwareContainerItems));

        fireProjectExperimentStateChangeEvent(context,
                                              platforms.Select((p) => { return p.PoExperimentName; }),
                                              (IProjectExperimentStateChanges x, ICSCContext y) => { x?.OnCloseExperiment(y); });
    }

    /// <summary>
    /// Logs a fixed string instead of the reflected method, then calls OnPostCloseExperiment on
    /// each resolved platform.
    /// </summary>
    private void SequenceCloseExperiment_PostCloseExperiment(ICSCContext context)
    {
        Log.Info("SequenceCloseExperiment_PostCloseExperiment");
        var platforms = new List<IPlatformObject>(platformAccess.GetPlatforms(ExperimentPlatformAccessScope.HardwareContainerItems));

        fireProjectExperimentStateChangeEvent(context,
                                              platforms.Select((p) => { return p.PoExperimentName; }),
                                              (IProjectExperimentStateChanges x, ICSCContext y) => { x?.OnPostCloseExperiment(y); });
    }

    #region project methods
    /// <summary>
    /// The project handlers use the same experiment hardware container platforms and name mapping
    /// as the experiment handlers; only the callback differs.
    /// </summary>
    private void SequenceLoadProject_PreLoadProject(ICSCContext context)
    {
        Log.Info(System.Reflection.MethodBase.GetCurrentMethod());
        var platforms = new List<IPlatformObject>(platformAccess.GetPlatforms(ExperimentPlatformAccessScope.HardwareContainerItems));

        fireProjectExperimentStateChangeEvent(context,
                                              platforms.Select((p) => { return p.PoExperimentName; }),
                                              (IProjectExperimentStateChanges x, ICSCContext y) => { x?.OnPreLoadProject(y); });
    }

    /// <summary>
    /// Platforms receive OnLoadProject.
    /// </summary>
    private void SequenceLoadProject_LoadProject(ICSCContext context)
    {
        Log.Info(System.Reflection.MethodBase.GetCurrentMethod());
        var platforms = new List<IPlatformObject>(platformAccess.GetPlatforms(ExperimentPlatformAccessScope.HardwareContainerItems));

        fireProjectExperimentStateChangeEvent(context,
                                              platforms.Select((p) => { return p.PoExperimentName; }),
                                              (IProjectExperimentStateChanges x, ICSCContext y) => { x?.OnLoadProject(y); });
    }

    /// <summary>
    /// Platforms receive OnPostLoadProject.
    /// </summary>
    private void SequenceLoadProject_PostLoadProject(ICSCContext context)
    {
        Log.Info(System.Reflection.MethodBase.GetCurrentMethod());
        var platforms = new List<IPlatformObject>(platformAccess.GetPlatforms(ExperimentPlatformAccessScope.HardwareContainerItems));

        fireProjectExperimentStateChangeEvent(context,
                                              platforms.Select((p) => { return p.PoExperimentName; }),
                                              (IProjectExperimentStateChanges x, ICSCContext y) => { x?.OnPostLoadProject(y); });
    }

    /// <summary>
    /// Unlike the experiment pre-close step, no threads are finalized here; platforms receive
    /// OnPreCloseProject.
    /// </summary>
    private void SequenceCloseProject_PreCloseProject(ICSCContext context)
    {
        Log.Info(System.Reflection.MethodBase.GetCurrentMethod());
        var platforms = new List<IPlatformObject>(platformAccess.GetPlatforms(ExperimentPlatformAccessScope.HardwareContainerItems));

        fireProjectExperimentStateChangeEvent(context,
                                              platforms.Select((p) => { return p.PoExperimentName; }),
                                              (IProjectExperimentStateChanges x, ICSCContext y) => { x?.OnPreCloseProject(y); });
    }

    /// <summary>
    /// Platforms receive OnCloseProject.
    /// </summary>
    private void SequenceCloseProject_CloseProject(ICSCContext context)
    {
        Log.Info(System.Reflection.MethodBase.GetCurrentMethod());
        var platforms = new List<IPlatformObject>(platformAccess.GetPlatforms(ExperimentPlatformAccessScope.HardwareContainerItems));

        fireProjectExperimentStateChangeEvent(context,
                                              platforms.Select((p) => { return p.PoExperimentName; }),
                                              (IProjectExperimentStateChanges x, ICSCContext y) => { x?.OnCloseProject(y); });
    }

    /// <summary>
    /// Platforms receive OnPostCloseProject; names that GetPlatform cannot resolve are skipped.
    /// </summary>
    private void SequenceCloseProject_PostCloseProject(ICSCContext context)
    {
        Log.Info(System.Reflection.MethodBase.GetCurrentMethod());
        var platforms = new List<IPlatformObject>(platformAccess.GetPlatforms(ExperimentPlatformAccessScope.HardwareContainerItems));

        fireProjectExperimentStateChangeEvent(context,
                                              platforms.Select((p) => { return p.PoExperimentName; }),
                                              (IProjectExperimentStateChanges x, ICSCContext y) => { x?.OnPostCloseProject(y); });
    }

    #endregion
    #endregion
    #endregion
}
