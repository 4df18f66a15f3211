// Stand-in for the host's project/experiment interfaces (ProjectExperimentInternalLib5): experiments
// and the extended navigator items.
namespace torneTec.ProjectExperimentInternalLib5
{
    /// <summary>An experiment of the host's project.</summary>
    public interface IDSExperiment
    {
        /// <summary>Gets the name of the experiment.</summary>
        string Name { get; }

        /// <summary>Gets the working folder of the experiment.</summary>
        string WorkingRoot { get; }
    }

    /// <summary>A navigator item with its parent (the type comes from IDSNavigatorItem).</summary>
    public interface IDSNavigatorItem4 : IDSNavigatorItem
    {
        /// <summary>Gets the parent item, or null for a root item.</summary>
        IDSNavigatorItem Parent { get; }

        /// <summary>Gets the unique id of the item.</summary>
        string UniqueID { get; }
    }

    /// <summary>A navigator item with flags, text mode and children.</summary>
    public interface IDSNavigatorItem7 : IDSNavigatorItem4
    {
        /// <summary>Gets or sets the extended flags (check box flags).</summary>
        int ExtendedFlags { get; set; }

        /// <summary>Gets or sets the text mode.</summary>
        int TextMode { get; set; }

        /// <summary>Gets the child items.</summary>
        object GetChildren();

        /// <summary>Gets or sets the view flags.</summary>
        ViewFlags ViewFlags { get; set; }
    }
}
