using System;
using torneTec.InterfaceDefinitions.PlatformManagement;

namespace torneTec.PlatformManagement.MessageHandling
{
    /// <summary>
    /// The message adaptor of the device platform family: messages of device platforms are routed
    /// to the device coordinator provider, which the adaptor finds through the feature manager.
    /// </summary>
    public class DeviceMessageAdaptor
    {
        /// <summary>Creates the adaptor for the feature manager of the platform management.</summary>
        public DeviceMessageAdaptor(IFeatureManager featureManager)
        {
            FeatureManager = featureManager ?? throw new ArgumentNullException(nameof(featureManager));
        }

        /// <summary>Gets the feature manager the adaptor finds the device coordinator through.</summary>
        public IFeatureManager FeatureManager { get; }

        /// <summary>Gets the device coordinator provider the device messages go to, or null while it is not loaded.</summary>
        public object DeviceCoordinator => FeatureManager.GetFeature(PlatformManagementConstants.s_FeatureProviderDeviceCoordinatorProvider);
    }
}
