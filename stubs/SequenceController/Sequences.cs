// Stand-in for the host's sequence controller: the step events of each sequence of the host
// and the sequence classes that raise them.
using torneTec.ControlDeskSequenceController.Enums;

namespace torneTec.ControlDeskSequenceController.Interfaces
{
    /// <summary>The steps of the sequence that imports an experiment.</summary>
    public interface ICSCSequenceEventsImportExperiment
    {
        /// <summary>After the experiment is imported.</summary>
        event CSCSequenceStepHandler PostImportExperiment;
    }

    /// <summary>The steps of the sequence that removes an experiment.</summary>
    public interface ICSCSequenceEventsRemoveExperiment
    {
        /// <summary>Prepares the removal of the experiment.</summary>
        event CSCSequenceStepHandler RemoveExperimentPreparation;
    }

    /// <summary>The steps of the sequence that loads a project.</summary>
    public interface ICSCSequenceEventsLoadProject
    {
        /// <summary>Before the project is loaded.</summary>
        event CSCSequenceStepHandler PreLoadProject;

        /// <summary>The project is loaded.</summary>
        event CSCSequenceStepHandler LoadProject;

        /// <summary>After the project is loaded.</summary>
        event CSCSequenceStepHandler PostLoadProject;
    }

    /// <summary>The steps of the sequence that closes a project.</summary>
    public interface ICSCSequenceEventsCloseProject
    {
        /// <summary>Before the project is closed.</summary>
        event CSCSequenceStepHandler PreCloseProject;

        /// <summary>The project is closed.</summary>
        event CSCSequenceStepHandler CloseProject;

        /// <summary>After the project is closed.</summary>
        event CSCSequenceStepHandler PostCloseProject;
    }

    /// <summary>The steps of the sequence that starts online calibration on all platforms.</summary>
    public interface ICSCSequenceEventsStartGlobalOnlineCalibration
    {
        /// <summary>Announces that online calibration starts.</summary>
        event CSCSequenceStepHandler AnnounceGlobalOnlineCalibrationStarting;

        /// <summary>Prepares the start.</summary>
        event CSCSequenceStepHandler PrepareGlobalOnlineCalibrationStart;

        /// <summary>Starts online calibration on the platforms.</summary>
        event CSCSequenceStepHandler StartOnlineCalibrationOnPlatforms;

        /// <summary>Undoes the start on the platforms.</summary>
        event CSCSequenceStepHandler StartOnlineCalibrationOnPlatforms_rollback;

        /// <summary>Finishes the start.</summary>
        event CSCSequenceStepHandler FinalizeGlobalOnlineCalibrationStart;
    }

    /// <summary>The steps of the sequence that stops online calibration on all platforms.</summary>
    public interface ICSCSequenceEventsStopGlobalOnlineCalibration
    {
        /// <summary>Stops online calibration on the platforms.</summary>
        event CSCSequenceStepHandler StopOnlineCalibrationOnPlatforms;

        /// <summary>Finishes the stop.</summary>
        event CSCSequenceStepHandler FinalizeGlobalOnlineCalibrationStop;
    }

    /// <summary>The steps of the sequence that starts online calibration on some platforms.</summary>
    public interface ICSCSequenceEventsStartLocalOnlineCalibration
    {
        /// <summary>Undoes the preparation of the start.</summary>
        event CSCSequenceStepHandler PrepareLocalOnlineCalibrationStart_rollback;

        /// <summary>Connects the platforms.</summary>
        event CSCSequenceStepHandler EnsurePlatformConnection;

        /// <summary>Checks that a platform can go online.</summary>
        event CSCSequenceStepHandler CheckOnlineState;

        /// <summary>Activates calibration on the platforms.</summary>
        event CSCSequenceStepHandler ActivateCalibration;

        /// <summary>Deactivates calibration again.</summary>
        event CSCSequenceStepHandler ActivateCalibration_rollback;

        /// <summary>Synchronizes the memories of the platforms.</summary>
        event CSCSequenceStepHandler PerformMemorySynchronization;

        /// <summary>Undoes the memory synchronization.</summary>
        event CSCSequenceStepHandler PerformMemorySynchronization_rollback;

        /// <summary>Synchronizes the clocks of the platforms.</summary>
        event CSCSequenceStepHandler SynchronizeClocks;

        /// <summary>Shows the outcome of the start.</summary>
        event CSCSequenceStepHandler DisplayOnlineCalibrationStartSuccess;

        /// <summary>Finishes the start.</summary>
        event CSCSequenceStepHandler FinalizeLocalOnlineCalibrationStart;
    }

    /// <summary>The steps of the sequence that stops online calibration on some platforms.</summary>
    public interface ICSCSequenceEventsStopLocalOnlineCalibration
    {
        /// <summary>Prepares the stop.</summary>
        event CSCSequenceStepHandler PrepareLocalOnlineCalibrationStop;

