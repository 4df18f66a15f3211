/*
 * Registers itself as the IApplicationContainerParser service when the feature manager signals
 * that components are connecting, and unregisters when connections are removed. Both handlers log
 * exceptions rather than rethrow them. Parsing calls are passed on to ApplicationArchiveParser.
 */
using torneTec.CDNGDialogLibrary.Parser;
using torneTec.Common.MessageHandler;
using torneTec.Common.MessageHandler.MessageWrapper;
using torneTec.InterfaceDefinitions.CDNGPlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.IxvaZoAdapter;
using torneTec.PlatformManagement.Foundation;
using System;
using System.Reflection;
using torneTec.ExceptionLogger;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo
{
    /// <summary>
    /// Used from CompCatLoader to call parsing operations on an external host.
    /// </summary>
    internal class ApplicationContainerParser : FeatureProviderBase, IApplicationContainerParser
    {
        private const string ModuleName = "";
        private IMessageWrapper messageWrapper;

        /// <summary>
        /// Creates the message wrapper lazily on first access and then reuses it.
        /// </summary>
        public override IMessageWrapper MessageWrapper => messageWrapper ?? (messageWrapper = MessageWrapperFactory(PlatformManagementConstants.s_PlatformManagement, SubModuleNumber, ModuleName));

        /// <summary>
        /// Read from resources on every access; int.Parse throws FormatException if the resource is
        /// not an integer.
        /// </summary>
        protected override int SubModuleNumber => int.Parse(Properties.Resources.IDS_SUBMODULENUMBER);

        public override bool Create(object featureManager, object configuration)
        {
            var result = base.Create(featureManager, configuration);
            if (result)
            {
                // Subscribes only after a successful base creation, so a failed Create leaves no
                // event handlers attached.
                SubscribeToComponentStateEvents();
            }
            return result;
        }

        protected override void Dispose(bool disposing)
        {
            // Unsubscribes only on the first dispose, so later Dispose calls do not touch the
            // feature manager's events again.
            if (!Disposed)
            {
                UnsubscribeFromComponentStateEvents();
            }
            base.Dispose(disposing);
        }

        private void OnConnectToOtherComponents(object sender, ComponentStateEventArgs e)
        {
            try
            {
                TypeFactoryHelper.ServiceProvider.RegisterService(this, typeof(IApplicationContainerParser).GUID);
            }
            catch (Exception ex)
            {
                // The exception is logged under the declaring type's name and swallowed, so a
                // failed registration does not break the feature manager's event dispatch.
                UnexpectedExceptionLogFactory.CreateLogger(MethodBase.GetCurrentMethod().DeclaringType?.Name).Error(ex);
            }
        }
        private void OnRemoveComponentConnections(object sender, ComponentStateEventArgs e)
        {
            try
            {
                TypeFactoryHelper.ServiceProvider.UnregisterService(typeof(IApplicationContainerParser).GUID);
                // Detaches both handlers once connections are removed, so a later connect event
                // does not register this instance again.
                UnsubscribeFromComponentStateEvents();
            }
            catch (Exception ex)
            {
                UnexpectedExceptionLogFactory.CreateLogger(MethodBase.GetCurrentMethod().DeclaringType?.Name).Error(ex);
            }
        }

        private void SubscribeToComponentStateEvents()
        {
            // If the feature manager does not expose IComponentStateEvents, no handler is attached
            // and the service is never registered.
            if (this.FeatureManager is IComponentStateEvents events)
            {
                events.OnConnectToOtherComponents += OnConnectToOtherComponents;
                events.OnRemoveComponentConnections += OnRemoveComponentConnections;
            }
        }

        private void UnsubscribeFromComponentStateEvents()
        {
            if (this.FeatureManager is IComponentStateEvents events)
            {
                events.OnConnectToOtherComponents -= OnConnectToOtherComponents;
                events.OnRemoveComponentConnections -= OnRemoveComponentConnections;
            }
        }

        public IInfoApplication GetInfoApplication(string filePath)
        {
            // The second argument is passed as null; the result comes entirely from
            // ApplicationArchiveParser for the given file path.
            return ApplicationArchiveParser.GetInfoApplication(filePath, null);
        }
    }
}
