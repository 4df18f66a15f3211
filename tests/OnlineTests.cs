/*
 * Drives a host session with a simulated device through online calibration, measurement, device
 * coordinator calls, global states and notifications, and checks what the host printed. Most tests
 * first replay Sim1InExperiment, then feed further commands through HostRun.Run and assert on the
 * returned text. Some reach into the session's sequence controller or feature manager to subscribe
 * to a sequence event, run a sequence directly or open a transaction. Output of anything called
 * directly on the session is not part of Run's return value and is read from run.Output instead.
 * Several tests expect the simulated device's licence to refuse online calibration and
 * measurement, so the started sequences fail and list their rollback steps.
 */
using System;
using torneTec.ControlDesk.ProgressBar;
using torneTec.ControlDeskSequenceController.Enums;
using torneTec.ControlDeskSequenceController.Interfaces;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.PlatformObjects.Devices;
using Xunit;

namespace Tests
{
    public class OnlineTests
    {
        // A detected simulation device added to a new experiment as Sim1.
        private static readonly string[] Sim1InExperiment = { "detect SimGeneric Sim1", "experiment new E1", "answer ok Sim1", "devicemenu Sim1 336" };

        /// <summary>
        /// Looks a platform up by name or by experiment id through the feature registered as
        /// AddPlatform, which must implement IExperimentPlatformAccess or the cast throws; the
        /// coordinator test expects null here once the device is destroyed.
        /// </summary>
        private static IPlatformObject Platform(HostRun run, string name)
        {
            return ((IExperimentPlatformAccess)run.Session.FeatureManager.GetFeature("AddPlatform")).GetPlatform(name);
        }

        [Fact]
        public void GoingOnlineEndsAtTheLicenceFilterAndGoingOfflineRunsItsSteps()
        {
            using (var run = new HostRun())
            {
                run.Run(Sim1InExperiment);
                // The ui and command queries are interleaved with the steps so the output shows
                // the state of both commands before and after 41101 is executed and after going
                // online.
                string output = run.Run("ui 41101", "ui 41102", "command 41101", "ui 41102", "command 41102", "online on", "command 41102", "call OnlineCalibrationProvider State", "call OnlineCalibrationProvider StartOnlineCalibration");
                Assert.Contains("Command 41101: enabled True", output);
                Assert.Contains("Warning 38: Online calibration is not started on the platform Sim1 because no license is available.", output);
                Assert.Contains("Dialog \"Platform States\": Sim1 / Failed / Online calibration could not be started on platform Sim1., Online calibration is not started on the platform Sim1 because no license is available.\n", output.Replace("\r", string.Empty));
                // The global start is expected to stop after its third step, after which the stop
                // sequences run; the provider then reports Stopped and its own
                // StartOnlineCalibration call fails.
                Assert.Contains("Sequence StartGlobalOnlineCalibration: failed (AnnounceGlobalOnlineCalibrationStarting, PrepareGlobalOnlineCalibrationStart, StartOnlineCalibrationOnPlatforms)", output);
                Assert.Contains("Error 7: Starting the global online calibration failed.", output);
                // 41102 must never be reported enabled during this run, only disabled.
                Assert.DoesNotContain("Command 41102: enabled True", output);
                Assert.Contains("Command 41102: disabled", output);
                Assert.Contains("Sequence StopLocalOnlineCalibration: done", output);
                Assert.Contains("Sequence StopGlobalOnlineCalibration: done (StopOnlineCalibrationOnPlatforms, FinalizeGlobalOnlineCalibrationStop)", output);
                Assert.Contains("OnlineCalibrationProvider.State: Stopped", output);
                Assert.Contains("Error: Starting the calibration failed.", output);
            }
        }

