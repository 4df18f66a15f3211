namespace torneTec.InterfaceDefinitions.PlatformManagement
{
    /// <summary>
    /// Names of the platform management and of the features the providers look up.
    /// </summary>
    public static class PlatformManagementConstants
    {
        /// <summary>The component name of the platform management.</summary>
        public const string s_PlatformManagement = "PlatformManagement";

        /// <summary>The global state provider.</summary>
        public const string s_FeatureProviderGlobaleStateManager = "GlobalStateManager";

        /// <summary>The project/experiment support of the host.</summary>
        public const string s_FeatureProviderProjectExperimentSupport = "ProjectExperimentSupport";

        /// <summary>The device coordinator provider.</summary>
        public const string s_FeatureProviderDeviceCoordinatorProvider = "DeviceCoordinatorProvider";

        /// <summary>The platform dialogs provider.</summary>
        public const string s_FeatureProviderPlatformDialogs = "PlatformDialogs";

        /// <summary>The navigator of the host.</summary>
        public const string s_FeatureProviderNavigator = "Navigator";

        /// <summary>The context menu provider of the host.</summary>
        public const string s_FeatureProviderContextmenuProvider = "ContextMenuProvider";

        /// <summary>The product settings provider of the host.</summary>
        public const string ProductSettingsProvider = "ProductSettingsProvider";

        /// <summary>
        /// Gets the component name used in messages.
        /// </summary>
        public static string GetComponentName()
        {
            return s_PlatformManagement;
        }
    }
}
