// Stand-in for the host's service provider: one shared table of services by interface id.
using System;
using System.Collections.Generic;

namespace torneTec.Common.ServiceProviderInterfaces
{
    /// <summary>The host's service provider.</summary>
    public interface ISpServiceProvider
    {
        /// <summary>Gets the service registered under the id, or null.</summary>
        object GetService(Guid guid);

        /// <summary>Registers the service under the id.</summary>
        void RegisterService(object service, Guid guid);

        /// <summary>Removes the service registered under the id.</summary>
        void UnregisterService(Guid guid);

        /// <summary>Gets the service registered under the id of T.</summary>
        T GetService<T>() where T : class;

        /// <summary>Removes the service registered under the id of T.</summary>
        void UnregisterService<T>();
    }

    /// <summary>The host's service provider; every instance shares the one table.</summary>
    public class SpServiceProvider : ISpServiceProvider
    {
        private static readonly Dictionary<Guid, object> Services = new Dictionary<Guid, object>();

        /// <inheritdoc/>
        public object GetService(Guid guid)
        {
            lock (Services)
            {
                return Services.TryGetValue(guid, out object service) ? service : null;
            }
        }

        /// <inheritdoc/>
        public void RegisterService(object service, Guid guid)
        {
            lock (Services)
            {
                Services[guid] = service;
            }
        }

        /// <inheritdoc/>
        public T GetService<T>() where T : class
        {
            return GetService(typeof(T).GUID) as T;
        }

        /// <inheritdoc/>
        public void UnregisterService<T>()
        {
            UnregisterService(typeof(T).GUID);
        }

        /// <inheritdoc/>
        public void UnregisterService(Guid guid)
        {
            lock (Services)
            {
                Services.Remove(guid);
            }
        }
    }
}
