// Stand-in for the host's global state manager: keeps the state values in memory, asks the
// advised sinks before a change (a non-zero answer refuses it) and tells them during and after it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace torneTec.GlobalStateManagerNXInternalLib
{
    /// <summary>The global state manager (service id).</summary>
    [System.Runtime.InteropServices.Guid("FB158174-06B7-4C16-B968-B11B674898A8")]
    public interface _GlobalStateManager
    {
    }

    /// <summary>Reads and sets states and sends notifications.</summary>
    public interface _GlobalStateManager2 : _GlobalStateManager
    {
        /// <summary>Reads a state.</summary>
        void GetGlobalState(int stateId, ref int value);

        /// <summary>Sets a state; successState is the sinks' answer.</summary>
        void SetGlobalStateEx(int stateId, int value, object param1, object param2, object param3, ref int successState);

        /// <summary>Sends a notification to the notification sinks.</summary>
        void SendGlobalNotification(int notifyId, object param1, object param2, object param3);
    }

    /// <summary>Sink of state changes.</summary>
    [System.Runtime.InteropServices.Guid("6F9E7389-C3E9-4F56-8DF4-6F688B41A08A")]
    public interface IGlobalStateDataSinkEx
    {
        /// <summary>Before the change; a non-zero answer refuses it.</summary>
        void OnPreStateChange(int StateID, int NewValue, int OldValue, object Param1, object Param2, object Param3, out int lSuccessState);

        /// <summary>During the change.</summary>
        void OnStateChange(int StateID, int NewValue, int OldValue, object Param1, object Param2, object Param3, out int lSuccessState);

        /// <summary>After the change.</summary>
        void OnPostStateChange(int StateID, int NewValue, int OldValue, object Param1, object Param2, object Param3, out int lSuccessState);
    }

    /// <summary>Sink of notifications.</summary>
    [System.Runtime.InteropServices.Guid("E7F1B652-82EA-4046-BAD0-6C41C30CD551")]
    public interface IGlobalNotifyDataSink
    {
        /// <summary>A notification.</summary>
        void OnGlobalNotify(int NotifyID, object Param1, object Param2, object Param3);
    }

    /// <summary>Subscription to state changes.</summary>
    public interface IGlobalStateCCPoint2
    {
        /// <summary>Advises a state sink.</summary>
        void AdviseForStateEx(ref Guid iid, object sink, int stateId, int timeout, ref int cookie, string name);

        /// <summary>Removes a state sink.</summary>
        void UnadviseState(int cookie);
    }

    /// <summary>Subscription to notifications.</summary>
    public interface IGlobalNotifyCCPoint2
    {
        /// <summary>Advises a notification sink.</summary>
        void AdviseForNotificationEx(ref Guid iid, object sink, int notifyId, int timeout, ref int cookie, string name);

        /// <summary>Removes a notification sink.</summary>
        void UnadviseNotification(int cookie);
    }

    /// <summary>The host's global state manager.</summary>
    public class GlobalStateManager : _GlobalStateManager2, IGlobalStateCCPoint2, IGlobalNotifyCCPoint2
    {
        private readonly Dictionary<int, int> states = new Dictionary<int, int>();
        private readonly Dictionary<int, IGlobalStateDataSinkEx> stateSinks = new Dictionary<int, IGlobalStateDataSinkEx>();
        private readonly Dictionary<int, IGlobalNotifyDataSink> notifySinks = new Dictionary<int, IGlobalNotifyDataSink>();
        private int nextCookie = 1;

        /// <summary>Gets the number of advised sinks.</summary>
        public int SinkCount => stateSinks.Count + notifySinks.Count;

        /// <inheritdoc/>
        public void GetGlobalState(int stateId, ref int value)
        {
            value = states.TryGetValue(stateId, out int v) ? v : 0;
        }

        /// <inheritdoc/>
        public void SetGlobalStateEx(int stateId, int value, object param1, object param2, object param3, ref int successState)
        {
            int old = states.TryGetValue(stateId, out int v) ? v : 0;
            foreach (var sink in stateSinks.Values.ToList())
            {
                sink.OnPreStateChange(stateId, value, old, param1, param2, param3, out int answer);
                if (answer != 0)
                {
                    successState = answer;
                    return;
                }
            }
            states[stateId] = value;
            foreach (var sink in stateSinks.Values.ToList())
            {
                sink.OnStateChange(stateId, value, old, param1, param2, param3, out int _);
            }
            foreach (var sink in stateSinks.Values.ToList())
            {
                sink.OnPostStateChange(stateId, value, old, param1, param2, param3, out int _);
            }
            successState = 0;
        }

        /// <inheritdoc/>
        public void SendGlobalNotification(int notifyId, object param1, object param2, object param3)
        {
            foreach (var sink in notifySinks.Values.ToList())
            {
                sink.OnGlobalNotify(notifyId, param1, param2, param3);
            }
        }

        /// <inheritdoc/>
        public void AdviseForStateEx(ref Guid iid, object sink, int stateId, int timeout, ref int cookie, string name)
        {
            cookie = nextCookie++;
            stateSinks[cookie] = (IGlobalStateDataSinkEx)sink;
        }

        /// <inheritdoc/>
        public void UnadviseState(int cookie)
        {
            stateSinks.Remove(cookie);
        }

        /// <inheritdoc/>
        public void AdviseForNotificationEx(ref Guid iid, object sink, int notifyId, int timeout, ref int cookie, string name)
        {
            cookie = nextCookie++;
            notifySinks[cookie] = (IGlobalNotifyDataSink)sink;
        }

        /// <inheritdoc/>
        public void UnadviseNotification(int cookie)
        {
            notifySinks.Remove(cookie);
        }
    }
}
