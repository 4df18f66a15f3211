using torneTec.Common.ServiceProviderInterfaces;
using torneTec.PlatformManagement.Foundation;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo
{
    /// <summary>
    /// Access to the host objects the providers use.
    /// </summary>
    public static class TypeFactoryHelper
    {
        /// <summary>
        /// Gets the host's service provider.
        /// </summary>
        public static ISpServiceProvider ServiceProvider
        {
            get { return ServiceProviderHelper.ServiceProvider; }
        }
    }
}
