/*
 * Tests simulation time groups: creating them and configuring their members and master. It also
 * covers renaming and deleting them, the refusals while online, the group a VEOS platform gets
 * automatically, the master recomputed on going online, and the automation calls. TwoSims sets up
 * two platforms. Id resolves a display name to a platform id through the AddPlatformProvider
 * feature. GroupOf prints the group that holds a platform, and its output also yields the group
 * id.
 */
using torneTec.PlatformManagement.FeatureProvider.IxvaZo;
using Xunit;

namespace Tests
{
    public class SyncGroupTests
    {
        /// <summary>
        /// Each "answer ok SimN" is queued just before the "devicemenu SimN 336" that consumes it.
        /// </summary>
        private static readonly string[] TwoSims = { "detect SimGeneric Sim1", "detect SimGeneric Sim2", "experiment new E1", "answer ok Sim1", "devicemenu Sim1 336", "answer ok Sim2", "devicemenu Sim2 336" };

        /// <summary>
        /// GetFeature("AddPlatform") must return an AddPlatformProvider, or the cast throws.
        /// </summary>
        private static string Id(HostRun run, string name) => ((AddPlatformProvider)run.Session.FeatureManager.GetFeature("AddPlatform")).GetPlatformID(name);

        /// <summary>
        /// Prints "null" when the platform belongs to no group. Otherwise the second
        /// space-separated token is the group id, as the automation test parses it.
        /// </summary>
        private static string GroupOf(HostRun run, string platform) => run.Run("call AddPlatform GetSyncGroupByContainingPlatform " + Id(run, platform));

        [Fact]
        public void AddGivesANewGroupWithAUniqueNameAndItsNode()
        {
            using (var run = new HostRun())
            {
                // Two adds give "SyncGroup 1" and "SyncGroup 2", so a new group takes the next
                // unused number.
                string output = run.Run("experiment new E1", "menu Platforms 41077", "menu Platforms 41077", "tree");
                Assert.Contains("Menu Platforms 41077 done", output);
                Assert.Contains("\"SyncGroup 1\"", output);
                Assert.Contains("\"SyncGroup 2\"", output);
            }
        }

        [Fact]
        public void AddIsRefusedWithoutTheFeature()
        {
            using (var run = new HostRun())
            {
                // With AddSimulationTimeGroups off, the add is refused and no group node appears.
                string output = run.Run("experiment new E1", "feature PlatformManagement.AddSimulationTimeGroups off", "menu Platforms 41077", "tree");
                Assert.Contains("Message: Error 5: This action is not allowed.", output);
                Assert.DoesNotContain("[SyncGroup]", output);
            }
        }

        [Fact]
        public void ConfigureTakesTheChosenMembersAndSetsTheReferenceClockMaster()
        {
            using (var run = new HostRun())
            {
                run.Run(TwoSims);
                // The queued answer names Sim1 and Sim2 as the members the configure dialog should
                // take. The getter calls then read each platform's master and member flags.
                string output = run.Run("menu Platforms 41077", "answer ok Sim1;<;Sim2;<", "menu \"SyncGroup 1\" 41078", "tree",
                    "call AddPlatform.GetPlatform:Sim1 get_SyncGroupMaster", "call AddPlatform.GetPlatform:Sim2 get_SyncGroupMaster", "call AddPlatform.GetPlatform:Sim2 get_SyncGroupMember");
                // The dialog lists both platforms as available, with the starred "<automatic>" as
                // the preferred master.
                Assert.Contains("Available platforms |  | Sim1, Sim2 | Preferred master: | *<automatic> | Simulation time group: SyncGroup 1", output);
                // The regex requires both members to appear as child nodes directly under the
                // group node, Sim1 first. Carriage returns are stripped so "\n" matches.
                Assert.Matches("\"SyncGroup 1\" icon=0 state=0\n +\\[SyncGroupChild\\] \\S+ \"Sim1\"[^\n]*\n +\\[SyncGroupChild\\] \\S+ \"Sim2\"", output.Replace("\r", string.Empty));
                // With an automatic master, Sim1 becomes master and Sim2 is only a member.
                Assert.Contains("Sim1.get_SyncGroupMaster: True", output);
                Assert.Contains("Sim2.get_SyncGroupMaster: False", output);
                Assert.Contains("Sim2.get_SyncGroupMember: True", output);
            }
        }

        [Fact]
        public void ConfigureOffersNoPlatformOfAnotherGroupAndAsksToRunAllModelsInRealTime()
        {
            using (var run = new HostRun())
            {
                // A VEOS platform is added and its real-time flag is cleared. Then a group is made
                // and configured with Sim1, and the VEOS platform's own SimulationTimeGroup 1 is
                // configured with OK.
                string output = run.Run("detect SimGeneric Sim1", "experiment new E1", "answer ok Sim1", "devicemenu Sim1 336", "answer ok VEOS", "command 41015",
                    "call AddPlatform.GetPlatform:VEOSUserInterface set_ModelIsExecutedInRealTime false", "menu Platforms 41077", "answer ok", "menu \"SyncGroup 1\" 41078",
                    "answer ok Sim1;<", "answer ok", "menu \"SimulationTimeGroup 1\" 41078", "call AddPlatform.GetPlatform:VEOSUserInterface get_ModelIsExecutedInRealTime");
                // VEOSUserInterface is not offered for SyncGroup 1 because it already belongs to
                // its own group.
                Assert.Contains("Available platforms |  | Sim1 | Preferred master: | *<automatic> | Simulation time group: SyncGroup 1", output);
                // Configuring the VEOS group asks question 57. Answering OK sets
                // ModelIsExecutedInRealTime back to True.
                Assert.Contains("Question 57: answered OK", output);
                Assert.Contains("get_ModelIsExecutedInRealTime: True", output);
            }
        }

