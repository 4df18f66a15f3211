/*
 * Drives a scripted host session through the context-menu work on a platform and checks the text
 * the session prints: rename, configure, disable, connect, disconnect, selection, and the
 * navigator and device menus. Each test opens a HostRun and runs a setup script in one Run call.
 * It then runs the scenario in a second call and asserts only on the text that call returns.
 * Answers such as "answer ok Name" are queued before the command whose dialog consumes them, so
 * the order of script steps matters. SyncGroup reads the active experiment's state between calls
 * to find the name of the group created during setup.
 */
using System.Linq;
using torneTec.Common.FeatureManager;
using Xunit;

namespace Tests
{
    public class PlatformWorkTests
    {
        /// <summary>
        /// Shared setup that detects a SimGeneric platform Sim1 and creates experiment E1. It then
        /// queues "ok Sim1" so that command 41015 can consume it.
        /// </summary>
        private static readonly string[] AddSim1 = { "detect SimGeneric Sim1", "experiment new E1", "answer ok Sim1", "command 41015" };

        /// <summary>
        /// Picks the first navigator item of kind SyncGroup and returns its Name. First throws when
        /// the experiment has no group, so callers must run menu 41077 in an earlier Run call; the
        /// navigator test lists 41077 as Add Simulation Time Group.
        /// </summary>
        private static string SyncGroup(HostRun run) =>
            run.Session.ProjectExperimentSupport.Project.ActiveExperiment.Items.First(x => x.Kind == HostNavigatorItemKind.SyncGroup).Name;

        [Fact]
        public void RenameMovesTheItemTheNamesAndTheSyncGroupMember()
        {
            using (var run = new HostRun())
            {
                // The group must exist before the next statement, because SyncGroup(run) is
                // evaluated while the argument string for the second Run is being built.
                run.Run(AddSim1.Concat(new[] { "menu Platforms 41077" }).ToArray());
                // Sim1 joins the group first so the rename can be checked on both the Platform
                // node and the SyncGroupChild node. "ok NewName" is queued ahead of menu 41081,
                // which opens the rename dialog.
                string output = run.Run("call AddPlatform AddPlatformObjectToSyncGroup Sim1 " + SyncGroup(run), "answer ok NewName", "menu Sim1 41081", "tree", "call AddPlatform GetPlatformID NewName");
                Assert.Contains("Dialog \"Rename Platform/Device\": [Sim1] | Name:", output);
                Assert.Contains("Host PlatformRenamed Sim1: Sim1 -> NewName", output);
                Assert.Contains("Message: Success 54: The SimGeneric platform Sim1 was renamed to NewName.", output);
                Assert.Contains("[Platform] Sim1 \"NewName\"", output);
                Assert.Contains("[SyncGroupChild] Sim1 \"NewName\"", output);
                // Looking the platform up by its new display name still yields id Sim1. Rename
                // changes only the shown name, as the tree lines show: id Sim1 with "NewName".
                Assert.Contains("AddPlatform.GetPlatformID: Sim1", output);
            }
        }

        [Fact]
        public void RenameIsRefusedForBadNamesOnlineWithoutPermissionAndForProjectPlatforms()
        {
            using (var run = new HostRun())
            {
                run.Run(AddSim1);
                // Each refusal path is hit in turn. The dialog rejects the name "calculated".
                // Being online blocks both the menu and the internal call. Switching the
                // RenamePlatform feature off blocks both again. Finally, a platform that belongs
                // to the project is refused.
                string output = run.Run("answer ok calculated", "menu Sim1 41081", "online on", "menu Sim1 41081", "call AddPlatform RenamePlatformDisplaynameInternal Sim1 X1",
                    "online off", "feature PlatformManagement.RenamePlatform off", "menu Sim1 41081", "call AddPlatform RenamePlatformDisplaynameInternal Sim1 X1",
                    "feature PlatformManagement.RenamePlatform on", "call ProjectExperimentSupport AddPlatformToProject Sim1", "menu Sim1 41081");
                // A rejected name reopens the dialog with the error text and the refused value
                // prefilled.
                Assert.Contains("Dialog \"Rename Platform/Device\": The name is not valid. | [calculated]", output);
                Assert.Contains("Message: Error 21: The platform cannot be renamed in its current state.", output);
                Assert.Contains("Error: Renaming is not possible in this state.", output);
                Assert.Contains("Message: Error 5: This action is not allowed.", output);
                Assert.Contains("Error: Renaming is not allowed.", output);
                Assert.Contains("Message: Error 22: The platform cannot be renamed because it belongs to the project.", output);
                // None of the refused attempts may raise the host's PlatformRenamed event.
                Assert.DoesNotContain("PlatformRenamed", output);
            }
        }

