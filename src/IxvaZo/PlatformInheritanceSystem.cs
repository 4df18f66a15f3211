namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo
{
    using System.Collections.Generic;
    using torneTec.InterfaceDefinitions.PlatformManagement;

    /// <summary>
    /// Describes the inheritance system of child objects. For example the parent has only one
    /// child, that is equal to its children, that is equal to the children of this child itself.
    /// </summary>
    internal class PlatformInheritanceSystem : IPlatformInheritanceSystem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PlatformInheritanceSystem"/> class.
        /// </summary>
        /// <param name="parentPlatform">The parent platform.</param>
        /// <param name="childrenPlatforms">The children platform infos.</param>
        public PlatformInheritanceSystem(IPlatformObject parentPlatform, IEnumerable<IPlatformObject> childrenPlatforms)
        {
            // The children sequence is stored as given, not copied, so a lazy sequence is
            // enumerated again on every read of Children or Members.
            Parent = parentPlatform;
            Children = childrenPlatforms;
        }

        /// <summary>
        /// Get the children platform objects.
        /// </summary>
        /// <returns>When this method returns successfully, it returns all children platform objects.</returns>
        public IEnumerable<IPlatformObject> Children { get; private set; }

        /// <summary>
        /// Get all members of this inheritance system as platform objects.
        /// </summary>
        /// <returns>
        /// When this method returns successfully, it returns the parent and
        /// all children platform objects.
        /// </returns>
        public IEnumerable<IPlatformObject> Members
        {
            get
            {
                // The parent always comes first, followed by the children in their own order;
                // nothing is deduplicated, so a parent listed among the children appears twice.
                yield return Parent;
                foreach (var item in Children)
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// Get the parent platform object.
        /// </summary>
        /// <returns>When this method returns successfully, it returns the parent platform object.</returns>
        public IPlatformObject Parent { get; private set; }
    }
}