        /// <summary>Deactivates calibration on the platforms.</summary>
        event CSCSequenceStepHandler DeactivateCalibration;

        /// <summary>Finishes the stop.</summary>
        event CSCSequenceStepHandler FinalizeLocalOnlineCalibrationStop;
    }

    /// <summary>The steps of the sequence that starts the measurement on all platforms.</summary>
    public interface ICSCSequenceEventsStartGlobalMeasurement
    {
        /// <summary>Announces that the measurement starts.</summary>
        event CSCSequenceStepHandler AnnounceGlobalMeasurementStarting;

        /// <summary>Prepares the start.</summary>
        event CSCSequenceStepHandler PrepareGlobalMeasurementStart;

        /// <summary>Starts the measurement on the platforms.</summary>
        event CSCSequenceStepHandler StartMeasurementOnPlatforms;

        /// <summary>Starts the data collection timer.</summary>
        event CSCSequenceStepHandler StartDataCollectionTimer;

        /// <summary>Stops the data collection timer again.</summary>
        event CSCSequenceStepHandler StartDataCollectionTimer_rollback;
    }

    /// <summary>The steps of the sequence that stops the measurement on all platforms.</summary>
    public interface ICSCSequenceEventsStopGlobalMeasurement
    {
        /// <summary>Stops the measurement on the platforms.</summary>
        event CSCSequenceStepHandler StopMeasurementOnPlatforms;

        /// <summary>Stops the data collection timer.</summary>
        event CSCSequenceStepHandler StopDataCollectionTimer;
    }

    /// <summary>The steps of the sequence that starts the measurement on some platforms.</summary>
    public interface ICSCSequenceEventsStartLocalMeasurement
    {
        /// <summary>Keeps the platforms with a licence.</summary>
        event CSCSequenceStepHandler CheckLicensesForLocalMeasurement;

        /// <summary>Prepares the start.</summary>
        event CSCSequenceStepHandler PrepareLocalMeasurementStart;

        /// <summary>Undoes the preparation.</summary>
        event CSCSequenceStepHandler PrepareLocalMeasurementStart_rollback;

        /// <summary>Finishes the presynchronization.</summary>
        event CSCSequenceStepHandler FinalizePreSynchronization;

        /// <summary>Starts the measurement on the platforms.</summary>
        event CSCSequenceStepHandler StartMeasurement;

        /// <summary>Stops the measurement again.</summary>
        event CSCSequenceStepHandler StartMeasurement_rollback;

        /// <summary>Finishes the start.</summary>
        event CSCSequenceStepHandler FinalizeLocalMeasurementStart;
    }

    /// <summary>The steps of the sequence that stops the measurement on some platforms.</summary>
    public interface ICSCSequenceEventsStopLocalMeasurement
    {
        /// <summary>Prepares the stop.</summary>
        event CSCSequenceStepHandler PrepareLocalMeasurementStop;

        /// <summary>Stops the measurement on the platforms.</summary>
        event CSCSequenceStepHandler StopMeasurement;

        /// <summary>Cleans up after the measurement.</summary>
        event CSCSequenceStepHandler CleanupMeasurement;
    }

    /// <summary>The steps of the sequence that starts delayed adjustment.</summary>
    public interface ICSCSequenceEventsStartDelayedAdjustment
    {
        /// <summary>Starts delayed adjustment on the platforms.</summary>
        event CSCSequenceStepHandler StartDelayedAdjustment;
    }

    /// <summary>The steps of the sequence that stops delayed adjustment.</summary>
    public interface ICSCSequenceEventsStopDelayedAdjustment
    {
        /// <summary>Stops delayed adjustment on the platforms.</summary>
        event CSCSequenceStepHandler StopDelayedAdjustment;

        /// <summary>Finishes the stop.</summary>
        event CSCSequenceStepHandler FinalizeDelayedAdjustment;
    }

    /// <summary>The steps of the sequence that starts the internal delayed adjustment.</summary>
    public interface ICSCSequenceEventsStartInternalDelayedAdjustment
    {
        /// <summary>Starts the internal delayed adjustment on the platforms.</summary>
        event CSCSequenceStepHandler StartInternalDelayedAdjustment;
    }

    /// <summary>The steps of the sequence that stops the internal delayed adjustment.</summary>
    public interface ICSCSequenceEventsStopInternalDelayedAdjustment
    {
        /// <summary>Stops the internal delayed adjustment on the platforms.</summary>
        event CSCSequenceStepHandler StopInternalDelayedAdjustment;

        /// <summary>Finishes the stop.</summary>
        event CSCSequenceStepHandler FinalizeInternalDelayedAdjustment;
    }

    /// <summary>The steps of the sequence that publishes a variable description.</summary>
    public interface ICSCSequenceEventsPublishVariableDescription
    {
        /// <summary>The platform takes the new variable description.</summary>
        event CSCSequenceStepHandler ProcessPlatformInformation;

