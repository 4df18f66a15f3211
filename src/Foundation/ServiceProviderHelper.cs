using System;
using torneTec.Common.ServiceProviderInterfaces;

namespace torneTec.PlatformManagement.Foundation
{
    /// <summary>
    /// Access to the host's service provider.
    /// </summary>
    public static class ServiceProviderHelper
    {
        /// <summary>
        /// Gets the host's service provider.
        /// </summary>
        public static ISpServiceProvider ServiceProvider
        {
            get { return ObjectFactory.CreateFromQualifiedName<ISpServiceProvider>(ObjectFactoryTypeNames.ServiceProvider, true, null); }
        }

        /// <summary>
        /// Gets the interface id under which a type is registered as a service.
        /// </summary>
        public static Guid GuidFromType(Type type)
        {
            return type.GUID;
        }
    }
}
