/*
 * Three sequence handlers start, stop and finalize an internal delayed adjustment. Each one reads
 * the active platforms, stores their experiment names on the sequence context as the affected
 * platforms, and passes the context to fireInternalDelayedAdjustmentStateChangeEvent with a
 * callback that invokes the matching start, stop or cleanup call. The handlers differ only in the
 * context type they cast to and the callback they supply. Alongside them, a helper shuts down
 * measurement and resynchronization threads still reported running on given platforms, and a
 * data-sink helper enables measurement-only mode for a named platform. A struct overlays one
 * 64-bit value on two 32-bit halves.
 */
namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo
{

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    using ControlDesk.Devices;

    using torneTec.PlatformManagement.Foundation;

    #region static usings
    using static PlatformHelper;
    #endregion

    using torneTec.InterfaceDefinitions.PlatformManagement.Internal;

    /// <summary>
    /// Feature provider providing common coordinator features.
    /// </summary>
    public partial class DeviceCoordinatorProvider
    : FeatureProviderBase
        , COORDINAOTRINTERFACESLib2._DeviceCoordinator
        , COORDINAOTRINTERFACESLib2._DeviceCoordinator2
        , COORDINAOTRINTERFACESLib2._DeviceCoordinator3
        , COORDINAOTRINTERFACESLib2._DeviceCoordinator4
        , COORDINAOTRINTERFACESLib2._DeviceCoordinator5
        , COORDINAOTRINTERFACESLib2._DeviceCoordinator6
        , COORDINAOTRINTERFACESLib2._DeviceCoordinator7
        , InterfaceDefinitions.PlatformManagement.IDeviceStateController
        , COORDINAOTRINTERFACESLib2.IDeviceCoordinatorDataSink
        , InterfaceDefinitions.PlatformManagement.IActivatePageProvider
        , InterfaceDefinitions.PlatformManagement.IMPDeserializationHelper
        , InterfaceDefinitions.PlatformManagement.ICoordinatorAccess
        , IAdvancedPlatformVerification
        , InterfaceDefinitions.CDNGPlatformManagement.IDeviceCoordinatorStartTimeAccess
        , ControlDeskSequenceController.Interfaces.ICSCClientIdentity
    {
        #region COM interface _DeviceCoordinator3 (v2.3)

        #region method SequenceStartInternalDelayedAdjustment_StartInternalDelayedAdjustment
        private void SequenceStartInternalDelayedAdjustment_StartInternalDelayedAdjustment(ControlDeskSequenceController.Interfaces.ICSCContext context)
        {
            // The cast throws InvalidCastException if the sequence controller passes a context of
            // another type.
            var dataIn = (ControlDeskSequenceController.Interfaces.ICSCContextStartInternalDelayedAdjustment)context;
            // Only platforms in the Active scope count. With none active, AffectedPlatforms
            // becomes an empty array and the event still fires with it.
            var allPlatforms = new List<InterfaceDefinitions.PlatformManagement.IPlatformObject>
                (platformAccess.GetPlatforms(InterfaceDefinitions.PlatformManagement.ExperimentPlatformAccessScope.Active));
            // The names are stored on the context before the event fires, so the callback and any
            // later sequence step see the same platform list.
            dataIn.AffectedPlatforms = [.. allPlatforms.Select(po => po.PoExperimentName)];
            // The null-conditional call means the callback does nothing when it receives a null
            // change receiver.
            fireInternalDelayedAdjustmentStateChangeEvent(context, dataIn.AffectedPlatforms,
                (changes, ctx) => changes?.StartInternalDelayedAdjustment(ctx));
        }

        #endregion

        #region method SequenceStopInternalDelayedAdjustment_StopInternalDelayedAdjustment
        private void SequenceStopInternalDelayedAdjustment_StopInternalDelayedAdjustment(ControlDeskSequenceController.Interfaces.ICSCContext context)
        {
            var dataIn = (ControlDeskSequenceController.Interfaces.ICSCContextStopInternalDelayedAdjustment)context;
            var allPlatforms = new List<InterfaceDefinitions.PlatformManagement.IPlatformObject>
                (platformAccess.GetPlatforms(InterfaceDefinitions.PlatformManagement.ExperimentPlatformAccessScope.Active));
            dataIn.AffectedPlatforms = [.. allPlatforms.Select(po => po.PoExperimentName)];
            fireInternalDelayedAdjustmentStateChangeEvent(context, dataIn.AffectedPlatforms,
                (changes, ctx) => changes?.StopInternalDelayedAdjustment(ctx));
        }

        #endregion

        #region method SequenceStopInternalDelayedAdjustment_FinalizeInternalDelayedAdjustment
        private void SequenceStopInternalDelayedAdjustment_FinalizeInternalDelayedAdjustment(ControlDeskSequenceController.Interfaces.ICSCContext context)
        {
            // Finalizing reuses the stop context type, so it accepts the same context the stop
            // step received and ends with the cleanup call.
            var dataIn = (ControlDeskSequenceController.Interfaces.ICSCContextStopInternalDelayedAdjustment)context;
            var allPlatforms = new List<InterfaceDefinitions.PlatformManagement.IPlatformObject>
                (platformAccess.GetPlatforms(InterfaceDefinitions.PlatformManagement.ExperimentPlatformAccessScope.Active));
            dataIn.AffectedPlatforms = [.. allPlatforms.Select(po => po.PoExperimentName)];
            fireInternalDelayedAdjustmentStateChangeEvent(context, dataIn.AffectedPlatforms,
                (changes, ctx) => changes?.CleanupInternalDelayedAdjustment(ctx));
        }
        #endregion

        #endregion

        #region ICSCClientIdentity implementation
        /// <summary>
        /// nameof yields the literal "DeviceCoordinatorProvider", so the identity does not change
        /// when the instance changes.
        /// </summary>
        string ControlDeskSequenceController.Interfaces.ICSCClientIdentity.Name => nameof(DeviceCoordinatorProvider);
        #endregion

        #region FinalizeZombifiedThreads
        private void FinalizeZombifiedThreads(IEnumerable<string> affectedPlatforms)
        {
            foreach (var platform in affectedPlatforms)
            {
                // The as cast yields null when the platform's internal interfaces do not support
                // state transition supervision, and such platforms are skipped.
                var sr = GetPlatformObject(platform).PoInternalInterfaces as ControlDesk.StateChanges.IStateTransitionSupervision;
                if (sr is not null)
                {
                    // The two threads are checked independently, so one platform may have both,
                    // one or neither shut down.
                    if (sr.IsMeasurementThreadRunning)
                    {
                        sr.ShutdownZombifiedMeasurementThread();
                    }
                    if (sr.IsResynchronizationThreadRunning)
                    {
                        sr.ShutdownZombifiedResynchronizationThread();
                    }
                }
            }
        }
        #endregion

        #region COM interface IDeviceCoordinatorDataSink (v3.1)
        /// <summary>
        /// Looks the platform up by name and passes it with true to the shared setter.
        /// </summary>
        private void EnableMeasurementOnlyMode(string name)
        {
            SetMeasurementOnlyModeEnabled(
                this.platformAccess.GetPlatform(name),
                 true);
        }
        #endregion

        #region member variables

        /// <summary>
        /// Explicit layout puts LowPart at byte 0 and HighPart at byte 4, both inside QuadPart. On
        /// a little-endian machine, QuadPart 0x0000000100000002 reads as LowPart 2 and HighPart 1.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 8)]
        struct ULARGE_INTEGER
        {
            [FieldOffset(0)]
            public Int64 QuadPart;
            [FieldOffset(0)]
            public UInt32 LowPart;
            [FieldOffset(4)]
            public UInt32 HighPart;

            public ULARGE_INTEGER(uint lowPart, uint highPart)
            {
                // QuadPart is assigned first because it spans both halves. The later writes then
                // overwrite it without being wiped by it.
                QuadPart = 0;
                LowPart = lowPart;
                HighPart = highPart;
            }

            public ULARGE_INTEGER(Int64 quadPart)
            {
                // Here the halves are zeroed first and QuadPart is written last, so the requested
                // 64-bit value is what remains in the shared bytes.
                LowPart = 0;
                HighPart = 0;
                QuadPart = quadPart;
            }

        };
        #endregion

        #region Logging

        /// <summary>
        /// One NLog logger, named after this class, shared by all instances.
        /// </summary>
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();

        #endregion

    }
}
