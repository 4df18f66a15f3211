using System.Collections.Generic;
using DevExpress.XtraTreeList;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo.Dialogs
{
    /// <summary>
    /// The root row of the calibration memory tree; its children are the device rows.
    /// </summary>
    public class CalibrationMemoryTree : TreeListTreeItem<ITreeListRowData>
    {
        private readonly List<TreeList.IVirtualTreeListData> children = new List<TreeList.IVirtualTreeListData>();

        /// <summary>Creates the root row with the value in the field.</summary>
        public CalibrationMemoryTree(string fieldName, string value)
            : base(new TreeListRowData())
        {
            SetCellValue(fieldName, value);
        }

        /// <summary>Gets the child rows.</summary>
        public IEnumerable<TreeList.IVirtualTreeListData> Children
        {
            get { return children; }
        }

        /// <summary>Adds a child row.</summary>
        public void AddChild(TreeList.IVirtualTreeListData child)
        {
            children.Add(child);
        }

        /// <summary>Gets the child rows.</summary>
        protected override IList<TreeList.IVirtualTreeListData> GetChildItems()
        {
            return new List<TreeList.IVirtualTreeListData>(children);
        }
    }
}
