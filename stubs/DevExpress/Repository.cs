// Stands in for the DevExpress UI library: in-place cell editors (repository items) built on WinForms controls.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors
{
    /// <summary>How the hot item of a drop-down list is highlighted.</summary>
    public enum HighlightStyle
    {
        /// <summary>The standard highlight.</summary>
        Standard,
    }
}

namespace DevExpress.XtraEditors.Controls
{
    /// <summary>Whether the text of an editor can be typed.</summary>
    public enum TextEditStyles
    {
        /// <summary>The text can be typed.</summary>
        Standard,
        /// <summary>The text cannot be typed; a value is only picked.</summary>
        DisableTextEditor,
    }
}

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>Describes an in-place cell editor and creates it.</summary>
    public abstract class RepositoryItem
    {
        /// <summary>Gets or sets the name.</summary>
        public string Name { get; set; }

        /// <summary>Gets or sets whether the editor's height follows its font.</summary>
        public bool AutoHeight { get; set; } = true;

        /// <summary>Gets or sets the accessible role of the editor.</summary>
        public AccessibleRole AccessibleRole { get; set; } = AccessibleRole.Default;

        /// <summary>Gets or sets the accessible name of the editor.</summary>
        public string AccessibleName { get; set; }

        /// <summary>Occurs when the value of an editor changes; the sender is the editor control.</summary>
        public event EventHandler EditValueChanged;

        /// <summary>Creates the editor control showing the value.</summary>
        internal abstract Control CreateEditor(object value);

        /// <summary>Gets the value shown by the editor control.</summary>
        internal abstract object GetEditValue(Control editor);

        /// <summary>Raises EditValueChanged for the editor control.</summary>
        protected void OnEditValueChanged(Control editor)
        {
            EditValueChanged?.Invoke(editor, EventArgs.Empty);
        }

        /// <summary>Applies the common settings to the editor control.</summary>
        protected T Setup<T>(T editor) where T : Control
        {
            editor.Name = Name;
            editor.AccessibleRole = AccessibleRole;
            editor.AccessibleName = AccessibleName;
            return editor;
        }
    }

    /// <summary>A text box editor.</summary>
    public class RepositoryItemTextEdit : RepositoryItem
    {
        internal override Control CreateEditor(object value)
        {
            var textBox = Setup(new TextBox { Text = Convert.ToString(value), BorderStyle = BorderStyle.None });
            textBox.TextChanged += (s, e) => OnEditValueChanged(textBox);
            return textBox;
        }

        internal override object GetEditValue(Control editor)
        {
            return ((TextBox)editor).Text;
        }
    }

    /// <summary>A drop-down list editor.</summary>
    public class RepositoryItemComboBox : RepositoryItemTextEdit
    {
        private int updateCount;

        /// <summary>Occurs when the items changed and no update is pending.</summary>
        internal event EventHandler ItemsChanged;

        /// <summary>Gets the items offered in the list.</summary>
        public List<object> Items { get; } = new List<object>();

        /// <summary>Gets or sets whether typed text completes to an item.</summary>
        public bool AutoComplete { get; set; } = true;

        /// <summary>Gets or sets whether the text can be typed.</summary>
        public TextEditStyles TextEditStyle { get; set; }

        /// <summary>Gets or sets whether the list opens as soon as the editor opens.</summary>
        public bool ImmediatePopup { get; set; }

        /// <summary>Gets or sets whether a double click picks the next item.</summary>
        public bool CycleOnDblClick { get; set; }

        /// <summary>Gets or sets how the hot item is highlighted.</summary>
        public HighlightStyle HighlightedItemStyle { get; set; }

        /// <summary>Holds back item change notifications until EndUpdate.</summary>
        public void BeginUpdate()
        {
            updateCount++;
        }

        /// <summary>Ends an update and tells open editors about the items.</summary>
        public void EndUpdate()
        {
            if (updateCount > 0 && --updateCount == 0)
            {
                ItemsChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        internal override Control CreateEditor(object value)
        {
            var comboBox = Setup(new ComboBox
            {
                DropDownStyle = TextEditStyle == TextEditStyles.DisableTextEditor ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown,
                AutoCompleteMode = AutoComplete && TextEditStyle != TextEditStyles.DisableTextEditor ? AutoCompleteMode.SuggestAppend : AutoCompleteMode.None,
                AutoCompleteSource = AutoCompleteSource.ListItems,
            });

            void Fill(object selected)
            {
                comboBox.Items.Clear();
                comboBox.Items.AddRange(Items.ToArray());
                comboBox.SelectedIndex = Items.IndexOf(selected);
            }

            Fill(value);
            EventHandler refill = (s, e) => Fill(comboBox.SelectedItem);
            ItemsChanged += refill;
            comboBox.Disposed += (s, e) => ItemsChanged -= refill;
            comboBox.SelectedIndexChanged += (s, e) => OnEditValueChanged(comboBox);
            comboBox.DoubleClick += (s, e) =>
            {
                if (CycleOnDblClick && comboBox.Items.Count > 0)
                {
                    comboBox.SelectedIndex = (comboBox.SelectedIndex + 1) % comboBox.Items.Count;
                }
            };

            if (ImmediatePopup)
            {
                comboBox.HandleCreated += (s, e) => comboBox.BeginInvoke((Action)(() => comboBox.DroppedDown = true));
            }

            return comboBox;
        }

        internal override object GetEditValue(Control editor)
        {
            var comboBox = (ComboBox)editor;
            return comboBox.SelectedItem ?? (object)comboBox.Text;
        }
    }
}
