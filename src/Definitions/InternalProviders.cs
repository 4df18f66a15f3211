using System.Collections.Generic;

namespace torneTec.InterfaceDefinitions.PlatformManagement.Internal
{
    /// <summary>
    /// A platform that groups other platforms (a multiprocessor platform).
    /// </summary>
    public interface IPlatformGroup
    {
        /// <summary>Gets the member platforms.</summary>
        IEnumerable<IPlatformObject> GetChildren();

        /// <summary>Gets the member platforms of the selection.</summary>
        IPlatformObject[] GetChildren(ChildrenSelection selection);

        /// <summary>Gets the member platform with the experiment name, or null.</summary>
        IPlatformObject GetChild(string name);
    }

    /// <summary>
    /// The property object of the add-platform wizard page.
    /// </summary>
    public interface IAddPlatformPropertyObjectInternal
    {
        /// <summary>Gets or sets the controller of the page.</summary>
        object Controller { get; set; }

        /// <summary>Gets or sets the name of the platform being added.</summary>
        string PlatformName { get; set; }
    }

    /// <summary>
    /// Verifies platforms beyond the checks every platform does itself.
    /// </summary>
    public interface IAdvancedPlatformVerification
    {
    }
}
