/*
 * Drives scripted host sessions through HostRun to check how platforms are added, detected, named,
 * removed and looked up in an experiment. Each test opens its own HostRun, feeds it text commands
 * in order, and asserts on the log text that Run returns. An answer such as "answer ok X" is
 * queued before the command whose dialog consumes it; a question with no queued answer is answered
 * No. Some tests also read the experiment's platform tree or wizard page models directly through
 * run.Session.
 */
using System.Linq;
using torneTec.Common.FeatureManager;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.Internal;
using torneTec.PlatformManagement.ControlLibrary.Controllers;
using Xunit;

namespace Tests
{
    public class AddPlatformTests
    {
        [Fact]
        public void AddWizardAddsNewInstancesUnderUniqueNamesAndRemembersTheType()
        {
            using (var run = new HostRun())
            {
                // The first add gets the queued name GenericModulePlatform and the second add only
                // a bare "answer ok", which the assertions below expect to come out as
                // GenericModulePlatform_2.
                string output = run.Run("experiment new E1", "answer ok GenericModulePlatform", "command 41015", "answer ok", "menu E1 41020",
                    "detect GenericModulePlatform MP1 P1", "answer ok Detected MP1", "command 41015", "tree");

                // The trailing newline pins this entry to the exact name, so the _2 entry cannot
                // satisfy it; carriage returns are stripped so the match holds whatever line
                // ending the log uses.
                Assert.Contains("Coordinator PlatformAdded GenericModulePlatform\n", output.Replace("\r", string.Empty));
                Assert.Contains("*GenericModulePlatform:", output);
                Assert.Contains("Coordinator PlatformAdded GenericModulePlatform_2", output);
                Assert.Contains("Detected MP1 (GenericModulePlatform)", output);
                Assert.Contains("[Platform] MP1 icon=1", output);
                Assert.Contains("[MpMember] eRapidProtoPlatformRTI1006 \"P1\"", output);
                // No error may be logged at any point of the run.
                Assert.DoesNotContain("Logged:", output);
            }
        }

        [Fact]
        public void AddCommandNeedsAnExperimentAndThePermission()
        {
            using (var run = new HostRun())
            {
                // Before any experiment exists, the UI query reports enabled False and running the
                // command is refused as disabled; both log lines are adjacent, so one match checks
                // them.
                Assert.Contains("Command 41015: enabled False\nCommand 41015: disabled", run.Run("ui 41015", "command 41015").Replace("\r", string.Empty));
                // The feature is switched off after the UI query, so the command still reports
                // enabled True yet is refused with Error 5 and opens no dialog.
                string output = run.Run("experiment new E1", "ui 41015", "feature PlatformManagement.AddPlatforms off", "command 41015");

                Assert.Contains("Command 41015: enabled True", output);
                Assert.Contains("Error 5: This action is not allowed.", output);
                Assert.DoesNotContain("Dialog", output);
            }
        }

        [Fact]
        public void WizardForLicensedTypesOnlyListsNoneSinceEveryLicenceIsRefused()
        {
            using (var run = new HostRun())
            {
                run.Run("experiment new E1");
                // Single throws unless exactly one add-platform property object comes back; the
                // test then reads its controller's model directly instead of going through the
                // dialog.
                var page = (IControllerBase)run.Session.ProjectExperimentSupport.RequestWizardPages(1)
                    .Select(p => p.PropertyObject).OfType<IAddPlatformPropertyObjectInternal>().Single().Controller;

                Assert.Empty(((AddPlatformModel)page.Model).Texts);
                // The same lookup with argument 2 must give a non-empty text list, so the empty
                // list above depends on the argument passed.
                Assert.NotEmpty(((AddPlatformModel)((IControllerBase)run.Session.ProjectExperimentSupport.RequestWizardPages(2)
                    .Select(p => p.PropertyObject).OfType<IAddPlatformPropertyObjectInternal>().Single().Controller).Model).Texts);
            }
        }

        [Fact]
        public void DetectedDeviceIsAddedUnderAValidatedName()
        {
            using (var run = new HostRun())
            {
                // Item 336 is reported visible even for the name "x", which was never detected.
                Assert.Contains("DMContextMenuProvider.GetMenuItemVisible: True", run.Run("call DMContextMenuProvider GetMenuItemVisible x 336"));
                // The three queued answers before "devicemenu Sim2 336" are consumed in turn:
                // "Rig" is already taken, "Rig 2" is rejected as invalid, and "Rig2" is accepted;
                // the final "devicemenu Sim2" lists the menu after Sim2 was added.
                string output = run.Run("detect SimGeneric Sim1", "detect SimGeneric Sim2", "experiment new E1", "devicemenu Sim1",
                    "answer ok Rig", "devicemenu Sim1 336", "answer ok Rig", "answer ok Rig 2", "answer ok Rig2", "devicemenu Sim2 336", "devicemenu Sim2", "tree");

                Assert.Contains("336 Add device to experiment\n", output.Replace("\r", string.Empty));
                Assert.Contains("The name is already in use.", output);
                Assert.Contains("\"Rig\" icon", output);
                Assert.Contains("The name is not valid.", output);
                Assert.Contains("\"Rig2\" icon", output);
                Assert.Contains("336 Add device to experiment (disabled)", output);
            }
        }