        [Fact]
        public void OnlineCalibrationOfOnePlatformEndsAtTheDevicesLicenceAndStopBringsItBack()
        {
            using (var run = new HostRun())
            {
                run.Run(Sim1InExperiment);
                // The handler stores the progress context handed to the CheckOnlineState step so
                // it can be checked after the run; if the event never fires, progress stays null
                // and the Equal below throws instead of failing the assertion.
                IProgressContext progress = null;
                ((ICSCSequenceEventsStartLocalOnlineCalibration)run.Session.SequenceController.GetSequence(SequenceTypes.StartLocalOnlineCalibration)).CheckOnlineState += c => progress = c.ProgressBarContext;
                string output = run.Run("answer ok", "menu Sim1 41032", "tree", "menu Sim1 41035");
                // The progress bar is expected at 100 even though the start failed and rolled
                // back.
                Assert.Equal(100, progress.Value);
                Assert.Contains("Coordinator PlatformConnected Sim1", output);
                Assert.Contains("Warning 9135: Sim1: the licence refuses the online calibration.", output);
                // The answer is issued ahead of the menu command whose dialog it is meant to
                // answer; the double space in the dialog line is an empty middle field.
                Assert.Contains("Dialog \"Choose what to load\": Sim1 /  / Upload the memory", output);
                Assert.Contains("Device Sim1: Upload WorkingPage", output);
                // The failed start lists its rollback steps in reverse order of the steps they
                // undo, ending with the preparation step.
                Assert.Contains("Sequence StartLocalOnlineCalibration: failed (EnsurePlatformConnection, ActivateCalibration, PerformMemorySynchronization, CheckOnlineState, "
                    + "PerformMemorySynchronization_rollback, ActivateCalibration_rollback, PrepareLocalOnlineCalibrationStart_rollback)", output);
                Assert.Contains("\"Sim1\" icon=1 state=5", output);
                Assert.Contains("Sequence StopLocalOnlineCalibration: done (PrepareLocalOnlineCalibrationStop, DeactivateCalibration, FinalizeLocalOnlineCalibrationStop)", output);
                // Stopping the online calibration is expected not to run the measurement stop.
                Assert.DoesNotContain("LocalMeasurementStop", output);
                // A second device Sim2 is added and sent a calibration memory command with the
                // arguments 2 and 0 through the call command before its start; the later page and
                // skip lines are for Sim2 only.
                run.Run("detect SimGeneric Sim2", "answer ok Sim2", "devicemenu Sim2 336", "call AddPlatform.GetPlatform:Sim2 ExecuteCalibrationMemoryCmd 2 0");
                // The answer names the "Measurement Only" choice, quoted because it contains a
                // space; with it both pages of Sim2 are expected to be skipped instead of
                // uploaded.
                output = run.Run("answer ok \"Measurement Only\"", "menu Sim2 41032");
                Assert.Contains("WorkingPage / None /  / E / E, ReferencePage / Upload", output);
                Assert.Contains("Device Sim2: Skip WorkingPage\nDevice Sim2: Skip ReferencePage", output.Replace("\r", string.Empty));
                // The handler overwrites progress each time the event fires, so this reads the
                // context of the latest CheckOnlineState step, again expected at 100.
                Assert.Equal(100, progress.Value);
            }
        }

        [Fact]
        public void MeasurementEndsAtTheLicenceCheckAndStopsWithNothingRunning()
        {
            using (var run = new HostRun())
            {
                run.Run(Sim1InExperiment);
                // Automation is switched on first, and no dialog line may then appear anywhere in
                // this run.
                string output = run.Run("automation on", "menu Sim1 41033", "call OnlineCalibrationProvider StartMeasurement Sim1", "call OnlineCalibrationProvider StopMeasurement Sim1", "menu Sim1 41036");
                Assert.Contains("Warning 9135: Sim1: the licence refuses the online calibration.", output);
                Assert.Contains("Device Sim1: Upload WorkingPage", output);
                Assert.DoesNotContain("Dialog", output);
                // 41033 is expected to be reported as not handled here, while 41036 later
                // completes.
                Assert.Contains(" 41033: not handled", output);
                Assert.Contains("Warning 39: Measurement is not started on the platform Sim1 because no license is available.", output);
                Assert.Contains("Sequence StartLocalMeasurement: failed (CheckLicensesForLocalMeasurement)", output);
                Assert.Contains("Sequence StopLocalMeasurement: done (PrepareLocalMeasurementStop, StopMeasurement, CleanupMeasurement)", output);
                Assert.Contains(" 41036 done", output);
                // Run directly on the sequence controller, so its lines are not in any returned
                // string and are checked in run.Output below.
                run.Session.SequenceController.Run(SequenceTypes.StartGlobalMeasurement, null);
                // No platform is online at this point, so the global start is expected to fail
                // after its two preparation steps.
                Assert.Contains("Error 18: No platform is online.\nSequence StartGlobalMeasurement: failed (AnnounceGlobalMeasurementStarting, PrepareGlobalMeasurementStart)", run.Output.Replace("\r", string.Empty));
                // After the PublishVariableDescription sequence and going online, listing the
                // device menu is expected to offer 41033 with its caption.
                string menu = run.Run("sequence PublishVariableDescription Sim1 NewVariableDescription=VD1", "online on", "menu Sim1");
                Assert.Contains("  41033 Start Online Calibration and Measuring", menu);
            }
        }