        [Fact]
        public void RenameRefusesAnEmptyOrTakenNameAndTheNodeFollows()
        {
            using (var run = new HostRun())
            {
                // Three renames of SyncGroup 1 are tried: an empty name, the taken name "SyncGroup
                // 2", and "Group A".
                string output = run.Run("experiment new E1", "menu Platforms 41077", "menu Platforms 41077",
                    "answer ok \"\"", "menu \"SyncGroup 1\" 41080", "answer ok \"SyncGroup 2\"", "menu \"SyncGroup 1\" 41080",
                    "answer ok \"Group A\"", "menu \"SyncGroup 1\" 41080", "tree");
                Assert.Contains("Enter a name.", output);
                Assert.Contains("A simulation time group with this name already exists.", output);
                Assert.Contains("\"Group A\"", output);
                // Only the last tree is searched, because earlier output still names SyncGroup 1.
                Assert.DoesNotContain("\"SyncGroup 1\"", output.Substring(output.LastIndexOf("[Project]")));
            }
        }
    
        [Fact]
        public void DeleteAsksWhenTheGroupHasMembersAndRemovesThemWithTheNodes()
        {
            using (var run = new HostRun())
            {
                run.Run(TwoSims);
                // Each platform is put into its own group by calling the automation method with
                // its id and the group's quoted name.
                run.Run("menu Platforms 41077", "menu Platforms 41077",
                    "call AddPlatform AddPlatformObjectToSyncGroup " + Id(run, "Sim1") + " \"SyncGroup 1\"", "call AddPlatform AddPlatformObjectToSyncGroup " + Id(run, "Sim2") + " \"SyncGroup 2\"");
                // The menu delete of group 1 and the remove of group 2 each ask question 59, since
                // both groups have a member. Splitting and subtracting one counts the occurrences.
                string output = run.Run("answer ok", "menu \"SyncGroup 1\" 41079", "answer ok", "remove \"SyncGroup 2\"", "tree");
                Assert.Equal(2, output.Split(new[] { "Question 59: answered OK" }, System.StringSplitOptions.None).Length - 1);
                Assert.Contains("Removed SyncGroup 2", output);
                Assert.DoesNotContain("[SyncGroup", output);
                // Deleting the group also takes Sim1 out of it, so no group contains Sim1
                // afterwards.
                Assert.Contains(".GetSyncGroupByContainingPlatform: null", GroupOf(run, "Sim1"));
            }
        }

        [Fact]
        public void DeclinedDeleteKeepsTheGroupAndItsMembers()
        {
            using (var run = new HostRun())
            {
                run.Run(TwoSims);
                run.Run("menu Platforms 41077", "call AddPlatform AddPlatformObjectToSyncGroup " + Id(run, "Sim1") + " \"SyncGroup 1\"");
                // Answering no keeps the group, and its child node stays in the tree.
                string output = run.Run("answer no", "menu \"SyncGroup 1\" 41079", "tree");
                Assert.Contains("Question 59: answered No", output);
                Assert.Contains("[SyncGroupChild]", output);
            }
        }

        [Fact]
        public void ConfigureRenameAndDeleteAreRefusedWhileOnline()
        {
            using (var run = new HostRun())
            {
                // While online, configure, rename and delete are each refused, and remove keeps
                // the group. No dialog opens at all.
                string output = run.Run("experiment new E1", "menu Platforms 41077", "online on",
                    "menu \"SyncGroup 1\" 41078", "menu \"SyncGroup 1\" 41080", "menu \"SyncGroup 1\" 41079", "remove \"SyncGroup 1\"");
                Assert.Contains("cannot be configured in its current state", output);
                Assert.Contains("cannot be renamed in its current state", output);
                Assert.Contains("cannot be deleted in its current state", output);
                Assert.Contains("Kept SyncGroup 1", output);
                Assert.DoesNotContain("Dialog", output);
            }
        }

