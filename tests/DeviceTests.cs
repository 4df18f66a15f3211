using System.Linq;
using torneTec.Common.FeatureManager;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.Internal;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo;
using torneTec.PlatformObjects.Devices;
using Xunit;

namespace Tests
{
    public class DeviceTests
    {
        [Fact]
        public void DetectedDeviceIsAssignedToAnAddedPlatformAndUnpluggingDisconnectsIt()
        {
            using (var run = new HostRun())
            {
                HostFeatureManager featureManager = run.Session.FeatureManager;
                HostDevices.Detect(featureManager, PfmPlatformType.SimGeneric, "Sim1");
                HostProject.Current.AddExperiment("E1", true);
                var addPlatform = (AddPlatformProvider)featureManager.GetFeature("AddPlatform");
                IPlatformObject platform = addPlatform.CreateExperimentPlatform(PfmPlatformType.SimGeneric);

                Assert.True(addPlatform.AddPlatformToExperiment(platform));
                Assert.True(PlatformHelper.IsPlatformConnected(platform));
                HostDevices.Find(featureManager, "Sim1").Plugged = false;
                Assert.False(PlatformHelper.IsPlatformConnected(platform));
                Assert.Throws<System.Runtime.InteropServices.COMException>(() => ((IBasePlatform)platform).Connect());
                HostDevices.Find(featureManager, "Sim1").Plugged = true;
                ((IBasePlatform)platform).Connect();
                Assert.True(PlatformHelper.IsPlatformConnected(platform));
                Assert.DoesNotContain("Logged:", run.Output);
            }
        }

        [Fact]
        public void ModulePlatformGetsItsMembersFromTheDetectedHardware()
        {
            using (var run = new HostRun())
            {
                HostFeatureManager featureManager = run.Session.FeatureManager;
                HostDevices.Detect(featureManager, PfmPlatformType.GenericModulePlatform, "MP1", "CPU1", "CPU2");
                HostDevices.Detect(featureManager, PfmPlatformType.ExperimentTreeApplication, "Tree1");
                HostProject.Current.AddExperiment("E1", true);
                var addPlatform = (AddPlatformProvider)featureManager.GetFeature("AddPlatform");
                IPlatformObject group = addPlatform.CreateExperimentPlatform(PfmPlatformType.GenericModulePlatform);

                Assert.True(addPlatform.AddPlatformToExperiment(group));
                Assert.True(addPlatform.AddPlatformToExperiment(HostDevices.Find(featureManager, "Tree1")));
                Assert.Equal(2, ((IPlatformGroup)group).GetChildren().Count(PlatformHelper.IsPlatformConnected));
                Assert.Contains(addPlatform.GetPlatforms(ExperimentPlatformAccessScope.Experiment), p => p is IExperimentTree);
                Assert.DoesNotContain("Logged:", run.Output);
            }
        }
    }
}
