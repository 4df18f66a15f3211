// Stand-in for the host's navigator item interfaces.
namespace torneTec.ProjectExperimentInternalLib5
{
    /// <summary>An item of the host's navigator tree.</summary>
    public interface IDSNavigatorItem
    {
        /// <summary>Gets the name of the item.</summary>
        string Name { get; }

        /// <summary>Gets the type of the item (a tagDSNAVIGATORITEMTYPE value).</summary>
        int Type { get; }

        /// <summary>Gets or sets the user data of the item (for platform items the device object).</summary>
        object UserDataUnknown { get; set; }
    }

    /// <summary>How an item is expanded.</summary>
    public enum TreeExpandOptions
    {
        /// <summary>Collapsed.</summary>
        Collapse,
        /// <summary>Expanded.</summary>
        Expand,
    }

    /// <summary>The events of a navigator item (connection point id).</summary>
    [System.Runtime.InteropServices.Guid("8ED41856-19E4-43BC-AE2A-E1739F82CEFE")]
    public interface IDSNavigatorItemEvents
    {
    }

    /// <summary>The events of a navigator item.</summary>
    public interface IDSNavigatorItemEvents3 : IDSNavigatorItemEvents
    {
        /// <summary>A property has changed.</summary>
        void ItemChanged(IDSNavigatorItem Item, string Property);

        /// <summary>A property is about to change; non-zero cancels.</summary>
        int ItemChanging(IDSNavigatorItem Item, string Property);

        /// <summary>The item is clicked.</summary>
        void ItemClicked(IDSNavigatorItem Item, int FirstSelection);

        /// <summary>The item is expanded or collapsed.</summary>
        void ItemExpanded(IDSNavigatorItem Item, TreeExpandOptions ExpandAction);

        /// <summary>The item is selected.</summary>
        void ItemSelected(IDSNavigatorItem Item, int SelectedCount);

        /// <summary>The visibility is about to change; non-zero prevents it.</summary>
        int ItemVisibilityChanging(IDSNavigatorItem Item, int Visible);

        /// <summary>The visibility has changed.</summary>
        void ItemVisible(IDSNavigatorItem Item, int Visible);
    }
}
