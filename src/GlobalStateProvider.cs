using System;
using System.Reflection;
using System.Runtime.InteropServices;
using torneTec.Common.ServiceProviderInterfaces;
using torneTec.ControlDeskSequenceController.Interfaces;
using torneTec.ExceptionLogger;
using torneTec.GlobalStateManagerNXInternalLib;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.PlatformManagement.Foundation;
using NLog;

namespace torneTec.PlatformManagement.FeatureProvider
{
    /// <summary>
    /// The GlobalStateProvider is a component which supplies the global state
    /// management with infrastructure information.
    /// </summary>
    public class GlobalStateProvider : FeatureProviderBase, IGlobalStateDataSinkEx, IGlobalNotifyDataSink, IGlobalStateProvider
    {
        /// <summary>
        /// Cookie value of the state cookie.
        /// </summary>
        private int stateCookie;

        /// <summary>
        /// Cookie value of the notify cookie.
        /// </summary>
        private int notifyCookie;

        /// <summary>
        /// The globalStateSource variable.
        /// </summary>
        private IGlobalStateCCPoint2 globalStateSource;

        /// <summary>
        /// The globalNotifySource variable.
        /// </summary>
        private IGlobalNotifyCCPoint2 globalNotifySource;

        /// <summary>
        /// The globalStateManager variable.
        /// </summary>
        private _GlobalStateManager2 globalStateManager;


        /// <summary>
        /// This Create function initializes the FeatureProvider component.
        /// </summary>
        /// <param name="featureManager">The feature manager instance.</param>
        /// <param name="configuration">The configuration stream with the configuration of the component.</param>
        /// <returns>True on success, else false.</returns>
        public override bool Create(object featureManager, object configuration)
        {
            if (!base.Create(featureManager, configuration))
            {
                return false;
            }

            // The connect and disconnect handlers are the only place where the manager link is
            // made, so a feature manager without component state events cannot be used.
            if (FeatureManager is IComponentStateEvents componentStates)
            {
                componentStates.OnConnectToOtherComponents += poStates_OnConnectToOtherComponents;
                componentStates.OnRemoveComponentConnections += poStates_OnRemoveComponentConnections;
            }
            else
            {
                // Creation fails here after base.Create has already succeeded; no handlers have
                // been attached at this point.
                return false;
            }

            return true;

        }

        /// <summary>
        /// Gets the sub module number of the component.
        /// </summary>
        protected override int SubModuleNumber
        {
            // Throws if the resource text is not a valid integer.
            get { return int.Parse(IxvaZo.Properties.Resources.IDS_SUBMODULENUMBER); }
        }

        /// <summary>
        /// The callback from the global state manager is proxied by this method.
        /// </summary>
        /// <param name="StateID">GlobalStates enumeration member defined by the global state manager.</param>
        /// <param name="NewValue">See global state manager documentation for more information.</param>
        /// <param name="OldValue">See global state manager documentation for more information.</param>
        /// <param name="Param1">See global state manager documentation for more information.</param>
        /// <param name="Param2">See global state manager documentation for more information.</param>
        /// <param name="Param3">See global state manager documentation for more information.</param>
        /// <param name="lSuccessState">See global state manager documentation for more information.</param>
        public void OnPostStateChange(int StateID, int NewValue, int OldValue, object Param1, object Param2, object Param3, out int lSuccessState)
        {
            // Blocked states, and states with no StateChanged subscriber, fall through and report
            // OK, so a subscriber can only influence the result while it is attached.
            if (IsAllowedOverGlobalStateManager(StateID))
            {
                if (null != StateChanged)
                {
                    var info = new GlobalStateEventArgs((GlobalState)StateID, NewValue, OldValue, new object[] { Param1, Param2, Param3 });
                    FireStateChanged(info);
                    // The reply is whatever Result the handlers left in the shared args; when
                    // several handlers are attached, the last one to set it decides.
                    lSuccessState = (int)info.Result;
                    return;
                }
            }
            // OK is also the reply for blocked states, so the global state manager sees no
            // objection from this provider.
            lSuccessState = (int)TransitionResult.OK;
        }

