using torneTec.InterfaceDefinitions.PlatformManagement;

namespace torneTec.PlatformManagement.Foundation.Utils
{
    /// <summary>
    /// Builds the names under which platforms are shown.
    /// </summary>
    public static class DisplayNameBuilder
    {
        /// <summary>
        /// Gets the default display name of the platform: its display name, else its experiment
        /// name, else its name, else the name of its type; null for no platform.
        /// </summary>
        public static string GetDefaultDisplayName(IPlatformObject platform)
        {
            if (platform == null)
            {
                return null;
            }
            if (!string.IsNullOrEmpty(platform.PoDisplayName))
            {
                return platform.PoDisplayName;
            }
            if (!string.IsNullOrEmpty(platform.PoExperimentName))
            {
                return platform.PoExperimentName;
            }
            if (!string.IsNullOrEmpty(platform.PoName))
            {
                return platform.PoName;
            }
            return platform.ProvidedPlatformType.ToString();
        }

        /// <summary>
        /// Gets the name under which the platform is shown in the experiment tree: the default
        /// display name; the feature manager (may be null) is not needed for it.
        /// </summary>
        public static string GetExperimentDisplayName(IPlatformObject platform, IFeatureManager featureManager)
        {
            return GetDefaultDisplayName(platform);
        }
    }
}
