using System;
using System.Collections.Generic;
using System.Linq;

namespace torneTec.PlatformManagement.MessageHandling
{
    /// <summary>
    /// The families of platforms whose messages are dispatched to one adaptor.
    /// </summary>
    public enum PlatformFamily
    {
        /// <summary>Not known.</summary>
        Unknown = 0,
        /// <summary>The devices of the device coordinator.</summary>
        Device = 1,
    }

    /// <summary>
    /// Describes a platform that subscribes to the message dispatching.
    /// </summary>
    public class MessagePlatformInfo
    {
        /// <summary>Gets or sets the connection the messages come through.</summary>
        public string ConnectionInfo { get; set; }

        /// <summary>Gets or sets the family of the platform.</summary>
        public PlatformFamily Family { get; set; }

        /// <summary>Gets or sets the alias the messages of the platform carry.</summary>
        public string MessageAlias { get; set; }
    }

    /// <summary>
    /// Keeps the message adaptor of each platform family and the platforms subscribed to them.
    /// </summary>
    public static class MessageDispatcher
    {
        private static readonly object Sync = new object();
        private static readonly Dictionary<PlatformFamily, object> Adaptors = new Dictionary<PlatformFamily, object>();
        private static readonly Dictionary<int, MessagePlatformInfo> Subscriptions = new Dictionary<int, MessagePlatformInfo>();
        private static int nextSubscriptionId = 1;

        /// <summary>Gets a snapshot of the registered adaptors by family.</summary>
        public static IEnumerable<KeyValuePair<PlatformFamily, object>> GetMessageAdaptors()
        {
            lock (Sync)
            {
                return Adaptors.ToList();
            }
        }

        /// <summary>Registers the adaptor of the family; an adaptor already registered for it is replaced.</summary>
        public static void AddMessageAdaptor(PlatformFamily family, object adaptor)
        {
            if (adaptor == null)
            {
                throw new ArgumentNullException(nameof(adaptor));
            }
            lock (Sync)
            {
                Adaptors[family] = adaptor;
            }
        }

        /// <summary>Removes the adaptor of the family; false when none was registered.</summary>
        public static bool RemoveMessageAdaptor(PlatformFamily family)
        {
            lock (Sync)
            {
                return Adaptors.Remove(family);
            }
        }

        /// <summary>Gets the adaptor of the family, or null.</summary>
        public static object GetMessageAdaptor(PlatformFamily family)
        {
            lock (Sync)
            {
                return Adaptors.TryGetValue(family, out object adaptor) ? adaptor : null;
            }
        }

        /// <summary>
        /// Subscribes the platform; false (and id 0) when no adaptor is registered for its family
        /// or the info is incomplete.
        /// </summary>
        public static bool SubscribePlatform(MessagePlatformInfo info, out int subscriptionId)
        {
            subscriptionId = 0;
            if (info == null || string.IsNullOrEmpty(info.MessageAlias))
            {
                return false;
            }
            lock (Sync)
            {
                if (!Adaptors.ContainsKey(info.Family))
                {
                    return false;
                }
                subscriptionId = nextSubscriptionId++;
                Subscriptions[subscriptionId] = info;
                return true;
            }
        }

        /// <summary>Ends the subscription; false when it is not known.</summary>
        public static bool UnsubscribePlatform(int subscriptionId)
        {
            lock (Sync)
            {
                return Subscriptions.Remove(subscriptionId);
            }
        }

        /// <summary>Gets the adaptor for messages carrying the alias, or null when no subscribed platform uses it.</summary>
        public static object GetMessageAdaptorForAlias(string messageAlias)
        {
            lock (Sync)
            {
                MessagePlatformInfo info = Subscriptions.Values.FirstOrDefault(s => string.Equals(s.MessageAlias, messageAlias, StringComparison.Ordinal));
                return info != null && Adaptors.TryGetValue(info.Family, out object adaptor) ? adaptor : null;
            }
        }
    }
}
