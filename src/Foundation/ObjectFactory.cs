using System;

namespace torneTec.PlatformManagement.Foundation
{
    /// <summary>
    /// Type names of the host objects that ObjectFactory creates.
    /// </summary>
    public static class ObjectFactoryTypeNames
    {
        /// <summary>The host's service provider.</summary>
        public const string ServiceProvider = "torneTec.Common.ServiceProviderInterfaces.SpServiceProvider";

        /// <summary>The host's property sheet wizard.</summary>
        public const string PropSheetWizardWrapper = "torneTec.Common.Foundation.GUIDataStructures.Misc.DSCPropSheetWizardWrapper";
    }

    /// <summary>
    /// Creates objects from their type names.
    /// </summary>
    public static class ObjectFactory
    {
        /// <summary>
        /// Creates an instance of the named type with the given arguments; returns null, or throws
        /// when throwOnError is set, if the type cannot be found or created.
        /// </summary>
        public static T CreateFromQualifiedName<T>(string typeName, bool throwOnError, object[] args) where T : class
        {
            try
            {
                Type type = Type.GetType(typeName, true);
                return (T)Activator.CreateInstance(type, args == null || args.Length == 0 ? null : args);
            }
            catch (Exception)
            {
                if (throwOnError)
                {
                    throw;
                }
                return null;
            }
        }
    }
}
