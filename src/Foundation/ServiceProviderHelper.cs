using System;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.Common.ServiceProviderInterfaces;
using torneTec.PlatformManagement.Foundation;

namespace torneTec.PlatformManagement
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
            get { return ObjectFactory.CreateFromQualifiedName<ISpServiceProvider>(ObjectFactoryTypeNames.ServiceProvider, false); }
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
