// The host stand-in's side of the work on a platform: the device states the hardware changes, the
// host's subscribers to the plug-in's rename and selection events, and the host features print the calls they get.
using torneTec.Common.FeatureManager;
using torneTec.Common.PlatformServices;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo;
using torneTec.PlatformObjects.Devices;

namespace Host
{
    /// <summary>A running host with the plug-in loaded: the host's side of the work on a platform.</summary>
    public partial class HostSession
    {
        /// <summary>Sets a state of a detected device, as the hardware does: `device Sim1 Plugged false`, `device Sim1 SimulationRunning true`.</summary>
        private bool ExecutePlatform(string command, string[] args)
        {
            if (command != "device")
            {
                return false;
            }
            DevicePlatform device = HostDevices.Find(FeatureManager, args[0]) ?? throw new System.ArgumentException("No device " + args[0]);
            var property = device.GetType().GetProperty(args[1]) ?? throw new System.MissingMemberException(device.GetType().Name, args[1]);
            property.SetValue(device, Convert(args[2], property.PropertyType));
            output.WriteLine("Device " + device.PoName + " " + property.Name + " " + property.GetValue(device));
            return true;
        }

        /// <summary>Subscribes the host's listeners of renames and selection changes and lets the host features print their calls.</summary>
        private void StartPlatform()
        {
            ((IPlatformNameProviderEvents)FeatureManager.GetFeature("AddPlatform")).PlatformRenamed +=
                (id, oldName, newName) => output.WriteLine("Host PlatformRenamed " + id + ": " + oldName + " -> " + newName);
            ((SelectedPlatformProvider)FeatureManager.GetFeature("SelectedPlatformProvider")).SelectedPlatformChanged +=
                (s, e) => output.WriteLine("Host SelectedPlatformChanged " + e.FormerSelectedPlatform + " -> " + e.CurrentlySelectedPlatform + " (" + e.Originator + ")");
            ((HostXGridProvider)FeatureManager.GetFeature("XGridProvider")).Log = output.WriteLine;
            ((HostRefreshInterfaceConnectionProvider)FeatureManager.GetFeature("RefreshInterfaceConnectionProvider")).Log = output.WriteLine;
            ((HostPlatformSystemProvider)services.GetService(typeof(IPlatformSystemProvider).GUID)).Log = output.WriteLine;
        }
    }
}
