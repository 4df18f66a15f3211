// Stands in for the DevExpress UI library: a WinForms tree list that keeps its nodes in memory, built from a virtual-data DataSource.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
    /// <summary>A column showing one field of the nodes.</summary>
    public class TreeListColumn
    {
        /// <summary>Gets or sets the name of the field the column shows.</summary>
        public string FieldName { get; set; }

        /// <summary>Gets or sets the header text.</summary>
        public string Caption { get; set; }
    }

    /// <summary>The look of one cell.</summary>
    public class AppearanceObject
    {
        /// <summary>Gets or sets the font.</summary>
        public Font Font { get; set; }

        /// <summary>Gets or sets the text colour.</summary>
        public Color ForeColor { get; set; }
    }

    /// <summary>Data of the CellValueChanged event.</summary>
    public class CellValueChangedEventArgs : EventArgs
    {
        internal CellValueChangedEventArgs(TreeListNode node, TreeListColumn column, object value)
        {
            Node = node;
            Column = column;
            Value = value;
        }

        /// <summary>Gets the node whose cell changed.</summary>
        public TreeListNode Node { get; }

        /// <summary>Gets the column of the cell.</summary>
        public TreeListColumn Column { get; }

        /// <summary>Gets the new value.</summary>
        public object Value { get; }
    }

    /// <summary>Data of the NodeCellStyle event.</summary>
    public class GetCustomNodeCellStyleEventArgs : EventArgs
    {
        internal GetCustomNodeCellStyleEventArgs(TreeListNode node, TreeListColumn column, AppearanceObject appearance)
        {
            Node = node;
            Column = column;
            Appearance = appearance;
        }

        /// <summary>Gets the node of the cell.</summary>
        public TreeListNode Node { get; }

        /// <summary>Gets the column of the cell.</summary>
        public TreeListColumn Column { get; }

        /// <summary>Gets the look of the cell, to be changed by the handler.</summary>
        public AppearanceObject Appearance { get; }
    }

    /// <summary>Data of the CustomNodeCellEdit event.</summary>
    public class GetCustomNodeCellEditEventArgs : EventArgs
    {
        internal GetCustomNodeCellEditEventArgs(TreeListNode node, TreeListColumn column)
        {
            Node = node;
            Column = column;
        }

        /// <summary>Gets the node of the cell.</summary>
        public TreeListNode Node { get; }

        /// <summary>Gets the column of the cell.</summary>
        public TreeListColumn Column { get; }

        /// <summary>Gets or sets the editor of the cell; null leaves the cell read-only.</summary>
        public RepositoryItem RepositoryItem { get; set; }
    }

    /// <summary>Data of the FocusedNodeChanged event.</summary>
    public class FocusedNodeChangedEventArgs : EventArgs
    {
        internal FocusedNodeChangedEventArgs(TreeListNode node)
        {
            Node = node;
        }

        /// <summary>Gets the newly focused node, or null.</summary>
        public TreeListNode Node { get; }
    }

    /// <summary>
    /// A tree with columns. The nodes are built from the DataSource, an IVirtualTreeListData root
    /// whose children become the top nodes; a click on a cell focuses its node and opens the cell's
    /// editor.
    /// </summary>
    public class TreeList : Control
    {
        /// <summary>A data item that provides its children and its cell values.</summary>
        public interface IVirtualTreeListData
        {
            /// <summary>Gets the children of the item.</summary>
            IList<IVirtualTreeListData> VirtualTreeGetChildNodes();

            /// <summary>Gets the value of the field.</summary>
            object VirtualTreeGetCellValue(string fieldName);

            /// <summary>Sets the value of the field.</summary>
            void VirtualTreeSetCellValue(string fieldName, object value);
        }

        private const int Indent = 16;
        private object dataSource;
        private TreeListNode focusedNode;
        private TreeListColumn focusedColumn;
        private Control activeEditor;
        private RepositoryItem activeItem;

        /// <summary>Creates an empty tree list.</summary>
        public TreeList()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
            BackColor = SystemColors.Window;
        }

        /// <summary>Gets the columns.</summary>
        public List<TreeListColumn> Columns { get; } = new List<TreeListColumn>();

        /// <summary>Gets the top nodes.</summary>
        public List<TreeListNode> Nodes { get; } = new List<TreeListNode>();

        /// <summary>Gets the editors the cells may use.</summary>
        public List<RepositoryItem> RepositoryItems { get; } = new List<RepositoryItem>();

        /// <summary>Gets or sets the images of the nodes.</summary>
        public ImageList SelectImageList { get; set; }

        /// <summary>Gets or sets the root data item; setting it rebuilds the nodes and focuses the first one.</summary>
        public object DataSource
        {
            get
            {
                return dataSource;
            }

            set
            {
                CloseEditor();
                dataSource = value;
                Nodes.Clear();
                if (value is IVirtualTreeListData root)
                {
                    Nodes.AddRange(BuildNodes(root, null));
                }

                SetFocusedNode(Nodes.FirstOrDefault());
                Invalidate();
            }
        }

        /// <summary>Occurs for each cell before it is drawn.</summary>
        public event EventHandler<GetCustomNodeCellStyleEventArgs> NodeCellStyle;

        /// <summary>Occurs when a cell's editor is chosen.</summary>
        public event EventHandler<GetCustomNodeCellEditEventArgs> CustomNodeCellEdit;

        /// <summary>Occurs before an editor opens; cancelling keeps it closed.</summary>
        public event CancelEventHandler ShowingEditor;

        /// <summary>Occurs when another node gets the focus.</summary>
        public event EventHandler<FocusedNodeChangedEventArgs> FocusedNodeChanged;

        /// <summary>Occurs when an editor wrote a new value into a cell.</summary>
        public event EventHandler<CellValueChangedEventArgs> CellValueChanged;

        /// <summary>Expands all nodes.</summary>
        public void ExpandAll()
        {
            foreach (TreeListNode node in AllNodes(Nodes, false))
            {
                node.Expanded = true;
            }

            Invalidate();
        }

        /// <summary>Writes the value of the open editor into its cell.</summary>
        public void PostEditor()
        {
            if (activeEditor == null || focusedNode == null || focusedColumn == null)
            {
                return;
            }

            object value = activeItem.GetEditValue(activeEditor);
            if (!Equals(value, focusedNode.GetValue(focusedColumn.FieldName)))
            {
                focusedNode.SetValue(focusedColumn.FieldName, value);
                CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(focusedNode, focusedColumn, value));
            }
        }

        private int RowHeight => Font.Height + 6;

        private int ColumnWidth => Columns.Count == 0 ? ClientSize.Width : ClientSize.Width / Columns.Count;

        private List<TreeListNode> BuildNodes(IVirtualTreeListData data, TreeListNode parent)
        {
            var nodes = new List<TreeListNode>();
            foreach (IVirtualTreeListData child in data.VirtualTreeGetChildNodes() ?? new List<IVirtualTreeListData>())
            {
                var node = new TreeListNode(this, parent, child);
                node.Nodes.AddRange(BuildNodes(child, node));
                nodes.Add(node);
            }

            return nodes;
        }

        private static IEnumerable<TreeListNode> AllNodes(IEnumerable<TreeListNode> nodes, bool visibleOnly)
        {
            foreach (TreeListNode node in nodes)
            {
                yield return node;
                if (!visibleOnly || node.Expanded)
                {
                    foreach (TreeListNode child in AllNodes(node.Nodes, visibleOnly))
                    {
                        yield return child;
                    }
                }
            }
        }

        private void SetFocusedNode(TreeListNode node)
        {
            if (node != focusedNode)
            {
                focusedNode = node;
                FocusedNodeChanged?.Invoke(this, new FocusedNodeChangedEventArgs(node));
                Invalidate();
            }
        }

        private void ShowEditor()
        {
            var cancel = new CancelEventArgs();
            ShowingEditor?.Invoke(this, cancel);
            if (cancel.Cancel)
            {
                return;
            }

            var editArgs = new GetCustomNodeCellEditEventArgs(focusedNode, focusedColumn);
            CustomNodeCellEdit?.Invoke(this, editArgs);
            if (editArgs.RepositoryItem == null)
            {
                return;
            }

            activeItem = editArgs.RepositoryItem;
            activeEditor = activeItem.CreateEditor(focusedNode.GetValue(focusedColumn.FieldName));
            int row = AllNodes(Nodes, true).ToList().IndexOf(focusedNode) + 1;
            activeEditor.Bounds = new Rectangle(Columns.IndexOf(focusedColumn) * ColumnWidth, row * RowHeight, ColumnWidth, RowHeight);
            Control editor = activeEditor;
            editor.Leave += (s, e) => BeginInvoke((Action)(() =>
            {
                if (activeEditor == editor)
                {
                    CloseEditor();
                }
            }));
            Controls.Add(activeEditor);
            activeEditor.Focus();
        }

        private void CloseEditor()
        {
            if (activeEditor == null)
            {
                return;
            }

            PostEditor();
            Control editor = activeEditor;
            activeEditor = null;
            activeItem = null;
            Controls.Remove(editor);
            editor.Dispose();
            Invalidate();
        }

        /// <summary>Focuses the clicked node and opens the clicked cell's editor.</summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            CloseEditor();
            Focus();

            List<TreeListNode> rows = AllNodes(Nodes, true).ToList();
            int row = (e.Y / RowHeight) - 1;
            int column = e.X / Math.Max(1, ColumnWidth);
            if (row < 0 || row >= rows.Count || column >= Columns.Count)
            {
                return;
            }

            SetFocusedNode(rows[row]);
            focusedColumn = Columns[column];
            ShowEditor();
        }

        /// <summary>Draws the header and the visible nodes, asking NodeCellStyle for each cell's look.</summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int width = ColumnWidth;
            for (int c = 0; c < Columns.Count; c++)
            {
                var header = new Rectangle(c * width, 0, width, RowHeight);
                e.Graphics.FillRectangle(SystemBrushes.Control, header);
                TextRenderer.DrawText(e.Graphics, Columns[c].Caption ?? Columns[c].FieldName, Font, header, SystemColors.ControlText, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            }

            int y = RowHeight;
            foreach (TreeListNode node in AllNodes(Nodes, true))
            {
                if (node == focusedNode)
                {
                    e.Graphics.FillRectangle(SystemBrushes.Highlight, 0, y, ClientSize.Width, RowHeight);
                }

                for (int c = 0; c < Columns.Count; c++)
                {
                    var cell = new Rectangle(c * width, y, width, RowHeight);
                    var style = new GetCustomNodeCellStyleEventArgs(node, Columns[c], new AppearanceObject { Font = Font, ForeColor = node == focusedNode ? SystemColors.HighlightText : ForeColor });
                    NodeCellStyle?.Invoke(this, style);

                    if (c == 0)
                    {
                        int offset = node.Level * Indent;
                        int imageIndex = node == focusedNode ? node.SelectImageIndex : node.ImageIndex;
                        if (SelectImageList != null && imageIndex >= 0 && imageIndex < SelectImageList.Images.Count)
                        {
                            e.Graphics.DrawImage(SelectImageList.Images[imageIndex], cell.X + offset, cell.Y + 3, Indent, Indent);
                        }

                        offset += Indent + 2;
                        cell = new Rectangle(cell.X + offset, cell.Y, Math.Max(0, cell.Width - offset), cell.Height);
                    }

                    Font font = style.Appearance.Font ?? Font;
                    TextRenderer.DrawText(e.Graphics, Convert.ToString(node.GetValue(Columns[c].FieldName)), font, cell, style.Appearance.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                    if (font != Font)
                    {
                        font.Dispose();
                    }
                }

                y += RowHeight;
            }
        }
    }
}