        /// <summary>The raster service of the description is created.</summary>
        event CSCSequenceStepHandler CreateRasterService;
    }

    /// <summary>The steps of the sequence that withdraws a variable description.</summary>
    public interface ICSCSequenceEventsWithdrawVariableDescription
    {
        /// <summary>The platform lets go of the variable description.</summary>
        event CSCSequenceStepHandler DisengageFromVariableDescription;
    }

    /// <summary>The steps of the sequence that changes the transport layer.</summary>
    public interface ICSCSequenceEventsChangeTransportLayer
    {
        /// <summary>The platform switches its transport layer.</summary>
        event CSCSequenceStepHandler SwitchTransportLayer;
    }

    /// <summary>The steps of the sequence that reloads a variable description.</summary>
    public interface ICSCSequenceEventsReloadVariableDescription
    {
        /// <summary>Prepares the reload.</summary>
        event CSCSequenceStepHandler PrepareReloadVariableDescription;

        /// <summary>After the variable description is reloaded.</summary>
        event CSCSequenceStepHandler VariableDescriptionReloaded;
    }

    /// <summary>The steps of the sequence that activates a variable description.</summary>
    public interface ICSCSequenceEventsActivateVariableDescription
    {
        /// <summary>Prepares the activation.</summary>
        event CSCSequenceStepHandler PrepareActivateVariableDescription;

        /// <summary>After the variable description is activated.</summary>
        event CSCSequenceStepHandler VariableDescriptionActivateded;
    }

    /// <summary>The steps of the sequence that adds a variable description.</summary>
    public interface ICSCSequenceEventsAddVariableDescription
    {
        /// <summary>Prepares the addition.</summary>
        event CSCSequenceStepHandler PrepareAddVariableDescription;

        /// <summary>After the variable description is added.</summary>
        event CSCSequenceStepHandler VariableDescriptionAdded;
    }

    /// <summary>The steps of the sequence that deletes a variable description.</summary>
    public interface ICSCSequenceEventsDeleteVariableDescription
    {
        /// <summary>The variable description is deleted.</summary>
        event CSCSequenceStepHandler DeleteVariableDescription;
    }

    /// <summary>The sequences with their step events.</summary>
    public partial class Sequence
    {
        private static Sequence CreateTyped(SequenceTypes type)
        {
            switch (type)
            {
                case SequenceTypes.LoadExperiment:
                    return new LoadExperimentSequence();
                case SequenceTypes.CloseExperiment:
                    return new CloseExperimentSequence();
                case SequenceTypes.ImportExperiment:
                    return new ImportExperimentSequence();
                case SequenceTypes.RemoveExperiment:
                    return new RemoveExperimentSequence();
                case SequenceTypes.LoadProject:
                    return new LoadProjectSequence();
                case SequenceTypes.CloseProject:
                    return new CloseProjectSequence();
                case SequenceTypes.StartGlobalOnlineCalibration:
                    return new StartGlobalOnlineCalibrationSequence();
                case SequenceTypes.StopGlobalOnlineCalibration:
                    return new StopGlobalOnlineCalibrationSequence();
                case SequenceTypes.StartLocalOnlineCalibration:
                    return new StartLocalOnlineCalibrationSequence();
                case SequenceTypes.StopLocalOnlineCalibration:
                    return new StopLocalOnlineCalibrationSequence();
                case SequenceTypes.StartGlobalMeasurement:
                    return new StartGlobalMeasurementSequence();
                case SequenceTypes.StopGlobalMeasurement:
                    return new StopGlobalMeasurementSequence();
                case SequenceTypes.StartLocalMeasurement:
                    return new StartLocalMeasurementSequence();
                case SequenceTypes.StopLocalMeasurement:
                    return new StopLocalMeasurementSequence();
                case SequenceTypes.StartDelayedAdjustment:
                    return new StartDelayedAdjustmentSequence();
                case SequenceTypes.StopDelayedAdjustment:
                    return new StopDelayedAdjustmentSequence();
                case SequenceTypes.StartInternalDelayedAdjustment:
                    return new StartInternalDelayedAdjustmentSequence();
                case SequenceTypes.StopInternalDelayedAdjustment:
                    return new StopInternalDelayedAdjustmentSequence();
                case SequenceTypes.PublishVariableDescription:
                    return new PublishVariableDescriptionSequence();
                case SequenceTypes.WithdrawVariableDescription:
                    return new WithdrawVariableDescriptionSequence();
                case SequenceTypes.ChangeTransportLayer:
                    return new ChangeTransportLayerSequence();
                case SequenceTypes.ReloadVariableDescription:
                    return new ReloadVariableDescriptionSequence();
                case SequenceTypes.ActivateVariableDescription:
                    return new ActivateVariableDescriptionSequence();
                case SequenceTypes.AddVariableDescription:
                    return new AddVariableDescriptionSequence();
                case SequenceTypes.DeleteVariableDescription:
                    return new DeleteVariableDescriptionSequence();
                default:
                    return null;
            }
        }