        [Fact]
        public void ConfigureAppliesOnOkRestoresOnCancelAndIsRefusedOnline()
        {
            using (var run = new HostRun())
            {
                run.Run(AddSim1);
                // The scenario runs menu 41024: OK with First, cancel with Second, a plain cancel,
                // then an attempt while online. It then unplugs the device, queues two OK answers
                // and runs configure once more.
                string output = run.Run("answer ok First", "menu Sim1 41024", "answer cancel Second", "menu Sim1 41024", "answer cancel", "menu Sim1 41024",
                    "online on", "menu Sim1 41024", "online off", "device Sim1 Plugged false", "answer ok", "answer ok", "menu Sim1 41024");
                // Prefills show the current value. Three dialogs prefilled with First show that
                // the OK result was kept and that cancelling with Second did not replace it.
                Assert.Equal(3, output.Split('\n').Count(l => l.StartsWith("Dialog \"\": [First] | Description of Sim1:")));
                Assert.Equal(3, output.Split('\n').Count(l => l == "Coordinator PlatformConnected Sim1"));
                Assert.Contains("Message: Error 11: The platform cannot be configured in its current state.", output);
                // With the hardware unplugged, the last configure attempt ends in the Platform
                // States dialog, which reports the failed connection.
                Assert.Contains("Dialog \"Platform States\": Sim1 / Failed / The platform Sim1 is not connected.", output);
            }
        }

        [Fact]
        public void DisableDisconnectsFirstAndTheMenuAndCheckboxFollow()
        {
            using (var run = new HostRun())
            {
                run.Run(AddSim1);
                // The scenario disables Sim1, looks at its menu and tree, tries to connect,
                // re-enables it through the tree checkbox, then looks at the menu and tree again.
                string output = run.Run("menu Sim1 41076", "menu Sim1", "tree", "menu Sim1 41050", "check Sim1 on", "menu Sim1", "tree");
                // The adjacent lines prove that the disconnect finishes before the Disable command
                // reports done.
                Assert.Contains("Coordinator PlatformDisconnected Sim1\nMenu Sim1 41076 done", output);
                // While the platform is disabled, Connect carries a leading minus and Enable
                // replaces Disable. The tree checkbox shows as empty.
                Assert.Contains("  -41050 Connect\n  41075 Enable", output);
                Assert.Contains("[Platform] Sim1 icon=0 state=4 [ ] modified userdata\n", output);
                Assert.Contains("Message: Error 27: The platform cannot be connected because it is disabled.", output);
                // After "check Sim1 on", Connect loses its minus, Disable returns, and the
                // checkbox is ticked again.
                Assert.Contains("  41050 Connect\n  41076 Disable", output);
                Assert.Contains("[Platform] Sim1 icon=0 state=4 [x] modified userdata text=TM_BOLDGRAY", output);
            }
        }

