using System;
using System.Collections.Generic;

namespace torneTec.InterfaceDefinitions.PlatformManagement.MPPlatformInterfaces
{
    /// <summary>
    /// The configuration of a multiprocessor platform.
    /// </summary>
    public interface IMPConfiguration
    {
        /// <summary>Gets the member platforms.</summary>
        IMPPlatformCollection Platforms { get; }
    }

    /// <summary>
    /// The member platforms of a multiprocessor platform.
    /// </summary>
    public interface IMPPlatformCollection : IEnumerable<IPlatformObject>
    {
        /// <summary>Raised when the members are needed and not created yet.</summary>
        event EventHandler<CollectionEventArgs> ChildrenRequested;

        /// <summary>Raised when the visibility of a member is set.</summary>
        event EventHandler<SetVisibilityEventArgs> SetPlatformVisibility;

        /// <summary>Adds a member without raising the add-child event.</summary>
        void InsertNoAddChildEvent(IPlatformObject platform);

        /// <summary>Removes a member.</summary>
        void Remove(IPlatformObject platform);
    }
}