        [Fact]
        public void DeviceCoordinatorServesItsComClients()
        {
            using (var run = new HostRun())
            {
                run.Run(Sim1InExperiment);
                // The experiment name of Sim1 serves as the device id in the coordinator calls and
                // expected lists below.
                string id = Platform(run, "Sim1").PoExperimentName;
                // Arguments are written in the command text: strings: and longs: prefixes mark
                // list arguments and null passes null, which makes the second ExecuteCommands call
                // fail with Error 23 on the device names.
                string output = run.Run(
                    "call DeviceCoordinatorProvider DetectAndConnectDevices strings:Sim1 CC_FORCE_FORCE",
                    "call DeviceCoordinatorProvider GetDeviceListByAttribute 12",
                    "call DeviceCoordinatorProvider GetDeviceListByType 10",
                    "call DeviceCoordinatorProvider GetIdbyName Sim1",
                    "call DeviceCoordinatorProvider GetRegisteredDevices null null null",
                    "call DeviceCoordinatorProvider IsDeviceInExperiment Sim1",
                    "call DeviceCoordinatorProvider IsDeviceNameInUse Other",
                    "call DeviceCoordinatorProvider ActivateCalibrationConceptSingleDevice Sim1",
                    "call DeviceCoordinatorProvider ExecuteCommands strings:Sim1 longs:2",
                    "call DeviceCoordinatorProvider ExecuteCommands null longs:2",
                    "call DeviceCoordinatorProvider DisconnectDevices strings:Sim1",
                    "call DeviceCoordinatorProvider CheckError null",
                    "call DeviceCoordinatorProvider Verify Check",
                    "call DeviceCoordinatorProvider RenameDevice Sim1 Sim2",
                    "call DeviceCoordinatorProvider IsDeviceNameInUse Sim2",
                    "call DeviceCoordinatorProvider DestroyDevice " + id,
                    "call DeviceCoordinatorProvider IsDeviceNameInUse Sim2",
                    "call DeviceCoordinatorProvider CreateDevice 10");
                // Connecting is expected to print the coordinator's PlatformConnected notice
                // before the call's own null result.
                Assert.Contains("Coordinator PlatformConnected Sim1\nDeviceCoordinatorProvider.DetectAndConnectDevices: null", output.Replace("\r", string.Empty));
                Assert.Contains("GetDeviceListByAttribute: [" + id + "]", output);
                Assert.Contains("GetDeviceListByType: [Sim1 (" + id + ")]", output);
                Assert.Contains("GetRegisteredDevices: [null, [A simulated platform running on the host PC., ", output);
                Assert.Contains("IsDeviceInExperiment: 1", output);
                Assert.Contains("IsDeviceNameInUse: [0, Other]", output);
                Assert.Contains("Warning 9135: Sim1: the licence refuses the online calibration.", output);
                Assert.Contains("Device Sim1: Download ReferencePage", output);
                Assert.Contains("Error 23: ExecuteCommands: the argument punkDeviceNames is invalid.", output);
                Assert.Contains("Coordinator PlatformDisconnected Sim1", output);
                Assert.Contains("Info 48: No errors were found.", output);
                // No Error 13 line may appear anywhere in this run.
                Assert.DoesNotContain("Error 13", output);
                // After the rename, Sim2 is in use; destroying the device by its id frees the name
                // again.
                Assert.Contains("IsDeviceNameInUse: [1, Sim2]\nDeviceCoordinatorProvider.DestroyDevice: null\nDeviceCoordinatorProvider.IsDeviceNameInUse: [0, Sim2]", output.Replace("\r", string.Empty));
                // The destroyed device can no longer be found by its id.
                Assert.Null(Platform(run, id));
                Assert.Contains("CreateDevice: SimGeneric (", output);
            }
        }