        [Fact]
        public void ConnectAndDisconnectFollowTheStateAndAFailedConnectShowsTheStates()
        {
            using (var run = new HostRun())
            {
                run.Run(AddSim1);
                // The menu offers Disconnect while connected and Connect after 41025. Connecting
                // while unplugged fails, connecting after replugging succeeds, and both actions
                // are then tried while a simulation is running.
                string output = run.Run("menu Sim1", "menu Sim1 41025", "menu Sim1", "tree", "device Sim1 Plugged false", "answer ok", "menu Sim1 41050",
                    "device Sim1 Plugged true", "menu Sim1 41050", "tree", "device Sim1 SimulationRunning true", "menu Sim1 41025", "menu Sim1 41050");
                Assert.Contains("  41025 Disconnect", output);
                Assert.Contains("  41050 Connect", output);
                Assert.Contains("[Platform] Sim1 icon=0 state=4 [x]", output);
                // The states dialog joins every failure reason with a comma: here the failed
                // connection and the missing plugged hardware.
                Assert.Contains("Dialog \"Platform States\": Sim1 / Failed / The platform Sim1 is not connected., No plugged hardware is found for Sim1.", output);
                // After reconnecting with hardware plugged, the tree line changes from icon=0
                // state=4 to icon=1 state=5.
                Assert.Contains("[Platform] Sim1 icon=1 state=5 [x]", output);
                // With SimulationRunning set, both disconnect and connect are refused, each with
                // its own error number.
                Assert.Contains("Message: Error 28: The platform cannot be disconnected in its current state.", output);
                Assert.Contains("Message: Error 26: The platform cannot be connected in its current state.", output);
            }
        }

        [Fact]
        public void DisconnectKeepsAnExperimentDeviceButRemovesAnObsoleteOne()
        {
            using (var run = new HostRun())
            {
                run.Run(AddSim1);
                // The first disconnect leaves the device in place, so its device menu still opens.
                // After Sim1 is added to the project and a new experiment E2 is made,
                // disconnecting removes the device.
                string output = run.Run("menu Sim1 41025", "devicemenu Sim1", "call ProjectExperimentSupport AddPlatformToProject Sim1", "experiment new E2", "menu Sim1 41025", "devicemenu Sim1");
                Assert.Contains("Device menu Sim1:", output);
                Assert.Contains("Error: No device Sim1", output);
            }
        }

        [Fact]
        public void SelectionFollowsTheNavigatorAndTheProviderAndMovesOnRemoval()
        {
            using (var run = new HostRun())
            {
                // Both platforms are added with the same answer-then-41015 pattern, one after the
                // other.
                run.Run("detect SimGeneric Sim1", "detect SimGeneric Sim2", "experiment new E1", "answer ok Sim1", "command 41015", "answer ok Sim2", "command 41015");
                // Selection is driven from the navigator and from the provider with source Other.
                // Sim1 and then Sim2 are removed, each confirmed with a queued yes.
                string output = run.Run("select Sim2", "call SelectedPlatformProvider SetSelectedPlatform Sim1 Device Other", "tree", "answer yes", "remove Sim1", "call SelectedPlatformProvider GetSelectedPlatform",
                    "answer yes", "remove Sim2", "call SelectedPlatformProvider GetSelectedPlatform");
                // Selecting in the navigator fills the property grid and raises a change from no
                // platform to Sim2, tagged ProjectExperimentSupport.
                Assert.Contains("Property grid: Device Sim2\nHost SelectedPlatformChanged  -> Sim2 (ProjectExperimentSupport)", output);
                Assert.Contains("Host SelectedPlatformChanged Sim2 -> Sim1 (Other)", output);
                Assert.Contains("[Platform] Sim1 icon=1 state=5 [x] selected", output);
                // Removing the selected Sim1 moves the selection to the remaining Sim2. Removing
                // Sim2 then leaves the selection empty.
                Assert.Contains("Host SelectedPlatformChanged Sim1 -> Sim2 (Other)", output);
                Assert.Contains("SelectedPlatformProvider.GetSelectedPlatform: Sim2", output);
                Assert.Contains("Host SelectedPlatformChanged Sim2 ->  (Other)", output);
                // Carriage returns are stripped so the newline right after the empty result
                // matches whatever line ending the output uses.
                Assert.Contains("SelectedPlatformProvider.GetSelectedPlatform: \n", output.Replace("\r", string.Empty));
                // When Sim1 is in the project and Sim2 is selected, closing the experiment moves
                // the selection to Sim1.
                Assert.Contains("Host SelectedPlatformChanged Sim2 -> Sim1 (Other)", run.Run("answer ok Sim1", "command 41015", "answer ok Sim2", "command 41015",
                    "project add Sim1", "select Sim2", "experiment close"));
            }
        }

