using System;
using torneTec.Common.MessageHandler.MessageWrapper;
using torneTec.InterfaceDefinitions.PlatformManagement;

namespace torneTec.PlatformManagement.Foundation
{
    /// <summary>
    /// Base of every feature provider: keeps the feature manager handed in by Create and the
    /// message wrapper of the provider's sub module.
    /// </summary>
    public abstract class FeatureProviderBase : IDisposable
    {
        private IMessageWrapper messageWrapper;

        private readonly ObjectFactory objectFactory = new ObjectFactory();

        /// <summary>
        /// Gets the feature manager handed in by Create.
        /// </summary>
        public IFeatureManager FeatureManager { get; private set; }

        /// <summary>
        /// Gets the configuration handed in by Create.
        /// </summary>
        public object Configuration { get; private set; }

        /// <summary>
        /// Gets the message wrapper of this provider, created on first access.
        /// </summary>
        public virtual IMessageWrapper MessageWrapper
        {
            get { return messageWrapper ?? (messageWrapper = MessageWrapperFactory(PlatformManagementConstants.s_PlatformManagement, SubModuleNumber, GetType().Name)); }
        }

        /// <summary>
        /// Gets the object factory that creates objects from their type names.
        /// </summary>
        protected ObjectFactory ObjectFactory
        {
            get { return objectFactory; }
        }

        /// <summary>
        /// Gets the sub module number of the derived class.
        /// </summary>
        protected abstract int SubModuleNumber { get; }

        /// <summary>
        /// Gets a value indicating whether Dispose has run.
        /// </summary>
        protected bool Disposed { get; private set; }

        /// <summary>
        /// Takes the feature manager and the configuration; fails when the manager is no IFeatureManager.
        /// </summary>
        public virtual bool Create(object featureManager, object configuration)
        {
            FeatureManager = featureManager as IFeatureManager;
            Configuration = configuration;
            return FeatureManager != null;
        }

        /// <summary>
        /// Returns 0 when Create has set the feature manager, else 1.
        /// </summary>
        public virtual long VerifyConfiguration()
        {
            return FeatureManager != null ? 0 : 1;
        }

        /// <summary>
        /// Creates a message wrapper for the given component, sub module and module name.
        /// </summary>
        protected IMessageWrapper MessageWrapperFactory(string component, int subModuleNumber, string moduleName)
        {
            return new HostMessageWrapper(component, subModuleNumber, moduleName);
        }

        /// <summary>
        /// Releases the provider.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Marks the provider as disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            Disposed = true;
        }
    }
}
