using torneTec.InterfaceDefinitions.PlatformManagement;

namespace torneTec.PlatformManagement.Foundation.Utils
{
    /// <summary>
    /// Questions about the global states, asked the global state feature of the feature manager.
    /// </summary>
    public static class GlobalStateHelper
    {
        /// <summary>Gets whether the global online state is set; false when no global state feature is there.</summary>
        public static bool IsOnlineStateActive(IFeatureManager featureManager)
        {
            int value;
            return TryGetGlobalState(GlobalState.Online, featureManager, out value) && value == (int)BoolState.True;
        }

        /// <summary>Gets whether a measurement runs (the global measuring state is set); false when no global state feature is there.</summary>
        public static bool IsMeasuringStateActive(IFeatureManager featureManager)
        {
            // The global state feature reports measuring as 2, not 1.
            int value;
            return TryGetGlobalState(GlobalState.Measuring, featureManager, out value) && value != 0;
        }

        /// <summary>Reads a global state; false (and -1) when there is no feature manager or global state feature, or the feature cannot answer.</summary>
        public static bool TryGetGlobalState(GlobalState state, IFeatureManager featureManager, out int value)
        {
            value = -1;
            IGlobalStateProvider provider = featureManager?.GetFeature(PlatformManagementConstants.s_FeatureProviderGlobaleStateManager) as IGlobalStateProvider;
            if (provider == null)
            {
                return false;
            }
            return provider.GetGlobalState(state, out value) && value != -1;
        }
    }
}