        /// <summary>
        /// Calls the handlers one by one so each call can be logged with its method and class. An
        /// exception from one handler skips the remaining handlers and propagates to the global
        /// state manager callback.
        /// </summary>
        private void FireStateChanging(GlobalStateEventArgs args)
        {
            if (null != StateChanging)
            {
                // GetInvocationList takes a snapshot, so subscribing or unsubscribing during the
                // loop does not change this round.
                foreach (GlobalStateEventHandler handler in StateChanging.GetInvocationList())
                {
                    Log?.Info("{0} {1} old state {2} new state {3}: Method {4} Class {5}",
                        MethodInfo.GetCurrentMethod().Name,
                        args.State,
                        args.OldStateInfo,
                        args.StateInfo,
                        handler.Method.Name,
                        handler.Method.DeclaringType.FullName);
                    // Every handler receives the same args instance, so a later handler sees, and
                    // can overwrite, the Result set by an earlier one.
                    handler(this, args);
                }
            }
            else
            {
                Log?.Info("{0} {1} no member on event registered", MethodInfo.GetCurrentMethod().Name, args.State);
            }
        }

        private void FireStateChange(GlobalStateEventArgs args)
        {
            if (null != StateChange)
            {
                foreach (GlobalStateEventHandler handler in StateChange.GetInvocationList())
                {
                    Log?.Info("{0} {1} old state {2} new state {3}: Method {4} Class {5}",
                        MethodInfo.GetCurrentMethod().Name,
                        args.State,
                        args.OldStateInfo,
                        args.StateInfo,
                        handler.Method.Name,
                        handler.Method.DeclaringType.FullName);
                    handler(this, args);
                }
            }
            else
            {
                Log?.Info("{0} {1} no member on event registered", MethodInfo.GetCurrentMethod().Name, args.State);
            }
        }

        private void FireStateChanged(GlobalStateEventArgs args)
        {
            if (null != StateChanged)
            {
                foreach (GlobalStateEventHandler handler in StateChanged.GetInvocationList())
                {
                    Log?.Info("{0} {1} old state {2} new state {3}: Method {4} Class {5}",
                        MethodInfo.GetCurrentMethod().Name,
                        args.State,
                        args.OldStateInfo,
                        args.StateInfo,
                        handler.Method.Name,
                        handler.Method.DeclaringType.FullName);
                    handler(this, args);
                }
            }
            else
            {
                Log?.Info("{0} {1} no member on event registered", MethodInfo.GetCurrentMethod().Name, args.State);
            }
        }

        /// <summary>
        /// The callback from the global state manager is proxied by this method.
        /// </summary>
        /// <param name="StateID">GlobalStates enumeration member defined by the global state manager.</param>
        /// <param name="NewValue">See global state manager documentation for more information.</param>
        /// <param name="OldValue">See global state manager documentation for more information.</param>
        /// <param name="Param1">See global state manager documentation for more information.</param>
        /// <param name="Param2">See global state manager documentation for more information.</param>
        /// <param name="Param3">See global state manager documentation for more information.</param>
        /// <param name="lSuccessState">See global state manager documentation for more information.</param>
        public void OnPreStateChange(int StateID, int NewValue, int OldValue, object Param1, object Param2, object Param3, out int lSuccessState)
        {
            // Same filter as the post callback; only StateChanging subscribers see pre-change
            // callbacks, and they can refuse the transition through the args Result.
            if (IsAllowedOverGlobalStateManager(StateID))
            {
                if (null != StateChanging)
                {
                    var info = new GlobalStateEventArgs((GlobalState)StateID, NewValue, OldValue, new object[] { Param1, Param2, Param3 });
                    FireStateChanging(info);
                    // The handler result is passed back before the change is applied, which is how
                    // a subscriber can veto a transition.
                    lSuccessState = (int)info.Result;
                    return;
                }
            }
            lSuccessState = (int)TransitionResult.OK;
        }


        /// <summary>
        /// Decides which global states are forwarded to subscribers; states listed here are handled
        /// elsewhere, so callbacks for them never reach StateChanging, StateChange or StateChanged.
        /// Any state not listed, including values outside the enumeration, is forwarded.
        /// </summary>
        private static bool IsAllowedOverGlobalStateManager(int stateID)
        {
            var isAllowed = true;
            var state = (GlobalState)stateID;
            switch (state)
            {
                case GlobalState.Online:
                case GlobalState.Measuring:
                case GlobalState.Simulation:
                case GlobalState.Fault:
                case GlobalState.OnlineEx:
                case GlobalState.MeasuringEx:
                    // Adding a state here silences its callbacks and answers them with OK;
                    // removing one exposes it to every subscriber of the three state events.
                    isAllowed = false;
                    break;
                default:
                    break;
            }
            return isAllowed;
        }

