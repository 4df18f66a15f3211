/*
 * Exercises the automation collection of experiment platforms reached through the platform object
 * manager, calling each member by appending its name and arguments to the Platforms prefix after a
 * new experiment is created. The tests check adding by type, under a custom name and from detected
 * devices, and lookup by index or name. They also check removal with confirmation, renaming, and
 * clearing and refilling when the experiment closes and loads. Refusals for a denied configuration
 * feature and an instance limit are checked too. Results are read from the printed lines, mostly
 * with regular expressions because platform ids differ between runs.
 */
using Xunit;

namespace Tests
{
    public class PlatformCollectionTests
    {
        // The automation collection of the experiment platforms, as the host's platform object manager hands it out.
        private const string Platforms = "call PlatformObjectManager.GetPlatformObjects:Experiment ";

        [Fact]
        public void AddCreatesAPlatformOfTheTypeInTheExperiment()
        {
            using (var run = new HostRun())
            {
                string output = run.Run("experiment new E1", Platforms + "Add Ecu", Platforms + "Count", "tree");
                // The id in parentheses differs per run, so only a run of non-space characters is
                // matched there.
                Assert.Matches("Experiment.Add: Ecu \\(\\S+\\)", output);
                Assert.Contains("Experiment.Count: 1", output);
                Assert.Contains("\"Ecu\" icon=0", output);
            }
        }

        [Fact]
        public void AddWithCustomNameRefusesInvalidReservedAndTakenNames()
        {
            using (var run = new HostRun())
            {
                // Four attempts: a valid name, one containing '?', the name calculated, and MyEcu
                // again; only the first is expected to be added, so Count stays 1.
                string output = run.Run("experiment new E1", Platforms + "AddWithCustomName Ecu MyEcu", Platforms + "AddWithCustomName Ecu bad?name",
                    Platforms + "AddWithCustomName Ecu calculated", Platforms + "AddWithCustomName Ecu MyEcu", Platforms + "Count");
                Assert.Matches("AddWithCustomName: MyEcu \\(\\S+\\)", output);
                Assert.Contains("Error: The platform name 'bad?name' is invalid.", output);
                Assert.Contains("Message: Error 4: The platform name 'calculated' is invalid.", output);
                // The second MyEcu is expected to be refused with the generic range message
                // instead of a name-specific one.
                Assert.Contains("Error: Value does not fall within the expected range.", output);
                Assert.Contains("Experiment.Count: 1", output);
            }
        }

        [Fact]
        public void AddExistingPlatformTakesADetectedDeviceByNameOrIndex()
        {
            using (var run = new HostRun())
            {
                // Sim2 is taken by name, index 0 is expected to resolve to Sim1, and taking Sim2
                // again is refused; the enumeration lists the platforms in the order they were
                // added.
                string output = run.Run("detect SimGeneric Sim1", "detect SimGeneric Sim2", "experiment new E1", Platforms + "AddExistingPlatform Sim2",
                    Platforms + "AddExistingPlatform 0", Platforms + "AddExistingPlatform Sim2", Platforms + "GetEnumerator");
                Assert.Contains("AddExistingPlatform: True\nCoordinator PlatformAdded Sim1", output.Replace("\r", string.Empty));
                Assert.Contains("Error: Platform is already in use", output);
                // The 36-character pattern matches a GUID written in hyphenated form.
                Assert.Matches("GetEnumerator: \\[Sim2 \\([0-9a-f-]{36}\\), Sim1 \\([0-9a-f-]{36}\\)\\]", output);
            }
        }

        [Fact]
        public void AddExistingWithCustomNameTakesADetectedDeviceUnderTheName()
        {
            using (var run = new HostRun())
            {
                // Taking Sim1 under the name Ecu collides with the platform just added and gets
                // the range error. Under MySim it succeeds, a further try as Other is refused
                // because Sim1 is already in use, and renaming Ecu to MySim fails.
                string output = run.Run("detect SimGeneric Sim1", "experiment new E1", Platforms + "Add Ecu", Platforms + "AddExistingWithCustomName Sim1 Ecu",
                    Platforms + "AddExistingWithCustomName Sim1 MySim", Platforms + "AddExistingWithCustomName Sim1 Other", Platforms + "Item MySim", Platforms + "Rename Ecu MySim", "tree");
                Assert.Contains("Error: Value does not fall within the expected range.", output);
                Assert.Contains("AddExistingWithCustomName: True", output);
                Assert.Contains("Error: Platform is already in use", output);
                Assert.Matches("Item: MySim \\([0-9a-f-]{36}\\)", output);
                Assert.Contains("Error: Renaming the device failed.", output);
                // The tree shows the platform under MySim.
                Assert.Matches("\\[Platform\\] [0-9a-f-]{36} \"MySim\"", output);
            }
        }

        [Fact]
        public void AddProjectPlatformIsAlwaysRefused()
        {
            using (var run = new HostRun())
            {
                // Sim1 is a detected device, yet adding it as a project platform is still refused.
                string output = run.Run("detect SimGeneric Sim1", "experiment new E1", Platforms + "AddProjectPlatform Sim1");
                Assert.Contains("Error: Global platforms/devices are no longer supported", output);
            }
        }

