// Stand-in for the host's foundation library: event invocation helpers and the type factory.
using System;
using System.Linq;

namespace torneTec.Common.Foundation.Misc
{
    /// <summary>Raises events to each subscriber in turn.</summary>
    public static class DynamicDelegateInvoker
    {
        /// <summary>Calls each subscriber of the event with the sender and arguments.</summary>
        public static void InvokeEvent<TEventArgs>(EventHandler<TEventArgs> handler, object sender, TEventArgs e)
        {
            if (handler == null)
            {
                return;
            }
            foreach (EventHandler<TEventArgs> subscriber in handler.GetInvocationList())
            {
                subscriber(sender, e);
            }
        }

        /// <summary>Calls each subscriber; an exception of a subscriber goes to onException and the next one is called.</summary>
        public static void InvokeEvent<TEventArgs>(EventHandler<TEventArgs> handler, object sender, TEventArgs e, Action<Exception> onException)
        {
            InvokeEvent<TEventArgs, Exception>(handler, sender, e, onException);
        }

        /// <summary>Calls each subscriber; an exception of the type goes to onException and the next one is called.</summary>
        public static void InvokeEvent<TEventArgs, TException>(EventHandler<TEventArgs> handler, object sender, TEventArgs e, Action<TException> onException)
            where TException : Exception
        {
            if (handler == null)
            {
                return;
            }
            foreach (EventHandler<TEventArgs> subscriber in handler.GetInvocationList())
            {
                try
                {
                    subscriber(sender, e);
                }
                catch (TException ex)
                {
                    onException(ex);
                }
            }
        }

        /// <summary>Calls each subscriber of the event with the sender and arguments.</summary>
        public static void InvokeEvent(Delegate handler, object sender, EventArgs e)
        {
            if (handler == null)
            {
                return;
            }
            foreach (Delegate subscriber in handler.GetInvocationList())
            {
                subscriber.DynamicInvoke(sender, e);
            }
        }
    }
}

namespace torneTec.Common.Foundation.BasicDataStructureInterfaces.TypeFactories
{
    /// <summary>Creates objects from their type names.</summary>
    public static class Factory
    {
        /// <summary>
        /// Creates an object of the named type with the arguments; null when the type is unknown
        /// (reported on the trace unless silent).
        /// </summary>
        public static T CreateObjectQualified<T>(string qualifiedTypeName, bool silent = false, params object[] arguments) where T : class
        {
            Type type = FindType(qualifiedTypeName);
            if (type == null)
            {
                if (!silent)
                {
                    System.Diagnostics.Trace.TraceError("Factory: type '{0}' not found.", qualifiedTypeName);
                }
                return null;
            }
            return Activator.CreateInstance(type, arguments == null || arguments.Length == 0 ? null : arguments) as T;
        }

        /// <summary>
        /// Finds the type: by its (assembly-)qualified name first, then by its full name among the
        /// loaded assemblies, since the named assembly may be merged into another one.
        /// </summary>
        public static Type FindType(string qualifiedTypeName)
        {
            if (string.IsNullOrEmpty(qualifiedTypeName))
            {
                return null;
            }
            Type type = Type.GetType(qualifiedTypeName, false);
            if (type != null)
            {
                return type;
            }
            string typeName = qualifiedTypeName.Split(',')[0].Trim();
            return AppDomain.CurrentDomain.GetAssemblies()
                .Select(assembly => assembly.GetType(typeName, false))
                .FirstOrDefault(candidate => candidate != null);
        }
    }
}
