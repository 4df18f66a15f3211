/*
 * Detaches this provider's handlers from the sequence controller's sequences, and implements the
 * handlers that the start-local-online-calibration sequence raises for its rollback, online-state,
 * memory-synchronization and success-display steps. Each handler receives an ICSCContext and casts
 * it to the start-local-online-calibration context to read the affected platform names. Handlers
 * report their outcome back to the controller through the context. They clear ContinueSequence to
 * stop the sequence, and they set TransitionResult and OnlineCalibrationCanceled for later steps
 * to read. Platform listeners are told of state transitions through
 * fireCalibrationStateChangeEvent, which is handed a lambda that calls the right
 * ICalibrationStateChanges method.
 */
using CDNGPlatformManagementInterfaces;

using ControlDeskInterfaces;

using ControlDeskNGAutomationInterfaceDefinitions;

using ControlDeskSequenceControllerInterfaces;

using torneTec.COORDINAOTRINTERFACESLib2;
using torneTec.Common;
using torneTec.Common.ComBase;
using torneTec.Common.MessageHandler;
using torneTec.Common.DataTypes;
using torneTec.Common.HorribleTROOLSWrapHack;
using torneTec.Common.MessageHandler.MessageWrapper;
using torneTec.Common.VariableManagementInterfaces.VariableDescriptions;
using torneTec.Common.VariableManagementInterfaces.VariableManager;
using torneTec.ControlDesk.Devices;
using torneTec.ControlDesk.StateChanges;
using torneTec.ControlDesk.VariableDescriptions;
using torneTec.ControlDesk.VariablesManagement;
using torneTec.InterfaceDefinitions.CDNGPlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.Internal;
using torneTec.InterfaceDefinitions.PlatformManagement.Property;
using torneTec.Licensing;
using torneTec.PlatformManagement.Dialogs;
using torneTec.PlatformManagement.Foundation;
using torneTec.ProjectExperiment;

using Microsoft.Win32;

using NLog;

using System;
using System.Linq;
using System.Windows.Forms;

