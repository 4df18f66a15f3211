/*
 * Wraps the global state provider so that callers can read or set a global state, or send a global
 * notification, without looking the provider up themselves. Each method fetches the provider anew
 * from the passed feature manager on every call. If no object of the provider interface comes
 * back, the methods return fixed results instead: -1, TransitionError or false. The featureManager
 * argument must not be null, because every method calls GetFeature on it without a check.
 */
namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo
{
    public static class GlobalStateHelper
    {
        public static int GetGlobalState(InterfaceDefinitions.PlatformManagement.GlobalState stateType, InterfaceDefinitions.PlatformManagement.IFeatureManager featureManager)
        {
            // Stays -1 when the provider cannot be found; otherwise the provider's out value
            // replaces it.
            int result = -1;
            InterfaceDefinitions.PlatformManagement.IGlobalStateProvider globalStateProvider = featureManager.GetFeature(InterfaceDefinitions.PlatformManagement.PlatformManagementConstants.s_FeatureProviderGlobaleStateManager) as InterfaceDefinitions.PlatformManagement.IGlobalStateProvider;
            if (globalStateProvider != null)
            {
                globalStateProvider.GetGlobalState(stateType, out result);
            }
            return result;
        }

        public static InterfaceDefinitions.PlatformManagement.TransitionResult SetGlobalState(InterfaceDefinitions.PlatformManagement.GlobalState stateType,
            int stateValue,
            object[] infos,
            InterfaceDefinitions.PlatformManagement.IFeatureManager featureManager)
        {
            InterfaceDefinitions.PlatformManagement.TransitionResult result = InterfaceDefinitions.PlatformManagement.TransitionResult.TransitionError;
            InterfaceDefinitions.PlatformManagement.IGlobalStateProvider globalStateProvider = featureManager.GetFeature(InterfaceDefinitions.PlatformManagement.PlatformManagementConstants.s_FeatureProviderGlobaleStateManager) as InterfaceDefinitions.PlatformManagement.IGlobalStateProvider;
            if (globalStateProvider != null)
            {
                // A null infos is replaced by a new three-element array of nulls, so the provider
                // is never handed null.
                if (infos == null)
                {
                    infos = new object[3];
                }
                globalStateProvider.SetGlobalState(stateType, stateValue, infos, out result);
            }
            return result;
        }

        public static bool SendGlobalNotification(InterfaceDefinitions.PlatformManagement.GlobalNotification notifyId, object[] parameters, InterfaceDefinitions.PlatformManagement.IFeatureManager featureManager)
        {
            // False covers both a missing provider and a provider that reports failure, so callers
            // cannot tell the two apart.
            bool result = false;
            InterfaceDefinitions.PlatformManagement.IGlobalStateProvider globalStateProvider = featureManager.GetFeature(InterfaceDefinitions.PlatformManagement.PlatformManagementConstants.s_FeatureProviderGlobaleStateManager) as InterfaceDefinitions.PlatformManagement.IGlobalStateProvider;
            if (globalStateProvider != null)
            {
                result = globalStateProvider.SendGlobalNotification(notifyId, parameters);
            }
            return result;
        }
    }
} // namespace