        [Fact]
        public void RemoveAsksIsRefusedOnlineAndReleasesTheName()
        {
            using (var run = new HostRun())
            {
                run.Run("detect SimGeneric Sim1", "experiment new E1", "answer ok Rig", "devicemenu Sim1 336");
                // The first remove finds no queued answer, so question 61 is answered No and
                // nothing is removed; the second is refused with Error 60 while online; only the
                // third, after "answer yes", removes Rig.
                string output = run.Run("remove Rig", "online on", "remove Rig", "online off", "answer yes", "remove Rig", "call AddPlatform PlatformDisplayNames");

                Assert.Contains("Question 61: no answer queued, answered No", output);
                Assert.Contains("Error 60: The platform cannot be removed while the experiment is online.", output);
                Assert.Contains("Coordinator PlatformRemoved Rig", output);
                Assert.Contains("Removed Rig", output);
                Assert.Contains("AddPlatform.PlatformDisplayNames: []", output);
                // Rig was released by the removal, so the same name can be added again.
                Assert.Contains("Coordinator PlatformAdded Rig", run.Run("answer ok Rig", "devicemenu Sim1 336"));
                // Rack has members P1 and P2; after Rack is removed and added again, P2 is
                // expected to resolve to the id with suffix _2.
                Assert.Contains("AddPlatform.GetPlatformID: eRapidProtoPlatformRTI1006_2", run.Run("detect GenericModulePlatform Rack P1 P2", "answer ok Rack", "devicemenu Rack 336",
                    "answer yes", "remove Rack", "answer ok Rack", "devicemenu Rack 336", "call AddPlatform GetPlatformID P2"));
            }
        }

        [Fact]
        public void RemovingASyncGroupChildOnlyDropsTheChildNode()
        {
            using (var run = new HostRun())
            {
                run.Run("experiment new E1", "answer ok VEOS", "command 41015");
                // The name of the platform root's first child is passed to the sync group lookup
                // after the removal.
                string id = ((HostExperiment)run.Session.ProjectExperimentSupport.GetActiveExperiment()).PlatformRoot.Children.First().Name;
                string output = run.Run("remove \"SimulationTimeGroup 1/VEOSUserInterface\"", "tree", "call AddPlatform GetSyncGroupByContainingPlatform " + id);

                Assert.Contains("Removed SimulationTimeGroup 1/VEOSUserInterface", output);
                Assert.Contains("GetSyncGroupByContainingPlatform: null", output);
                Assert.DoesNotContain("[SyncGroupChild]", output);
                Assert.Contains("\"VEOSUserInterface\" icon", output);
                // Removing the group child asks no confirmation question.
                Assert.DoesNotContain("Question 61", output);
            }
        }

        [Fact]
        public void PlatformsAreFoundByIdAndDisplayName()
        {
            using (var run = new HostRun())
            {
                run.Run("experiment new E1", "answer ok XilApi", "command 41015");
                // Single requires that XilApi is the only top-level item under the platform root.
                string id = ((HostExperiment)run.Session.ProjectExperimentSupport.GetActiveExperiment()).PlatformRoot.Children.Single().Name;
                string output = run.Run("call AddPlatform GetPlatformID XilApi", "call AddPlatform GetPlatform " + id, "call AddPlatform GetPlatformDisplayName " + id,
                    "call AddPlatform GetPlatforms Experiment", "call AddPlatform GetExperimentPlatformNames", "call AddPlatform SupportedPlatforms");

                // GetPlatformID maps the display name to the generated id, and the calls that
                // follow map that id back to the platform and its display name.
                Assert.Contains("AddPlatform.GetPlatformID: " + id, output);
                Assert.Contains("AddPlatform.GetPlatform: XilApi (" + id + ")", output);
                Assert.Contains("AddPlatform.GetPlatformDisplayName: XilApi", output);
                Assert.Contains("AddPlatform.GetPlatforms: [XilApi (" + id + ")]", output);
                Assert.Contains("AddPlatform.GetExperimentPlatformNames: [" + id + "]", output);
                Assert.Contains("XilApi=[torneTec.PlatformObjects.XilApiPlatform.1, A platform reached through the test interface.", output);
            }
        }
    }
}