using static torneTec.ControlDeskSequenceController.Enums.OnlineCalibrationTransitionResults;
using static torneTec.ControlDeskSequenceController.Interfaces.CSCUtility;
using static torneTec.InterfaceDefinitions.PlatformManagement.PlatformManagementConstants;
using static torneTec.Platform.PlatformManagement.Interfaces.PropertyNames;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.Messages;
using static torneTec.WindowsServices.Interfaces.GlobalStateManagement.Permissions;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo
{
    public partial class DeviceCoordinatorProvider : FeatureProviderBase,
        _DeviceCoordinator, _DeviceCoordinator2, _DeviceCoordinator3, _DeviceCoordinator4, _DeviceCoordinator5, _DeviceCoordinator6, _DeviceCoordinator7,
        IDeviceStateController, IDeviceCoordinatorDataSink, IActivatePageProvider, IMPDeserializationHelper, ICoordinatorAccess, IAdvancedPlatformVerification, IDeviceCoordinatorStartTimeAccess, ICSCClientIdentity
    {
        /// <summary>
        /// Removes every handler this class exposes for calibration, measurement, experiment,
        /// project and delayed-adjustment sequences, one sequence type at a time. Each sequence is
        /// fetched again from the controller rather than cached, and each group is guarded
        /// separately. A sequence that is missing or does not implement the expected events
        /// interface is skipped without affecting the others.
        /// </summary>
        public void unregisterFromSequenceController()
        {
            // The controller is looked up by the interface GUID through the shared service
            // provider. If no controller is registered, the whole method does nothing.
            torneTec.ControlDeskSequenceController.Interfaces.ISequenceController sccProvider = TypeFactoryHelper.ServiceProvider.GetService(typeof(torneTec.ControlDeskSequenceController.Interfaces.ISequenceController).GUID) as torneTec.ControlDeskSequenceController.Interfaces.ISequenceController;

            if (sccProvider != null)
            {
                // GetSequence returns a general object, and the `as` cast yields null when the
                // sequence does not expose the start-global-calibration events. That null is what
                // the following check guards against.
                var cscSequenceEventsStartGlobalOnlineCalibration = sccProvider.GetSequence(torneTec.ControlDeskSequenceController.Enums.SequenceTypes.StartGlobalOnlineCalibration) as torneTec.ControlDeskSequenceController.Interfaces.ICSCSequenceEventsStartGlobalOnlineCalibration;

                if (cscSequenceEventsStartGlobalOnlineCalibration != null)
                {
                    cscSequenceEventsStartGlobalOnlineCalibration.PrepareGlobalOnlineCalibrationStart -= SequenceStartGlobalOnlineCalibration_PrepareGlobalOnlineCalibrationStart;
                    cscSequenceEventsStartGlobalOnlineCalibration.StartOnlineCalibrationOnPlatforms -= SequenceStartGlobalOnlineCalibration_StartOnlineCalibrationOnPlatforms;
                    cscSequenceEventsStartGlobalOnlineCalibration.StartOnlineCalibrationOnPlatforms_rollback -= SequenceStartGlobalOnlineCalibration_StartOnlineCalibrationOnPlatforms_rollback;
                    cscSequenceEventsStartGlobalOnlineCalibration.FinalizeGlobalOnlineCalibrationStart -= SequenceStartGlobalOnlineCalibration_FinalizeGlobalOnlineCalibrationStart;
                    cscSequenceEventsStartGlobalOnlineCalibration.AnnounceGlobalOnlineCalibrationStarting -= SequenceStartGlobalOnlineCalibration_AnnounceGlobalOnlineCalibrationStarting;
                }

                var cscSequenceEventsStopGlobalOnlineCalibration = sccProvider.GetSequence(torneTec.ControlDeskSequenceController.Enums.SequenceTypes.StopGlobalOnlineCalibration) as torneTec.ControlDeskSequenceController.Interfaces.ICSCSequenceEventsStopGlobalOnlineCalibration;
                if (cscSequenceEventsStopGlobalOnlineCalibration != null)
                {
                    cscSequenceEventsStopGlobalOnlineCalibration.StopOnlineCalibrationOnPlatforms -= SequenceStopGlobalOnlineCalibration_StopOnlineCalibrationOnPlatforms;
                    cscSequenceEventsStopGlobalOnlineCalibration.FinalizeGlobalOnlineCalibrationStop -= SequenceStopGlobalOnlineCalibration_FinalizeGlobalOnlineCalibrationStop;
                }

                var cscSequenceEventsStartLocalOnlineCalibration = sccProvider.GetSequence(torneTec.ControlDeskSequenceController.Enums.SequenceTypes.StartLocalOnlineCalibration) as torneTec.ControlDeskSequenceController.Interfaces.ICSCSequenceEventsStartLocalOnlineCalibration;

                if (cscSequenceEventsStartLocalOnlineCalibration != null)
                {
                    // The rollback handler is listed before the forward steps, but removal order
                    // does not matter here because each removal names its handler explicitly.
                    cscSequenceEventsStartLocalOnlineCalibration.PrepareLocalOnlineCalibrationStart_rollback -= SequenceStartLocalOnlineCalibration_PrepareLocalOnlineCalibrationStart_rollback;

                    cscSequenceEventsStartLocalOnlineCalibration.EnsurePlatformConnection -= SequenceStartLocalOnlineCalibration_EnsurePlatformConnection;
                    cscSequenceEventsStartLocalOnlineCalibration.ActivateCalibration -= SequenceStartLocalOnlineCalibration_ActivateCalibration;
                    cscSequenceEventsStartLocalOnlineCalibration.ActivateCalibration_rollback -= SequenceStartLocalOnlineCalibration_ActivateCalibration_Rollback;

                    cscSequenceEventsStartLocalOnlineCalibration.PerformMemorySynchronization -= SequenceStartLocalOnlineCalibration_PerformMemorySynchronization;
                    cscSequenceEventsStartLocalOnlineCalibration.DisplayOnlineCalibrationStartSuccess -= SequenceStartLocalOnlineCalibration_DisplayOnlineCalibrationStartSuccess;
                    cscSequenceEventsStartLocalOnlineCalibration.CheckOnlineState -= SequenceStartLocalOnlineCalibration_CheckOnlineState;
                    cscSequenceEventsStartLocalOnlineCalibration.PerformMemorySynchronization_rollback -= SequenceStartLocalOnlineCalibration_PerformMemorySynchronization_rollback;
                    cscSequenceEventsStartLocalOnlineCalibration.SynchronizeClocks -= SequenceStartLocalOnlineCalibration_SynchronizeClocks;

                    cscSequenceEventsStartLocalOnlineCalibration.FinalizeLocalOnlineCalibrationStart -= SequenceStartLocalOnlineCalibration_FinalizeLocalOnlineCalibrationStart;
                }

                var cscSequenceEventsStopLocalOnlineCalibration = sccProvider.GetSequence(torneTec.ControlDeskSequenceController.Enums.SequenceTypes.StopLocalOnlineCalibration) as torneTec.ControlDeskSequenceController.Interfaces.ICSCSequenceEventsStopLocalOnlineCalibration;
                if (cscSequenceEventsStopLocalOnlineCalibration != null)
                {
                    cscSequenceEventsStopLocalOnlineCalibration.PrepareLocalOnlineCalibrationStop -= SequenceStopLocalOnlineCalibration_PrepareLocalOnlineCalibrationStop;
                    cscSequenceEventsStopLocalOnlineCalibration.DeactivateCalibration -= SequenceStopLocalOnlineCalibration_DeactivateCalibration;
                    cscSequenceEventsStopLocalOnlineCalibration.FinalizeLocalOnlineCalibrationStop -= SequenceStopLocalOnlineCalibration_FinalizeLocalOnlineCalibrationStop;
                }

                var cscSequenceEventsStartGlobalMeasurement = sccProvider.GetSequence(torneTec.ControlDeskSequenceController.Enums.SequenceTypes.StartGlobalMeasurement) as torneTec.ControlDeskSequenceController.Interfaces.ICSCSequenceEventsStartGlobalMeasurement;
                if (cscSequenceEventsStartGlobalMeasurement != null)
                {
                    cscSequenceEventsStartGlobalMeasurement.PrepareGlobalMeasurementStart -= SequenceStartGlobalMeasurement_PrepareGlobalMeasurementStart;
                    cscSequenceEventsStartGlobalMeasurement.StartMeasurementOnPlatforms -= SequenceStartGlobalMeasurement_StartMeasurementOnPlatforms;
                    cscSequenceEventsStartGlobalMeasurement.StartDataCollectionTimer -= SequenceStartGlobalMeasurement_StartDataCollectionTimer;
                    // The rollback of StartDataCollectionTimer is served by the stop-measurement
                    // timer handler, not a dedicated rollback method. That same method is also
                    // removed from the stop-global-measurement sequence further down.
                    cscSequenceEventsStartGlobalMeasurement.StartDataCollectionTimer_rollback -= SequenceStopGlobalMeasurement_StopDataCollectionTimer;
                    cscSequenceEventsStartGlobalMeasurement.AnnounceGlobalMeasurementStarting -= SequenceStartGlobalMeasurement_AnnounceGlobalMeasurementStarting;
                }
                var cscSequenceEventsStopGlobalMeasurement = sccProvider.GetSequence(torneTec.ControlDeskSequenceController.Enums.SequenceTypes.StopGlobalMeasurement) as torneTec.ControlDeskSequenceController.Interfaces.ICSCSequenceEventsStopGlobalMeasurement;
                if (cscSequenceEventsStopGlobalMeasurement != null)
                {
                    cscSequenceEventsStopGlobalMeasurement.StopMeasurementOnPlatforms -= SequenceStopGlobalMeasurement_StopMeasurementOnPlatforms;
                    cscSequenceEventsStopGlobalMeasurement.StopDataCollectionTimer -= SequenceStopGlobalMeasurement_StopDataCollectionTimer;
                }
                var cscSequenceEventsStartLocalMeasurement = sccProvider.GetSequence(torneTec.ControlDeskSequenceController.Enums.SequenceTypes.StartLocalMeasurement) as torneTec.ControlDeskSequenceController.Interfaces.ICSCSequenceEventsStartLocalMeasurement;
                if (cscSequenceEventsStartLocalMeasurement != null)
                {
                    // The license check belongs to the local measurement start sequence, so it is
                    // detached together with that sequence's other steps.
                    cscSequenceEventsStartLocalMeasurement.CheckLicensesForLocalMeasurement -= SequenceStartLocalMeasurement_CheckLicensesForLocalMeasurement;
                    cscSequenceEventsStartLocalMeasurement.PrepareLocalMeasurementStart -= SequenceStartLocalMeasurement_PrepareLocalMeasurementStart;
                    cscSequenceEventsStartLocalMeasurement.FinalizePreSynchronization -= SequenceStartLocalMeasurement_FinalizePreSynchronization;
                    cscSequenceEventsStartLocalMeasurement.StartMeasurement -= SequenceStartLocalMeasurement_StartMeasurement;
                    cscSequenceEventsStartLocalMeasurement.StartMeasurement_rollback -= SequenceStartLocalMeasurement_StartMeasurement_rollback;
                    cscSequenceEventsStartLocalMeasurement.FinalizeLocalMeasurementStart -= SequenceStartLocalMeasurement_FinalizeLocalMeasurementStart;

                    cscSequenceEventsStartLocalMeasurement.PrepareLocalMeasurementStart_rollback -= SequenceStartLocalMeasurement_PrepareLocalMeasurementStart_rollback;
                }
                var cscSequenceEventsStopLocalMeasurement = sccProvider.GetSequence(torneTec.ControlDeskSequenceController.Enums.SequenceTypes.StopLocalMeasurement) as torneTec.ControlDeskSequenceController.Interfaces.ICSCSequenceEventsStopLocalMeasurement;
                if (cscSequenceEventsStopLocalMeasurement != null)
                {
                    cscSequenceEventsStopLocalMeasurement.PrepareLocalMeasurementStop -= SequenceStopLocalMeasurement_PrepareLocalMeasurementStop;
                    cscSequenceEventsStopLocalMeasurement.StopMeasurement -= SequenceStopLocalMeasurement_StopMeasurement;
                    cscSequenceEventsStopLocalMeasurement.CleanupMeasurement -= SequenceStopLocalMeasurement_CleanupMeasurement;
                }
                var cscSequenceEventsLoadExperiment = sccProvider.GetSequence(torneTec.ControlDeskSequenceController.Enums.SequenceTypes.LoadExperiment) as torneTec.ControlDeskSequenceController.Interfaces.ICSCSequenceEventsLoadExperiment;
                if (cscSequenceEventsLoadExperiment != null)
                {
                    cscSequenceEventsLoadExperiment.PreLoadExperiment -= SequenceLoadExperiment_PreLoadExperiment;
                    cscSequenceEventsLoadExperiment.LoadExperiment -= SequenceLoadExperiment_LoadExperiment;
                    cscSequenceEventsLoadExperiment.LoadExperimentNotifyPlatforms -= SequenceLoadExperiment_NotifyPlatforms;
                }
                var cscSequenceEventsCloseExperiment = sccProvider.GetSequence(torneTec.ControlDeskSequenceController.Enums.SequenceTypes.CloseExperiment) as torneTec.ControlDeskSequenceController.Interfaces.ICSCSequenceEventsCloseExperiment;
                if (cscSequenceEventsCloseExperiment != null)
                {
                    cscSequenceEventsCloseExperiment.PreCloseExperiment -= SequenceCloseExperiment_PreCloseExperiment;
                    cscSequenceEventsCloseExperiment.CloseExperiment -= SequenceCloseExperiment_CloseExperiment;
                    cscSequenceEventsCloseExperiment.PostCloseExperiment -= SequenceCloseExperiment_PostCloseExperiment;
                }
                var cscSequenceEventsLoadProject = sccProvider.GetSequence(torneTec.ControlDeskSequenceController.Enums.SequenceTypes.LoadProject) as torneTec.ControlDeskSequenceController.Interfaces.ICSCSequenceEventsLoadProject;
                if (cscSequenceEventsLoadProject != null)
                {
                    cscSequenceEventsLoadProject.PreLoadProject -= SequenceLoadProject_PreLoadProject;
                    cscSequenceEventsLoadProject.LoadProject -= SequenceLoadProject_LoadProject;
                    cscSequenceEventsLoadProject.PostLoadProject -= SequenceLoadProject_PostLoadProject;
                }
                var cscSequenceEventsCloseProject = sccProvider.GetSequence(torneTec.ControlDeskSequenceController.Enums.SequenceTypes.CloseProject) as torneTec.ControlDeskSequenceController.Interfaces.ICSCSequenceEventsCloseProject;
                if (cscSequenceEventsCloseProject != null)
                {
                    cscSequenceEventsCloseProject.PreCloseProject -= SequenceCloseProject_PreCloseProject;
                    cscSequenceEventsCloseProject.CloseProject -= SequenceCloseProject_CloseProject;
                    cscSequenceEventsCloseProject.PostCloseProject -= SequenceCloseProject_PostCloseProject;
                }
                var cscSequenceEventsStartDelayedAdjustment = sccProvider.GetSequence(torneTec.ControlDeskSequenceController.Enums.SequenceTypes.StartDelayedAdjustment) as torneTec.ControlDeskSequenceController.Interfaces.ICSCSequenceEventsStartDelayedAdjustment;
                if (cscSequenceEventsStartDelayedAdjustment != null)
                {
                    cscSequenceEventsStartDelayedAdjustment.StartDelayedAdjustment -= SequenceStartDelayedAdjustment_StartDelayedAdjustment;
                }
                var cscSequenceEventsStopDelayedAdjustment = sccProvider.GetSequence(torneTec.ControlDeskSequenceController.Enums.SequenceTypes.StopDelayedAdjustment) as torneTec.ControlDeskSequenceController.Interfaces.ICSCSequenceEventsStopDelayedAdjustment;
                if (cscSequenceEventsStopDelayedAdjustment != null)
                {
                    cscSequenceEventsStopDelayedAdjustment.StopDelayedAdjustment -= SequenceStopDelayedAdjustment_StopDelayedAdjustment;
                    cscSequenceEventsStopDelayedAdjustment.FinalizeDelayedAdjustment -= SequenceStopDelayedAdjustment_FinalizeDelayedAdjustment;
                }
                var cscSequenceEventsstartInternalDelayedAdjustment = sccProvider.GetSequence(torneTec.ControlDeskSequenceController.Enums.SequenceTypes.InternalDelayedAdjustmentStart) as torneTec.ControlDeskSequenceController.Interfaces.ICSCSequenceEventsStartInternalDelayedAdjustment;
                if (cscSequenceEventsstartInternalDelayedAdjustment != null)
                {
                    cscSequenceEventsstartInternalDelayedAdjustment.StartInternalDelayedAdjustment -= SequenceStartInternalDelayedAdjustment_StartInternalDelayedAdjustment;
                }
                var cscSequenceEventsstopInternalDelayedAdjustment = sccProvider.GetSequence(torneTec.ControlDeskSequenceController.Enums.SequenceTypes.InternalDelayedAdjustmentStop) as torneTec.ControlDeskSequenceController.Interfaces.ICSCSequenceEventsStopInternalDelayedAdjustment;
                if (cscSequenceEventsstopInternalDelayedAdjustment != null)
                {
                    cscSequenceEventsstopInternalDelayedAdjustment.StopInternalDelayedAdjustment -= SequenceStopInternalDelayedAdjustment_StopInternalDelayedAdjustment;
                    cscSequenceEventsstopInternalDelayedAdjustment.FinalizeInternalDelayedAdjustment -= SequenceStopInternalDelayedAdjustment_FinalizeInternalDelayedAdjustment;
                }
                // SetAssignInfo is attached to the post-events of three different sequences (load,
                // close and import experiment). Each removal goes through its own typed delegate
                // so that the correct event interface is used.
                ApplyActionOnSequence(torneTec.ControlDeskSequenceController.Enums.SequenceTypes.LoadExperiment, delegate (torneTec.ControlDeskSequenceController.Interfaces.ICSCSequenceEventsLoadExperiment sequence)
                {
                    sequence.PostLoadExperiment -= SetAssignInfo;
                });
                ApplyActionOnSequence(torneTec.ControlDeskSequenceController.Enums.SequenceTypes.CloseExperiment, delegate (torneTec.ControlDeskSequenceController.Interfaces.ICSCSequenceEventsCloseExperiment sequence)
                {
                    sequence.PostCloseExperiment -= SetAssignInfo;
                });
                ApplyActionOnSequence(torneTec.ControlDeskSequenceController.Enums.SequenceTypes.ImportExperiment, delegate (torneTec.ControlDeskSequenceController.Interfaces.ICSCSequenceEventsImportExperiment sequence)
                {
                    sequence.PostImportExperiment -= SetAssignInfo;
                });
            }
        }

        /// <summary>
        /// Undoes a started local online calibration when its preparation step is rolled back.
        /// Timestamp synchronization is terminated first, and then calibration is deactivated
        /// device by device. Leftover threads of the affected platforms are finalized next.
        /// Listeners are told that starting failed only at the end, once the platforms are already
        /// back in their non-calibrating state.
        /// </summary>
        private void SequenceStartLocalOnlineCalibration_PrepareLocalOnlineCalibrationStart_rollback(torneTec.ControlDeskSequenceController.Interfaces.ICSCContext context)
        {
            // A direct cast is used, so a context of another kind throws here rather than being
            // silently ignored.
            torneTec.ControlDeskSequenceController.Interfaces.ICSCContextStartLocalOnlineCalibration ctx = (torneTec.ControlDeskSequenceController.Interfaces.ICSCContextStartLocalOnlineCalibration)context;

            // The `?.` lets the notification skip a platform whose state-change listener is null
            // instead of throwing.
            fireCalibrationStateChangeEvent(context, ctx.AffectedPlatforms,
                (ICalibrationStateChanges x, torneTec.ControlDeskSequenceController.Interfaces.ICSCContext y) =>
                {
                    x?.TerminateTimestampSynchronization(y);
                });

            foreach (string deviceName in ctx.AffectedPlatforms)
            {
                // Deactivation runs per device name, so one name that yields nothing to deactivate
                // does not prevent the others from being handled.
                DeactivateCalibrationConceptSingleDevice(deviceName);
            }

            //Also terminate zombified threads
            FinalizeZombifiedThreads(ctx.AffectedPlatforms);

            // This second notification must stay after the deactivation loop so listeners observe
            // the failure only once cleanup is finished.
            fireCalibrationStateChangeEvent(context, ctx.AffectedPlatforms,
                (ICalibrationStateChanges x, torneTec.ControlDeskSequenceController.Interfaces.ICSCContext y) =>
                {
                    x?.OnlineCalibrationStartingFailed(y);
                });
        }
        private void SequenceStartLocalOnlineCalibration_PerformMemorySynchronization_rollback(torneTec.ControlDeskSequenceController.Interfaces.ICSCContext context)
        {
        }
        /// <summary>
        /// Stops the sequence when no platform of the active experiment can take part. Both checks
        /// run over the whole platform list. For example, with three platforms that are all offline
        /// but one of which allows a measurement start with calibration disabled, the sequence
        /// continues. An empty platform list makes both Any calls false, so the sequence is
        /// stopped.
        /// </summary>
        private void SequenceStartLocalOnlineCalibration_CheckOnlineState(torneTec.ControlDeskSequenceController.Interfaces.ICSCContext context)
        {
            var platformList = projectExperimentHelper.GetAllPlatformObjectsFromActiveExperiment();

            //Check if any platform is online
            bool oneIsOnline = platformList.Any(p => PlatformHelper.IsPlatformOnline(p));
            bool oneCanStartMeasurementWithCalibrationDisabled = platformList.Any(p => PlatformHelper.CanStartMeasurementIfCalibrationDisabled(p));

            //If not cancel sequence
            if (!oneIsOnline && !oneCanStartMeasurementWithCalibrationDisabled)
            {
                // Only ContinueSequence is cleared. No message is shown, so the caller sees a
                // silent stop.
                context.ContinueSequence = false;
            }
        }

        /// <summary>
        /// Turns the transition result stored in the context into a dialog result, and may show the
        /// platform state dialog. It stops the sequence when the final result is a failure.
        /// </summary>
        private void SequenceStartLocalOnlineCalibration_DisplayOnlineCalibrationStartSuccess(torneTec.ControlDeskSequenceController.Interfaces.ICSCContext context)
        {
            //Show success message
            bool showSuccessfulMessage = true;

            // This initial value is always replaced by the switch below. It only fixes the
            // variable's type.
            var result = TransitionResult.TresSuccess;

            torneTec.ControlDeskSequenceController.Interfaces.ICSCContextStartLocalOnlineCalibration context2 = (torneTec.ControlDeskSequenceController.Interfaces.ICSCContextStartLocalOnlineCalibration)context;
            // Success maps to TresSuccess and Ignored maps to TresCancelled. Any other value,
            // including the Error written by the memory synchronization step, falls into default
            // and becomes TresFailure.
            switch (context2.TransitionResult)
            {
                case (torneTec.ControlDeskSequenceController.Enums.OnlineCalibrationTransitionResults.Success):
                    result = TransitionResult.TresSuccess;
                    break;
                case (torneTec.ControlDeskSequenceController.Enums.OnlineCalibrationTransitionResults.Ignored):
                    result = TransitionResult.TresCancelled;
                    break;
                default:
                    result = TransitionResult.TresFailure;
                    break;
            }

            //Check if at least 1 device is enabled
            var platformList = projectExperimentHelper.GetAllPlatformObjectsFromActiveExperiment();
            // An enabled platform is required regardless of whether platforms are online. With
            // none enabled, the outcome is forced to failure and the success dialog is suppressed.
            bool oneIsEnabled = platformList.Any(p => PlatformHelper.IsPlatformEnabled(p));
            if (!oneIsEnabled)
            {
                IDS_NO_DEVICE_ENABLED msg = new IDS_NO_DEVICE_ENABLED();
                // The message is submitted as a child message even when automated, so it is
                // recorded. Only the display step below depends on the automation flag.
                IMessage returnedReceipt = msgHandler.SubmitChildMessage(msg.MessageCode, msg.Severity, msg.DialogFormat, msg.Parameters, null, null);

                //Do not display messages if automated.
                if (!torneTec.Common.Automation.AutomationFlag.IsAutomated)
                {
                    msgHandler.DisplayMessages(returnedReceipt, null, PlatformManagementConstants.GetComponentName());
                }

                result = TransitionResult.TresFailure;
                showSuccessfulMessage = false;
            }

            // The state dialog is shown only when this local sequence runs as part of a global
            // online calibration start. A standalone local start, or one with no parent, never
            // shows it.
            showSuccessfulMessage &= (context.Parent != null) &&
                                     (context.Parent.SequenceType == torneTec.ControlDeskSequenceController.Enums.SequenceTypes.StartGlobalOnlineCalibration);
            // A context that asks to suppress the state check also suppresses the dialog. Because
            // the three conditions are combined with &=, any single false result is enough to keep
            // the dialog hidden.
            showSuccessfulMessage &= context2 != null ? !context2.SuppressStateCheck : true;

            if (showSuccessfulMessage)
            {
                // The result is passed by reference, so whatever value the dialog leaves in it
                // decides the failure check below. The dialog's return value is kept in the
                // context as the cancel flag.
                bool showCanceledFlag = onlineCal.ShowPlatformStateDialog(this.context, ref result);

                context2.OnlineCalibrationCanceled = showCanceledFlag;
            }

            // Only a failure stops the sequence. A cancelled result, such as one mapped from
            // Ignored, lets the sequence continue.
            if (result == TransitionResult.TresFailure)
            {
                context.ContinueSequence = false;
            }
        }

        /// <summary>
        /// Checks the online states of the affected platforms and translates the dialog answer into
        /// a transition result. It stores that result in the context, stops the sequence on
        /// failure, and then notifies listeners that online calibration is starting.
        /// </summary>
        private void SequenceStartLocalOnlineCalibration_PerformMemorySynchronization(torneTec.ControlDeskSequenceController.Interfaces.ICSCContext context)
        {
            var context2 = (torneTec.ControlDeskSequenceController.Interfaces.ICSCContextStartLocalOnlineCalibration)context;

            // Failure is the default, so any dialog result not named in the switch below, such as
            // Retry, counts as a failure.
            var result = TransitionResult.TresFailure;

            //check online states
            switch (CheckOnlineStates(context.ProgressBarContext, context2.AffectedPlatforms))
            {
                // Cancel and Abort are failures. OK and Yes are successes. None, Ignore and No
                // only cancel, so they do not stop the sequence.
                case DialogResult.Cancel:
                case DialogResult.Abort:
                    result = TransitionResult.TresFailure;
                    break;
                case DialogResult.OK:
                case DialogResult.Yes:
                    result = TransitionResult.TresSuccess;
                    break;
                case DialogResult.None:
                case DialogResult.Ignore:
                case DialogResult.No:
                    result = TransitionResult.TresCancelled;
                    break;
            }

            //make sure that device is not switched off state (if not online) if memsync was not possible
            FinishOrCancelTransactionsIfNotOnline(true);

            // Only a failure marks the calibration as canceled. A cancelled result from None,
            // Ignore or No leaves the flag false.
            context2.OnlineCalibrationCanceled = result == TransitionResult.TresFailure;

            // The result is written back as the controller's own enum, and
            // DisplayOnlineCalibrationStartSuccess reads it from there. A round trip keeps Success
            // as success, turns Error back into failure and turns Ignored into cancelled.
            switch (result)
            {
                case TransitionResult.TresFailure:
                    context2.TransitionResult = Error;
                    break;
                case TransitionResult.TresSuccess:
                    context2.TransitionResult = Success;
                    break;
                default:
                    context2.TransitionResult = Ignored;
                    break;
            }

            if (result == TransitionResult.TresFailure)
            {
                // With an empty affected-platform list, the check above reports a failure anyway.
                // In that case the sequence is allowed to continue so that no error follows from
                // having nothing selected.
                if (context2.AffectedPlatforms.Length > 0)
                {
                    //If we didn't select any platform we run into this anyway => no message
                    context.ContinueSequence = false;
                }
            }

            //Inform platform about calibration state transition
            fireCalibrationStateChangeEvent(context, context2.AffectedPlatforms,
                (ICalibrationStateChanges x, torneTec.ControlDeskSequenceController.Interfaces.ICSCContext y) =>
                     {
                         x?.OnlineCalibrationStarting(y);
                     });
        }

        /// <summary>
        /// Rolls back a calibration activation by deactivating the calibration concept on the
        /// affected platforms that the coordinator knows. Activation may have happened only partly,
        /// so the rollback is applied unconditionally.
        /// </summary>
        private void SequenceStartLocalOnlineCalibration_ActivateCalibration_Rollback(torneTec.ControlDeskSequenceController.Interfaces.ICSCContext context)
        {
            torneTec.ControlDeskSequenceController.Interfaces.ICSCContextStartLocalOnlineCalibration ctx = (torneTec.ControlDeskSequenceController.Interfaces.ICSCContextStartLocalOnlineCalibration)context;

            //Maybe code has been partly activated, but, if malloc fails, no active code at all -> Always rollback
            IStrings pluggedDevices = GetPluggedDevices(ctx);
            DeactivateCalibrationConcept(pluggedDevices);
        }

        /// <summary>
        /// Builds the subset of the context's affected platforms that also appear in the
        /// coordinator's list of devices carrying the local online calibration attribute. For
        /// example, affected {A, B, C} against a coordinator list {B, C, D} gives {B, C}. The
        /// result keeps the order of the affected list, and a name listed twice there is added
        /// twice.
        /// </summary>
        private torneTec.Common.DataTypes.IStrings GetPluggedDevices(torneTec.ControlDeskSequenceController.Interfaces.ICSCContextStartLocalOnlineCalibration ctx)
        {
            torneTec.Common.DataTypes.IStrings pluggedDevices = new StringsClass();

            //get a list of all devices in coordinator
            var fullList = GetDeviceListByAttribute(Device.DevAttrib.DA_LOCAL_ONLINE_CALIBRATION) as torneTec.Common.DataTypes.IStrings;
            foreach (var affectedPlatform in ctx.AffectedPlatforms)
            {
                // A negative index means the name is not in the coordinator list. The upper-bound
                // check also rejects any index outside the list.
                int index = fullList.Find(affectedPlatform);
                if (index >= 0 && index < fullList.Count)
                {
                    pluggedDevices.Add(affectedPlatform);
                }
            }

            return pluggedDevices;
        }
    }
}
