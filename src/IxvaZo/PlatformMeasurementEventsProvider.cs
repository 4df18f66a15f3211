using System.Runtime.InteropServices;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using Common.ServiceProviderInterfaces;
    using torneTec.ControlDeskSequenceController.Enums;
    using torneTec.ControlDeskSequenceController.Interfaces;
    using torneTec.ExceptionLogger;
    using torneTec.InterfaceDefinitions.PlatformManagement;
    using torneTec.InterfaceDefinitions.PlatformManagement.Internal;
    using NLog;
    using PlatformManagement.Foundation;

    /// <summary>
    ///     Provider to deal with measurement events of platforms.
    /// </summary>
    [ComSourceInterfaces(typeof(IPlatformMeasurementEvents))]
    public class PlatformMeasurementEventsProvider : FeatureProviderBase,
                                                     IPlatformMeasurementEventsProvider,
                                                     ICSCClientIdentity
    {
        private static readonly Logger Log =
            LogManager.GetCurrentClassLogger();

        /// <summary>
        ///     The bookmark manager.
        /// </summary>
        private CmnDSMDMInterfacesLib.IDSMeasurementBookmarkManager bookmarkManager;

        /// <summary>
        ///     Create members.
        /// </summary>
        /// <param name="featureManager">The feature manager.</param>
        /// <param name="configuration">The configuration.</param>
        /// <returns>Whether the provider was successfully initialized.</returns>
        public override bool Create(object featureManager, object configuration)
        {
            // A null feature manager makes the result false even when base.Create succeeds, but
            // the registration below still runs in that case.
            var result = featureManager != null;

            // register to service manager to receive events
            if (base.Create(featureManager, configuration))
            {
                // Register to ServiceProvider
                var s =
                    ObjectFactory.CreateFromQualifiedName<ISpServiceProvider>(ObjectFactoryTypeNames.ServiceProvider);
                if (s != null)
                {
                    // The registration is keyed by the interface GUID, so Dispose must unregister
                    // with the same GUID.
                    s.RegisterService(this, typeof(IPlatformMeasurementEventsProvider).GUID);
                }

                // React on connection/start state change of the PlatformManagement
                var componentStateEvents = base.FeatureManager as IComponentStateEvents;
                // ReSharper disable once UseNullPropagation
                if (componentStateEvents != null)
                {
                    // Platform and sequence subscriptions wait until the feature manager reports
                    // that components are connected, because the AddPlatform feature may not be
                    // reachable during Create.
                    componentStateEvents.OnConnectToOtherComponents += poStates_OnConnectToOtherComponents;
                    componentStateEvents.OnRemoveComponentConnections += poStates_OnRemoveComponentConnections;
                }
            }
            else
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Dispose managed or unmanaged resources.
        /// </summary>
        /// <param name="disposing">'true' to dispose managed resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Unregistering happens only on the first dispose; a second call skips it and goes
            // straight to the base.
            if (!Disposed)
            {
                // Unregister from ServiceProvider
                ISpServiceProvider s =
                    ObjectFactory.CreateFromQualifiedName<ISpServiceProvider>(ObjectFactoryTypeNames.ServiceProvider);
                if (s != null)
                {
                    s.UnregisterService(typeof(IPlatformMeasurementEventsProvider).GUID);
                }

                // The component state handlers added in Create are removed with the registration.
                if (base.FeatureManager is IComponentStateEvents componentStateEvents)
                {
                    componentStateEvents.OnConnectToOtherComponents -= poStates_OnConnectToOtherComponents;
                    componentStateEvents.OnRemoveComponentConnections -= poStates_OnRemoveComponentConnections;
                }
            }
            
            base.Dispose(disposing);
        }

        /// <summary>
        ///     Connect measurement events.
        /// </summary>
        /// <param name="platforms">The platform to connect.</param>
        private void ConnectMeasurementEvents(IEnumerable<IPlatformObject> platforms)
        {
            // Platforms that do not implement IMeasurementEvents are skipped silently. Calling
            // this twice for the same platform subscribes the handlers twice, so every event is
            // forwarded twice.
            foreach (var po in platforms)
            {
                var measurementEvents = po as IMeasurementEvents;

                if (measurementEvents != null)
                {
                    measurementEvents.PlatformMeasurementStarted += measurementEvents_PlatformMeasurementStarted;
                    measurementEvents.PlatformMeasurementStarting += measurementEvents_PlatformMeasurementStarting;
                    measurementEvents.PlatformMeasurementStartingFailed +=
                        measurementEvents_PlatformMeasurementStartingFailed;
                    measurementEvents.PlatformMeasurementStopped += measurementEvents_PlatformMeasurementStopped;
                    measurementEvents.PlatformMeasurementDataLost += measurementEvents_PlatformMeasurementDataLost;
                    measurementEvents.PlatformMeasurementDataLossDetected +=
                        measurementEvents_PlatformMeasurementDataLossDetected;
                }
            }
        }

        /// <summary>
        ///     Disconnect measurement events.
        /// </summary>
        /// <param name="platforms">The platforms to disconnect.</param>
        private void DisconnectMeasurementEvents(IEnumerable<IPlatformObject> platforms)
        {
            foreach (var po in platforms)
            {
                var measurementEvents = po as IMeasurementEvents;

                if (measurementEvents != null)
                {
                    // Removing a handler that was never added is harmless, so this can run for
                    // platforms that were never connected.
                    try
                    {
                        measurementEvents.PlatformMeasurementStarted -= measurementEvents_PlatformMeasurementStarted;
                        measurementEvents.PlatformMeasurementStarting -=
                            measurementEvents_PlatformMeasurementStarting;
                        measurementEvents.PlatformMeasurementStartingFailed -=
                            measurementEvents_PlatformMeasurementStartingFailed;
                        measurementEvents.PlatformMeasurementStopped -= measurementEvents_PlatformMeasurementStopped;
                        measurementEvents.PlatformMeasurementDataLost -= measurementEvents_PlatformMeasurementDataLost;
                        measurementEvents.PlatformMeasurementDataLossDetected -=
                            measurementEvents_PlatformMeasurementDataLossDetected;
                    }
                    // can not read PlatformManagement components JIRA:CCEPLFRM-1376
                    catch (NullReferenceException ex)
                    {
                        UnexpectedExceptionLogFactory.CreateLogger(MethodBase.GetCurrentMethod().DeclaringType?.Name)
                                                     .Error(ex);
                    }
                }
            }
        }

        /// <summary>
        ///     Handles the disconnection from other components.
        /// </summary>
        private void poStates_OnRemoveComponentConnections(object sender, ComponentStateEventArgs e)
        {
            // This must remove exactly the handlers added in poStates_OnConnectToOtherComponents,
            // or later platform additions would be forwarded after disconnection.
            var plfAccess = FeatureManager.GetFeature("AddPlatform") as IExperimentPlatformAccess;

            if (plfAccess != null)
            {
                plfAccess.PlatformAdded -= plfAccess_PlatformAdded;
                plfAccess.PlatformRemoving -= plfAccess_PlatformRemoving;
            }

            unregisterFromSequenceController();
        }

        /// <summary>
        ///     Handles the connection to other components.
        /// </summary>
        private void poStates_OnConnectToOtherComponents(object sender, ComponentStateEventArgs e)
        {
            var plfAccess = FeatureManager.GetFeature("AddPlatform") as IExperimentPlatformAccess;

            if (plfAccess != null)
            {
                plfAccess.PlatformAdded += plfAccess_PlatformAdded;
                plfAccess.PlatformRemoving += plfAccess_PlatformRemoving;
            }

            registerAtSequenceController();
        }

        /// <summary>
        ///     handle the 'platformRemoving' event of a platform
        /// </summary>
        private void plfAccess_PlatformRemoving(object sender, ExperimentPlatformAccessEventArgs e)
        {
            // Only online platforms carry measurement events here, matching the Online scope used
            // in ConnectEvents and DisconnectEvents.
            if (e.Scope == ExperimentPlatformAccessScope.Online)
            {
                // get the platform that is removed
                var pfmAccess = sender as IExperimentPlatformAccess;
                if (pfmAccess != null)
                {
                    // get platform by name
                    var platforms = new[] {pfmAccess.GetPlatform(e.PlatformName)};

                    // disconnect measurement events from this platform
                    DisconnectMeasurementEvents(platforms);
                }
            }
        }

        /// <summary>
        ///     handle the 'platformAdded' event of a platform
        /// </summary>
        private void plfAccess_PlatformAdded(object sender, ExperimentPlatformAccessEventArgs e)
        {
            if (e.Scope == ExperimentPlatformAccessScope.Online)
            {
                // get the platform that was added
                var pfmAccess = sender as IExperimentPlatformAccess;
                if (pfmAccess != null)
                {
                    // get platform by name
                    var platforms = new[] {pfmAccess.GetPlatform(e.PlatformName)};

                    // connect measurement events from this platform
                    ConnectMeasurementEvents(platforms);
                }
            }
        }

        /// <summary>
        ///     handle the 'MeasurementDataLost' event from a platform
        /// </summary>
        private void measurementEvents_PlatformMeasurementDataLost(object sender, EventArgs e)
        {
            // fire event
            FireEvent(PlatformMeasurementDataLost, sender, e);
        }

        /// <summary>
        ///     handle the 'MeasurementStopped' event from a platform
        /// </summary>
        private void measurementEvents_PlatformMeasurementStopped(object sender, EventArgs e)
        {
            // fire event
            FireEvent(PlatformMeasurementStopped, sender, e);

            // after stopping the measurement each visual checkbox should get editable 
            var sendingPlatform = sender as IPlatformObject;
            // The sender may not be an IPlatformObject, in which case null is passed on to both
            // updates.
            PlatformCheckboxProvider.UpdateVisualCheckboxEditableState(sendingPlatform);
            PlatformHelper.UpdateExperimentIcons(sendingPlatform, this.FeatureManager);
        }

        /// <summary>
        ///     handle the 'MeasurementStartingFailed' event from a platform
        /// </summary>
        private void measurementEvents_PlatformMeasurementStartingFailed(object sender, EventArgs e)
        {
            // fire event
            FireEvent(PlatformMeasurementStartingFailed, sender, e);
        }

        /// <summary>
        ///     handle the 'MeasurementStarting' event from a platform
        /// </summary>
        private void measurementEvents_PlatformMeasurementStarting(object sender, EventArgs e)
        {
            // fire event
            FireEvent(PlatformMeasurementStarting, sender, e);
        }

        /// <summary>
        ///     handle the 'MeasurementStarted' event from a platform
        /// </summary>
        private void measurementEvents_PlatformMeasurementStarted(object sender, EventArgs e)
        {
            // fire event
            FireEvent(PlatformMeasurementStarted, sender, e);
            
            // after measurement has started all visual checkboxes should be not editable anymore
            var sendingPlatform = sender as IPlatformObject;
            PlatformCheckboxProvider.UpdateVisualCheckboxEditableState(sendingPlatform);
            PlatformHelper.UpdateExperimentIcons(sendingPlatform, this.FeatureManager);
        }

        /// <summary>
        ///     handle the 'MeasurementDataLossDetected' event from a platform
        /// </summary>
        private void measurementEvents_PlatformMeasurementDataLossDetected(object sender,
                                                                                         IMeasurementEventArgs e)
        {
            // fire event
            FireEvent(PlatformMeasurementDataLossDetected, sender, e);

            // set an experiment bookmark
            if (BookmarkManager != null)
            {
                // A sender of neither type leaves the name empty, and the bookmark is still set.
                string pfmName = string.Empty;
                // A facade is checked first and reports its owner platform's display name, not its
                // own.
                if (sender is IPlatformFacadeBase)
                {
                    pfmName = ((IPlatformFacadeBase)sender).OwnerPlatform.PoDisplayName;
                }
                else if (sender is IPlatformObject)
                {
                    pfmName = ((IPlatformObject)sender).PoDisplayName;
                }

                string description = string.Format(Properties.Resources.IDS_MEASUREMENT_DATA_LOSS_DESCRIPTION, pfmName);
                // The bookmark uses the timestamp carried by the event, not the time this handler
                // runs.
                BookmarkManager.SetBookmark(Properties.Resources.IDS_MEASUREMENT_DATA_LOSS_CAPTION,
                                            description,
                                            14,
                                            e.Timestamp);
            }
        }

        /// <summary>
        ///     Gets the sub module number.
        /// </summary>
        protected override int SubModuleNumber
        {
            // This throws if the resource string is not an integer.
            get { return int.Parse(Properties.Resources.IDS_SUBMODULENUMBER); }
        }

        #region IPlatformMeasurementEvents

        /// <summary>
        ///     fires when DataLost has been occured while the current measurement
        /// </summary>
        public event EventHandler PlatformMeasurementDataLost;

        /// <summary>
        ///     fires when measurement has been started
        /// </summary>
        public event EventHandler PlatformMeasurementStarted;

        /// <summary>
        ///     fires when measurement is starting
        /// </summary>
        public event EventHandler PlatformMeasurementStarting;

        /// <summary>
        ///     fires when measurement starting failed
        /// </summary>
        public event EventHandler PlatformMeasurementStartingFailed;

        /// <summary>
        ///     fires when measurement has been stopped
        /// </summary>
        public event EventHandler PlatformMeasurementStopped;

        /// <summary>
        /// Fires the platform measurement data loss detected.
        /// </summary>
        public event MeasurementEventHandler PlatformMeasurementDataLossDetected;

        #endregion

        #region helper methods for invoking events

        private int FireEvent(EventHandler evt, object sender, EventArgs e)
        {
            // Copying the delegate into a local keeps the null check and the invocation working on
            // the same handler list.
            EventHandler evtHandler = evt;

            if (evtHandler != null)
            {
                // Each handler is called separately, so one throwing subscriber does not stop the
                // others. Exceptions here are logged, as in the MeasurementEventHandler overload.
                foreach (EventHandler eh in evtHandler.GetInvocationList())
                {
                    try
                    {
                        eh(sender, e);
                    }
                    catch (Exception ex)
                    {
                        UnexpectedExceptionLogFactory.CreateLogger(MethodBase.GetCurrentMethod().DeclaringType?.Name)
                                                     .Error(ex);
                    }
                }
            }

            return 0;
        }

        private int FireEvent(MeasurementEventHandler evt, object sender, IMeasurementEventArgs e)
        {
            MeasurementEventHandler evtHandler = evt;

            if (evtHandler != null)
            {
                foreach (MeasurementEventHandler eh in evtHandler.GetInvocationList())
                {
                    try
                    {
                        eh(sender, e);
                    }
                    catch (Exception ex)
                    {
                        UnexpectedExceptionLogFactory.CreateLogger(MethodBase.GetCurrentMethod().DeclaringType?.Name)
                                                     .Error(ex);
                    }
                }
            }

            return 0;
        }
        #endregion

        private CmnDSMDMInterfacesLib.IDSMeasurementBookmarkManager BookmarkManager
        {
            get
            {
                // Bookmark manager isn't assigned yet?
                if (bookmarkManager == null)
                {
                    var spServiceProvider = TypeFactoryHelper.ServiceProvider;

                    // Check @ServiceProvider
                    if (spServiceProvider != null)
                    {
                        bookmarkManager =
                            spServiceProvider.GetService(
                                                         typeof(CmnDSMDMInterfacesLib.IDSMeasurementBookmarkManager)
                                                             .GUID) as
                            CmnDSMDMInterfacesLib.IDSMeasurementBookmarkManager;
                    }
                }

                return bookmarkManager;
            }
        }

        #region ICSCClientIdentity Members

        /// <summary>
        ///     Gets the name of the plugin.
        /// </summary>
        public string Name
        {
            // This fixed name identifies the client to the sequence controller.
            get { return "PlatformMeasurementEventsProvider"; }
        }

        /// <summary>
        ///     connect events to platforms after experiment already loaded
        /// </summary>
        private void ConnectEvents(ICSCContext context)
        {
            Log.Info("ConnectEvents");

            var pfmAccess = FeatureManager.GetFeature("AddPlatform") as IExperimentPlatformAccess;
            if (pfmAccess != null)
            {
                // The platforms are copied into a list before iterating, so the loop does not
                // depend on the access object's enumeration while handlers are attached.
                var platforms = new List<IPlatformObject>(pfmAccess.GetPlatforms(ExperimentPlatformAccessScope.Online));

                ConnectMeasurementEvents(platforms);
            }
        }

        /// <summary>
        ///     disconnect events from platforms
        /// </summary>
        private void DisconnectEvents(ICSCContext context)
        {
            Log.Info("DisconnectEvents");

            var pfmAccess = FeatureManager.GetFeature("AddPlatform") as IExperimentPlatformAccess;
            if (pfmAccess != null)
            {
                List<IPlatformObject> platforms =
                    new List<IPlatformObject>(pfmAccess.GetPlatforms(ExperimentPlatformAccessScope.Online));

                DisconnectMeasurementEvents(platforms);
            }
        }

        /// <summary>
        ///     register for 'LoadExperiment' and 'CloseExperiment' event from SequenceController
        /// </summary>
        private void registerAtSequenceController()
        {
            // If TypeFactoryHelper.ServiceProvider is null, this throws, unlike the null check in
            // BookmarkManager.
            var sequenceController =
                TypeFactoryHelper.ServiceProvider.GetService(typeof(ISequenceController).GUID) as ISequenceController;
            // Without a sequence controller, ConnectEvents never runs from here, and platforms get
            // connected only through PlatformAdded.
            if (sequenceController != null)
            {
                // register for load experiment event
                CSCUtility.ApplyActionOnSequence<ICSCSequenceEventsLoadExperiment>(
                    SequenceTypes.LoadExperiment, sequence => { sequence.PostLoadExperiment += ConnectEvents; });

                // register for close experiment event 
                CSCUtility.ApplyActionOnSequence<ICSCSequenceEventsCloseExperiment>(SequenceTypes.CloseExperiment,
                                                                                    sequence =>
                                                                                    {
                                                                                        sequence.PreCloseExperiment +=
                                                                                            DisconnectEvents;
                                                                                    });
            }
        }

        /// <summary>
        ///     unregister from 'LoadExperiment' and 'CloseExperiment' event of SequenceController
        /// </summary>
        private void unregisterFromSequenceController()
        {
            // unregister from sequence controller
            var sequenceController =
                TypeFactoryHelper.ServiceProvider.GetService(typeof(ISequenceController).GUID) as ISequenceController;
            if (sequenceController != null)
            {
                // unregister from load experiment event
                CSCUtility.ApplyActionOnSequence<ICSCSequenceEventsLoadExperiment>(
                    SequenceTypes.LoadExperiment, sequence => { sequence.PostLoadExperiment -= ConnectEvents; });

                // unregister from close experiment event 
                CSCUtility.ApplyActionOnSequence<ICSCSequenceEventsCloseExperiment>(SequenceTypes.CloseExperiment,
                                                                                    sequence =>
                                                                                    {
                                                                                        sequence.PreCloseExperiment -=
                                                                                            DisconnectEvents;
                                                                                    });
            }
        }

        #endregion
    }
}