        private sealed class LoadExperimentSequence() : Sequence(SequenceTypes.LoadExperiment), ICSCSequenceEventsLoadExperiment
        {
            protected override CSCContext NewContext() => new CSCContextLoadExperiment();

            event CSCSequenceStepHandler ICSCSequenceEventsLoadExperiment.PreLoadExperiment { add => Add("PreLoadExperiment", value); remove => Remove("PreLoadExperiment", value); }
            event CSCSequenceStepHandler ICSCSequenceEventsLoadExperiment.LoadExperiment { add => Add("LoadExperiment", value); remove => Remove("LoadExperiment", value); }
            event CSCSequenceStepHandler ICSCSequenceEventsLoadExperiment.LoadExperimentInitializePlatforms { add => Add("LoadExperimentInitializePlatforms", value); remove => Remove("LoadExperimentInitializePlatforms", value); }
            event CSCSequenceStepHandler ICSCSequenceEventsLoadExperiment.LoadExperimentDetectAndConnectPlatforms { add => Add("LoadExperimentDetectAndConnectPlatforms", value); remove => Remove("LoadExperimentDetectAndConnectPlatforms", value); }
            event CSCSequenceStepHandler ICSCSequenceEventsLoadExperiment.LoadExperimentNotifyPlatforms { add => Add("LoadExperimentNotifyPlatforms", value); remove => Remove("LoadExperimentNotifyPlatforms", value); }
            event CSCSequenceStepHandler ICSCSequenceEventsLoadExperiment.PostLoadExperiment { add => Add("PostLoadExperiment", value); remove => Remove("PostLoadExperiment", value); }
        }

        private sealed class CloseExperimentSequence() : Sequence(SequenceTypes.CloseExperiment), ICSCSequenceEventsCloseExperiment
        {
            event CSCSequenceStepHandler ICSCSequenceEventsCloseExperiment.PreCloseExperimentPreparation { add => Add("PreCloseExperimentPreparation", value); remove => Remove("PreCloseExperimentPreparation", value); }
            event CSCSequenceStepHandler ICSCSequenceEventsCloseExperiment.PreCloseExperiment { add => Add("PreCloseExperiment", value); remove => Remove("PreCloseExperiment", value); }
            event CSCSequenceStepHandler ICSCSequenceEventsCloseExperiment.CloseExperimentNotifyPlatforms { add => Add("CloseExperimentNotifyPlatforms", value); remove => Remove("CloseExperimentNotifyPlatforms", value); }
            event CSCSequenceStepHandler ICSCSequenceEventsCloseExperiment.CloseExperiment { add => Add("CloseExperiment", value); remove => Remove("CloseExperiment", value); }
            event CSCSequenceStepHandler ICSCSequenceEventsCloseExperiment.RemovePlatforms { add => Add("RemovePlatforms", value); remove => Remove("RemovePlatforms", value); }
            event CSCSequenceStepHandler ICSCSequenceEventsCloseExperiment.PostCloseExperiment { add => Add("PostCloseExperiment", value); remove => Remove("PostCloseExperiment", value); }
        }

        private sealed class ImportExperimentSequence() : Sequence(SequenceTypes.ImportExperiment), ICSCSequenceEventsImportExperiment
        {
            protected override CSCContext NewContext() => new CSCContextImportExperiment();

            event CSCSequenceStepHandler ICSCSequenceEventsImportExperiment.PostImportExperiment { add => Add("PostImportExperiment", value); remove => Remove("PostImportExperiment", value); }
        }

        private sealed class RemoveExperimentSequence() : Sequence(SequenceTypes.RemoveExperiment), ICSCSequenceEventsRemoveExperiment
        {
            protected override CSCContext NewContext() => new CSCContextRemoveExperiment();

            event CSCSequenceStepHandler ICSCSequenceEventsRemoveExperiment.RemoveExperimentPreparation { add => Add("RemoveExperimentPreparation", value); remove => Remove("RemoveExperimentPreparation", value); }
        }

        private sealed class LoadProjectSequence() : Sequence(SequenceTypes.LoadProject), ICSCSequenceEventsLoadProject
        {
            event CSCSequenceStepHandler ICSCSequenceEventsLoadProject.PreLoadProject { add => Add("PreLoadProject", value); remove => Remove("PreLoadProject", value); }
            event CSCSequenceStepHandler ICSCSequenceEventsLoadProject.LoadProject { add => Add("LoadProject", value); remove => Remove("LoadProject", value); }
            event CSCSequenceStepHandler ICSCSequenceEventsLoadProject.PostLoadProject { add => Add("PostLoadProject", value); remove => Remove("PostLoadProject", value); }
        }

