// Stand-in for the host's device detection: a device found on the host is created from the
// platform-types configuration and registered in the platform tree, as plugging in hardware does;
// the seeker of a platform type finds the detected devices of its type and assigns their hardware.
using System;
using System.Collections.Generic;
using System.Linq;
using torneTec.Common.FeatureManager;
using torneTec.Common.Serialization;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.Assignment;
using torneTec.InterfaceDefinitions.PlatformManagement.Internal;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo;

namespace torneTec.PlatformObjects.Devices
{
    /// <summary>The devices the host detects.</summary>
    public static class HostDevices
    {
        /// <summary>Gets or sets what receives the global states and notifications the devices are told of.</summary>
        public static Action<string> Log { get; set; }

        /// <summary>
        /// Makes the host's platform types known: the supported platforms ({licence, description,
        /// category, class}) and a seeker for each type that has one.
        /// </summary>
        public static void Install(HostFeatureManager featureManager)
        {
            var reader = new ConfigurationReader(featureManager.Coordinator.GetProductContext());
            foreach (int key in reader.SupportedPlatforms.Keys)
            {
                var info = (LocalPlatformInfo)reader.SupportedPlatforms[key];
                var type = (PfmPlatformType)key;
                featureManager.AddSupportedPlatform(type, info.GetLicense(), info.CreationInfo.GetInfo("Description"), info.CreationInfo.GetCategoryPath(), info.CreationInfo.GetClassName());
                if (info.HasSeeker())
                {
                    ((HostPlatformObjectManager)featureManager.PlatformObjectAccess).AddSeeker(new DeviceSeeker(featureManager, type));
                }
            }
        }

        /// <summary>
        /// Detects a device of the type under the name (a module platform with the named member
        /// processors), registers it with its register information in the platform object manager,
        /// and announces the new platform.
        /// </summary>
        public static IPlatformObject Detect(HostFeatureManager featureManager, PfmPlatformType type, string name, params string[] memberNames)
        {
            var reader = new ConfigurationReader(featureManager.Coordinator.GetProductContext());
            var pom = (HostPlatformObjectManager)featureManager.PlatformObjectAccess;
            LocalPlatformInfo info = reader.GetPlatformInfo(type) ?? throw new ArgumentException("The platform type " + type + " is not supported.", nameof(type));
            DevicePlatform device = Create(featureManager, info, name);
            foreach (string memberName in memberNames)
            {
                ((GenericModulePlatform)device).AddMember(Create(featureManager, reader.GetPlatformInfo(PfmPlatformType.eRapidProtoPlatformRTI1006), memberName));
            }
            pom.AddPlatformObject(device);
            pom.PlatformRegisterInfoServer.AddRegisterInfo(device.RegisterInfo);
            featureManager.RaiseNewPlatformObject(device);
            featureManager.RaiseRegisterPlatform(device);
            return device;
        }

