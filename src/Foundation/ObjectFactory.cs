using System;
using System.Diagnostics;
using torneTec.Common.Foundation.BasicDataStructureInterfaces.TypeFactories;

namespace torneTec.PlatformManagement.Foundation
{
    /// <summary>
    /// Creates objects from their type names. The static methods serve everyone; an instance is
    /// what a feature provider hands out as its ObjectFactory.
    /// </summary>
    public class ObjectFactory
    {
        /// <summary>
        /// Creates an instance of the named type with the given arguments. Returns null if the type
        /// cannot be found or created; unless silent is set, the failure is also reported on the
        /// trace.
        /// </summary>
        public static T CreateFromQualifiedName<T>(string typeName, bool silent, params object[] args) where T : class
        {
            try
            {
                Type type = Factory.FindType(typeName);
                if (type == null)
                {
                    throw new TypeLoadException("Type '" + typeName + "' not found.");
                }

                object created = Activator.CreateInstance(type, args == null || args.Length == 0 ? null : args);
                T result = created as T;
                if (result == null)
                {
                    throw new InvalidCastException("Type '" + typeName + "' is no " + typeof(T).FullName + ".");
                }
                return result;
            }
            catch (Exception ex)
            {
                if (!silent)
                {
                    Trace.TraceError("ObjectFactory: cannot create '{0}': {1}", typeName, ex.Message);
                }
                return null;
            }
        }

        /// <summary>
        /// Creates an instance of the named type with its default constructor; returns null, and
        /// reports on the trace, if that fails.
        /// </summary>
        public T CreateFromQualifiedName<T>(string typeName) where T : class
        {
            return CreateFromQualifiedName<T>(typeName, false);
        }
    }
}