        private sealed class CloseProjectSequence() : Sequence(SequenceTypes.CloseProject), ICSCSequenceEventsCloseProject
        {
            event CSCSequenceStepHandler ICSCSequenceEventsCloseProject.PreCloseProject { add => Add("PreCloseProject", value); remove => Remove("PreCloseProject", value); }
            event CSCSequenceStepHandler ICSCSequenceEventsCloseProject.CloseProject { add => Add("CloseProject", value); remove => Remove("CloseProject", value); }
            event CSCSequenceStepHandler ICSCSequenceEventsCloseProject.PostCloseProject { add => Add("PostCloseProject", value); remove => Remove("PostCloseProject", value); }
        }

        private sealed class StartGlobalOnlineCalibrationSequence() : Sequence(SequenceTypes.StartGlobalOnlineCalibration), ICSCSequenceEventsStartGlobalOnlineCalibration
        {
            event CSCSequenceStepHandler ICSCSequenceEventsStartGlobalOnlineCalibration.AnnounceGlobalOnlineCalibrationStarting { add => Add("AnnounceGlobalOnlineCalibrationStarting", value); remove => Remove("AnnounceGlobalOnlineCalibrationStarting", value); }
            event CSCSequenceStepHandler ICSCSequenceEventsStartGlobalOnlineCalibration.PrepareGlobalOnlineCalibrationStart { add => Add("PrepareGlobalOnlineCalibrationStart", value); remove => Remove("PrepareGlobalOnlineCalibrationStart", value); }
            event CSCSequenceStepHandler ICSCSequenceEventsStartGlobalOnlineCalibration.StartOnlineCalibrationOnPlatforms { add => Add("StartOnlineCalibrationOnPlatforms", value); remove => Remove("StartOnlineCalibrationOnPlatforms", value); }
            event CSCSequenceStepHandler ICSCSequenceEventsStartGlobalOnlineCalibration.StartOnlineCalibrationOnPlatforms_rollback { add => Add("StartOnlineCalibrationOnPlatforms_rollback", value); remove => Remove("StartOnlineCalibrationOnPlatforms_rollback", value); }
            event CSCSequenceStepHandler ICSCSequenceEventsStartGlobalOnlineCalibration.FinalizeGlobalOnlineCalibrationStart { add => Add("FinalizeGlobalOnlineCalibrationStart", value); remove => Remove("FinalizeGlobalOnlineCalibrationStart", value); }
        }

        private sealed class StopGlobalOnlineCalibrationSequence() : Sequence(SequenceTypes.StopGlobalOnlineCalibration), ICSCSequenceEventsStopGlobalOnlineCalibration
        {
            event CSCSequenceStepHandler ICSCSequenceEventsStopGlobalOnlineCalibration.StopOnlineCalibrationOnPlatforms { add => Add("StopOnlineCalibrationOnPlatforms", value); remove => Remove("StopOnlineCalibrationOnPlatforms", value); }
            event CSCSequenceStepHandler ICSCSequenceEventsStopGlobalOnlineCalibration.FinalizeGlobalOnlineCalibrationStop { add => Add("FinalizeGlobalOnlineCalibrationStop", value); remove => Remove("FinalizeGlobalOnlineCalibrationStop", value); }
        }

        private sealed class StartLocalOnlineCalibrationSequence() : Sequence(SequenceTypes.StartLocalOnlineCalibration), ICSCSequenceEventsStartLocalOnlineCalibration
        {
            protected override CSCContext NewContext() => new CSCContextStartLocalOnlineCalibration();

