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
            return torneTec.PlatformManagement.FeatureProvider.IxvaZo.GlobalStateHelper.GetGlobalState(GlobalState.Online, featureManager) == (int)BoolState.True;
        }
    }
}
