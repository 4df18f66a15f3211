using System;
using System.Collections;
using System.Collections.Generic;
using torneTec.ProjectExperimentInternalLib5;

namespace torneTec.InterfaceDefinitions.PlatformManagement
{
    /// <summary>
    /// Arguments of a navigator command chosen by the user.
    /// </summary>
    public class CommandEventArgs : EventArgs
    {
        /// <summary>Initializes a new instance.</summary>
        public CommandEventArgs(int commandId, IDSNavigatorItem navigatorItem, IPlatformObject platformObject)
        {
            CommandID = commandId;
            NavigatorItem = navigatorItem;
            PlatformObject = platformObject;
        }

        /// <summary>Gets the id of the command.</summary>
        public int CommandID { get; }

        /// <summary>Gets the navigator item the command was chosen on, or null.</summary>
        public IDSNavigatorItem NavigatorItem { get; }

        /// <summary>Gets the platform of the item, or null for a global command.</summary>
        public IPlatformObject PlatformObject { get; }

        /// <summary>Gets or sets whether a subscriber has handled the command.</summary>
        public bool CommandHandled { get; set; }
    }

    /// <summary>
    /// Arguments of the request for the context menu commands of a navigator item.
    /// </summary>
    public class ProvideCommandsEventArgs : EventArgs
    {
        /// <summary>Initializes a new instance.</summary>
        public ProvideCommandsEventArgs(IDSNavigatorItem navigatorItem)
        {
            NavigatorItem = navigatorItem;
        }

        /// <summary>Gets the navigator item the menu is for.</summary>
        public IDSNavigatorItem NavigatorItem { get; }

        /// <summary>Gets the texts of the commands; an empty text is a separator.</summary>
        public List<string> Commands { get; } = new List<string>();

        /// <summary>Gets the ids of the commands, one per text.</summary>
        public List<int> Ids { get; } = new List<int>();

        /// <summary>Gets the shortcut keys of the commands, one per text (0: none).</summary>
        public List<int> Keys { get; } = new List<int>();
    }

    /// <summary>
    /// Arguments of the insertion of a stored navigator item.
    /// </summary>
    public class InsertItemsEventArgs : EventArgs
    {
        /// <summary>Initializes a new instance.</summary>
        public InsertItemsEventArgs(IDSNavigatorItem navigatorItem, IDSNavigatorItem navigatorParentItem, int flags)
        {
            NavigatorItem = navigatorItem;
            NavigatorParentItem = navigatorParentItem;
            Flags = flags;
        }

        /// <summary>Gets the inserted item.</summary>
        public IDSNavigatorItem NavigatorItem { get; }

        /// <summary>Gets the parent of the inserted item.</summary>
        public IDSNavigatorItem NavigatorParentItem { get; }

        /// <summary>Gets the insertion flags.</summary>
        public int Flags { get; }
    }

    /// <summary>
    /// Arguments of the removal of a navigator item.
    /// </summary>
    public class RemoveItemEventArgs : EventArgs
    {
        /// <summary>Initializes a new instance.</summary>
        public RemoveItemEventArgs(IDSNavigatorItem navigatorItem)
        {
            NavigatorItem = navigatorItem;
        }

        /// <summary>Gets the item to remove.</summary>
        public IDSNavigatorItem NavigatorItem { get; }

        /// <summary>Gets or sets the answer of the subscriber (non-zero: handled).</summary>
        public int Result { get; set; }
    }

    /// <summary>
    /// Arguments of the request for wizard pages.
    /// </summary>
    public class ProvideWizardPagesEventArgs : EventArgs
    {
        private readonly List<IPageInfo> pages = new List<IPageInfo>();

        /// <summary>Initializes a new instance.</summary>
        public ProvideWizardPagesEventArgs(int purpose)
        {
            Purpose = purpose;
        }

        /// <summary>Gets why the pages are requested.</summary>
        public int Purpose { get; }

        /// <summary>Gets the pages added so far, ordered by priority.</summary>
        public IEnumerable<IPageInfo> WizardPages
        {
            get
            {
                var sorted = new List<IPageInfo>(pages);
                sorted.Sort((a, b) => a.Priority.CompareTo(b.Priority));
                return sorted;
            }
        }

        /// <summary>Adds a page.</summary>
        public void AddWizardPage(IPageInfo page)
        {
            if (page == null)
            {
                throw new ArgumentNullException(nameof(page));
            }

            pages.Add(page);
        }
    }

    /// <summary>
    /// Arguments of the reading and saving of project and experiment information.
    /// </summary>
    public class OnExperimentInformationSerialisationArgs : EventArgs
    {
        /// <summary>Initializes a new instance.</summary>
        public OnExperimentInformationSerialisationArgs(object stream)
        {
            Stream = stream;
        }

        /// <summary>Gets the stream to read from or write to.</summary>
        public object Stream { get; }
    }

    /// <summary>
    /// Arguments of the focus change of the experiment navigator.
    /// </summary>
    public class FocusEventArgs : EventArgs
    {
        /// <summary>Initializes a new instance.</summary>
        public FocusEventArgs(IEnumerable selectedItems)
        {
            SelectedItems = selectedItems ?? new object[0];
        }

        /// <summary>Gets the selected navigator items.</summary>
        public IEnumerable SelectedItems { get; }
    }

    /// <summary>Handles the request for context menu commands.</summary>
    public delegate void OnProvideCommandsEventHandler(ref ProvideCommandsEventArgs e);

    /// <summary>Handles the insertion of a stored item; result non-zero when handled.</summary>
    public delegate void OnInsertItemsEventHandler(InsertItemsEventArgs e, out int result);

    /// <summary>Handles the removal of an item.</summary>
    public delegate void OnRemoveItemHandler(ref RemoveItemEventArgs e);

    /// <summary>Handles the request for wizard pages.</summary>
    public delegate void OnProvideWizardPagesHandler(ref ProvideWizardPagesEventArgs e);

    /// <summary>Handles the reading or saving of project and experiment information.</summary>
    public delegate void OnExperimentInformationSerialisationHandler(OnExperimentInformationSerialisationArgs e);

    /// <summary>Handles the focus change of the navigator.</summary>
    public delegate void OnFocusEventHandler(FocusEventArgs e);

    /// <summary>Handles an event about a navigator item.</summary>
    public delegate void OnItemEventHandler(ItemEventArgs e);
}