        [Fact]
        public void AVeosPlatformGetsItsOwnGroupWhoseMembershipFollowsItsRenameAndRemoval()
        {
            using (var run = new HostRun())
            {
                // Adding VEOS creates SimulationTimeGroup 1 with the platform as its member. The
                // platform is renamed to MyVeos, removed with a confirmed yes, and the tree is
                // printed after each step.
                string output = run.Run("experiment new E1", "answer ok VEOS", "command 41015", "tree",
                    "answer ok MyVeos", "menu VEOSUserInterface 41081", "tree", "answer yes", "remove MyVeos", "tree");
                // Splitting on "[Project]" puts the text before the first tree at index 0, so
                // trees[1] to trees[3] are the three printed trees.
                string[] trees = output.Replace("\r", string.Empty).Split(new[] { "[Project]" }, System.StringSplitOptions.None);
                Assert.Matches("\"SimulationTimeGroup 1\" icon=0 state=0\n +\\[SyncGroupChild\\] \\S+ \"VEOSUserInterface\"", trees[1]);
                Assert.Contains("[SyncGroupChild]", trees[2]);
                // The member node shows the new name, so membership follows the rename. After
                // removal the group stays but has no members.
                Assert.Contains("\"MyVeos\"", trees[2].Substring(trees[2].IndexOf("[SyncGroupChild]")));
                Assert.Contains("\"SimulationTimeGroup 1\"", trees[3]);
                Assert.DoesNotContain("[SyncGroupChild]", trees[3]);
            }
        }

        [Fact]
        public void GoingOnlineRecomputesTheClocksAndStopsAtTheLicence()
        {
            using (var run = new HostRun())
            {
                run.Run(TwoSims);
                run.Run("menu Platforms 41077", "call AddPlatform AddPlatformObjectToSyncGroup " + Id(run, "Sim1") + " \"SyncGroup 1\"");
                // Sim1's master flag is read before and after starting global online calibration,
                // then calibration is stopped.
                string output = run.Run("call AddPlatform.GetPlatform:Sim1 get_SyncGroupMaster", "call SequenceController Run StartGlobalOnlineCalibration",
                    "call AddPlatform.GetPlatform:Sim1 get_SyncGroupMaster", "call SequenceController Run StopGlobalOnlineCalibration", "tree");
                Assert.Contains("Sim1.get_SyncGroupMaster: False", output);
                // Sim1 has no licence, so calibration does not start on it. Even so, the start
                // recomputes the clocks and makes Sim1 master.
                Assert.Contains("Warning 38: Online calibration is not started on the platform Sim1 because no license is available.", output);
                Assert.Contains("SequenceController.Run: [AnnounceGlobalOnlineCalibrationStarting, PrepareGlobalOnlineCalibrationStart, StartOnlineCalibrationOnPlatforms]", output);
                Assert.Contains("Sim1.get_SyncGroupMaster: True", output);
                Assert.Contains("SequenceController.Run: [StopOnlineCalibrationOnPlatforms, FinalizeGlobalOnlineCalibrationStop]", output);
                // Stopping calibration leaves Sim1 as a member of its group.
                Assert.Matches("\\[SyncGroupChild\\] \\S+ \"Sim1\" icon", output);
            }
        }

        [Fact]
        public void AutomationAddsAndRemovesPlatformsByGroupNameOrIdAndTellsAPlatformsGroup()
        {
            using (var run = new HostRun())
            {
                run.Run(TwoSims);
                run.Run("menu Platforms 41077");
                // Read before Sim1 joins any group, so the result is expected to be null.
                string group = GroupOf(run, "Sim1");
                run.Run("call AddPlatform AddPlatformObjectToSyncGroup " + Id(run, "Sim1") + " \"SyncGroup 1\"");
                // Takes the group id from the second token of the GroupOf output.
                string guid = GroupOf(run, "Sim1").Trim().Split(' ')[1];
                // Sim2 joins group 1 by its id rather than its name. A second group is made, and
                // with automation on, Sim1 is moved to it. Sim1 is then removed from group 1 by
                // id.
                string output = run.Run("call AddPlatform AddPlatformObjectToSyncGroup " + Id(run, "Sim2") + " " + guid, "menu Platforms 41077", "automation on",
                    "call AddPlatform AddPlatformObjectToSyncGroup " + Id(run, "Sim1") + " \"SyncGroup 2\"", "automation off", "tree",
                    "call AddPlatform RemovePlatformObjectFromSyncGroup " + Id(run, "Sim1") + " " + guid, "tree");
                Assert.Contains(": null", group);
                Assert.Matches("\\[SyncGroup\\] " + guid + " \"SyncGroup 1\"", output);
                // A platform already in one group cannot be added to another. The call reports an
                // error and Sim1 stays in group 1.
                Assert.Contains("Error: The platform is already in another simulation time group.", output);
                Assert.Contains(guid, GroupOf(run, "Sim2"));
                Assert.Contains(": null", GroupOf(run, "Sim1"));
                // trees[1] is printed before Sim1's removal and trees[2] after, so Sim1's child
                // node appears only in the first, while Sim2's remains.
                string[] trees = output.Split(new[] { "[Project]" }, System.StringSplitOptions.None);
                Assert.Contains("[SyncGroupChild] " + Id(run, "Sim1"), trees[1]);
                Assert.DoesNotContain("[SyncGroupChild] " + Id(run, "Sim1"), trees[2]);
                Assert.Contains("[SyncGroupChild] " + Id(run, "Sim2"), trees[2]);
            }
        }
    }
}