        /// <summary>
        /// The callback from the global state manager is proxied by this method.
        /// </summary>
        /// <param name="StateID">GlobalStates enumeration member defined by the global state manager.</param>
        /// <param name="NewValue">See global state manager documentation for more information.</param>
        /// <param name="OldValue">See global state manager documentation for more information.</param>
        /// <param name="Param1">See global state manager documentation for more information.</param>
        /// <param name="Param2">See global state manager documentation for more information.</param>
        /// <param name="Param3">See global state manager documentation for more information.</param>
        /// <param name="lSuccessState">See global state manager documentation for more information.</param>
        public void OnStateChange(int StateID, int NewValue, int OldValue, object Param1, object Param2, object Param3, out int lSuccessState)
        {
            // Same filter again, with StateChange as the event for this phase.
            if (IsAllowedOverGlobalStateManager(StateID))
            {
                if (null != StateChange)
                {
                    var info = new GlobalStateEventArgs((GlobalState)StateID, NewValue, OldValue, new object[] { Param1, Param2, Param3 });
                    FireStateChange(info);
                    lSuccessState = (int)info.Result;
                    return;
                }
            }
            lSuccessState = (int)TransitionResult.OK;
        }

        /// <summary>
        /// The callback from the global state manager is proxied by this method.
        /// </summary>
        /// <param name="NotifyID">GlobalNotification enumeration member defined by the global state manager.</param>
        /// <param name="Param1">See global state manager documentation for more information.</param>
        /// <param name="Param2">See global state manager documentation for more information.</param>
        /// <param name="Param3">See global state manager documentation for more information.</param>
        public void OnGlobalNotify(int NotifyID, object Param1, object Param2, object Param3)
        {
            if (null != GlobalNotification)
            {
                // Notifications bypass the state filter and the per-handler logging. State is
                // None, NotifyID goes in the new-value slot and the old value is always 0.
                GlobalNotification(this, new GlobalStateEventArgs(GlobalState.None, NotifyID, 0, new object[] { Param1, Param2, Param3 }));
            }
        }

        /// <summary>
        /// Connects to the global state manager and registers this provider as a service.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        internal void poStates_OnConnectToOtherComponents(object sender, ComponentStateEventArgs e)
        {
            try
            {
                // Any failure in this sequence is only logged, so later steps are skipped and the
                // fields set so far stay as they are; GetGlobalState and SetGlobalState then throw
                // inside their own catch blocks and return false.
                var serviceProvider = ObjectFactory.CreateFromQualifiedName<ISpServiceProvider>(ObjectFactoryTypeNames.ServiceProvider, true, null);
                var guid = ServiceProviderHelper.GuidFromType(typeof(_GlobalStateManager));
                globalStateManager = (_GlobalStateManager2)serviceProvider.GetService(guid);

                // The same manager object serves as state source, notification source and value
                // store; these casts throw if it lacks either interface.
                globalStateSource = (IGlobalStateCCPoint2)globalStateManager;
                guid = ServiceProviderHelper.GuidFromType(typeof(IGlobalStateDataSinkEx));
                // The cookie written here is required by UnadviseState on disconnect.
                globalStateSource.AdviseForStateEx(ref guid, this, -1, 15000, ref stateCookie, "FeatureProviderExperiment");

                globalNotifySource = (IGlobalNotifyCCPoint2)globalStateManager;
                guid = ServiceProviderHelper.GuidFromType(typeof(IGlobalNotifyDataSink));
                globalNotifySource.AdviseForNotificationEx(ref guid, this, -1, 15000, ref notifyCookie, "FeatureProviderExperiment");

                guid = ServiceProviderHelper.GuidFromType(typeof(IGlobalStateProvider));
                // Registration comes last so the service is only offered once both subscriptions
                // exist.
                serviceProvider.RegisterService(this, guid);
            }
            catch (Exception ex)
            {
                UnexpectedExceptionLogFactory.CreateLogger(MethodBase.GetCurrentMethod().DeclaringType?.Name).Error(ex);
            }
        }

        /// <summary>
        /// Unregisters this provider and disconnects from the global state manager.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        internal void poStates_OnRemoveComponentConnections(object sender, ComponentStateEventArgs e)
        {
            try
            {
                var serviceProvider = ObjectFactory.CreateFromQualifiedName<ISpServiceProvider>(ObjectFactoryTypeNames.ServiceProvider, true, null);
                var guid = ServiceProviderHelper.GuidFromType(typeof(IGlobalStateProvider));
                // Unregistering first stops new lookups of this provider before its subscriptions
                // are removed. If UnadviseState throws, the notification subscription is left in
                // place.
                serviceProvider.UnregisterService(guid);
                globalStateSource.UnadviseState(stateCookie);
                globalNotifySource.UnadviseNotification(notifyCookie);
            }
            catch (Exception ex)
            {
                UnexpectedExceptionLogFactory.CreateLogger(MethodBase.GetCurrentMethod().DeclaringType?.Name).Error(ex);
            }
        }

