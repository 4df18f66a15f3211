/*
 * Checks that experiments and projects come back the same after saving, loading and legacy
 * migration, that the variable description sequences reach the device, and how platform
 * configuration export, import and the platform check behave. Each test runs a scripted HostRun
 * session and asserts on its log text; files are written into fresh temporary folders from
 * NewFolder. Tree dumps are compared through Items, which reduces the "tree" output to the active
 * experiment's nested items without icons and flags. Fixture files are read from the Data folder
 * resolved relative to the test binaries.
 */
using System;
using System.IO;
using System.Linq;
using torneTec.Common.FeatureManager;
using Xunit;

namespace Tests
{
    public class ExperimentDataTests
    {
        /// <summary>
        /// Goes three levels up from the output directory and into Data; GetFullPath resolves the
        /// ".." parts into an absolute path.
        /// </summary>
        private static readonly string Data = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "Data"));

        private static string NewFolder()
        {
            // The "N" format gives 32 hex digits without hyphens, so every call makes a distinct
            // folder and tests never share files; the folders are not deleted afterwards.
            string folder = Path.Combine(Path.GetTempPath(), "ExperimentData" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Splitting on part yields one piece more than the number of non-overlapping occurrences;
        /// for example, "xAyAz" split on "A" gives three pieces, so the count is 2.
        /// </summary>
        private static int Count(string text, string part) => text.Split(new[] { part }, StringSplitOptions.None).Length - 1;

        /// <summary>The items of the active experiment as "[Kind] Name "DisplayName"", without icons and flags.</summary>
        private static string[] Items(string tree)
        {
            // Skips to the "* [Experiment]" line and drops it, then takes lines indented by at
            // least two spaces, which stops at the next top-level entry. Of those it keeps lines
            // indented by four or more spaces and cuts each at " icon=", so the comparison ignores
            // icon and state. If no experiment line exists, the result is empty.
            return tree.Replace("\r", string.Empty).Split('\n').SkipWhile(l => !l.StartsWith("* [Experiment]")).Skip(1)
                .TakeWhile(l => l.StartsWith("  ")).Where(l => l.StartsWith("    ")).Select(l => l.Split(new[] { " icon=" }, StringSplitOptions.None)[0]).ToArray();
        }

        [Fact]
        public void SavedExperimentLoadsAgainWithTheSameItemsBoundAndConnected()
        {
            string file = Path.Combine(NewFolder(), "E1");
            using (var run = new HostRun())
            {
                // Two devices are detected and added as Rig and VEOS; the dump is taken before
                // saving, for comparison with the one after loading.
                string before = run.Run("detect SimGeneric Sim1", "detect VEOSUserInterface V1", "experiment new E1", "answer ok Rig", "devicemenu Sim1 336",
                    "answer ok VEOS", "devicemenu V1 336", "menu Rig 41076", "tree");
                // Save, close and load use the same file within one session, so the second dump
                // reflects only what the file restored.
                string after = run.Run("experiment save " + file, "experiment close", "experiment load " + file, "tree", "command 41101");

                // Four nested items must exist before saving, and loading must reproduce them in
                // the same order.
                Assert.Equal(4, Items(before).Length);
                Assert.Equal(Items(before), Items(after));
                Assert.Contains("Inserted [SyncGroup] SimulationTimeGroup 1: bound", after);
                Assert.Contains("\"Rig\" icon=87", after);
                Assert.Contains("Coordinator PlatformConnected VEOS", after);
                Assert.DoesNotContain("Coordinator PlatformConnected Rig", after);
                Assert.Contains("Dialog \"Platform States\": VEOS / Failed", after);
                var platforms = ((HostExperiment)run.Session.ProjectExperimentSupport.GetActiveExperiment()).PlatformRoot.Children.Where(i => i.Kind == HostNavigatorItemKind.Platform);
                // Assert.All fails if any loaded platform item lacks the custom-remove flag or has
                // no unknown user data attached.
                Assert.All(platforms, i => Assert.True(i.CustomRemove && i.UserDataUnknown != null));
            }
            // A second, fresh HostRun loads the file, so the result cannot depend on state left by
            // the session that saved it.
            using (var run = new HostRun())
            {
                Assert.Contains("Inserted [Platform] VEOS: bound", run.Run("experiment load " + file));
            }
        }

        [Fact]
        public void OldExperimentGetsItsTimeGroupKeepsTheMasterAndDropsTheDiscontinuedPlatform()
        {
            string folder = NewFolder();
            // The copy gets SimulationTimeGroupSupported True inserted right after the opening
            // PlatformManagement tag; the untouched original is loaded first and the patched copy
            // second.
            File.WriteAllText(Path.Combine(folder, "Old"), File.ReadAllText(Path.Combine(Data, "Old")).Replace("<PlatformManagement>", "<PlatformManagement><SimulationTimeGroupSupported>True</SimulationTimeGroupSupported>"));
            using (var run = new HostRun())
            {
                // Loading the original warns about the unsupported Gateway and shows it hidden,
                // while veos-1 appears as a sync group child; the save below keeps master rig-1
                // but drops ap-1.
                string old = run.Run("experiment load " + Path.Combine(Data, "Old"), "tree", "experiment save " + Path.Combine(folder, "Saved"));
                string current = run.Run("experiment load " + Path.Combine(folder, "Old"), "tree");

                Assert.Contains("Warning 43: The platform Gateway of type pfmPlatformTypeAccessPoint is not supported.", old);
                Assert.Contains("ap-1 \"Gateway\" icon=0 state=0 hidden", old);
                Assert.Contains("[SyncGroupChild] veos-1 \"Offline\"", old);
                string saved = File.ReadAllText(Path.Combine(folder, "Saved"));
                Assert.Contains("<Master>rig-1</Master>", saved);
                Assert.DoesNotContain("ap-1", saved);
                // With the flag present in the copy, veos-1 is no longer shown as a sync group
                // child.
                Assert.DoesNotContain("[SyncGroupChild] veos-1", current);
            }
        }

        [Fact]
        public void LegacyBoardsBecomePlatformsOfTheMigratedExperimentOnce()
        {
            string saved = Path.Combine(NewFolder(), "Migrated");
            using (var run = new HostRun())
            {
                // The legacy file is migrated and saved; a new experiment is then created in the
                // same session.
                string migrated = run.Run("experiment legacy " + Path.Combine(Data, "Legacy.cdx"), "tree", "experiment save " + saved);
                string next = run.Run("experiment new E2", "tree");

                // Exactly two platforms, Box and Card, appear under the migrated experiment, in
                // that order.
                Assert.Equal(new[] { "    [Platform] Box", "    [Platform] Card" }, Items(migrated));
                // The saved file must contain that element exactly twice.
                Assert.Equal(2, Count(File.ReadAllText(saved), "<TimeTraceCount>1</TimeTraceCount>"));
                // The new experiment is empty, so the migrated boards are not carried into later
                // experiments.
                Assert.Empty(Items(next));
            }
        }

        [Fact]
        public void ProjectPlatformsAreSavedAndLoadedWithTheProject()
        {
            string folder = NewFolder();
            using (var run = new HostRun())
            {
                // The first session adds Rig to the project and saves both files; it is disposed
                // before the second session loads them.
                run.Run("detect SimGeneric Sim1", "experiment new E1", "answer ok Rig", "devicemenu Sim1 336", "project add Rig",
                    "project save " + Path.Combine(folder, "P.prj"), "experiment save " + Path.Combine(folder, "E1"));
            }
            using (var run = new HostRun())
            {
                string output = run.Run("project load " + Path.Combine(folder, "P.prj"), "experiment load " + Path.Combine(folder, "E1"), "tree");

                Assert.Contains("Sequence LoadProject: done", output);
                // Rig is inserted bound twice: once with the project and once with the experiment.
                Assert.Equal(2, Count(output, "Inserted [Platform] Rig: bound"));
                // A platform item must sit directly beneath the project platforms node; carriage
                // returns are stripped so the newline in the pattern matches.
                Assert.Contains("Project Platforms\" icon=0 state=0\n    [Platform]", output.Replace("\r", string.Empty));
            }
        }

        [Fact]
        public void VariableDescriptionSequencesReachTheDeviceAndReconnectIt()
        {
            using (var run = new HostRun())
            {
                // SimGeneric is added while the device Sim1 is detected, and XilApi is added with
                // no device; the assertions below rely on this setup.
                run.Run("detect SimGeneric Sim1", "experiment new E1", "answer ok SimGeneric", "command 41015", "answer ok XilApi", "command 41015");
                // The seven sequences run in this order; key=value arguments fill the context
                // property of that name.
                string output = run.Run("sequence PublishVariableDescription SimGeneric NewVariableDescription=VD1", "sequence ChangeTransportLayer SimGeneric VariableDescription=VD1",
                    "sequence WithdrawVariableDescription SimGeneric OldVariableDescription=VD1", "sequence ReloadVariableDescription SimGeneric",
                    "sequence ActivateVariableDescription SimGeneric", "sequence AddVariableDescription SimGeneric", "sequence DeleteVariableDescription SimGeneric");

                // Each expected message must appear with the "Device SimGeneric: " prefix.
                foreach (string received in new[] { "variable description VD1", "raster service of VD1 created", "rasters of VD1", "transport layer switched",
                    "variable description none", "raster service of VD1 removed", "variable description deleted" })
                {
                    Assert.Contains("Device SimGeneric: " + received, output);
                }
                // Across the seven sequences, exactly three disconnect the platform and exactly
                // three connect it again.
                Assert.Equal(3, Count(output, "Coordinator PlatformDisconnected SimGeneric"));
                Assert.Equal(3, Count(output, "Coordinator PlatformConnected SimGeneric"));
                Assert.DoesNotContain("failed", output);
                // Reloading XilApi causes no coordinator traffic, and deleting on Sim1, which is
                // not a platform of the experiment, fails with InvalidOperationException.
                string offline = run.Run("sequence ReloadVariableDescription XilApi", "sequence DeleteVariableDescription Sim1");
                Assert.DoesNotContain("Coordinator", offline);
                Assert.Contains("Sequence DeleteVariableDescription: failed (DeleteVariableDescription): InvalidOperationException", offline);
            }
        }

        [Fact]
        public void PlatformConfigurationIsExportedAndImportedOfflineOnly()
        {
            string folder = NewFolder();
            string file = Path.Combine(folder, "cfg.xml");
            string readOnly = Path.Combine(folder, "ro.xml");
            File.WriteAllText(readOnly, string.Empty);
            // The empty file is made read-only; the export to it must leave it empty.
            File.SetAttributes(readOnly, FileAttributes.ReadOnly);
            using (var run = new HostRun())
            {
                // With no platforms, the export UI reports enabled False and the import command is
                // refused as disabled.
                string none = run.Run("experiment new E1", "ui 41014", "command 41013");
                // Import is enabled offline and disabled while online; the assertion below expects
                // the two UI lines in exactly that order.
                string states = run.Run("answer ok XilApi", "command 41015", "ui 41013", "online on", "ui 41013", "online off");
                string export = run.Run("answer ok " + file, "command 41014", "menu XilApi 41076");
                string import = run.Run("answer ok " + file, "command 41013", "menu XilApi");
                string flat = Path.Combine(folder, "flat.xml"), other = Path.Combine(folder, "other.xml");
                // "flat" removes the DeviceFactory tags but keeps their content one level higher,
                // and "other" has an unrelated root element; the import attempts on these files
                // are expected to log Error 1021.
                File.WriteAllText(flat, File.ReadAllText(file).Replace("<DeviceFactory>", string.Empty).Replace("</DeviceFactory>", string.Empty));
                File.WriteAllText(other, "<Stream><Other><Name>X</Name></Other></Stream>");
                string oneLevel = run.Run("menu XilApi 41076", "answer ok " + flat, "command 41013", "menu XilApi", "answer ok " + other, "command 41013");
                // These steps cover a missing import file, an export to the read-only file
                // confirmed with "answer yes", and an import while SimGeneric is connected, which
                // is skipped with warning 37.
                string refused = run.Run("answer ok " + Path.Combine(folder, "missing.xml"), "command 41013", "answer ok " + readOnly, "answer yes", "command 41014",
                    "detect SimGeneric Sim1", "answer ok SimGeneric", "command 41015", "answer ok " + file, "command 41013");

                Assert.Contains("Command 41014: enabled False", none);
                Assert.Contains("Command 41013: disabled", none);
                // Split on "\n" leaves a carriage return on Windows line endings, so each line is
                // trimmed before comparing.
                Assert.Equal(new[] { "Command 41013: enabled True", "Command 41013: enabled False" }, states.Split('\n').Where(l => l.StartsWith("Command 41013")).Select(l => l.Trim()));
                Assert.Contains("Info 1020", export);
                Assert.Contains("<DisplayName>XilApi</DisplayName>", File.ReadAllText(file));
                Assert.Contains("Info 1017", import);
                Assert.Contains("41076 Disable", import);
                Assert.Contains("41076 Disable", oneLevel);
                Assert.Contains("Error 1021", oneLevel);
                Assert.Contains("Error 2000", refused);
                Assert.Equal(string.Empty, File.ReadAllText(readOnly));
                Assert.DoesNotContain("Info 1018", refused);
                Assert.Contains("Warning 37: The following platforms are connected and are not imported:\nSimGeneric", refused.Replace("\r", string.Empty));
            }
        }

        [Fact]
        public void CheckAssignsAndConnectsTheUnconnectedPlatformsAndShowsTheirStates()
        {
            using (var run = new HostRun())
            {
                // Two platforms are added but only a SimGeneric device is detected; the check then
                // runs over all platforms of the experiment.
                string output = run.Run("experiment new E1", "ui 41017", "answer ok SimGeneric", "command 41015", "answer ok XilApi", "command 41015", "detect SimGeneric Sim1",
                    "answer ok", "call CheckExperimentPlatformsProvider CheckExperimentPlatforms");
                // With a type argument, the check connects the new SimGeneric_2 platform to Sim2
                // and shows no states dialog.
                string oneType = run.Run("answer ok SimGeneric", "command 41015", "detect SimGeneric Sim2", "call CheckExperimentPlatformsProvider CheckExperimentPlatforms SimGeneric");

                Assert.Contains("Command 41017: enabled True", output);
                Assert.Contains("Dialog \"Platform States\": SimGeneric / Succeeded / The platform SimGeneric is connected., XilApi / Failed / The platform XilApi is not connected.", output);
                // Single requires that exactly one progress activity is recorded; it ends at 100
                // of 100 on XilApi.
                var progress = ((HostProgressProvider)run.Session.FeatureManager.GetFeature("ProgressbarProvider")).Activities.Values.Single();
                Assert.Equal(Tuple.Create("Checking platform XilApi", 100, 100), progress);
                Assert.Contains("Coordinator PlatformConnected SimGeneric_2", oneType);
                Assert.DoesNotContain("Platform States", oneType);
            }
        }

        [Fact]
        public void CheckCommandConnectsTheUnconnectedPlatformsAndShowsTheirStates()
        {
            using (var run = new HostRun())
            {
                // Rig7 is added from Sim1 before Sim2 is detected; the queued "answer ok" is there
                // for the final command.
                string output = run.Run("experiment new E1", "answer ok SimGeneric", "command 41015", "detect SimGeneric Sim1", "answer ok Rig7", "devicemenu Sim1 336",
                    "menu Rig7 41050", "detect SimGeneric Sim2", "answer ok", "command 41017");

                Assert.Contains("Coordinator PlatformConnected SimGeneric", output);
                // Carriage returns are stripped so the trailing newline in the pattern matches.
                Assert.Contains("Dialog \"Platform States\": SimGeneric / Succeeded / The platform SimGeneric is connected.\n", output.Replace("\r", string.Empty));
                Assert.Contains("Command 41017 done", output);
            }
        }
    }
}
