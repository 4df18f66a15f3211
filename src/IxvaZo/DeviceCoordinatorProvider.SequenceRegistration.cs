/*
 * Connects this coordinator to the steps of the sequence controller's workflows: calibration,
 * measurement, delayed adjustment, and experiment and project load/close.
 * registerAtSequenceController finds the controller through the DI service provider and asks it
 * for each sequence type. Where a sequence implements the matching event interface, it subscribes
 * this class's handler methods to the sequence's step events and rollback events. After that, and
 * whether or not the controller was found, it attaches SetAssignInfo to the post-steps of loading,
 * closing and importing an experiment through CSCUtility. Each call adds every handler again, so
 * the method must run only once per instance, or each step will call its handlers repeatedly.
 */
using torneTec.Common;
using torneTec.Common.VariableFramework;
using torneTec.ControlDesk;
using torneTec.ControlDesk.Devices;
using torneTec.COORDINAOTRINTERFACESLib2;
using torneTec.InterfaceDefinitions.CDNGPlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.Internal;
using torneTec.InterfaceDefinitions.PlatformManagement.Automation27;
using torneTec.PlatformManagement.Foundation;
using torneTec.PlatformManagement.Foundation.Di.Helper;
using torneTec.PlatformManagement.Foundation.Di.Status;
using torneTec.PlatformManagement.Foundation.Messages;
using torneTec.PlatformBase.Abstraction;
using torneTec.ControlDeskSequenceController.Enums;
using torneTec.ControlDeskSequenceController.Interfaces;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo
{
	/// <summary>Implementation of Interface _DeviceCoordinator</summary>
	public partial class DeviceCoordinatorProvider : FeatureProviderBase, _DeviceCoordinator, _DeviceCoordinator2, _DeviceCoordinator3, _DeviceCoordinator4, _DeviceCoordinator5, _DeviceCoordinator6, _DeviceCoordinator7, IDeviceStateController, IDeviceCoordinatorDataSink, IActivatePageProvider,
		IMPDeserializationHelper, ICoordinatorAccess, IAdvancedPlatformVerification, IDeviceCoordinatorStartTimeAccess, ICSCClientIdentity
	{
		/// <summary>
		/// Subscribes handlers only and runs no sequence itself; the sequence controller later
		/// raises these events as it walks each sequence's steps, and the handlers must be ready by
		/// then.
		/// </summary>
		public void registerAtSequenceController()
		{
			// The service is looked up by the GUID of the ISequenceController interface type; if
			// it is absent or of another type, the as cast yields null and the whole per-sequence
			// block below is skipped.
			var sequenceController = TypeFactoryHelper.ServiceProvider.GetService((typeof(ISequenceController)).GUID) as ISequenceController;
			if (sequenceController != null)
			{
				// Each sequence is fetched and cast on its own, so a sequence that is missing or
				// lacks the expected event interface is skipped quietly while the others are still
				// wired up.
				var startGOCSequence = sequenceController.GetSequence(SequenceTypes.StartGlobalOnlineCalibration) as ICSCSequenceEventsStartGlobalOnlineCalibration;
				if (startGOCSequence != null)
				{
					startGOCSequence.PrepareGlobalOnlineCalibrationStart += SequenceStartGlobalOnlineCalibration_PrepareGlobalOnlineCalibrationStart;
					startGOCSequence.StartOnlineCalibrationOnPlatforms += SequenceStartGlobalOnlineCalibration_StartOnlineCalibrationOnPlatforms;
					// Rollback events let the controller undo a step after a later step fails, so
					// each _rollback handler must reverse what its forward step did.
					startGOCSequence.StartOnlineCalibrationOnPlatforms_rollback += SequenceStartGlobalOnlineCalibration_StartOnlineCalibrationOnPlatforms_rollback;
					startGOCSequence.FinalizeGlobalOnlineCalibrationStart += SequenceStartGlobalOnlineCalibration_FinalizeGlobalOnlineCalibrationStart;
					startGOCSequence.AnnounceGlobalOnlineCalibrationStarting += SequenceStartGlobalOnlineCalibration_AnnounceGlobalOnlineCalibrationStarting;
				}
				// Stopping global online calibration only stops the platforms and finalizes; there
				// is no prepare or announce step as in the start sequence.
				var stopGOCSequence = sequenceController.GetSequence(SequenceTypes.StopGlobalOnlineCalibration) as ICSCSequenceEventsStopGlobalOnlineCalibration;
				if (stopGOCSequence != null)
				{
					stopGOCSequence.StopOnlineCalibrationOnPlatforms += SequenceStopGlobalOnlineCalibration_StopOnlineCalibrationOnPlatforms;
					stopGOCSequence.FinalizeGlobalOnlineCalibrationStop += SequenceStopGlobalOnlineCalibration_FinalizeGlobalOnlineCalibrationStop;
				}
				// Local online calibration has the most hooks: connection, activation, memory
				// synchronization, clock synchronization, online-state check and success display,
				// plus rollbacks for prepare, activate and memory synchronization.
				var startLOCSequence = sequenceController.GetSequence(SequenceTypes.StartLocalOnlineCalibration) as ICSCSequenceEventsStartLocalOnlineCalibration;
				if (startLOCSequence != null)
				{
					startLOCSequence.PrepareLocalOnlineCalibrationStart_rollback += SequenceStartLocalOnlineCalibration_PrepareLocalOnlineCalibrationStart_rollback;
					startLOCSequence.EnsurePlatformConnection += SequenceStartLocalOnlineCalibration_EnsurePlatformConnection;
					startLOCSequence.ActivateCalibration += SequenceStartLocalOnlineCalibration_ActivateCalibration;
					startLOCSequence.ActivateCalibration_rollback += SequenceStartLocalOnlineCalibration_ActivateCalibration_Rollback;
					startLOCSequence.PerformMemorySynchronization += SequenceStartLocalOnlineCalibration_PerformMemorySynchronization;
					startLOCSequence.DisplayOnlineCalibrationStartSuccess += SequenceStartLocalOnlineCalibration_DisplayOnlineCalibrationStartSuccess;
					startLOCSequence.CheckOnlineState += SequenceStartLocalOnlineCalibration_CheckOnlineState;
					startLOCSequence.PerformMemorySynchronization_rollback += SequenceStartLocalOnlineCalibration_PerformMemorySynchronization_rollback;
					startLOCSequence.SynchronizeClocks += SequenceStartLocalOnlineCalibration_SynchronizeClocks;
					startLOCSequence.FinalizeLocalOnlineCalibrationStart += SequenceStartLocalOnlineCalibration_FinalizeLocalOnlineCalibrationStart;
				}
				// The local stop sequence mirrors the start sequence in three steps: prepare,
				// deactivate, finalize.
				var stopLOCSequence = sequenceController.GetSequence(SequenceTypes.StopLocalOnlineCalibration) as ICSCSequenceEventsStopLocalOnlineCalibration;
				if (stopLOCSequence != null)
				{
					stopLOCSequence.PrepareLocalOnlineCalibrationStop += SequenceStopLocalOnlineCalibration_PrepareLocalOnlineCalibrationStop;
					stopLOCSequence.DeactivateCalibration += SequenceStopLocalOnlineCalibration_DeactivateCalibration;
					stopLOCSequence.FinalizeLocalOnlineCalibrationStop += SequenceStopLocalOnlineCalibration_FinalizeLocalOnlineCalibrationStop;
				}
				var startGSequence = sequenceController.GetSequence(SequenceTypes.StartGlobalMeasurement) as ICSCSequenceEventsStartGlobalMeasurement;
				if (startGSequence != null)
				{
					startGSequence.PrepareGlobalMeasurementStart += SequenceStartGlobalMeasurement_PrepareGlobalMeasurementStart;
					startGSequence.StartMeasurementOnPlatforms += SequenceStartGlobalMeasurement_StartMeasurementOnPlatforms;
					startGSequence.StartDataCollectionTimer += SequenceStartGlobalMeasurement_StartDataCollectionTimer;
					// The rollback for starting the data collection timer reuses the stop-timer
					// handler from the stop global measurement sequence, so one method both undoes
					// a failed start and serves the normal stop step below.
					startGSequence.StartDataCollectionTimer_rollback += SequenceStopGlobalMeasurement_StopDataCollectionTimer;
					startGSequence.AnnounceGlobalMeasurementStarting += SequenceStartGlobalMeasurement_AnnounceGlobalMeasurementStarting;
				}
				var stopGSequence = sequenceController.GetSequence(SequenceTypes.StopGlobalMeasurement) as ICSCSequenceEventsStopGlobalMeasurement;
				if (stopGSequence != null)
				{
					stopGSequence.StopMeasurementOnPlatforms += SequenceStopGlobalMeasurement_StopMeasurementOnPlatforms;
					// This is the same handler as the start sequence's timer rollback, so any
					// change to it affects both paths.
					stopGSequence.StopDataCollectionTimer += SequenceStopGlobalMeasurement_StopDataCollectionTimer;
				}
				// Local measurement start begins with a license check and includes rollbacks for
				// both prepare and start measurement.
				var startLMSequence = sequenceController.GetSequence(SequenceTypes.StartLocalMeasurement) as ICSCSequenceEventsStartLocalMeasurement;
				if (startLMSequence != null)
				{
					startLMSequence.CheckLicensesForLocalMeasurement += SequenceStartLocalMeasurement_CheckLicensesForLocalMeasurement;
					startLMSequence.PrepareLocalMeasurementStart += SequenceStartLocalMeasurement_PrepareLocalMeasurementStart;
					startLMSequence.FinalizePreSynchronization += SequenceStartLocalMeasurement_FinalizePreSynchronization;
					startLMSequence.StartMeasurement += SequenceStartLocalMeasurement_StartMeasurement;
					startLMSequence.StartMeasurement_rollback += SequenceStartLocalMeasurement_StartMeasurement_rollback;
					startLMSequence.FinalizeLocalMeasurementStart += SequenceStartLocalMeasurement_FinalizeLocalMeasurementStart;
					startLMSequence.PrepareLocalMeasurementStart_rollback += SequenceStartLocalMeasurement_PrepareLocalMeasurementStart_rollback;
				}
				// The local measurement stop ends with a cleanup step after the measurement has
				// stopped.
				var stopLMSequence = sequenceController.GetSequence(SequenceTypes.StopLocalMeasurement) as ICSCSequenceEventsStopLocalMeasurement;
				if (stopLMSequence != null)
				{
					stopLMSequence.PrepareLocalMeasurementStop += SequenceStopLocalMeasurement_PrepareLocalMeasurementStop;
					stopLMSequence.StopMeasurement += SequenceStopLocalMeasurement_StopMeasurement;
					stopLMSequence.CleanupMeasurement += SequenceStopLocalMeasurement_CleanupMeasurement;
				}
				// Delayed adjustment has a single start hook, while its stop sequence also gets a
				// finalize hook.
				var startDASequence = sequenceController.GetSequence(SequenceTypes.StartDelayedAdjustment) as ICSCSequenceEventsStartDelayedAdjustment;
				if (startDASequence != null)
				{
					startDASequence.StartDelayedAdjustment += SequenceStartDelayedAdjustment_StartDelayedAdjustment;
				}
				var stopDASequence = sequenceController.GetSequence(SequenceTypes.StopDelayedAdjustment) as ICSCSequenceEventsStopDelayedAdjustment;
				if (stopDASequence != null)
				{
					stopDASequence.StopDelayedAdjustment += SequenceStopDelayedAdjustment_StopDelayedAdjustment;
					stopDASequence.FinalizeDelayedAdjustment += SequenceStopDelayedAdjustment_FinalizeDelayedAdjustment;
				}
				// Experiment loading gets a pre-step, the load itself and a notify-platforms step;
				// its post-step is wired to SetAssignInfo further down.
				var loadExperiment = sequenceController.GetSequence(SequenceTypes.LoadExperiment) as ICSCSequenceEventsLoadExperiment;
				if (loadExperiment != null)
				{
					loadExperiment.PreLoadExperiment += SequenceLoadExperiment_PreLoadExperiment;
					loadExperiment.LoadExperiment += SequenceLoadExperiment_LoadExperiment;
					loadExperiment.LoadExperimentNotifyPlatforms += SequenceLoadExperiment_NotifyPlatforms;
				}
				// PostCloseExperiment gets this handler here and SetAssignInfo below, so both
				// subscribe to the same event.
				var closeExperiment = sequenceController.GetSequence(SequenceTypes.CloseExperiment) as ICSCSequenceEventsCloseExperiment;
				if (closeExperiment != null)
				{
					closeExperiment.PreCloseExperiment += SequenceCloseExperiment_PreCloseExperiment;
					closeExperiment.CloseExperiment += SequenceCloseExperiment_CloseExperiment;
					closeExperiment.PostCloseExperiment += SequenceCloseExperiment_PostCloseExperiment;
				}
				// Project load and close each get pre, main and post handlers, with nothing added
				// for them outside this block.
				var loadProject = sequenceController.GetSequence(SequenceTypes.LoadProject) as ICSCSequenceEventsLoadProject;
				if (loadProject != null)
				{
					loadProject.PreLoadProject += SequenceLoadProject_PreLoadProject;
					loadProject.LoadProject += SequenceLoadProject_LoadProject;
					loadProject.PostLoadProject += SequenceLoadProject_PostLoadProject;
				}
				var closeProject = sequenceController.GetSequence(SequenceTypes.CloseProject) as ICSCSequenceEventsCloseProject;
				if (closeProject != null)
				{
					closeProject.PreCloseProject += SequenceCloseProject_PreCloseProject;
					closeProject.CloseProject += SequenceCloseProject_CloseProject;
					closeProject.PostCloseProject += SequenceCloseProject_PostCloseProject;
				}
				// The internal delayed adjustment pair is wired the same way as the delayed
				// adjustment pair above: a start hook, then stop and finalize hooks.
				var startIDA = sequenceController.GetSequence(SequenceTypes.StartInternalDelayedAdjustment) as ICSCSequenceEventsStartInternalDelayedAdjustment;
				if (startIDA != null)
				{
					startIDA.StartInternalDelayedAdjustment += SequenceStartInternalDelayedAdjustment_StartInternalDelayedAdjustment;
				}
				var stopIDA = sequenceController.GetSequence(SequenceTypes.StopInternalDelayedAdjustment) as ICSCSequenceEventsStopInternalDelayedAdjustment;
				if (stopIDA != null)
				{
					stopIDA.StopInternalDelayedAdjustment += SequenceStopInternalDelayedAdjustment_StopInternalDelayedAdjustment;
					stopIDA.FinalizeInternalDelayedAdjustment += SequenceStopInternalDelayedAdjustment_FinalizeInternalDelayedAdjustment;
				}
			}

			// These subscriptions sit outside the null check and go through
			// CSCUtility.ApplyActionOnSequence rather than the controller looked up above, so they
			// do not depend on that lookup succeeding.
			CSCUtility.ApplyActionOnSequence<ICSCSequenceEventsLoadExperiment>(SequenceTypes.LoadExperiment,
				sequence =>
				{
					// SetAssignInfo is the one handler shared by the load, close and import
					// experiment post-steps.
					sequence.PostLoadExperiment += SetAssignInfo;
				});
			CSCUtility.ApplyActionOnSequence<ICSCSequenceEventsCloseExperiment>(SequenceTypes.CloseExperiment,
				sequence =>
				{
					sequence.PostCloseExperiment += SetAssignInfo;
				});
			// ImportExperiment is wired only here; the block above registers nothing for it.
			CSCUtility.ApplyActionOnSequence<ICSCSequenceEventsImportExperiment>(SequenceTypes.ImportExperiment,
				 sequence =>
				 {
					 sequence.PostImportExperiment += SetAssignInfo;
				 });
		}
	}
}
