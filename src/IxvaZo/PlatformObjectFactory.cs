namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo
{
    using torneTec.InterfaceDefinitions.PlatformManagement;
    using System;

    /// <summary>
    /// Factory class to create instances of platform objects according to its properties.
    /// </summary>
    static class PlatformObjectFactory
    {
        /// <summary>
        /// Creates a new platform object depending on its properties and the given information object.
        /// </summary>
        /// <param name="poType">The type of the platform object to be created</param>
        /// <param name="creationInfo">The platform information object that stores the information needed for creation.</param>
        /// <returns>Instance of the created platform object if creation was successful. null otherwise.</returns>
        public static IPlatformObject CreatePlatformObject(PlatformObjectType poType, LocalPlatformInfo creationInfo)
        {
            // Unknown types and external platforms return null, so callers must handle null.
            IPlatformObject created = null;

            switch (poType)
            {
                // local processor platform
                case PlatformObjectType.Processor:
                    string processorClassName = creationInfo.CreationInfo.GetClassName();

                    if (!String.IsNullOrEmpty(processorClassName))
                    {
                        // Type.GetType returns null for a name it cannot resolve, and
                        // CreateInstance then throws instead of this method returning null.
                        created = (IPlatformObject)Activator.CreateInstance(Type.GetType(processorClassName));
                    }
                    break;
                // intern added user platform
                case PlatformObjectType.Custom:
                    // Custom platforms take their class name from the "RegisterInfoClassName"
                    // entry, not from the creation info used for processors.
                    string customClassName = creationInfo.GetInfo("RegisterInfoClassName");
                    if (!String.IsNullOrEmpty(customClassName))
                    {
                        created = (IPlatformObject)Activator.CreateInstance(Type.GetType(customClassName));
                    }
                    break;
                // extern added user platform
                case PlatformObjectType.NxtPlatform:
                    // we can not create external platforms since they are owned by the XPlatformAccess
                    break;
            }

            return created;
        }
    }
}
