namespace torneTec.InterfaceDefinitions.PlatformManagement
{
    /// <summary>
    /// A platform that shows its own tree in the experiment.
    /// </summary>
    public interface IExperimentTree
    {
        /// <summary>Gets the root node of the tree.</summary>
        IExperimentNode Root { get; }

        /// <summary>Gets the nodes of the tree the predicate accepts, in tree order.</summary>
        System.Collections.Generic.IEnumerable<IExperimentNode> FindNodes(System.Func<IExperimentNode, bool> predicate);
    }

    /// <summary>
    /// A node of a platform's experiment tree.
    /// </summary>
    public interface IExperimentNode
    {
        /// <summary>Gets the index of the node's icon.</summary>
        int NodeIcon { get; }

        /// <summary>Gets the child nodes.</summary>
        System.Collections.Generic.IEnumerable<IExperimentNode> Children { get; }

        /// <summary>Gets the context menu of the node.</summary>
        IExperimentNodeContextMenu ContextMenu { get; }

        /// <summary>Gets whether the node is enabled.</summary>
        bool EnabledState { get; }

        /// <summary>Gets the displayed text.</summary>
        string NodeDisplayText { get; }

        /// <summary>Occurs when the node, or its children, have changed.</summary>
        event System.EventHandler<ExperimentNodeModifiedEventArgs> NodeModified;

        /// <summary>Gets the type of the node, e.g. Extension, Substitute or LoadableApplication.</summary>
        string NodeType { get; }

        /// <summary>Gets the platform that owns the node.</summary>
        IPlatformObject OwnerExtension { get; }

        /// <summary>Gets the object the node shows, e.g. a platform.</summary>
        object Source { get; }

        /// <summary>Gets the index of the node's state icon.</summary>
        int StateIcon { get; }

        /// <summary>Gets the name of the node, e.g. the experiment name of the platform it shows.</summary>
        string Name { get; }

        /// <summary>Gets the id that identifies the node and its navigator item.</summary>
        string UniqueID { get; }
    }
}