        [Fact]
        public void GlobalStatesNotificationsAndDelayedAdjustmentReachTheDevices()
        {
            using (var run = new HostRun())
            {
                run.Run(Sim1InExperiment);
                // MeasurementPrepare is set like Busy but must not reach the device's state hooks,
                // while Busy is announced before and after; a notification naming Nobody is
                // expected to end in the warning that no platforms are available.
                string output = run.Run("state Busy 1", "state MeasurementPrepare 1", "notify GlobalAction a b c", "notify 1 Sim1 path x", "notify 1 Nobody path x");
                // StartDelayedAdjustment gets Sim1's experiment id as its argument;
                // StopInternalDelayedAdjustment gets none.
                run.Session.SequenceController.Run(SequenceTypes.StartDelayedAdjustment, new[] { Platform(run, "Sim1").PoExperimentName });
                run.Session.SequenceController.Run(SequenceTypes.StopInternalDelayedAdjustment, null);
                // The two sequences ran outside HostRun.Run, so their lines are only in
                // run.Output; taking it from the last SendGlobalNotification line appends them
                // after the last notify's result.
                output += run.Output.Substring(run.Output.LastIndexOf("SendGlobalNotification"));
                Assert.Contains("Device Sim1: PreNotifyGlobalState Busy 0 -> 1", output);
                Assert.Contains("Device Sim1: PostNotifyGlobalState Busy 0 -> 1", output);
                Assert.DoesNotContain("Device Sim1: PreNotifyGlobalState MeasurementPrepare", output);
                Assert.Contains("Device Sim1: PerformGlobalNotification 100 a,b,c", output);
                Assert.Contains("Device Sim1: PerformGlobalNotification 1 Sim1,path,x", output);
                Assert.Contains("Warning 35: No platforms are available.", output);
                Assert.Contains("Device Sim1: StartDelayedAdjustment\nSequence StartDelayedAdjustment: done", output.Replace("\r", string.Empty));
                Assert.Contains("Device Sim1: StopInternalDelayedAdjustment\nDevice Sim1: CleanupInternalDelayedAdjustment", output.Replace("\r", string.Empty));
            }
        }

        [Fact]
        public void MeasurementEventsReachTheSubscribersWhileTheExperimentIsLoaded()
        {
            using (var run = new HostRun())
            {
                run.Run(Sim1InExperiment);
                // The cast to DevicePlatform gives the test LoseData; its argument reappears as
                // the bookmark position, as in "Bookmark 14 at 1.5".
                var device = (DevicePlatform)Platform(run, "Sim1");
                run.Run("watch PlatformMeasurementEventsProvider");
                device.LoseData(1.5);
                // Snapshot of everything printed so far; its length splits off what the second
                // loss prints after the experiment is closed.
                string loaded = run.Output;
                run.Run("experiment close");
                device.LoseData(2.5);
                string closed = run.Output.Substring(loaded.Length);
                Assert.Contains("Event PlatformMeasurementEventsProvider.PlatformMeasurementDataLost(Sim1 (", loaded);
                Assert.Contains("Event PlatformMeasurementEventsProvider.PlatformMeasurementDataLossDetected(Sim1 (", loaded);
                Assert.Contains("Bookmark 14 at 1.5: Measurement data loss: Measurement data of Sim1 may be lost.", loaded);
                // Once the experiment is closed, the same data loss must raise no event and set no
                // bookmark.
                Assert.DoesNotContain("Event", closed);
                Assert.DoesNotContain("Bookmark", closed);
            }
        }