        [Fact]
        public void CountContainsItemAndEnumerationShowTheExperimentPlatforms()
        {
            using (var run = new HostRun())
            {
                // Item 1 is expected to give B, the second platform added; Contains 5 is expected
                // False and Contains A True.
                string output = run.Run("experiment new E1", Platforms + "AddWithCustomName Ecu A", Platforms + "AddWithCustomName Ecu B", Platforms + "Count",
                    Platforms + "Item 1", Platforms + "Contains 5", Platforms + "Contains A", Platforms + "Item A", Platforms + "GetEnumerator");
                Assert.Contains("Count: 2", output);
                Assert.Matches("Item: B \\(\\S+\\)", output);
                Assert.Contains("Contains: False", output);
                Assert.Contains("Contains: True", output);
                Assert.Matches("Item: A \\(\\S+\\)", output);
                Assert.Matches("GetEnumerator: \\[A \\(\\S+\\), B \\(\\S+\\)\\]", output);
            }
        }

        [Fact]
        public void RemoveAndRemoveAllTakePlatformsOutOfTheExperiment()
        {
            using (var run = new HostRun())
            {
                // Each answer yes comes before the call whose confirmation it answers: one for
                // Remove of A and two for RemoveAll of the remaining two platforms.
                string output = run.Run("experiment new E1", Platforms + "AddWithCustomName Ecu A", Platforms + "AddWithCustomName Ecu B", Platforms + "AddWithCustomName Ecu C",
                    "answer yes", Platforms + "Remove 0", Platforms + "GetEnumerator", "answer yes", "answer yes", Platforms + "RemoveAll", Platforms + "Count", "tree");
                Assert.Contains("Question 61: answered Yes", output);
                // Removing a platform is expected to send a global notification with the
                // parameters Control and PlatformRemoved.
                Assert.Contains("GlobalNotification 100 Control,PlatformRemoved", output);
                Assert.Matches("GetEnumerator: \\[B \\(\\S+\\), C \\(\\S+\\)\\]", output);
                Assert.Contains("RemoveAll: True", output);
                Assert.Contains("Count: 0", output);
                // Only the last tree listing is checked: after its [Project] line no [Platform]
                // entry may follow.
                Assert.DoesNotContain("[Platform] ", output.Substring(output.LastIndexOf("[Project]")));
            }
        }

        [Fact]
        public void RenameGivesThePlatformTheNewName()
        {
            using (var run = new HostRun())
            {
                string output = run.Run("experiment new E1", Platforms + "Add Ecu", Platforms + "Rename 0 MyEcu", Platforms + "GetEnumerator", "tree");
                // The renamed notice is expected to carry the old and the new name.
                Assert.Matches("Host PlatformRenamed .*: Ecu -> MyEcu", output);
                Assert.Matches("GetEnumerator: \\[MyEcu \\(\\S+\\)\\]", output);
                Assert.Contains("\"MyEcu\" icon=0", output);
            }
        }

        [Fact]
        public void TheListIsClearedWhenTheExperimentClosesAndRefilledWhenOneLoads()
        {
            using (var run = new HostRun())
            {
                // A new directory under the temp path for each run keeps the saved experiments of
                // different runs apart.
                string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Collection" + System.Guid.NewGuid().ToString("N"), "E1");
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
                string output = run.Run("experiment new E1", Platforms + "Add Ecu", "experiment save " + file, "experiment close", Platforms + "Count",
                    "experiment load " + file, Platforms + "GetEnumerator");
                // The newline after 0 makes the check fail on a longer count such as 01 or 0
                // followed by other text.
                Assert.Contains("Count: 0\n", output.Replace("\r", string.Empty));
                Assert.Matches("GetEnumerator: \\[Ecu \\(\\S+\\)\\]", output);
            }
        }

        [Fact]
        public void ADeniedConfigurationRefusesTheChangingMembersWithItsMessage()
        {
            using (var run = new HostRun())
            {
                // With the ConfigurePlatforms feature off, four actions are tried: the menu
                // command and three changing collection members.
                string output = run.Run("experiment new E1", Platforms + "Add Ecu", "feature PlatformManagement.ConfigurePlatforms off", "menu Ecu 41024",
                    Platforms + "Add Ecu", Platforms + "Rename 0 X", Platforms + "RemoveAll", Platforms + "Count");
                // Splitting on the message yields one more piece than it has occurrences, so
                // exactly four refusals are expected; Count stays at the one platform added before
                // the feature was switched off.
                Assert.Equal(4, output.Split(new[] { "This action is not allowed." }, System.StringSplitOptions.None).Length - 1);
                Assert.Contains("Count: 1", output);
            }
        }

        [Fact]
        public void AddIsRefusedOverTheInstanceLimitOfTheType()
        {
            using (var run = new HostRun())
            {
                // The second Add of GenericModulePlatform is expected to hit the limit of one
                // instance, so Count stays 1.
                string output = run.Run("experiment new E1", Platforms + "Add GenericModulePlatform", Platforms + "Add GenericModulePlatform", Platforms + "Count");
                Assert.Contains("Error: The maximum number of 1 instances is reached.", output);
                Assert.Contains("Count: 1", output);
            }
        }
    }
}