            event CSCSequenceStepHandler ICSCSequenceEventsStartLocalOnlineCalibration.PrepareLocalOnlineCalibrationStart_rollback { add => Add("PrepareLocalOnlineCalibrationStart_rollback", value); remove => Remove("PrepareLocalOnlineCalibrationStart_rollback", value); }
            event CSCSequenceStepHandler ICSCSequenceEventsStartLocalOnlineCalibration.EnsurePlatformConnection { add => Add("EnsurePlatformConnection", value); remove => Remove("EnsurePlatformConnection", value); }
            event CSCSequenceStepHandler ICSCSequenceEventsStartLocalOnlineCalibration.CheckOnlineState { add => Add("CheckOnlineState", value); remove => Remove("CheckOnlineState", value); }
            event CSCSequenceStepHandler ICSCSequenceEventsStartLocalOnlineCalibration.ActivateCalibration { add => Add("ActivateCalibration", value); remove => Remove("ActivateCalibration", value); }
            event CSCSequenceStepHandler ICSCSequenceEventsStartLocalOnlineCalibration.ActivateCalibration_rollback { add => Add("ActivateCalibration_rollback", value); remove => Remove("ActivateCalibration_rollback", value); }
            event CSCSequenceStepHandler ICSCSequenceEventsStartLocalOnlineCalibration.PerformMemorySynchronization { add => Add("PerformMemorySynchronization", value); remove => Remove("PerformMemorySynchronization", value); }
            event CSCSequenceStepHandler ICSCSequenceEventsStartLocalOnlineCalibration.PerformMemorySynchronization_rollback { add => Add("PerformMemorySynchronization_rollback", value); remove => Remove("PerformMemorySynchronization_rollback", value); }
            event CSCSequenceStepHandler ICSCSequenceEventsStartLocalOnlineCalibration.SynchronizeClocks { add => Add("SynchronizeClocks", value); remove => Remove("SynchronizeClocks", value); }
            event CSCSequenceStepHandler ICSCSequenceEventsStartLocalOnlineCalibration.DisplayOnlineCalibrationStartSuccess { add => Add("DisplayOnlineCalibrationStartSuccess", value); remove => Remove("DisplayOnlineCalibrationStartSuccess", value); }
            event CSCSequenceStepHandler ICSCSequenceEventsStartLocalOnlineCalibration.FinalizeLocalOnlineCalibrationStart { add => Add("FinalizeLocalOnlineCalibrationStart", value); remove => Remove("FinalizeLocalOnlineCalibrationStart", value); }
        }

        private sealed class StopLocalOnlineCalibrationSequence() : Sequence(SequenceTypes.StopLocalOnlineCalibration), ICSCSequenceEventsStopLocalOnlineCalibration
        {
            protected override CSCContext NewContext() => new CSCContextStopLocalOnlineCalibration();

            event CSCSequenceStepHandler ICSCSequenceEventsStopLocalOnlineCalibration.PrepareLocalOnlineCalibrationStop { add => Add("PrepareLocalOnlineCalibrationStop", value); remove => Remove("PrepareLocalOnlineCalibrationStop", value); }
            event CSCSequenceStepHandler ICSCSequenceEventsStopLocalOnlineCalibration.DeactivateCalibration { add => Add("DeactivateCalibration", value); remove => Remove("DeactivateCalibration", value); }
            event CSCSequenceStepHandler ICSCSequenceEventsStopLocalOnlineCalibration.FinalizeLocalOnlineCalibrationStop { add => Add("FinalizeLocalOnlineCalibrationStop", value); remove => Remove("FinalizeLocalOnlineCalibrationStop", value); }
        }

        private sealed class StartGlobalMeasurementSequence() : Sequence(SequenceTypes.StartGlobalMeasurement), ICSCSequenceEventsStartGlobalMeasurement
        {
            event CSCSequenceStepHandler ICSCSequenceEventsStartGlobalMeasurement.AnnounceGlobalMeasurementStarting { add => Add("AnnounceGlobalMeasurementStarting", value); remove => Remove("AnnounceGlobalMeasurementStarting", value); }
            event CSCSequenceStepHandler ICSCSequenceEventsStartGlobalMeasurement.PrepareGlobalMeasurementStart { add => Add("PrepareGlobalMeasurementStart", value); remove => Remove("PrepareGlobalMeasurementStart", value); }
            event CSCSequenceStepHandler ICSCSequenceEventsStartGlobalMeasurement.StartMeasurementOnPlatforms { add => Add("StartMeasurementOnPlatforms", value); remove => Remove("StartMeasurementOnPlatforms", value); }
            event CSCSequenceStepHandler ICSCSequenceEventsStartGlobalMeasurement.StartDataCollectionTimer { add => Add("StartDataCollectionTimer", value); remove => Remove("StartDataCollectionTimer", value); }
            event CSCSequenceStepHandler ICSCSequenceEventsStartGlobalMeasurement.StartDataCollectionTimer_rollback { add => Add("StartDataCollectionTimer_rollback", value); remove => Remove("StartDataCollectionTimer_rollback", value); }
        }

        private sealed class StopGlobalMeasurementSequence() : Sequence(SequenceTypes.StopGlobalMeasurement), ICSCSequenceEventsStopGlobalMeasurement
        {
            event CSCSequenceStepHandler ICSCSequenceEventsStopGlobalMeasurement.StopMeasurementOnPlatforms { add => Add("StopMeasurementOnPlatforms", value); remove => Remove("StopMeasurementOnPlatforms", value); }
            event CSCSequenceStepHandler ICSCSequenceEventsStopGlobalMeasurement.StopDataCollectionTimer { add => Add("StopDataCollectionTimer", value); remove => Remove("StopDataCollectionTimer", value); }
        }

        private sealed class StartLocalMeasurementSequence() : Sequence(SequenceTypes.StartLocalMeasurement), ICSCSequenceEventsStartLocalMeasurement
        {
            protected override CSCContext NewContext() => new CSCContextStartLocalMeasurement();

