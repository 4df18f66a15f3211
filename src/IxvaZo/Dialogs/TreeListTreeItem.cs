using System;
using System.Collections.Generic;
using DevExpress.XtraTreeList;
using torneTec.PlatformManagement.BasicControls.ViewModels;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo.Dialogs
{
    /// <summary>
    /// A tree list row whose cells live in the row data under their field names; its children
    /// come from ChildItemsGetter.
    /// </summary>
    public class TreeListTreeItem<T> : ViewModelBase, TreeList.IVirtualTreeListData where T : ITreeListRowData
    {
        private readonly T rowData;

        /// <summary>Creates the row over the row data.</summary>
        public TreeListTreeItem(T rowData)
        {
            this.rowData = rowData;
        }

        /// <summary>Gets or sets the function giving the children of the row; null means no children.</summary>
        public Func<TreeList.IVirtualTreeListData, IList<TreeList.IVirtualTreeListData>> ChildItemsGetter { get; set; }

        /// <summary>Gets the value of the field.</summary>
        public object GetCellValue(string fieldName)
        {
            return rowData.GetCellValue(fieldName);
        }

        /// <summary>Sets the value of the field and tells the listeners when it changed.</summary>
        public void SetCellValue(string fieldName, object value)
        {
            if (!Equals(rowData.GetCellValue(fieldName), value))
            {
                rowData.SetCellValue(fieldName, value);
                OnPropertyChanged(fieldName);
            }
        }

        /// <summary>Gets the children of the row.</summary>
        protected virtual IList<TreeList.IVirtualTreeListData> GetChildItems()
        {
            return ChildItemsGetter?.Invoke(this) ?? new List<TreeList.IVirtualTreeListData>();
        }

        IList<TreeList.IVirtualTreeListData> TreeList.IVirtualTreeListData.VirtualTreeGetChildNodes()
        {
            return GetChildItems();
        }

        object TreeList.IVirtualTreeListData.VirtualTreeGetCellValue(string fieldName)
        {
            return GetCellValue(fieldName);
        }

        void TreeList.IVirtualTreeListData.VirtualTreeSetCellValue(string fieldName, object value)
        {
            SetCellValue(fieldName, value);
        }
    }
}