        /// <summary>Finds the detected device of the name, e.g. to unplug it; null when there is none.</summary>
        public static DevicePlatform Find(HostFeatureManager featureManager, string name)
        {
            return Detected(featureManager).FirstOrDefault(d => string.Equals(d.PoName, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Gets the detected devices registered in the platform object manager, and their members.</summary>
        internal static List<DevicePlatform> Detected(IFeatureManager featureManager)
        {
            var devices = (featureManager?.GetPlatformObjectAccess() as IPlatformObjectAccess)?.GetPlatformObjects().Values.OfType<DevicePlatform>()
                .Where(d => d.RegisterInfo != null).ToList() ?? new List<DevicePlatform>();
            return devices.Concat(devices.OfType<GenericModulePlatform>().SelectMany(g => g.Members)).ToList();
        }

        /// <summary>Finds the detected device with the serial number, or null.</summary>
        internal static DevicePlatform FindHardware(IFeatureManager featureManager, string serialNumber)
        {
            return string.IsNullOrEmpty(serialNumber) ? null : Detected(featureManager).FirstOrDefault(d => d.RegisterInfo.SerialNumber == serialNumber);
        }

        private static DevicePlatform Create(IFeatureManager featureManager, LocalPlatformInfo info, string name)
        {
            var device = (DevicePlatform)Activator.CreateInstance(Type.GetType(info.CreationInfo.GetClassName(), true));
            device.Create(featureManager, info.Configuration);
            device.PoName = device.PoDisplayName = name;
            device.RegisterInfo = device.DescribeHardware();
            return device;
        }
    }

    /// <summary>The host's seeker of one platform type: finds its detected devices and assigns their hardware.</summary>
    public class DeviceSeeker : IPlatformObject, IPlatformSeeker
    {
        /// <summary>The object type of seekers in the platform object manager.</summary>
        public const long SeekerObjectType = 1;

        private readonly IFeatureManager featureManager;

        /// <summary>Initializes the seeker of the type.</summary>
        public DeviceSeeker(IFeatureManager featureManager, PfmPlatformType type)
        {
            this.featureManager = featureManager;
            ProvidedPlatformType = type;
            PoName = PoDisplayName = type + "Seeker";
        }

        /// <inheritdoc/>
        public string PoName { get; }

        /// <inheritdoc/>
        public bool PoActive { get; set; } = true;

        /// <inheritdoc/>
        public string PoExperimentName { get; set; } = string.Empty;

        /// <inheritdoc/>
        public string PoDisplayName { get; set; }

        /// <inheritdoc/>
        public object PoInternalInterfaces => this;

        /// <inheritdoc/>
        public PfmPlatformType ProvidedPlatformType { get; }

        /// <summary>A seeker has no pages.</summary>
        public object[] ProvideWizardPages(WizardPurpose purpose, int subPurpose) => null;

        /// <summary>A seeker holds nothing to release.</summary>
        public void Dispose() { }

        /// <summary>
        /// Finds the hardware the stream (or, without one, the platform's own assignment) names by
        /// serial number; without a serial number, a plugged detected device no other platform is
        /// assigned to. An experiment platform is assigned to it; the device found is returned.
        /// </summary>
        public IPlatformObject ApplyPlatformAssignment(IDSSerializeExt stream, IPlatformObject platform)
        {
            DevicePlatform hardware = Seek(stream != null ? ReadAssignment(stream) : (platform as IPlatformAssignment)?.AssignmentInfo, platform);
            if (hardware != null && hardware != platform && platform is IPlatformAssignment2 assignment)
            {
                assignment.AssignFromRegisterInfo(PfmAssignmentMode.Assigned, hardware.RegisterInfo);
                assignment.SetAssignedPlatform(hardware);
            }
            return hardware;
        }

        /// <summary>Gives the register information of the platform's hardware; for a device without any, a new one.</summary>
        public IPlatformRegisterInfo CreateRegisterInfo(IPlatformObject platform)
        {
            return platform is DevicePlatform device ? device.Hardware?.RegisterInfo ?? device.DescribeHardware() : null;
        }

        /// <summary>Finds the detected device the configuration in the stream can be assigned to, or null.</summary>
        public IPlatformObject SeekAssignablePlatform(IDSSerializeExt stream) => Seek(ReadAssignment(stream), null);

        private IAssignmentInfo ReadAssignment(IDSSerializeExt stream)
        {
            return ((IPlatformObjectManager2)featureManager.GetPlatformObjectAccess()).AssignmentManager.CreateAssignmentInfoFromSource(ProvidedPlatformType, stream);
        }

        private DevicePlatform Seek(IAssignmentInfo wanted, IPlatformObject platform)
        {
            var found = HostDevices.Detected(featureManager).Where(d => d.ProvidedPlatformType == ProvidedPlatformType && d.Parent == null && d.Plugged).ToList();
            if (platform is DevicePlatform device && found.Contains(device))
            {
                return device;
            }
            return string.IsNullOrEmpty(wanted?.SerialNumber)
                ? found.FirstOrDefault(d => d.AssociatedExtension == null || d.AssociatedExtension == platform)
                : found.FirstOrDefault(d => d.RegisterInfo.SerialNumber == wanted.SerialNumber);
        }
    }
}