            event CSCSequenceStepHandler ICSCSequenceEventsStartLocalMeasurement.CheckLicensesForLocalMeasurement { add => Add("CheckLicensesForLocalMeasurement", value); remove => Remove("CheckLicensesForLocalMeasurement", value); }
            event CSCSequenceStepHandler ICSCSequenceEventsStartLocalMeasurement.PrepareLocalMeasurementStart { add => Add("PrepareLocalMeasurementStart", value); remove => Remove("PrepareLocalMeasurementStart", value); }
            event CSCSequenceStepHandler ICSCSequenceEventsStartLocalMeasurement.PrepareLocalMeasurementStart_rollback { add => Add("PrepareLocalMeasurementStart_rollback", value); remove => Remove("PrepareLocalMeasurementStart_rollback", value); }
            event CSCSequenceStepHandler ICSCSequenceEventsStartLocalMeasurement.FinalizePreSynchronization { add => Add("FinalizePreSynchronization", value); remove => Remove("FinalizePreSynchronization", value); }
            event CSCSequenceStepHandler ICSCSequenceEventsStartLocalMeasurement.StartMeasurement { add => Add("StartMeasurement", value); remove => Remove("StartMeasurement", value); }
            event CSCSequenceStepHandler ICSCSequenceEventsStartLocalMeasurement.StartMeasurement_rollback { add => Add("StartMeasurement_rollback", value); remove => Remove("StartMeasurement_rollback", value); }
            event CSCSequenceStepHandler ICSCSequenceEventsStartLocalMeasurement.FinalizeLocalMeasurementStart { add => Add("FinalizeLocalMeasurementStart", value); remove => Remove("FinalizeLocalMeasurementStart", value); }
        }

        private sealed class StopLocalMeasurementSequence() : Sequence(SequenceTypes.StopLocalMeasurement), ICSCSequenceEventsStopLocalMeasurement
        {
            protected override CSCContext NewContext() => new CSCContextStopLocalMeasurement();

            event CSCSequenceStepHandler ICSCSequenceEventsStopLocalMeasurement.PrepareLocalMeasurementStop { add => Add("PrepareLocalMeasurementStop", value); remove => Remove("PrepareLocalMeasurementStop", value); }
            event CSCSequenceStepHandler ICSCSequenceEventsStopLocalMeasurement.StopMeasurement { add => Add("StopMeasurement", value); remove => Remove("StopMeasurement", value); }
            event CSCSequenceStepHandler ICSCSequenceEventsStopLocalMeasurement.CleanupMeasurement { add => Add("CleanupMeasurement", value); remove => Remove("CleanupMeasurement", value); }
        }

        private sealed class StartDelayedAdjustmentSequence() : Sequence(SequenceTypes.StartDelayedAdjustment), ICSCSequenceEventsStartDelayedAdjustment
        {
            protected override CSCContext NewContext() => new CSCContextStartDelayedAdjustment();

            event CSCSequenceStepHandler ICSCSequenceEventsStartDelayedAdjustment.StartDelayedAdjustment { add => Add("StartDelayedAdjustment", value); remove => Remove("StartDelayedAdjustment", value); }
        }

        private sealed class StopDelayedAdjustmentSequence() : Sequence(SequenceTypes.StopDelayedAdjustment), ICSCSequenceEventsStopDelayedAdjustment
        {
            protected override CSCContext NewContext() => new CSCContextStopDelayedAdjustment();

            event CSCSequenceStepHandler ICSCSequenceEventsStopDelayedAdjustment.StopDelayedAdjustment { add => Add("StopDelayedAdjustment", value); remove => Remove("StopDelayedAdjustment", value); }
            event CSCSequenceStepHandler ICSCSequenceEventsStopDelayedAdjustment.FinalizeDelayedAdjustment { add => Add("FinalizeDelayedAdjustment", value); remove => Remove("FinalizeDelayedAdjustment", value); }
        }

        private sealed class StartInternalDelayedAdjustmentSequence() : Sequence(SequenceTypes.StartInternalDelayedAdjustment), ICSCSequenceEventsStartInternalDelayedAdjustment
        {
            protected override CSCContext NewContext() => new CSCContextStartInternalDelayedAdjustment();

            event CSCSequenceStepHandler ICSCSequenceEventsStartInternalDelayedAdjustment.StartInternalDelayedAdjustment { add => Add("StartInternalDelayedAdjustment", value); remove => Remove("StartInternalDelayedAdjustment", value); }
        }

        private sealed class StopInternalDelayedAdjustmentSequence() : Sequence(SequenceTypes.StopInternalDelayedAdjustment), ICSCSequenceEventsStopInternalDelayedAdjustment
        {
            protected override CSCContext NewContext() => new CSCContextStopInternalDelayedAdjustment();

