/*
 * Checks a full session lifecycle. It covers the feature providers created at start, the sequence
 * registrations, and the order of the connect and shutdown callbacks. It also checks that startup
 * and shutdown log no failure and that state sinks are released.
 */
using System.Linq;
using torneTec.Common.ServiceProviderInterfaces;
using torneTec.InterfaceDefinitions.CDNGPlatformManagement;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void StartCreatesEveryProviderAndQuitShutsDownInOrder()
        {
            string output;
            string registrations;
            using (var run = new HostRun())
            {
                // Comparing arrays checks both which providers exist and their exact creation
                // order.
                Assert.Equal(
                    new[]
                    {
                        "GlobalStateManager", "AddPlatformPreselection", "AddPlatform", "DeviceCoordinatorProvider", "OnlineCalibrationProvider",
                        "SelectedPlatformProvider", "CheckExperimentPlatformsProvider", "ActivatePageProvider", "SimulationTimeGroupsProvider",
                        "PlatformDialogs", "ValueAccessProvider", "PlatformMeasurementEventsProvider", "ExperimentSerialisationProvider",
                        "NavigatorItemCommandsProvider", "DMContextMenuProvider", "PlatformCfgImportExportProvider", "ApplicationContainerParser",
                        "PlatformSpecificFileDialogWrapper", "ResourceSynchronizer",
                    },
                    run.Session.FeatureManager.Providers.Select(f => f.Key).ToArray());
                // The sequence listing is captured while the session is alive and checked after it
                // ends.
                registrations = run.Run("sequences");
                Assert.False(run.Session.Execute("quit"));
                // Dispose runs explicitly so that Output includes the shutdown callbacks. The
                // using block disposes the run a second time on exit.
                run.Dispose();
                output = run.Output;
            }
            foreach (string provider in new[] { "DeviceCoordinatorProvider", "AddPlatformProvider", "SelectedPlatformProvider", "OnlineCalibrationProvider", "PlatformMeasurementEventsProvider", "ExperimentSerialisationProvider" })
            {
                Assert.Contains(provider, registrations);
            }
            string[] steps = { "OnConnect", "OnConnectToOtherComponents", "OnStartupCompleted", "OnStartShutDown", "OnRemoveComponentConnections", "OnDisconnect" };
            // Keeping only the six callback names, in the order they appear, checks that each
            // occurs exactly once: three startup steps, then three shutdown steps.
            Assert.Equal(steps, output.Split('\n').Select(l => l.Trim()).Where(steps.Contains).ToArray());
            Assert.DoesNotContain("failed", output);
            Assert.DoesNotContain("Logged:", output);
            // Once the session is disposed, a new SpServiceProvider is expected to resolve no
            // IApplicationContainerParser.
            Assert.Null(new SpServiceProvider().GetService<IApplicationContainerParser>());
            Assert.Equal(0, new HostRunProbe().SinkCountAfterShutdown());
        }

        /// <summary>
        /// Uses a separate HostRun so the sink count can be read from the same manager before and
        /// after Dispose.
        /// </summary>
        private sealed class HostRunProbe
        {
            public int SinkCountAfterShutdown()
            {
                var run = new HostRun();
                var manager = run.Session.GlobalStateManager;
                // The running session holds at least two sinks. After Dispose the same manager
                // must report zero.
                Assert.True(manager.SinkCount >= 2);
                run.Dispose();
                return manager.SinkCount;
            }
        }
    }
}