        [Fact]
        public void NavigatorMenusOfEachItemKindRunToTheirHandlers()
        {
            using (var run = new HostRun())
            {
                // Setup adds Sim1, an ExperimentTreeApplication App1 and a simulation time group,
                // so every item kind has a node to open a menu on.
                run.Run(AddSim1.Concat(new[] { "detect ExperimentTreeApplication App1", "answer ok App1", "devicemenu App1 336", "menu Platforms 41077" }).ToArray());
                // Menus are opened on the experiment, Platforms, the group and Application. The
                // description is edited with Hello, shown again on cancel, cleared and shown once
                // more. The scenario ends with the file import, 41090 on Sim1, and the Sim1 menu
                // while online.
                string output = run.Run("menu E1", "menu Platforms", "menu " + SyncGroup(run), "menu Application", "answer ok Hello", "menu Application 2", "answer cancel", "menu Application 2",
                    "menu Application 1", "answer cancel", "menu Application 2", "menu Platforms 41092", "menu Sim1 41090", "online on", "menu Sim1");
                Assert.Contains("Menu E1:\n  41020 Add Platform/Device...\n  41092 Add Platforms/Devices from File...\n", output);
                Assert.Contains("  41077 Add Simulation Time Group", output);
                Assert.Contains("  41078 Configure Simulation Time Group...\n  41080 Rename Simulation Time Group...", output);
                Assert.Contains("Menu Application:\n  1 Clear Description\n  2 Edit Description...", output);
                Assert.Contains("Dialog \"Edit Description\": [Hello] | Description of App1:", output);
                // After Clear Description, the next edit dialog is prefilled empty. Its cancel
                // answer is queued before the dialog opens.
                Assert.Contains("Menu Application 1 done\nAnswer queued: cancel\nDialog \"Edit Description\": [] | Description of App1:", output);
                Assert.Contains("Host OpenAddMultiplePlatformsDialog\nMenu Platforms 41092 done", output);
                Assert.Contains("Host RefreshInterfaceConnections", output);
                // While online, Start Online Calibration is listed with a leading minus.
                Assert.Contains("  -41032 Start Online Calibration", output);
            }
        }

        [Fact]
        public void DeviceEntriesRunTheDeviceHandlerOrItsWizard()
        {
            using (var run = new HostRun())
            {
                run.Run(AddSim1);
                // Device entries 65537 and 131074 are the device's own Clear Description and Edit
                // Description entries. The scenario edits to Hello, reopens with cancel, clears,
                // and reopens with cancel again.
                string output = run.Run("menu Sim1", "answer ok Hello", "menu Sim1 131074", "answer cancel", "menu Sim1 131074", "menu Sim1 65537", "answer cancel", "menu Sim1 131074");
                Assert.Contains("  65537 Clear Description\n  131074 Edit Description...", output);
                Assert.Contains("Dialog \"\": ok Hello", output);
                Assert.Contains("Dialog \"\": [Hello] | Description of Sim1:", output);
                Assert.Contains("Menu Sim1 65537 done", output);
                // EndsWith pins the final order: empty prefill, the echoed cancel, and then the
                // done line.
                Assert.EndsWith("Dialog \"\": [] | Description of Sim1:\nDialog \"\": cancel\nMenu Sim1 131074 done\n", output);
            }
        }
    }
}
