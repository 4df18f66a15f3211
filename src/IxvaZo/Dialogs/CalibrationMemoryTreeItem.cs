/*
 * Represents one row of the calibration memory tree, which is either a platform or one of its
 * pages. The shown values (ItemID, PageName, the two checksums, Command and Information) are
 * stored as named cells of the row data handed to the base class. Tree links, command options and
 * page metadata are kept in private fields instead. Items point to each other by Guid rather than
 * by reference, so a caller resolves Parent and Children by looking up ItemID in its own
 * collection.
 */
using System;
using System.Collections.Generic;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo.Dialogs
{
    public class CalibrationMemoryTreeItem : TreeListTreeItem<ITreeListRowData>
    {
        /// <summary>
        /// A set, so adding the same child ID twice keeps a single entry; enumeration order is not
        /// guaranteed to follow insertion order.
        /// </summary>
        private HashSet<Guid> children = new HashSet<Guid>();
        /// <summary>
        /// Guid.Empty is the "no parent" marker that HasParent tests against.
        /// </summary>
        private Guid parent = Guid.Empty;
        private List<CalibrationMemoryOption> commandOptions = new List<CalibrationMemoryOption>();
        /// <summary>
        /// Stays -1 for platform-level items; only page items get a real type, and the view model
        /// uses -1 to leave the page out of its progress text.
        /// </summary>
        private int pageType = -1;
        private bool isActivePage = false;
        private int iconID;
        private string platformName = string.Empty;

        /// <summary>
        /// Every new item gets a fresh Guid in its ItemID cell, and there is no setter. That ID is
        /// the key the view model uses for all lookups and child links.
        /// </summary>
        public CalibrationMemoryTreeItem()
            : base(new TreeListRowData())
        {
            this.SetCellValue("ItemID", Guid.NewGuid());
        }

        public Guid ItemID
        {
            get { return (Guid)this.GetCellValue("ItemID"); }
        }

        public string PageName
        {
            // The as-cast yields null instead of throwing when the stored value is not a string.
            get { return this.GetCellValue("PageName") as string; }
            set { this.SetCellValue("PageName", value); }
        }

        public string DataSetCrc
        {
            get { return this.GetCellValue("DataSetCrc") as string; }
            set { this.SetCellValue("DataSetCrc", value); }
        }

        public string EcuCrc
        {
            get { return this.GetCellValue("EcuCrc") as string; }
            set { this.SetCellValue("EcuCrc", value); }
        }

        public CalibrationMemoryOption Command
        {
            get { return this.GetCellValue("Command") as CalibrationMemoryOption; }
            set { this.SetCellValue("Command", value); }
        }

        public string Information
        {
            get { return this.GetCellValue("Information") as string; }
            set { this.SetCellValue("Information", value); }
        }

        public void AddChild(Guid childID)
        {
            this.children.Add(childID);
        }

        public bool HasParent
        {
            get { return parent != Guid.Empty; }
        }

        public IEnumerable<Guid> Children
        {
            get { return children; }
        }

        public Guid Parent
        {
            get { return parent; }
            set { this.SetProperty(ref parent, value); }
        }

        /// <summary>
        /// Getter only, but the returned list is mutable: callers fill it with Add, and its Count
        /// decides whether the item is editable.
        /// </summary>
        public IList<CalibrationMemoryOption> CommandOptions { get { return commandOptions; } }
        public bool IsActivePage { get { return isActivePage; } set { this.SetProperty(ref isActivePage, value); } }
        public int PageType { get { return pageType; } set { this.SetProperty(ref pageType, value); } }
        public int IconID { get { return iconID; } set { this.SetProperty(ref iconID, value); } }
        public string PlatformName { get { return platformName; } set { this.SetProperty(ref platformName, value); } }
    }
}
