/*
 * Step handlers for sequences that a sequence controller runs: stopping and finalizing global
 * online calibration, starting and stopping global measurement, and starting and stopping local
 * measurement per platform. Each handler gets an ICSCContext and steers the run through
 * ContinueSequence and Messages. The global measurement steps run the local sequences through
 * startLocalMeasurement and stopLocalMeasurement, which fetch a sequence from the
 * ISequenceController service, set AffectedPlatforms on its context and run it. The steps share
 * fields of the class: showMessageBoxes, calibrationStartTime, measurementStartTime and
 * measuredDevices. measuredDevices is cleared during global preparation, filled in the local
 * finalize step and emptied per platform during local cleanup.
 */
using DEVICELib;
using torneTec.ControlDesk.Devices;
using torneTec.ControlDesk.StateChanges;
using torneTec.ControlDesk.VariablesManagement;
using torneTec.ControlDeskSequenceController.Enums;
using torneTec.ControlDeskSequenceController.Interfaces;
using torneTec.Common.Automation;
using torneTec.Common.DataTypes;
using torneTec.Common.DataTypes.Automation;
using torneTec.Common.Foundation.NativeFunctionsImporter;
using torneTec.Common.MessageHandler;
using torneTec.Common.MessageHandler.MessageWrapper;
using torneTec.Common.ServiceProviderInterfaces;
using torneTec.COORDINAOTRINTERFACESLib2;
using torneTec.ExceptionLogger;
using torneTec.InterfaceDefinitions.CDNGPlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.Automation27;
using torneTec.InterfaceDefinitions.PlatformManagement.Internal;
using torneTec.PlatformManagement.Foundation;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.Messages;
using NLog;
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Reflection;
using LeafPlatformType = torneTec.InterfaceDefinitions.PlatformManagement.LeafPlatformType;
using SequenceMessages = torneTec.ControlDeskSequenceController.Interfaces.SequenceMessages;
using SyncGroupManager = torneTec.PlatformManagement.FeatureProvider.IxvaZo.SyncGroupManager;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo
{
    public partial class DeviceCoordinatorProvider : FeatureProviderBase, _DeviceCoordinator, _DeviceCoordinator2, _DeviceCoordinator3, _DeviceCoordinator4,
        _DeviceCoordinator5, _DeviceCoordinator6, _DeviceCoordinator7, IDeviceStateController, IDeviceCoordinatorDataSink,
        IActivatePageProvider, IMPDeserializationHelper, ICoordinatorAccess, IAdvancedPlatformVerification,
        IDeviceCoordinatorStartTimeAccess, ICSCClientIdentity
    {
        /// <summary>
        /// Stops local online calibration on the enabled platforms that carry the online
        /// calibration attribute, in a fixed order. If the device list is not an IStrings, nothing
        /// is stopped.
        /// </summary>
        private void SequenceStartGlobalOnlineCalibration_StartOnlineCalibrationOnPlatforms_rollback(ICSCContext context)
        {
            var deviceListByAttribute = GetDeviceListByAttribute((int)Attribute.ATTRIBUTE_DEVICE_BY_ONLINECALIBRATION);
            if (deviceListByAttribute is IStrings devices)
            {
                var platformsWithOrder = new List<string>();
                
                // Order the platforms on offline -> online transition by display name
                if (GetOrderByDisplayNameEnabled())
                {
                    // Sorts enabled platforms by PoDisplayName through a dictionary keyed on that
                    // name, so two enabled platforms with the same display name make ToDictionary
                    // throw. For example, id p1 named "B" and id p2 named "A" are stopped in the
                    // order p2, p1.
                    foreach (var dict in devices.ToArray().Where(id => PlatformHelper.IsPlatformEnabled(platformAccess.GetPlatform(id))).Select((id, index) => new { PoDisplayName = platformAccess.GetPlatform(id).PoDisplayName, id }).ToDictionary(x => x.PoDisplayName, x => x.id).OrderBy(x => x.Key))
                    {
                        platformsWithOrder.Add(dict.Value);
                    }
                }
                else
                {
                    // OrderBy on the negated flag puts false before true, so NG extension
                    // platforms come first. OrderBy is stable, so each group keeps its input
                    // order; for example [a (not NG), b (NG), c (NG)] becomes b, c, a.
                    foreach (var id in devices.ToArray().Where(id => PlatformHelper.IsPlatformEnabled(platformAccess.GetPlatform(id))).OrderBy(id => { return !PlatformHelper.IsPlatformExtensionNG(platformAccess.GetPlatform(id)); }))
                    {
                        platformsWithOrder.Add(id);
                    }
                }
                // The result of stopLocalOnlineCalibration is discarded here; the stop step
                // further down turns it into sequence messages.
                stopLocalOnlineCalibration(platformsWithOrder);
            }
        }

        /// <summary>
        /// Records when calibration started and sets the sync group reference clocks for the state
        /// after going online.
        /// </summary>
        private void SequenceStartGlobalOnlineCalibration_FinalizeGlobalOnlineCalibrationStart(ICSCContext context)
        {
            // Message boxes are shown only when not running under automation; the stop finalize
            // step sets this back to true.
            this.showMessageBoxes = !AutomationFlag.IsAutomated;

            long currentTicksSinceSystemStart;
            // Stores raw performance counter ticks, not converted to time units; the stop finalize
            // step resets the field to null.
            NativeFunctionsImporter.QueryPerformanceCounter(out currentTicksSinceSystemStart);
            this.calibrationStartTime = currentTicksSinceSystemStart;

            var deviceList = GetDeviceListByAttribute((int)Attribute.ATTRIBUTE_DEVICE_BY_SYNCHRONIZATION);
            var validPlatformsForSyncgroup = getValidPlatformsForSyncgroup(deviceList);
            // Requires platformAccess to be an AddPlatformProvider; with the as cast, any other
            // type makes the member access throw.
            var syncGroupManager = (this.platformAccess as AddPlatformProvider).SyncGroupManager;
            syncGroupManager.ManageSyncGroupReferenceClockHandling(SyncGroupManager.ConsistencyCheckSyncGroupOutputType.PostOnline, validPlatformsForSyncgroup.ToArray());
        }

        private void SequenceStopGlobalOnlineCalibration_StopOnlineCalibrationOnPlatforms(ICSCContext context)
        {
            var deviceListByAttribute = GetDeviceListByAttribute((int)Attribute.ATTRIBUTE_DEVICE_BY_ONLINECALIBRATION);
            if (deviceListByAttribute is IStrings devices)
            {
                // Returns a success flag with the collected messages, or null; on null the context
                // is left unchanged.
                var stopOnlineCalibrationOutput = this.stopLocalOnlineCalibration(devices.ToArray());

                if (stopOnlineCalibrationOutput != null)
                {
                    // The sequence continues only if stopping calibration succeeded on the
                    // platforms.
                    context.ContinueSequence = stopOnlineCalibrationOutput.Item1;
                    // GetParentMessage can return null, and then none of the collected messages
                    // are added to the context.
                    var msg = SequenceMessages.GetParentMessage(SequenceTypes.GlobalOnlineCalibrationStop, context.ContinueSequence, stopOnlineCalibrationOutput.Item2);

                    if (msg != null)
                    {
                        var iMessage = this.msgHandler.SubmitMessage(msg, null, null);

                        // Attaches the collected child messages to the submitted parent message
                        // before the parent goes into the context.
                        stopOnlineCalibrationOutput.Item2.CollectMessages(iMessage);
                        context.Messages.AddMessage(iMessage);
                    }
                }
            }
        }

        /// <summary>
        /// Clears the calibration start time, re-enables every member of every sync group, shows
        /// message boxes again and finalizes leftover threads of the online calibration devices.
        /// </summary>
        private void SequenceStopGlobalOnlineCalibration_FinalizeGlobalOnlineCalibrationStop(ICSCContext context)
        {
            this.calibrationStartTime = null;

            foreach (var syncGroup in (this.platformAccess as AddPlatformProvider).SyncGroups)
            {
                foreach (var memberPlatform in syncGroup.MemberPlatforms)
                {
                    syncGroup.EnableMember(memberPlatform);
                }
            }

            this.showMessageBoxes = true;

            // Expects the attribute query to yield an IStrings; if it does not, ToArray is called
            // on null and throws.
            var devicesByAttribute = GetDeviceListByAttribute((int)Attribute.ATTRIBUTE_DEVICE_BY_ONLINECALIBRATION) as IStrings;
            FinalizeZombifiedThreads(devicesByAttribute.ToArray());
        }

        private void SequenceStartGlobalMeasurement_AnnounceGlobalMeasurementStarting(ICSCContext context)
        {
            // Sets the global state to Starting for the measurement start progress bar client,
            // passing an array of three null entries.
            GlobalStateHelper.SetGlobalState(GlobalState.Starting, (int)ProgressBarClientIdentifiers.StartMeasurement, new object[3],
                this.FeatureManager);
        }

        private void SequenceStartGlobalMeasurement_PrepareGlobalMeasurementStart(ICSCContext context)
        {
            // If measurement can start, the measured device list is rebuilt from scratch and
            // pending transactions are completed. Otherwise a "no device online" child message is
            // submitted and the sequence is halted.
            if (PlatformHelper.CanStartMeasurement())
            {
                this.measuredDevices.Clear();
                // fill the helper list of measured devices
                this.BuildDeviceListOfMeasuredDevices();

                this.FinishPendingTransactions();
            }
            else
            {
                var noDevicesOnlineMsg = new IDS_NO_DEVICE_ONLINE();
                var msg = this.msgHandler.SubmitChildMessage(noDevicesOnlineMsg.MessageCode, noDevicesOnlineMsg.Severity,
                    noDevicesOnlineMsg.DialogFormat, noDevicesOnlineMsg.Parameters);

                // Stops the remaining steps of the global start, since no platform could measure.
                context.ContinueSequence = false;
                context.Messages.AddMessage(msg);
            }
        }

        private void SequenceStartGlobalMeasurement_StartMeasurementOnPlatforms(ICSCContext context)
        {
            // Pending transactions are completed again here, as well as in the prepare step,
            // before new ones are started.
            this.FinishPendingTransactions();
            var devicesForMeasurement = GetDeviceListByAttribute((int)Attribute.ATTRIBUTE_DEVICE_FOR_MEASUREMENT) as IStrings;
            
            // platforms is a lazy query, so the platform lookup and the enabled filter run again
            // for each of the two enumerations below.
            var platforms = PlatformHelper.GetPlatforms(devicesForMeasurement,this.platformAccess.GetPlatform).Where(x => PlatformHelper.IsPlatformEnabled(x));
            // Transactions are started only for enabled platforms that need synchronization.
            StartTransactions(platforms.Where(x => PlatformHelper.PlatformNeedsSynchronization(x)));

            // Experiment names, not the device list entries, are what the local start sequence
            // receives as AffectedPlatforms.
            var displayableNames = platforms.Select(p => p.PoExperimentName).ToArray();

            if (displayableNames != null)
            {
                var measurementResult = this.startLocalMeasurement(displayableNames);
                
                if (measurementResult != null)
                {
                    // The outcome of the local sequence decides whether the global sequence goes
                    // on.
                    context.ContinueSequence = measurementResult.Item1;
                    var msg = SequenceMessages.GetParentMessage(SequenceTypes.LocalMeasurementStart,
                        measurementResult.Item1, measurementResult.Item2);

                    if (msg != null)
                    {
                        var iMessage = this.msgHandler.SubmitMessage(msg, null, null);

                        measurementResult.Item2.CollectMessages(iMessage);
                        context.Messages.AddMessage(iMessage);
                    }
                    else if (measurementResult.Item2.ContainsMessages)
                    {
                        // When no parent message is built, the child messages are imported
                        // directly so that they still reach the global context.
                        context.Messages.ImportMessages(measurementResult.Item2);
                    }
                }
            }
        }

        private void SequenceStartGlobalMeasurement_StartDataCollectionTimer(ICSCContext context)
        {
            // The context is flagged for forced rollback before the timer is started.
            context.ForceRollbackForFailingStep = true;

            ((_CoordinatorIFClass2)this.coordinatorSingleton)?.StartTimer();
        }

        /// <summary>
        /// Runs the local measurement start sequence and returns its success with its context
        /// messages. It returns (false, null) if the service, the sequence or the context is
        /// missing, or if an exception is thrown.
        /// </summary>
        private Tuple<bool, ICSCSequenceMessages> startLocalMeasurement(IEnumerable<string> affectedPlatforms)
        {
            var result = new Tuple<bool, ICSCSequenceMessages>(false, null);
            // The controller is looked up by the GUID of the ISequenceController interface type.
            var sequenceController = TypeFactoryHelper.ServiceProvider.GetService(typeof(ISequenceController).GUID) as ISequenceController;
            var sequence = sequenceController?.GetSequence(SequenceTypes.LocalMeasurementStart);

            if (sequence != null)
            {
                var context = sequence.CreateInitialContext();
                if (context != null)
                {
                    try
                    {
                        // A context that does not implement ICSCContextStartLocalMeasurement
                        // throws here; the catch below logs it and the default result is returned.
                        var csob = (ICSCContextStartLocalMeasurement)context;
                        csob.AffectedPlatforms = affectedPlatforms.ToArray();
                        // Success is read from the run result, and the messages come from the
                        // context that the run filled.
                        result = new Tuple<bool, ICSCSequenceMessages>(sequence.Run(context).Success,
                            context.Messages);
                    }

                    catch (Exception e)
                    {
                        // The logger is named after the declaring type of this method.
                        var logger =
                            ExceptionLogger.UnexpectedExceptionLogFactory.CreateLogger(
                                MethodBase.GetCurrentMethod().DeclaringType?.Name);
                        logger.Error(e);
                    }
                }
            }
            return result;
        }

        private void SequenceStopGlobalMeasurement_StopMeasurementOnPlatforms(ICSCContext context)
        {
            // The platforms to stop are taken from the online calibration attribute, not from the
            // measurement attribute.
            var deviceListByAttribute = this.GetDeviceListByAttribute((int)Attribute.ATTRIBUTE_DEVICE_BY_ONLINECALIBRATION);
            if (deviceListByAttribute is IStrings devices)
            {
                // Failures of the local stop sequence are not reported back to this step.
                this.stopLocalMeasurement(devices.ToArray());
            }
        }

        private void SequenceStopGlobalMeasurement_StopDataCollectionTimer(ICSCContext context)
        {
            ((_CoordinatorIFClass2)this.coordinatorSingleton)?.RequestStopMeasurement();
        }

        /// <summary>
        /// Same lookup and run pattern as startLocalMeasurement, but with no result; exceptions are
        /// logged and swallowed.
        /// </summary>
        private void stopLocalMeasurement(IEnumerable<string> affectedPlatforms)
        {
            var sequenceController = TypeFactoryHelper.ServiceProvider.GetService(typeof(ISequenceController).GUID) as ISequenceController;
            var sequence = sequenceController?.GetSequence(SequenceTypes.LocalMeasurementStop);

            if (sequence != null)
            {
                var context = sequence.CreateInitialContext();
                if (context != null)
                {
                    try
                    {
                        var csob = (ICSCContextStopLocalMeasurement)context;
                        csob.AffectedPlatforms = affectedPlatforms.ToArray();
                        sequence.Run(context);
                    }
                    catch (Exception e)
                    {
                        var logger = ExceptionLogger.UnexpectedExceptionLogFactory.CreateLogger(MethodBase.GetCurrentMethod().DeclaringType?.Name);
                        logger.Error(e);
                    }
                }
            }
        }

        /// <summary>
        /// Reduces AffectedPlatforms to the platforms whose license allows going online and submits
        /// a warning for each platform that is left out.
        /// </summary>
        private void SequenceStartLocalMeasurement_CheckLicensesForLocalMeasurement(ICSCContext context)
        {
            var localMeasurementStartContext = (ICSCContextStartLocalMeasurement)context;
            var affectedPlatformsWithLicense = new List<string>();

            foreach (var platformName in localMeasurementStartContext.AffectedPlatforms)
            {
                // The platform returned here is used without a null check, both in the license
                // check and for the display name.
                var platform = this.platformAccess.GetPlatform(platformName);

                if (!PlatformHelper.IsLicenseValidForPlatformOnlineTransition(platform))
                {
                    var message = new IDS_WARNING_START_MEASUREMENT_ON_PLATFORMS_NO_LICENSE(platform.PoDisplayName);
                    this.msgHandler.SubmitMessage(message, null, null);
                }
                else
                {
                    affectedPlatformsWithLicense.Add(platformName);
                }
            }

            localMeasurementStartContext.AffectedPlatforms = affectedPlatformsWithLicense.ToArray();

            // For example, with three platforms and only one licensed, the run continues with that
            // one; with none licensed, the list is empty and the sequence stops.
            context.ContinueSequence = affectedPlatformsWithLicense.Count > 0;
        }

        private void SequenceStartLocalMeasurement_PrepareLocalMeasurementStart(ICSCContext context)
        {
            var localMeasurementStartContext = (ICSCContextStartLocalMeasurement) context;

            // Pending transactions are completed before each device is prepared, and only for the
            // affected platforms.
            this.FinishPendingTransactions(localMeasurementStartContext.AffectedPlatforms);

            foreach(var platformName in localMeasurementStartContext.AffectedPlatforms)
            {
                this.PrepareSingleDevice(platformName);
            }
        }

        private void SequenceStartLocalMeasurement_StartMeasurement_rollback(ICSCContext context)
        {
            var localMeasurementStartContext = (ICSCContextStartLocalMeasurement) context;

            // Stops measurement on whatever platforms the context lists at the time the rollback
            // runs.
            StopMeasurement(localMeasurementStartContext.AffectedPlatforms, string.Empty);
        }

        private void SequenceStartLocalMeasurement_StartMeasurement(ICSCContext context)
        {
            var localMeasurementStartContext = (ICSCContextStartLocalMeasurement) context;

            // Transactions are completed here only when this sequence runs under a parent
            // sequence.
            if (context.Parent != null)
            {
                this.FinishPendingTransactions(localMeasurementStartContext.AffectedPlatforms);
            }

            this.PreStartMeasurement(localMeasurementStartContext.AffectedPlatforms, string.Empty);

            // Listeners hear that the start is imminent for the list as it was before the
            // filtering below. The ?. in the delegate skips null receivers.
            fireMeasurementStateChangeEvent(context, localMeasurementStartContext.AffectedPlatforms, 
                (x, y) => x?.MeasurementStartImminent(y));

            var deviceListByAttributeForMeasurement = this.GetDeviceListByAttribute(Device.DevAttrib.DA_ONLINE_NOT_SUPERVISED);
            var deviceListByAttribute = this.GetDeviceListByAttribute((int)Attribute.ATTRIBUTE_DEVICE_FOR_MEASUREMENT);

            // The context list is overwritten, so later steps see only the reduced set. Intersect
            // also drops duplicates. For example, affected [A, B, C] with measurement devices [B,
            // C, D], where C cannot start, becomes [B].
            IEnumerable<string> intersect = localMeasurementStartContext.AffectedPlatforms.Intersect((deviceListByAttribute as IStrings).ToArray());
            localMeasurementStartContext.AffectedPlatforms = intersect
                .Where(name => PlatformHelper.CanStartMeasurementOnPlatform(name)).ToArray();

            this.StartMeasurement(localMeasurementStartContext.AffectedPlatforms, string.Empty);

            // MeasurementStarting is reported only for the platforms that were actually started.
            fireMeasurementStateChangeEvent(context, localMeasurementStartContext.AffectedPlatforms,
                ((x, y) => x?.MeasurementStarting(y)));
        }

        private void SequenceStartLocalMeasurement_FinalizePreSynchronization(ICSCContext context)
        {
            var localMeasurementStartContext = (ICSCContextStartLocalMeasurement) context;

            if (localMeasurementStartContext != null)
            {
                foreach (var platformName in localMeasurementStartContext.AffectedPlatforms)
                {
                    // Pre-synchronization is finalized only on platforms that can start and whose
                    // internal interfaces implement IMeasurementStateChanges.
                    if (PlatformHelper.CanStartMeasurementOnPlatform(platformName))
                    {
                        var measurementStateChanges =
                            this.platformAccess.GetPlatform(platformName)?.PoInternalInterfaces as
                                IMeasurementStateChanges;

                        measurementStateChanges?.FinalizePresynchronization(context);
                    }
                }
            }
        }

        private void SequenceStartLocalMeasurement_FinalizeLocalMeasurementStart(ICSCContext context)
        {
            var localMeasurementStartContext = (ICSCContextStartLocalMeasurement) context;

            // A start counts as global only when the parent sequence is a GlobalMeasurementStart.
            var isGlobalMeasurement = context.Parent != null && SequenceTypes.GlobalMeasurementStart == context.Parent.SequenceType;

            if (isGlobalMeasurement)
            {
                // Time is reset only for a global start; a local start keeps the running time
                // base.
                this.ResetTime();
            }

            //Set the zero point after resetting the time if needed
            this.SetReferencePointInRaster(localMeasurementStartContext.AffectedPlatforms);

            if (isGlobalMeasurement)
            {
                // For a local start, measurementStartTime keeps its earlier value and is passed on
                // unchanged.
                this.measurementStartTime = this.counterStart;
            }

            this.PostStartMeasurement(localMeasurementStartContext.AffectedPlatforms, measurementStartTime, string.Empty);

            foreach(var platformName in localMeasurementStartContext.AffectedPlatforms)
            {
                var platoform = this.platformAccess.GetPlatform(platformName);

                // Transactions are restarted after the start, again only for platforms that need
                // synchronization.
                if(PlatformHelper.PlatformNeedsSynchronization(platoform))
                {
                    this.StartTransaction(platoform);
                }
            }

            IStrings runningDevices = this.GetDeviceListByAttribute((int)Attribute.ATTRIBUTE_DEVICE_BY_RUNNING) as IStrings;
            // An empty running list fails the start. If the query does not return an IStrings, the
            // success branch is taken.
            if (runningDevices != null && runningDevices.Count == 0)
            {
                // Marks the transition as failed, adds a "no device measuring" message and halts
                // the sequence.
                localMeasurementStartContext.TransitionResult = MeasurementTransitionResults.Failed;
                var noDevicesMeasuringMsg = new IDS_NO_DEVICE_MEASUREING();
                var msg = this.msgHandler.SubmitChildMessage(noDevicesMeasuringMsg.MessageCode, noDevicesMeasuringMsg.Severity,
                    noDevicesMeasuringMsg.DialogFormat, noDevicesMeasuringMsg.Parameters);
                context.Messages.AddMessage(msg);
                context.ContinueSequence = false;
            }
            else
            {
                // Message boxes are shown only when not running under automation, as in the
                // calibration start.
                this.showMessageBoxes = !AutomationFlag.IsAutomated;
                foreach (var affectedPlatformName in localMeasurementStartContext.AffectedPlatforms)
                {
                    var platform = this.platformAccess.GetPlatform(affectedPlatformName);
                    if (platform != null)
                    {
                        PlatformHelper.UpdateExperimentIcons(platform, this.FeatureManager);
                    }
                }
                foreach (var platformName in localMeasurementStartContext.AffectedPlatforms)
                {
                    // A platform is added only once, so repeated starts do not create duplicate
                    // entries.
                    if (!this.measuredDevices.Contains(platformName))
                    {
                        this.measuredDevices.Add(platformName);
                    }
                }

                fireMeasurementStateChangeEvent(context, localMeasurementStartContext.AffectedPlatforms,
                    ((x, y) => x?.MeasurementStarted(y)));
            }
        }

        private void SequenceStartLocalMeasurement_PrepareLocalMeasurementStart_rollback(ICSCContext context)
        {
            // With the as cast, a context of another type skips the notification instead of
            // throwing.
            var localMeasurementStartContext = context as ICSCContextStartLocalMeasurement;

            if (localMeasurementStartContext != null)
            {
                // Tells listeners that the start failed for the platforms the context lists.
                fireMeasurementStateChangeEvent(context, localMeasurementStartContext.AffectedPlatforms,
                    ((x, y) => x?.MeasurementStartFailed(y)));
            }
        }

        private void SequenceStopLocalMeasurement_PrepareLocalMeasurementStop(ICSCContext context)
        {
            var localMeasurementStopContext = (ICSCContextStopLocalMeasurement) context;

            // Listeners are told the stop is imminent before any platform is stopped.
            fireMeasurementStateChangeEvent(context, localMeasurementStopContext.AffectedPlatforms,
                ((x, y) => x?.MeasurementStopImminent(y)));
        }

        private void SequenceStopLocalMeasurement_StopMeasurement(ICSCContext context)
        {
            var localMeasurementStopContext = (ICSCContextStopLocalMeasurement) context;

            // The platforms are stopped only if there is a list, but MeasurementStopping is
            // reported either way.
            if (localMeasurementStopContext.AffectedPlatforms != null)
            {
                this.StopMeasurement(localMeasurementStopContext.AffectedPlatforms, string.Empty);
            }

            fireMeasurementStateChangeEvent(context, localMeasurementStopContext.AffectedPlatforms,
                ((x, y) => x?.MeasurementStopping(y)));
        }

        private void SequenceStopLocalMeasurement_CleanupMeasurement(ICSCContext context)
        {
            var localMeasurementStopContext = (ICSCContextStopLocalMeasurement) context;

            // Each stopped platform is removed from the measured device list before
            // MeasurementStopped is reported.
            foreach (var platformName in localMeasurementStopContext.AffectedPlatforms)
            {
                this.measuredDevices.Remove(platformName);
            }

            fireMeasurementStateChangeEvent(context, localMeasurementStopContext.AffectedPlatforms,
                (x, y) => x?.MeasurementStopped(y));
        }
    }
}
