using System;

namespace torneTec.InterfaceDefinitions.PlatformManagement.MPPlatformInterfaces
{
    /// <summary>
    /// Arguments of the member collection events of a multiprocessor platform.
    /// </summary>
    public class CollectionEventArgs : EventArgs
    {
        /// <summary>Initializes the arguments for the platform whose members are meant.</summary>
        public CollectionEventArgs(IPlatformObject platform)
        {
            Platform = platform;
        }

        /// <summary>Gets the platform whose members are meant.</summary>
        public IPlatformObject Platform { get; }
    }

    /// <summary>
    /// Arguments of the visibility event of a multiprocessor member.
    /// </summary>
    public class SetVisibilityEventArgs : EventArgs
    {
        /// <summary>Initializes the arguments for a member and its new visibility.</summary>
        public SetVisibilityEventArgs(IPlatformObject platform, bool visible)
        {
            Platform = platform;
            Visible = visible;
        }

        /// <summary>Gets the member platform.</summary>
        public IPlatformObject Platform { get; }

        /// <summary>Gets whether the member is visible.</summary>
        public bool Visible { get; }
    }
}
