using System.Collections.Generic;

namespace torneTec.InterfaceDefinitions.PlatformManagement.PlatformInterfaces
{
    /// <summary>
    /// A platform made of several processor platforms.
    /// </summary>
    public interface IMultiprocessorPlatform
    {
        /// <summary>Gets the member platforms.</summary>
        List<IPlatformObject> Platforms { get; }
    }

    /// <summary>
    /// A platform that shows a hardware tree.
    /// </summary>
    public interface IHardwareTree
    {
    }

    /// <summary>
    /// A platform that is the target of an assignment.
    /// </summary>
    public interface IAssignedPlatform
    {
        /// <summary>Gets or sets the extension associated with the assigned platform.</summary>
        object AssociatedExtension { get; set; }
    }
}