namespace DevExpress.XtraTreeList.Nodes
{
    /// <summary>A node of a tree list, showing one data item.</summary>
    public class TreeListNode
    {
        private readonly TreeList treeList;
        private readonly TreeList.IVirtualTreeListData data;

        internal TreeListNode(TreeList treeList, TreeListNode parent, TreeList.IVirtualTreeListData data)
        {
            this.treeList = treeList;
            this.data = data;
            Level = parent == null ? 0 : parent.Level + 1;
        }

        /// <summary>Gets or sets the image shown when the node is not focused.</summary>
        public int ImageIndex { get; set; } = -1;

        /// <summary>Gets or sets the image shown when the node is focused.</summary>
        public int SelectImageIndex { get; set; } = -1;

        /// <summary>Gets the child nodes.</summary>
        public List<TreeListNode> Nodes { get; } = new List<TreeListNode>();

        internal int Level { get; }

        internal bool Expanded { get; set; }

        /// <summary>Gets the value of the field from the node's data item.</summary>
        public object GetValue(string fieldName)
        {
            return data.VirtualTreeGetCellValue(fieldName);
        }

        /// <summary>Sets the value of the field in the node's data item.</summary>
        public void SetValue(string fieldName, object value)
        {
            data.VirtualTreeSetCellValue(fieldName, value);
            treeList.Invalidate();
        }
    }
}
