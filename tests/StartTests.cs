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
            using (var run = new HostRun())
            {
                Assert.Equal(
                    new[] { "GlobalStateManager", "PlatformDialogs", "ApplicationContainerParser", "PlatformSpecificFileDialogWrapper", "ResourceSynchronizer" },
                    run.Session.FeatureManager.Features.Select(f => f.Key).ToArray());
                Assert.False(run.Session.Execute("quit"));
                run.Dispose();
                output = run.Output;
            }
            string[] steps = { "OnConnect", "OnConnectToOtherComponents", "OnStartupCompleted", "OnStartShutDown", "OnRemoveComponentConnections", "OnDisconnect" };
            Assert.Equal(steps, output.Split('\n').Select(l => l.Trim()).Where(steps.Contains).ToArray());
            Assert.DoesNotContain("failed", output);
            Assert.DoesNotContain("Logged:", output);
            Assert.Null(new SpServiceProvider().GetService<IApplicationContainerParser>());
            Assert.Equal(0, new HostRunProbe().SinkCountAfterShutdown());
        }

        private sealed class HostRunProbe
        {
            public int SinkCountAfterShutdown()
            {
                var run = new HostRun();
                var manager = run.Session.GlobalStateManager;
                Assert.Equal(2, manager.SinkCount);
                run.Dispose();
                return manager.SinkCount;
            }
        }
    }
}