        [Fact]
        public void ValueAccessFollowsOnlineAndMeasuring()
        {
            using (var run = new HostRun())
            {
                // Online, measuring and Busy are switched on and then off, and valueaccess prints
                // the flags after each block; value access is expected to stay started after
                // everything is off.
                string output = run.Run("online on", "measuring on", "state Busy 1", "valueaccess", "online off", "measuring off", "state Busy 0", "valueaccess");
                Assert.Contains("Value access: started True, online True, measuring True", output);
                Assert.Contains("Value access: started True, online False, measuring False", output);
            }
        }

        [Fact]
        public void CalibrationManagementReachesPagesAndItsSubscribers()
        {
            using (var run = new HostRun())
            {
                run.Run(Sim1InExperiment);
                string output = run.Run("watch OnlineCalibrationProvider",
                    "call OnlineCalibrationProvider ActivateReferencePageForSupportingPlatforms",
                    "call OnlineCalibrationProvider ActivateWorkingPageForSupportingPlatforms",
                    "call OnlineCalibrationProvider RefreshConnectedParameters",
                    "call OnlineCalibrationProvider ProposedCalibration",
                    "call OnlineCalibrationProvider ActiveExperimentPlatforms",
                    "menu Sim1 41032", "online on", "command 41102");
                Assert.Contains("Device Sim1: Activate ReferencePage\nOnlineCalibrationProvider.ActivateReferencePageForSupportingPlatforms: null", output.Replace("\r", string.Empty));
                Assert.Contains("Device Sim1: Activate WorkingPage\nOnlineCalibrationProvider.RefreshConnectedParameters: null", output.Replace("\r", string.Empty));
                Assert.Contains("ProposedCalibration: torneTec.Common.FeatureManager.HostProposedCalibration", output);
                Assert.Contains("ActiveExperimentPlatforms: torneTec.PlatformManagement.PlatformCollection", output);
                Assert.Contains("Event OnlineCalibrationProvider.PlatformOnlineCalibrationStarting(Sim1 (", output);
                Assert.Contains("Event OnlineCalibrationProvider.PlatformOnlineCalibrationStartingFailed(Sim1 (", output);
                Assert.Contains("Event OnlineCalibrationProvider.OnlineCalibrationStopped()", output);
                Assert.DoesNotContain("OnlineCalibrationStarted", output);
            }
        }

        [Fact]
        public void ConflictingActivityStopsTheOnlineCalibration()
        {
            using (var run = new HostRun())
            {
                run.Run(Sim1InExperiment);
                run.Run("automation on", "menu Sim1 41032");
                // A configuration transaction on Sim1 is requested and put into the Requested
                // state under another client's name, so it is pending when the start runs again.
                run.Session.FeatureManager.RequestTransaction(TransactionType.Configuration, new[] { Platform(run, "Sim1").PoName }, out Guid id);
                run.Session.FeatureManager.SetTransactionState(id, TransactionState.Requested, null, "Other client");
                // The second start is expected to fail on the pending activity right after
                // ActivateCalibration, so its rollback skips the memory synchronization and
                // warning 9135 does not appear.
                string output = run.Run("menu Sim1 41032");
                Assert.Contains("Error 64: The action is not possible while the following activities are pending: Platform configuration (Other client)", output);
                Assert.Contains("Sequence StartLocalOnlineCalibration: failed (EnsurePlatformConnection, ActivateCalibration, PrepareLocalOnlineCalibrationStart_rollback)", output);
                Assert.DoesNotContain("Warning 9135", output);
            }
        }

        [Fact]
        public void ShutDownDetachesTheDeviceCoordinatorFromTheSequences()
        {
            // Not in a using block: the session is shut down through Dispose and then inspected,
            // which needs Session to stay readable after ShutDown.
            var run = new HostRun();
            run.Dispose();
            // No entry of the sequence controller's description may name DeviceCoordinatorProvider
            // after shutdown.
            Assert.DoesNotContain("DeviceCoordinatorProvider", string.Join("\n", run.Session.SequenceController.Describe()));
        }
    }
}
