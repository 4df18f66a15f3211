// Stand-in for the host's ControlDesk device state-change interfaces that devices implement.
using torneTec.ControlDeskSequenceController.Interfaces;

namespace torneTec.ControlDesk.StateChanges
{
    /// <summary>The online calibration steps a device takes part in.</summary>
    public interface ICalibrationStateChanges
    {
        /// <summary>Online calibration is about to start.</summary>
        void OnlineCalibrationStartImminent(ICSCContext context);

        /// <summary>Online calibration is starting.</summary>
        void OnlineCalibrationStarting(ICSCContext context);

        /// <summary>Starting online calibration failed.</summary>
        void OnlineCalibrationStartingFailed(ICSCContext context);

        /// <summary>Online calibration has started.</summary>
        void OnlineCalibrationStarted(ICSCContext context);

        /// <summary>Online calibration is about to stop.</summary>
        void OnlineCalibrationStopImminent(ICSCContext context);

        /// <summary>Online calibration is stopping.</summary>
        void OnlineCalibrationStopping(ICSCContext context);

        /// <summary>Online calibration has stopped.</summary>
        void OnlineCalibrationStopped(ICSCContext context);

        /// <summary>Synchronizes the device before online calibration.</summary>
        void PerformPresynchronization(ICSCContext context);

        /// <summary>Ends the time stamp synchronization of the device.</summary>
        void TerminateTimestampSynchronization(ICSCContext context);
    }

    /// <summary>The measurement steps a device takes part in.</summary>
    public interface IMeasurementStateChanges
    {
        /// <summary>The measurement is about to start.</summary>
        void MeasurementStartImminent(ICSCContext context);

        /// <summary>The measurement is starting.</summary>
        void MeasurementStarting(ICSCContext context);

        /// <summary>The measurement has started.</summary>
        void MeasurementStarted(ICSCContext context);

        /// <summary>Starting the measurement failed.</summary>
        void MeasurementStartFailed(ICSCContext context);

        /// <summary>The measurement is about to stop.</summary>
        void MeasurementStopImminent(ICSCContext context);

        /// <summary>The measurement is stopping.</summary>
        void MeasurementStopping(ICSCContext context);

        /// <summary>The measurement has stopped.</summary>
        void MeasurementStopped(ICSCContext context);

        /// <summary>Ends the synchronization done before the measurement.</summary>
        void FinalizePresynchronization(ICSCContext context);
    }

    /// <summary>The delayed adjustment steps a device takes part in.</summary>
    public interface IDelayedAdjustmentStateChanges
    {
        /// <summary>Starts the delayed adjustment.</summary>
        void StartDelayedAdjustment(ICSCContext context);

        /// <summary>Stops the delayed adjustment.</summary>
        void StopDelayedAdjustment(ICSCContext context);

        /// <summary>Cleans up after the delayed adjustment.</summary>
        void CleanupDelayedAdjustment(ICSCContext context);

        /// <summary>Starts the internal delayed adjustment.</summary>
        void StartInternalDelayedAdjustment(ICSCContext context);

        /// <summary>Stops the internal delayed adjustment.</summary>
        void StopInternalDelayedAdjustment(ICSCContext context);

        /// <summary>Cleans up after the internal delayed adjustment.</summary>
        void CleanupInternalDelayedAdjustment(ICSCContext context);
    }

    /// <summary>The project and experiment steps a device takes part in.</summary>
    public interface IProjectExperimentStateChanges
    {
        /// <summary>An experiment is about to be loaded.</summary>
        void OnPreLoadExperiment(ICSCContext context);

        /// <summary>An experiment is loaded.</summary>
        void OnLoadExperiment(ICSCContext context);

        /// <summary>An experiment has been loaded.</summary>
        void OnPostLoadExperiment(ICSCContext context);

        /// <summary>An experiment is about to be closed.</summary>
        void OnPreCloseExperiment(ICSCContext context);

        /// <summary>An experiment is closed.</summary>
        void OnCloseExperiment(ICSCContext context);

        /// <summary>An experiment has been closed.</summary>
        void OnPostCloseExperiment(ICSCContext context);

        /// <summary>A project is about to be loaded.</summary>
        void OnPreLoadProject(ICSCContext context);

        /// <summary>A project is loaded.</summary>
        void OnLoadProject(ICSCContext context);

        /// <summary>A project has been loaded.</summary>
        void OnPostLoadProject(ICSCContext context);

        /// <summary>A project is about to be closed.</summary>
        void OnPreCloseProject(ICSCContext context);

        /// <summary>A project is closed.</summary>
        void OnCloseProject(ICSCContext context);

        /// <summary>A project has been closed.</summary>
        void OnPostCloseProject(ICSCContext context);
    }

    /// <summary>Watches the worker threads of a device during state transitions.</summary>
    public interface IStateTransitionSupervision
    {
        /// <summary>Gets whether the measurement thread is running.</summary>
        bool IsMeasurementThreadRunning { get; }

        /// <summary>Gets whether the resynchronization thread is running.</summary>
        bool IsResynchronizationThreadRunning { get; }

        /// <summary>Shuts down a measurement thread that no longer responds.</summary>
        void ShutdownZombifiedMeasurementThread();

        /// <summary>Shuts down a resynchronization thread that no longer responds.</summary>
        void ShutdownZombifiedResynchronizationThread();
    }
}