        /// <summary>
        /// Gets the current value of a global state.
        /// </summary>
        /// <param name="state">The global state.</param>
        /// <param name="value">The current value of the state.</param>
        /// <returns>True on success, else false.</returns>
        public bool GetGlobalState(GlobalState state, out int value)
        {
            var result = true;
            // -1 is returned for states that are not read, for Simulation and Fault, and when the
            // sequence controller service is missing.
            value = -1;
            try
            {
                switch (state)
                {
                    // These states are never read here, and the caller gets false.
                    case GlobalState.Simulation:
                    case GlobalState.Fault:
                        result = false;
                        break;
                    // Only Clearing and Busy are read from the global state manager itself.
                    case GlobalState.Clearing:
                    case GlobalState.Busy:
                        globalStateManager.GetGlobalState((int)state, ref value);
                        break;
                    default:
                        // All other states are taken from the sequence controller. If the service
                        // is missing or is not ICSCStates, the call still returns true with value
                        // -1.
                        var states = IxvaZo.TypeFactoryHelper.ServiceProvider.GetService(typeof(ISequenceController).GUID) as ICSCStates;
                        if (null != states)
                        {
                            switch (state)
                            {
                                case GlobalState.DelayedAdjustment:
                                    value = states.DelayedAdjustment ? 1 : 0;
                                    break;
                                case GlobalState.InternalDelayedAdjustment:
                                    value = states.InternalDelayedAdjustment ? 1 : 0;
                                    break;
                                case GlobalState.Measuring:
                                case GlobalState.MeasuringEx:
                                    // Measuring is reported as 2 or 0, not 1 or 0, unlike the
                                    // other flags.
                                    value = states.IsMeasuring ? 2 : 0;
                                    break;
                                case GlobalState.Online:
                                case GlobalState.OnlineEx:
                                    value = states.IsOnline ? 1 : 0;
                                    break;
                                // Unlisted states leave value at -1 yet still return true.
                                default:
                                    break;
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                result = false;
                UnexpectedExceptionLogFactory.CreateLogger(MethodBase.GetCurrentMethod().DeclaringType?.Name).Error(ex);
            }
            return result;
        }

        /// <summary>
        /// Sends a global notification over the global state manager.
        /// </summary>
        /// <param name="notification">The notification.</param>
        /// <param name="infos">The three notification parameters.</param>
        /// <returns>True on success, else false.</returns>
        public bool SendGlobalNotification(GlobalNotification notification, object[] infos)
        {
            var result = true;
            try
            {
                // infos must hold at least three elements; a shorter or null array is caught below
                // and gives false.
                globalStateManager.SendGlobalNotification((int)notification, infos[0], infos[1], infos[2]);
            }
            catch (COMException comException)
            {
                // A COMException is logged as fatal and, like other exceptions, reports false.
                result = false;
                LogManager.GetLogger("UnexpectedExceptions").Log(LogLevel.Fatal, comException);
            }
            catch (Exception ex)
            {
                result = false;
                UnexpectedExceptionLogFactory.CreateLogger(MethodBase.GetCurrentMethod().DeclaringType?.Name).Error(ex);
            }
            return result;
        }

        /// <summary>
        /// Sets a global state over the global state manager.
        /// </summary>
        /// <param name="state">The global state.</param>
        /// <param name="value">The new value.</param>
        /// <param name="infos">The three state parameters.</param>
        /// <param name="success">The transition result.</param>
        /// <returns>True on success, else false.</returns>
        public bool SetGlobalState(GlobalState state, int value, object[] infos, out TransitionResult success)
        {
            var result = true;
            var successState = 0;
            try
            {
                // infos must hold at least three elements, as for notifications.
                globalStateManager.SetGlobalStateEx((int)state, value, infos[0], infos[1], infos[2], ref successState);
            }
            catch (Exception ex)
            {
                result = false;
                UnexpectedExceptionLogFactory.CreateLogger(MethodBase.GetCurrentMethod().DeclaringType?.Name).Error(ex);
            }
            // After an exception the transition result is the value 0 converted to
            // TransitionResult, together with a false return.
            success = (TransitionResult)successState;
            return result;
        }

        /// <summary>
        /// Occurs on a global notification.
        /// </summary>
        public event GlobalStateEventHandler GlobalNotification;

        /// <summary>
        /// Occurs when a global state changes.
        /// </summary>
        public event GlobalStateEventHandler StateChange;

        /// <summary>
        /// Occurs after a global state has changed.
        /// </summary>
        public event GlobalStateEventHandler StateChanged;

        /// <summary>
        /// Occurs before a global state changes.
        /// </summary>
        public event GlobalStateEventHandler StateChanging;

        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
    }
}
