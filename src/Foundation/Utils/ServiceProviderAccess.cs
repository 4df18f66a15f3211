using torneTec.Common.ServiceProviderInterfaces;

namespace torneTec.PlatformManagement.Foundation.Utils
{
    /// <summary>
    /// Typed access to the services of the host's service provider.
    /// </summary>
    public static class ServiceProviderAccess
    {
        /// <summary>Gets the service registered under the interface id of T, or null.</summary>
        public static T GetType<T>() where T : class
        {
            ISpServiceProvider serviceProvider = ServiceProviderHelper.ServiceProvider;
            return serviceProvider?.GetService(typeof(T).GUID) as T;
        }
    }
}
