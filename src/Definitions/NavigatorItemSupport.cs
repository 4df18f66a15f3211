using torneTec.ProjectExperimentInternalLib5;

namespace torneTec.InterfaceDefinitions.PlatformManagement
{
    /// <summary>Handles a changed item property.</summary>
    public delegate void ItemChangedHandler(IDSNavigatorItem item, string property);

    /// <summary>Handles a property change request; non-zero cancels it.</summary>
    public delegate int ItemChangingHandler(IDSNavigatorItem item, string property);

    /// <summary>Handles a click on an item.</summary>
    public delegate void ItemClickedHandler(IDSNavigatorItem item, int firstSelection);

    /// <summary>Handles the expansion of an item.</summary>
    public delegate void ItemExpandedHandler(IDSNavigatorItem item, TreeExpandOptions expandAction);

    /// <summary>Handles the selection of an item.</summary>
    public delegate void ItemSelectedHandler(IDSNavigatorItem item, int selectedCount);

    /// <summary>Handles a visibility change request; non-zero prevents it.</summary>
    public delegate int ItemVisibilityChangingHandler(IDSNavigatorItem item, int visible);

    /// <summary>Handles a changed visibility.</summary>
    public delegate void ItemVisibleHandler(IDSNavigatorItem item, int visible);

    /// <summary>Raised when an item property has changed.</summary>
    public delegate void OnItemChangedEventHandler(IDSNavigatorItem item, string property);

    /// <summary>Raised when an item property is about to change.</summary>
    public delegate void OnItemChangingEventHandler(IDSNavigatorItem item, string property);

    /// <summary>Raised when an item is clicked.</summary>
    public delegate void OnItemClickedEventHandler(IDSNavigatorItem item, int firstSelection);

    /// <summary>Raised when an item is expanded or collapsed.</summary>
    public delegate void OnItemExpandedEventHandler(IDSNavigatorItem item, TreeExpandOptions expandAction);

    /// <summary>Raised when an item is selected.</summary>
    public delegate void OnItemSelectedEventHandler(IDSNavigatorItem item, int selectedCount);

    /// <summary>Raised when the visibility of an item is about to change.</summary>
    public delegate void OnItemVisibilityChangingEventHandler(IDSNavigatorItem item, int visible);

    /// <summary>Raised when the visibility of an item has changed.</summary>
    public delegate void OnItemVisibleEventHandler(IDSNavigatorItem item, int visible);

    /// <summary>
    /// Events of a navigator item that a support object passes on.
    /// </summary>
    public interface INavigatorItemSupportEvents
    {
        /// <summary>Gets the navigator item.</summary>
        object RelatedItem { get; }

        /// <summary>Connects to the item's events; false when that fails.</summary>
        bool Advise();

        /// <summary>Disconnects from the item's events.</summary>
        void Unadvise();

        /// <summary>Sets the handler of changed item properties.</summary>
        ItemChangedHandler ItemChangedFunctor { set; }

        /// <summary>Sets the handler of item selections.</summary>
        ItemSelectedHandler ItemSelectedFunctor { set; }

        /// <summary>An item property has changed.</summary>
        event OnItemChangedEventHandler OnItemChanged;

        /// <summary>An item property is about to change.</summary>
        event OnItemChangingEventHandler OnItemChanging;

        /// <summary>An item is clicked.</summary>
        event OnItemClickedEventHandler OnItemClicked;

        /// <summary>An item is expanded or collapsed.</summary>
        event OnItemExpandedEventHandler OnItemExpanded;

        /// <summary>An item is selected.</summary>
        event OnItemSelectedEventHandler OnItemSelected;

        /// <summary>The visibility of an item is about to change.</summary>
        event OnItemVisibilityChangingEventHandler OnItemVisibilityChanging;

        /// <summary>The visibility of an item has changed.</summary>
        event OnItemVisibleEventHandler OnItemVisible;
    }
}
