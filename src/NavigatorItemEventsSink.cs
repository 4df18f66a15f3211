#define TRACE

using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Reflection;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.ProjectExperimentInternalLib5;
using System.Runtime.CompilerServices;


namespace torneTec.PlatformManagement.FeatureProvider
{
    /// <summary>
    /// Wrapper class for running IxvaZo-4 navigator items.
    /// </summary>
    internal sealed class NavigatorItemEventsSink :
        IDSNavigatorItemEvents3, INavigatorItemSupportEvents
    {
        #region Members...

        /// <summary>
        /// Each functor has at most one subscriber. Setting a functor replaces the previous one,
        /// and setting null silences that event.
        /// </summary>
        private ItemSelectedHandler itemSelectedFunctor;
        private ItemChangedHandler itemChangedFunctor;
        private ItemChangingHandler itemChangingFunctor;
        private ItemVisibleHandler itemVisibleFunctor;
        private ItemVisibilityChangingHandler itemVisibilityChangingFunctor;
        private ItemClickedHandler itemClickedFunctor;
        private ItemExpandedHandler itemExpandedFunctor;
        /// <summary>
        /// This is set to null only by a successful Unadvise. After that, Advise finds no container
        /// and still returns true.
        /// </summary>
        private IDSNavigatorItem relatedItem;
        /// <summary>
        /// This is the cookie from the connection point Advise call. Unadvise needs it to
        /// disconnect.
        /// </summary>
        private int cookie;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="NavigatorItemEventsSink"/> class.
        /// </summary>
        /// <param name="relatedItem">The connected navigator item.</param>
        public NavigatorItemEventsSink(IDSNavigatorItem relatedItem)
        {
            this.relatedItem = relatedItem;
        }

        #region IDSNavigatorItemEvents3
        /// <summary>
        /// Occurs when a property of an item is changed.
        /// </summary>
        /// <param name="Item">The navigator item the changed property refers to.</param>
        /// <param name="Property">
        /// A property is allowed to be changed,
        /// see <see cref="eDSNIChangeable"/>.
        /// </param>
        public void ItemChanged(IDSNavigatorItem Item, [MarshalAs(UnmanagedType.LPStr)] string Property)
        {
            Debug.WriteLine(string.Format("ItemChanged, Name: {0}  Property {1}", Item.Name, Property));
            if (this.itemChangedFunctor != null)
                this.itemChangedFunctor(Item, Property);
        }

        /// <summary>
        /// Occurs when a property of an item is about to be changed.
        /// </summary>
        /// <param name="Item">The navigator item the changed property refers to.</param>
        /// <param name="Property">
        /// A property is allowed to be changed,
        /// see <see cref="eDSNIChangeable"/>.
        /// </param>
        /// <returns>
        /// Returns 0 if the property change is allowed,
        /// return value not 0 if the property change should be canceled.
        /// </returns>
        public int ItemChanging(IDSNavigatorItem Item, [MarshalAs(UnmanagedType.LPStr)] string Property)
        {
            // Without a subscriber, 0 is returned, which allows the change.
            int res = 0;

            // The item is dereferenced for the debug output, so a null item throws in debug
            // builds.
            Debug.WriteLine(string.Format("ItemChanging, Name: {0}, Property: {1}", Item.Name, Property));

            if (this.itemChangingFunctor != null)
                res = this.itemChangingFunctor(Item, Property);

            return res;
        }

        /// <summary>
        /// Occurs when the navigator item is clicked with the left mouse button.
        /// May be used for showing additional information about the item in the
        /// status bar.
        /// </summary>
        /// <param name="Item">The navigator item which is clicked.</param>
        /// <param name="FirstSelection">
        /// If this is the first selection of the experiment node
        /// FirstSelection is 1. Otherwise it's 0.
        /// </param>
        public void ItemClicked(IDSNavigatorItem Item, int FirstSelection)
        {
            Debug.WriteLine(string.Format("ItemClicked, Name: {0}  First {1}", Item.Name, FirstSelection));

            if (this.itemClickedFunctor != null)
                this.itemClickedFunctor(Item, FirstSelection);
        }

        /// <summary>
        /// Occurs when the navigator item is expanded or collapsed.
        /// </summary>
        /// <param name="Item">The expanded or collapsed navigator item.</param>
        /// <param name="ExpandAction">
        /// Indicates if the navigator item is expanded or collapsed,
        /// see <see cref="TreeExpandOptions"/>.
        /// </param>
        public void ItemExpanded(IDSNavigatorItem Item, TreeExpandOptions ExpandAction)
        {
            Debug.WriteLine(string.Format("ItemExpanded, Name: {0} Action {1}", Item.Name, ExpandAction));

            if (this.itemExpandedFunctor != null)
                this.itemExpandedFunctor(Item, ExpandAction);
        }

        /// <summary>
        /// Occurs when the navigator item is selected/ selection changed.
        /// </summary>
        /// <param name="Item">
        /// The most recently selected item in selection order.
        /// Note: The clicked item is not necessarily the selected item.
        /// </param>
        /// <param name="SelectedCount">
        /// The number of items selected in the Navigator in complete.
        /// </param>
        public void ItemSelected(IDSNavigatorItem Item, int SelectedCount)
        {
            if (this.itemSelectedFunctor != null)
                this.itemSelectedFunctor(Item, SelectedCount);
        }

        /// <summary>
        /// Gets called to request if a visibility change is allowed.
        /// </summary>
        /// <param name="Item">The navigator item that corresponds to a platform.</param>
        /// <param name="Visible">The new visibility.</param>
        /// <returns>Returns 0 if the visibility can be changed, or 1 if it should be preventet.</returns>
        public int ItemVisibilityChanging(IDSNavigatorItem Item, int Visible)
        {
            // Without a subscriber, 0 is returned, so the visibility change is allowed.
            if (this.itemVisibilityChangingFunctor != null)
                return (this.itemVisibilityChangingFunctor(Item, Visible));
            else
                return 0;
        }

        /// <summary>
        /// Gets called when the visibility of a navigator item is changed.
        /// </summary>
        /// <param name="Item">The navigator item that corresponds to a platform.</param>
        /// <param name="Visible">The new visibility.</param>
        public void ItemVisible(IDSNavigatorItem Item, int Visible)
        {
            if (this.itemVisibleFunctor != null)
                this.itemVisibleFunctor(Item, Visible);
        }
        #endregion

        #region Connection point handling

        /// <summary>
        /// Connects to the notification point object within the navigator item.
        /// The class uses COM interop to connect to the notify object.
        /// </summary>
        /// <returns>True if operation succeeds, else false.</returns>
        public bool Advise()
        {
            try
            {
                // If the item is not a connection point container, no connection is made but true
                // is still returned.
                IConnectionPointContainer cpContainer = this.relatedItem as IConnectionPointContainer;
                if (cpContainer != null)
                {
                    IConnectionPoint connectionPoint;

                    // The connection point is looked up by the GUID of IDSNavigatorItemEvents, not
                    // IDSNavigatorItemEvents3, so this object receives calls through that
                    // interface.
                    Guid eventsGuid = typeof(IDSNavigatorItemEvents).GUID;
                    cpContainer.FindConnectionPoint(ref eventsGuid, out connectionPoint);

                    if (connectionPoint != null)
                    {
                        // Until Unadvise runs, the navigator item keeps a reference to this sink,
                        // so the sink stays alive even if nobody else holds it.
                        connectionPoint.Advise(this, out this.cookie);
                    }
                }
            }
            catch (Exception ex)
            {
                var logger = torneTec.ExceptionLogger.UnexpectedExceptionLogFactory.CreateLogger(MethodBase.GetCurrentMethod().DeclaringType?.Name);
                logger.Error(ex);
                // Only a thrown exception returns false. A missing container or missing connection
                // point still counts as success.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Unconnects this instance.
        /// </summary>
        public void Unadvise()
        {
            try
            {
                IConnectionPointContainer cpContainer = this.relatedItem as IConnectionPointContainer;
                if (cpContainer != null)
                {
                    IConnectionPoint connectionPoint;

                    Guid eventsGuid = typeof(IDSNavigatorItemEvents).GUID;
                    cpContainer.FindConnectionPoint(ref eventsGuid, out connectionPoint);

                    if (connectionPoint != null)
                    {
                        connectionPoint.Unadvise(this.cookie);

                        // The item and cookie are cleared only after Unadvise succeeds. If no
                        // connection point is found, both are kept.
                        this.relatedItem = null;
                        this.cookie = 0;
                    }
                }
            }
            catch (Exception ex)
            {
                var logger = torneTec.ExceptionLogger.UnexpectedExceptionLogFactory.CreateLogger(MethodBase.GetCurrentMethod().DeclaringType?.Name);
                logger.Error(ex);
            }
        }

        /// <summary>
        /// This is the functor that handles calls, anybody is interested in to be informed
        /// about changed propertys of this node.
        /// </summary>
        public ItemChangedHandler ItemChangedFunctor
        {
            set { this.itemChangedFunctor = value; }
        }
        /// <summary>
        /// This is the functor that handles calls, anybody is interested in for changing propertys of this node.
        /// </summary>
        public ItemChangingHandler ItemChangingFunctor
        {
            set { this.itemChangingFunctor = value; }
        }
        /// <summary>
        /// This is the functor that handles calls, anybody is interested in for the "clicked" event.
        /// </summary>
        public ItemClickedHandler ItemClickedFunctor
        {
            set { this.itemClickedFunctor = value; }
        }
        /// <summary>
        /// This is the functor that handles calls, anybody is interested in for the "expanded" event.
        /// </summary>
        public ItemExpandedHandler ItemExpandedFunctor
        {
            set { this.itemExpandedFunctor = value; }
        }
        /// <summary>
        /// This is the functor that handles calls, anybody is interested in for the "selected" event.
        /// </summary>
        public ItemSelectedHandler ItemSelectedFunctor
        {
            set { this.itemSelectedFunctor = value; }
        }
        /// <summary>
        /// This is the functor that handles calls, anybody is interested in for the "visibility changing" event.
        /// </summary>
        public ItemVisibilityChangingHandler ItemVisibilityChangingFunctor
        {
            set { this.itemVisibilityChangingFunctor = value; }
        }
        /// <summary>
        /// This is the functor that handles calls, anybody is interested in for the "visibile" event.
        /// </summary>
        public ItemVisibleHandler ItemVisibleFunctor
        {
            set { this.itemVisibleFunctor = value; }
        }

        #endregion

        #region Implementation of INavigatorItemSupportEvents

        /// <summary>
        /// This interface returns the connected <see cref="IDSNavigatorItem" />.
        /// </summary>
        /// <value>The navigator item this instance is connected to.</value>
        public object RelatedItem
        {
            get { return this.relatedItem; }
        }

        /// <summary>
        /// Gets called when something is changed for an item.
        /// </summary>
        public event OnItemChangedEventHandler OnItemChanged
        {
            // These events ignore subscribers and never fire. The functor setters are the only way
            // to receive item events.
            add { }
            remove { }
        }

        /// <summary>
        /// Gets called when something wants to change something for an item.
        /// </summary>
        public event OnItemChangingEventHandler OnItemChanging
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Gets called when an item was clicked.
        /// </summary>
        public event OnItemClickedEventHandler OnItemClicked
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Gets called when an item was exapnded or collapsed.
        /// </summary>
        public event OnItemExpandedEventHandler OnItemExpanded
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Gets called when an item was selected or unselected.
        /// </summary>
        public event OnItemSelectedEventHandler OnItemSelected
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Gets called when something wants to change the visibility of an item.
        /// </summary>
        public event OnItemVisibilityChangingEventHandler OnItemVisibilityChanging
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Gets called when the visibility of an item was changed.
        /// </summary>
        public event OnItemVisibleEventHandler OnItemVisible
        {
            add { }
            remove { }
        }
        #endregion
    }
}