            event CSCSequenceStepHandler ICSCSequenceEventsStopInternalDelayedAdjustment.StopInternalDelayedAdjustment { add => Add("StopInternalDelayedAdjustment", value); remove => Remove("StopInternalDelayedAdjustment", value); }
            event CSCSequenceStepHandler ICSCSequenceEventsStopInternalDelayedAdjustment.FinalizeInternalDelayedAdjustment { add => Add("FinalizeInternalDelayedAdjustment", value); remove => Remove("FinalizeInternalDelayedAdjustment", value); }
        }

        private sealed class PublishVariableDescriptionSequence() : Sequence(SequenceTypes.PublishVariableDescription), ICSCSequenceEventsPublishVariableDescription
        {
            protected override CSCContext NewContext() => new CSCContextPublishVariableDescription();

            event CSCSequenceStepHandler ICSCSequenceEventsPublishVariableDescription.ProcessPlatformInformation { add => Add("ProcessPlatformInformation", value); remove => Remove("ProcessPlatformInformation", value); }
            event CSCSequenceStepHandler ICSCSequenceEventsPublishVariableDescription.CreateRasterService { add => Add("CreateRasterService", value); remove => Remove("CreateRasterService", value); }
        }

        private sealed class WithdrawVariableDescriptionSequence() : Sequence(SequenceTypes.WithdrawVariableDescription), ICSCSequenceEventsWithdrawVariableDescription
        {
            protected override CSCContext NewContext() => new CSCContextWithdrawVariableDescription();

            event CSCSequenceStepHandler ICSCSequenceEventsWithdrawVariableDescription.DisengageFromVariableDescription { add => Add("DisengageFromVariableDescription", value); remove => Remove("DisengageFromVariableDescription", value); }
        }

        private sealed class ChangeTransportLayerSequence() : Sequence(SequenceTypes.ChangeTransportLayer), ICSCSequenceEventsChangeTransportLayer
        {
            protected override CSCContext NewContext() => new CSCContextChangeTransportLayer();

            event CSCSequenceStepHandler ICSCSequenceEventsChangeTransportLayer.SwitchTransportLayer { add => Add("SwitchTransportLayer", value); remove => Remove("SwitchTransportLayer", value); }
        }

        private sealed class ReloadVariableDescriptionSequence() : Sequence(SequenceTypes.ReloadVariableDescription), ICSCSequenceEventsReloadVariableDescription
        {
            protected override CSCContext NewContext() => new CSCContextReloadVariableDescription();

            event CSCSequenceStepHandler ICSCSequenceEventsReloadVariableDescription.PrepareReloadVariableDescription { add => Add("PrepareReloadVariableDescription", value); remove => Remove("PrepareReloadVariableDescription", value); }
            event CSCSequenceStepHandler ICSCSequenceEventsReloadVariableDescription.VariableDescriptionReloaded { add => Add("VariableDescriptionReloaded", value); remove => Remove("VariableDescriptionReloaded", value); }
        }

        private sealed class ActivateVariableDescriptionSequence() : Sequence(SequenceTypes.ActivateVariableDescription), ICSCSequenceEventsActivateVariableDescription
        {
            protected override CSCContext NewContext() => new CSCContextActivateVariableDescription();

            event CSCSequenceStepHandler ICSCSequenceEventsActivateVariableDescription.PrepareActivateVariableDescription { add => Add("PrepareActivateVariableDescription", value); remove => Remove("PrepareActivateVariableDescription", value); }
            event CSCSequenceStepHandler ICSCSequenceEventsActivateVariableDescription.VariableDescriptionActivateded { add => Add("VariableDescriptionActivateded", value); remove => Remove("VariableDescriptionActivateded", value); }
        }

        private sealed class AddVariableDescriptionSequence() : Sequence(SequenceTypes.AddVariableDescription), ICSCSequenceEventsAddVariableDescription
        {
            protected override CSCContext NewContext() => new CSCContextAddVariableDescription();

            event CSCSequenceStepHandler ICSCSequenceEventsAddVariableDescription.PrepareAddVariableDescription { add => Add("PrepareAddVariableDescription", value); remove => Remove("PrepareAddVariableDescription", value); }
            event CSCSequenceStepHandler ICSCSequenceEventsAddVariableDescription.VariableDescriptionAdded { add => Add("VariableDescriptionAdded", value); remove => Remove("VariableDescriptionAdded", value); }
        }

        private sealed class DeleteVariableDescriptionSequence() : Sequence(SequenceTypes.DeleteVariableDescription), ICSCSequenceEventsDeleteVariableDescription
        {
            protected override CSCContext NewContext() => new CSCContextDeleteVariableDescription();

            event CSCSequenceStepHandler ICSCSequenceEventsDeleteVariableDescription.DeleteVariableDescription { add => Add("DeleteVariableDescription", value); remove => Remove("DeleteVariableDescription", value); }
        }
    }
}
