/*
 * Runs the online calibration sequence steps and the helpers that choose and order their
 * platforms. The global start takes devices with the online calibration attribute and puts them in
 * groups: either one group sorted by display name, or platform-extension platforms followed by the
 * remaining devices. Unlicensed platforms are removed, each with a warning, and one local start
 * sequence runs per non-empty group through startLocalOnlineCalibration. The local start steps
 * (activate, connect, synchronize clocks, finalize) and the stop steps (imminent, deactivate,
 * finalize) all read the AffectedPlatforms list from the sequence context. The message context in
 * the context field is created by the global prepare step and is later passed to the platform
 * state dialog when no platform is licensed.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using torneTec.COORDINAOTRINTERFACESLib2;

using torneTec.Common.Automation;
using torneTec.Common.DataTypes;
using torneTec.Common.Foundation.Extensions;
using torneTec.Common.Foundation.NativeWrappers;
using torneTec.Common.ComBase;
using torneTec.Common.MessageHandler;
using torneTec.Common.MessageHandler.MessageWrapper;
using torneTec.ControlDesk.Devices;
using torneTec.ControlDesk.Devices.Connect;
using torneTec.ControlDeskSequenceController.Enums;
using torneTec.ControlDeskSequenceController.Interfaces;
using torneTec.ExceptionLogger;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.Exceptions;
using torneTec.InterfaceDefinitions.PlatformManagement.Internal;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.Messages;
using torneTec.PlatformManagement.Foundation;
using torneTec.PlatformManagement.Foundation.FeatureProvider;
using torneTec.PlatformManagement.Foundation.Transaction;
using torneTec.PlatformManagement.Foundation.Utils;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo
{
    public partial class DeviceCoordinatorProvider
    {
        /// <summary>
        /// Returns an outer list holding a single group, so both ordering modes hand callers the
        /// same list-of-groups shape; each group later becomes one local start run.
        /// </summary>
        private List<List<string>> GetPlatformsSortedByDisplayName(IStrings spstrsDevices)
        {
            List<List<string>> platformNames = new List<List<string>>();
            // Display names become the sort keys; platforms sharing a display name keep their
            // order. Disabled platforms are dropped before that point.
            var orderedDevices = spstrsDevices.ToArray().Where(id => this.platformAccess.GetPlatform(id).IsPlatformEnabled())
                .Select((id, index) => new { PoDisplayName = this.platformAccess.GetPlatform(id).PoDisplayName, id })
                .Select(x => new KeyValuePair<string, string>(x.PoDisplayName, x.id))
                .OrderBy(x => x.Key);

            // The query is lazy, so GetPlatform only runs here, when ToList enumerates it: once
            // for each disabled ID and twice for each enabled one (filter, then display name).
            platformNames.Add(orderedDevices.Select(k => k.Value).ToList());
            return platformNames;
        }

        /// <summary>
        /// Splits enabled IDs into exactly two groups, in fixed order: platforms where
        /// IsPlatformExtensionNG is true, then all others, each in input order. Both groups are
        /// added even when empty; for example, input with only ECUs gives [[], [ecu1, ecu2]], and
        /// StartLocalOnline drops the empty group later.
        /// </summary>
        private List<List<string>> GetFirstPlatformsThanDevices(IStrings spstrsDevices)
        {
            List<List<string>> platformNames = new List<List<string>>();
            // This is a deferred query, so the two filters below each enumerate it again and call
            // GetPlatform again for every ID.
            var spstrsDevicesEnabled = spstrsDevices.ToArray().Where(id => this.platformAccess.GetPlatform(id).IsPlatformEnabled());

            var spstrsPlatforms = spstrsDevicesEnabled.Where(id => this.platformAccess.GetPlatform(id).IsPlatformExtensionNG());
            var spstrsECUs = spstrsDevicesEnabled.Where(id => !this.platformAccess.GetPlatform(id).IsPlatformExtensionNG());

            platformNames.Add(spstrsPlatforms.ToList());
            platformNames.Add(spstrsECUs.ToList());

            return platformNames;
        }

        /// <summary>
        /// Keeps the number and order of groups and only filters inside each one. For example, [[a,
        /// b], [c]] with b unlicensed gives [[a], [c]]. A group can end up empty.
        /// </summary>
        private List<List<string>> GetPlatformsWithLicense(List<List<string>> platformNames)
        {
            List<List<string>> platformNamesWithLicenses = new List<List<string>>();

            for (int i = 0; i < platformNames.Count; i++)
            {
                List<string> PFTypeList = platformNames[i];

                List<string> platformsWithValidLicense = GetPlatformsWithValidLicense(PFTypeList);

                platformNamesWithLicenses.Add(platformsWithValidLicense);
            }

            return platformNamesWithLicenses;
        }

        /// <summary>
        /// Keeps the licensed platforms in their original order. For each platform that fails the
        /// license check, it submits a warning with the display name and moves on, so one call can
        /// raise several warnings.
        /// </summary>
        private List<string> GetPlatformsWithValidLicense(List<string> platformNames)
        {
            List<string> platformsWithValidLicense = new List<string>();

            foreach (var platformName in platformNames)
            {
                IPlatformObject platform = this.platformAccess.GetPlatform(platformName);
                if (!PlatformHelper.IsLicenseValidForPlatformOnlineTransition(platform))
                {
                    var noLicenseMessage = new IDS_WARNING_START_CALIBRATION_ON_PLATFORMS_NO_LICENSE(platform.PoDisplayName);
                    MessageWrapper.SubmitAndForget(noLicenseMessage);
                }
                else
                {
                    platformsWithValidLicense.Add(platformName);
                }
            }

            return platformsWithValidLicense;
        }

        /// <summary>
        /// First local start step. It checks the plugged devices that need synchronization for
        /// transactions that conflict with starting online calibration. On a conflict it reports
        /// all pending activities and stops the sequence without preparing or activating any
        /// device. Otherwise it prepares the devices and then activates the calibration concept.
        /// </summary>
        private void SequenceStartLocalOnlineCalibration_ActivateCalibration(ICSCContext context)
        {
            var actxContext = context as ICSCContextStartLocalOnlineCalibration;

            //Platform activation, we want to activate only devices with PA, they're enabled and have a valid license.
            IStrings spstrsPlatformsActivated =
                this.GetPluggedDevices(actxContext);

            //check if there are any transactions for all the platforms we want to start online calibration on

            var affectedPlatformsNeedingSync = PlatformHelper.GetPlatforms(spstrsPlatformsActivated,
                                            this.platformAccess.GetPlatform).
                Where(x => PlatformHelper.PlatformNeedsSynchronization(x));

            // Only platforms that need synchronization provide names for the conflict check;
            // platforms that don't are never tested for pending transactions.
            List<string> poNames = new List<string>();
            affectedPlatformsNeedingSync.ToList().ForEach(x => poNames.Add(x.PoName));

            var transactionHelper = new TransactionHelper(this.FeatureManager as ITransactionState, TransactionType.StartOnlineCalibration);

            var conflictingActivities = transactionHelper.GetConflictingTransactions(poNames);

            if (conflictingActivities.Any())
            {

                // Appends the formatted resource text once per conflicting transaction (its
                // description and client), so two conflicts produce two entries in a single error
                // message.
                string transactionsList = string.Empty;

                foreach (var ta in conflictingActivities)
                {                                        
                    transactionsList += string.Format(IxvaZo.Properties.Resources.IDS_ACTIVITIES, TransactionHelper.GetTransactionDescription(ta.Type), ta.Client);
                }

                MessageWrapper.Submit(new
                    ErrorActivitiesPending(transactionsList));

                // This path leaves every device unprepared and not activated, but it still reaches
                // the start-imminent event below.
                context.ContinueSequence = false;
            }
            else
            {
                this.PrepareDevices(spstrsPlatformsActivated);
                this.ActivateCalibrationConcept(spstrsPlatformsActivated);
            };

            // Fires on both paths, including after a conflict, for all affected platforms; the
            // null-conditional call skips a null receiver.
            fireCalibrationStateChangeEvent(context, actxContext.AffectedPlatforms,
            (x, y) => x?.OnlineCalibrationStartImminent(y));
        }

        /// <summary>
        /// Plugs in any unplugged affected platforms, then connects them with CC_FORCE_FORCE. Under
        /// automation, each platform connects on its own and an exception is only logged, so one
        /// failing platform does not stop the rest. Otherwise all platforms go to
        /// DetectAndConnectDevices in one call, and nothing here catches its exceptions.
        /// </summary>
        private void SequenceStartLocalOnlineCalibration_EnsurePlatformConnection(ICSCContext context)
        {
            var actxContext = context as ICSCContextStartLocalOnlineCalibration;
            this.PlugUnpluggedDevices(actxContext.AffectedPlatforms);

            if (AutomationFlag.IsAutomated)
            {
                foreach (var platform in actxContext.AffectedPlatforms)
                {
                    try
                    {
                        this.DetectAndConnectSingleDevice(platform,
                            ConnectContext.CC_FORCE_FORCE);
                    }
                    catch (Exception ex)
                    {
                            UnexpectedExceptionLogFactory.CreateLogger(MethodBase.GetCurrentMethod().DeclaringType?.Name).Error(ex);
                    }
                }
            }
            else
            {
                this.DetectAndConnectDevices(actxContext.AffectedPlatforms,
                            ConnectContext.CC_FORCE_FORCE);
            }
        }

        /// <summary>
        /// Looks up the sequence controller and the local start sequence, fills a new context with
        /// the platform IDs and the state-check flag, and runs it. If the controller, the sequence
        /// or the context is missing, it returns (false, null) without running anything.
        /// </summary>
        private (bool success, ICSCContextStartLocalOnlineCalibration context) startLocalOnlineCalibration(
            IEnumerable<string> affectedPlatforms, bool suppressStateCheck = false)
        {
            (bool success, ICSCContextStartLocalOnlineCalibration context) result = (false, null);
            ISequenceController seqContr = TypeFactoryHelper.ServiceProvider.GetService(typeof(ISequenceController).GUID) as ISequenceController;
            if (seqContr != null)
            {
                ICSCSequence seqStartCal = seqContr.GetSequence(SequenceTypes.StartLocalOnlineCalibration);
                if (seqStartCal != null)
                {
                    ICSCContext context = seqStartCal.CreateInitialContext();
                    if (context != null)
                    {
                        if (context is ICSCContextStartLocalOnlineCalibration actxContext)
                        {
                            // ToArray copies the IDs, so later changes to the caller's group list
                            // do not reach the context.
                            actxContext.AffectedPlatforms = affectedPlatforms.ToArray();
                            actxContext.SuppressStateCheck = suppressStateCheck;
                        }

                        // Returns the context with the run result so the caller can gather its
                        // messages and read its cancel flag.
                        result = (seqStartCal.Run(context).Success, (ICSCContextStartLocalOnlineCalibration)context);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Fires presynchronization only for affected platforms that also carry the local online
        /// calibration attribute and are online now. For example, affected [A, B, C], attribute
        /// list [A, B], and only A online gives an event for [A]; Intersect also removes duplicate
        /// IDs.
        /// </summary>
        private void SequenceStartLocalOnlineCalibration_SynchronizeClocks(ICSCContext context)
        {
            var actxContext = context as ICSCContextStartLocalOnlineCalibration;
            var sComponentsDevices = this.GetDeviceListByAttribute(Device.DevAttrib.DA_LOCAL_ONLINE_CALIBRATION) as IStrings;
            var affectedPlatforms = actxContext.AffectedPlatforms.Intersect(sComponentsDevices.ToArray()).
                                    Where(n => PlatformIsOnline(PlatformHelper.GetPlatformObject(n)));

            fireCalibrationStateChangeEvent(context, affectedPlatforms,
            (x, y) => x?.PerformPresynchronization(y));
        }

        /// <summary>
        /// Last local start step. It starts transactions only for affected platforms that carry the
        /// local attribute and need synchronization, then fires the started event for every
        /// affected platform. Both actions are skipped when the context is not a local start
        /// context.
        /// </summary>
        private void SequenceStartLocalOnlineCalibration_FinalizeLocalOnlineCalibrationStart(ICSCContext context)
        {
            var actxContext = context as ICSCContextStartLocalOnlineCalibration;
            var sComponentsDevices = this.GetDeviceListByAttribute(Device.DevAttrib.DA_LOCAL_ONLINE_CALIBRATION) as IStrings;

            if (actxContext != null)
            {
                IEnumerable<IPlatformObject> affectedPlatformsNeedingSync = PlatformHelper.GetPlatforms(actxContext.AffectedPlatforms.Intersect(sComponentsDevices.ToArray()),
                                                                                this.platformAccess.GetPlatform).
                                                                                 Where(x => PlatformHelper.PlatformNeedsSynchronization(x));

                this.StartTransactions(affectedPlatformsNeedingSync);

                fireCalibrationStateChangeEvent(context, actxContext.AffectedPlatforms,
                (x, y) => x?.OnlineCalibrationStarted(y));
            }
        }

        /// <summary>
        /// Works like the start helper but returns the context messages instead of the context. Any
        /// exception during setup or the run is logged, and the result stays (false, null).
        /// </summary>
        private Tuple<bool, ICSCSequenceMessages> stopLocalOnlineCalibration(IEnumerable<string> affectedPlatforms)
        {
            Tuple<bool, ICSCSequenceMessages> result = new Tuple<bool, ICSCSequenceMessages>(false, null);

            ISequenceController seqContr = TypeFactoryHelper.ServiceProvider.GetService(typeof(ISequenceController).GUID) as ISequenceController;
            if (seqContr != null)
            {
                ICSCSequence seqStopCal = seqContr.GetSequence(SequenceTypes.StopLocalOnlineCalibration);
                if (seqStopCal != null)
                {
                    ICSCContext context = seqStopCal.CreateInitialContext();
                    if (context != null)
                    {
                        try
                        {
                            (context as ICSCContextStopLocalOnlineCalibration).AffectedPlatforms = affectedPlatforms.ToArray();
                            result = new Tuple<bool, ICSCSequenceMessages>(seqStopCal.Run(context).Success, context.Messages);
                        }
                        catch (Exception ex)
                        {
                            UnexpectedExceptionLogFactory.CreateLogger(MethodBase.GetCurrentMethod().DeclaringType?.Name).Error(ex);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// First stop step: announces the imminent stop to all affected platforms, without
        /// filtering out disabled ones.
        /// </summary>
        private void SequenceStopLocalOnlineCalibration_PrepareLocalOnlineCalibrationStop(ICSCContext context)
        {
            ICSCContextStopLocalOnlineCalibration actxContext = context as ICSCContextStopLocalOnlineCalibration;

            fireCalibrationStateChangeEvent(context, actxContext.AffectedPlatforms,
            (x, y) => x?.OnlineCalibrationStopImminent(y));
        }

        /// <summary>
        /// Works only on enabled affected platforms, in this order: end timestamp synchronization,
        /// deactivate each calibration concept one by one, then fire the stopping event. ToList
        /// evaluates the filter once, so all three stages see the same list.
        /// </summary>
        private void SequenceStopLocalOnlineCalibration_DeactivateCalibration(ICSCContext context)
        {
            ICSCContextStopLocalOnlineCalibration actxContext = context as ICSCContextStopLocalOnlineCalibration;

            var enabledPlatforms = actxContext.AffectedPlatforms.Where(id => this.platformAccess.GetPlatform(id).IsPlatformEnabled());

            List<string> platformListToDeactivate = enabledPlatforms.ToList();

            fireCalibrationStateChangeEvent(context, platformListToDeactivate,
                            (x, y) => x?.TerminateTimestampSynchronization(y));

            foreach (var platformID in platformListToDeactivate)
            {
                this.DeactivateCalibrationConceptSingleDevice(platformID);
            }

            fireCalibrationStateChangeEvent(context, platformListToDeactivate,
                                        (x, y) => x?.OnlineCalibrationStopping(y));
        }

        /// <summary>
        /// Fires the stopped event before finishing the platforms' pending transactions and
        /// finalizing their threads.
        /// </summary>
        private void SequenceStopLocalOnlineCalibration_FinalizeLocalOnlineCalibrationStop(ICSCContext context)
        {
            ICSCContextStopLocalOnlineCalibration actxContext = context as ICSCContextStopLocalOnlineCalibration;

            fireCalibrationStateChangeEvent(context, actxContext.AffectedPlatforms,
            (x, y) => x?.OnlineCalibrationStopped(y));

            this.FinishPendingTransactions(actxContext.AffectedPlatforms);

            this.FinalizeZombifiedThreads(actxContext.AffectedPlatforms);
        }

        /// <summary>
        /// Sets the global start-online-calibration state with a zero value and a three-element
        /// array of nulls.
        /// </summary>
        private void SequenceStartGlobalOnlineCalibration_AnnounceGlobalOnlineCalibrationStarting(ICSCContext context)
        {
            GlobalStateHelper.SetGlobalState(GlobalState.GlobalState_StartOnlineCalibration,
                                                0,
                                                new object[3],
                                                this.FeatureManager);
        }

        /// <summary>
        /// Finishes all pending transactions and disposes the previous message context, if there is
        /// one. It then runs the reference clock handling with no output and stores a new
        /// IDS_START_ONLINE message context in the field. The license-failure dialog in a later
        /// step uses this stored context.
        /// </summary>
        private void SequenceStartGlobalOnlineCalibration_PrepareGlobalOnlineCalibrationStart(ICSCContext context)
        {
            this.FinishPendingTransactions();

            if (this.context != null)
                ((IDisposable)this.context).Dispose();

            var addPlatform = this.platformAccess as AddPlatformProvider;
            addPlatform.SyncGroupManager.ManageSyncGroupReferenceClockHandling(SyncGroupManager.ConsistencyCheckSyncGroupOutputType.None);

            this.context = MessageWrapper.CreateContext(new IxvaZo.Messages.IDS_START_ONLINE());
        }

        /// <summary>
        /// Uses the DA_ONLINE_CALIBRATION attribute list; if that list is not an IStrings, the step
        /// does nothing and leaves ContinueSequence unchanged.
        /// </summary>
        private void SequenceStartGlobalOnlineCalibration_StartOnlineCalibrationOnPlatforms(ICSCContext context)
        {
            var spstrsDevices = this.GetDeviceListByAttribute(Device.DevAttrib.DA_ONLINE_CALIBRATION) as IStrings;
            if (spstrsDevices != null)
            {
                List<List<string>> platformNames;

                if (this.GetOrderByDisplayNameEnabled())
                {
                    platformNames = this.GetPlatformsSortedByDisplayName(spstrsDevices);
                }
                else
                {
                    platformNames = this.GetFirstPlatformsThanDevices(spstrsDevices);
                }

                List<List<string>> platformsWithLicense = this.GetPlatformsWithLicense(platformNames);
                // When licensing has emptied every group, the sequence stops and the platform
                // state dialog shows a failed result. No local start is attempted.
                if (HasNoPlatformAValidLicense(platformsWithLicense))
                {
                    context.ContinueSequence = false;
                    if (!context.ContinueSequence)
                    {
                        TransitionResult result = TransitionResult.TransitionResult_Failed;
                        onlineCal.ShowPlatformStateDialog(this.context, ref result);
                    }
                }
                else
                {
                    this.StartLocalOnline(context, platformsWithLicense);
                }
            }
        }

        /// <summary>
        /// Also true for an outer list with no groups at all, because All on an empty sequence is
        /// true.
        /// </summary>
        private static bool HasNoPlatformAValidLicense(List<List<string>> platformsWithLicense)
        {
            return platformsWithLicense.All(list => list.Count == 0);
        }

        /// <summary>
        /// Runs one local start per non-empty group, in order, and collects their messages. The
        /// overall result is success only if at least one group succeeded and no group was
        /// cancelled. It then requires at least one online platform with EnablePlatform set and a
        /// passing PreOnline clock check. Any exception is logged and forces a rollback and a stop.
        /// </summary>
        private void StartLocalOnline(ICSCContext context, List<List<string>> platformNames)
        {
            bool success = true;
            List<ICSCSequenceMessages> liSeqMsgs = new List<ICSCSequenceMessages>();
            // Empty groups are removed first so that Last() below finds the final group that
            // actually runs.
            platformNames = platformNames.Where(l => 0 < l.Count).ToList();

            bool atLeastOneSuccess = false;
            bool calibrationCanceled = false;

            foreach (var platform in platformNames)
            {
                if (0 < platform.Count) {
                // Only the last group runs with the state check; earlier groups suppress it. For
                // example, groups [P1, P2] and [E1] give suppressStateCheck true and then false.
                // List.Equals compares references, so it is the identity of the last list that
                // matters.
                bool suppressStateCheck = !platformNames.Last().Equals(platform);
                var onlineCalStarted = this.startLocalOnlineCalibration(platform, suppressStateCheck);
                // A single successful group is enough to report success. A group run without a
                // context (no sequence controller, sequence or context) has no messages and is not
                // cancelled.
                atLeastOneSuccess |= onlineCalStarted.success;
                if (onlineCalStarted.context != null)
                    liSeqMsgs.Add(onlineCalStarted.context.Messages);
                // Overwritten on each pass, so only the latest group's flag counts; a cancel
                // breaks the loop and the remaining groups are never started.
                calibrationCanceled = onlineCalStarted.context?.OnlineCalibrationCanceled == true;

                    if (calibrationCanceled)
                        break;
                }
            }

            // A cancel overrides any earlier group success and asks for a rollback of the failing
            // step.
            if (calibrationCanceled)
            {
                context.ForceRollbackForFailingStep = true;
                success = false;
            }
            else
            {
                success = atLeastOneSuccess;
            }

            try
            {
                // Keeps only online platforms that implement IEnablePlatformProperty with
                // EnablePlatform set. The query is lazy, so both the Any check and the MIEIRT
                // state query evaluate it again.
                var onlineEnabledPlatforms = new List<IPlatformObject>(this.platformAccess.GetPlatforms(ExperimentPlatformAccessScope.ExperimentPlatformAccessScope_Online))
                .Where(x =>
                {
                    if (x is IEnablePlatformProperty ipp)
                        return ipp.EnablePlatform;
                    return false;
                });

                if (AreAllDevicesDisabled(onlineEnabledPlatforms))
                {
                    this.SubmitMessage(context, new IxvaZo.Messages.IDS_START_ONLINE_NOT_POSSIBLE());
                    success = false;
                }
                else
                {
                    var mieirtState = SyncGroupManager.GetModelIsExecutedInRealTimeGroupState(onlineEnabledPlatforms);
                    // These four states only raise a warning and do not change success; the clock
                    // consistency check below runs in any case.
                    if (mieirtState is SyncGroupManager.ModelIsExecutedInRealTimeGroupState.NoneDetermined ||
                        mieirtState is SyncGroupManager.ModelIsExecutedInRealTimeGroupState.AnyMixed ||
                        mieirtState is SyncGroupManager.ModelIsExecutedInRealTimeGroupState.PartlyYesDetermined ||
                        mieirtState is SyncGroupManager.ModelIsExecutedInRealTimeGroupState.PartlyNoDetermined)
                    {
                        MessageWrapper.Submit(new IxvaZo.Messages.IDS_WARNING_INCONSISTENT_MIEIRT());
                    }
                    // requirement: assert MIEIRT like GUI tool
                    var addPlatform = this.platformAccess as AddPlatformProvider;
                        // A failed PreOnline consistency check turns the result into a failure
                        // even if some groups started.
                        if (!addPlatform.SyncGroupManager.ManageSyncGroupReferenceClockHandling(SyncGroupManager.ConsistencyCheckSyncGroupOutputType.PreOnline))
                        {
                            success = false;
                        }
                }

                // Set only here, after the enabled-platform and clock checks, so it reflects the
                // final outcome.
                context.ContinueSequence = success;

                // When a parent message exists, it is submitted, each group's messages are
                // collected under it, and it is added to this step's context. When there is none,
                // the group messages are not attached.
                var parent = SequenceMessages.GetParentMessage(SequenceTypes.StartLocalOnlineCalibration, success, liSeqMsgs);
                if (!(parent is null))
                {
                    var parentMessage = this.msgHandler.SubmitMessage(parent, null);

                    foreach (var seqMsg in liSeqMsgs)
                    {
                        seqMsg.CollectMessages(parentMessage);
                    }

                    context.Messages.AddMessage(parentMessage);
                }
            }
            catch (Exception ex)
            {
                UnexpectedExceptionLogFactory.CreateLogger(MethodBase.GetCurrentMethod().DeclaringType?.Name).Error(ex);
                context.ForceRollbackForFailingStep = true;
                context.ContinueSequence = false;
            }
        }

        /// <summary>
        /// Returns true whenever the given sequence is empty, including when no online platform
        /// passed the EnablePlatform filter.
        /// </summary>
        private static bool AreAllDevicesDisabled(IEnumerable<IPlatformObject> onlyEnabledPlatforms)
        {
            return !onlyEnabledPlatforms.Any();
        }

        /// <summary>
        /// Submits the message and records the submitted result in the step's context, so it
        /// appears with that step's messages.
        /// </summary>
        private void SubmitMessage(ICSCContext context, IDS_START_ONLINE_NOT_POSSIBLE message)
        {
            IMessage msgNotPossible =
                this.msgHandler.SubmitMessage(message);
            context.Messages.AddMessage(msgNotPossible);
        }
    }
}
