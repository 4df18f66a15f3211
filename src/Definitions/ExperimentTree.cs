namespace torneTec.InterfaceDefinitions.PlatformManagement
{
    /// <summary>
    /// A platform that shows its own tree in the experiment.
    /// </summary>
    public interface IExperimentTree
    {
        /// <summary>Gets the root node of the tree.</summary>
        IExperimentNode Root { get; }
    }

    /// <summary>
    /// A node of a platform's experiment tree.
    /// </summary>
    public interface IExperimentNode
    {
        /// <summary>Gets the index of the node's icon.</summary>
        int NodeIcon { get; }
    }
}
