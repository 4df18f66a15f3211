// The host stand-in's user at the dialogs: answers each modal form the plug-in opens with the next
// queued answer (fills the text, presses the button) and prints what the form showed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using torneTec.Common.MessageHandler;

namespace Host
{
    /// <summary>Answers the modal forms that open while a command runs.</summary>
    public sealed class DialogAnswerer : IDisposable
    {
        private static readonly Dictionary<string, DialogResult> Results = new Dictionary<string, DialogResult>
        {
            { "ok", DialogResult.OK }, { "cancel", DialogResult.Cancel }, { "yes", DialogResult.Yes }, { "no", DialogResult.No },
        };

        private readonly Timer timer = new Timer { Interval = 50 };
        private readonly TextWriter output;
        private readonly HashSet<Form> answered = new HashSet<Form>();

        /// <summary>Starts watching for modal forms; output receives what they show.</summary>
        public DialogAnswerer(TextWriter output)
        {
            this.output = output;
            timer.Tick += (s, e) => AnswerTopForm();
            timer.Start();
        }

        /// <summary>Stops watching.</summary>
        public void Dispose()
        {
            timer.Dispose();
        }

        private void AnswerTopForm()
        {
            Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible && !answered.Contains(f));
            if (form == null)
            {
                return;
            }
            answered.Add(form);
            try
            {
                output.WriteLine("Dialog \"" + form.Text + "\": " + string.Join(" | ", Describe(form)));
                if (MessageLog.Answers.Count == 0)
                {
                    output.WriteLine("Dialog \"" + form.Text + "\": no answer queued, cancelled");
                    form.DialogResult = DialogResult.Cancel;
                    return;
                }
                string[] answer = MessageLog.Answers.Dequeue();
                if (answer[1] != null)
                {
                    Fill(form, answer[1]);
                }
                output.WriteLine("Dialog \"" + form.Text + "\": " + answer[0] + (answer[1] == null ? string.Empty : " " + answer[1]));
                // Pressed once this tick is over, so that the ticks answer a dialog the button opens (a file dialog's overwrite question).
                form.BeginInvoke((Action)(() => Press(form, Results[answer[0]])));
            }
            finally
            {
                answered.Remove(form);
            }
        }

        /// <summary>Presses the button of the result; OK goes through a wizard's Next buttons to its end, or presses the accept button (a file dialog's Save/Open).</summary>
        private static void Press(Form form, DialogResult result)
        {
            for (int step = 0; step < 20 && form.Visible && form.DialogResult == DialogResult.None; step++)
            {
                var buttons = Controls(form).OfType<Button>().Where(b => b.Visible && b.Enabled).ToList();
                Button button = buttons.FirstOrDefault(b => b.DialogResult == result)
                    ?? buttons.FirstOrDefault(b => string.Equals(b.Text.Replace("&", string.Empty), result.ToString(), StringComparison.OrdinalIgnoreCase))
                    ?? (result == DialogResult.OK ? buttons.FirstOrDefault(b => b.Text == "Finish" || b.Text == "Next") ?? form.AcceptButton as Button : null);
                if (button == null)
                {
                    form.DialogResult = result;
                    return;
                }
                button.PerformClick();
            }
        }

        /// <summary>Fills in each ";"-separated part: a part that is the text of a button presses it, any other is filled in.</summary>
        private static void Fill(Form form, string text)
        {
            foreach (string part in text.Split(';'))
            {
                Button button = Controls(form).OfType<Button>().FirstOrDefault(b => b.Visible && b.Enabled && part.Length > 0 && b.Text == part);
                if (button != null)
                {
                    button.PerformClick();
                }
                else
                {
                    FillPart(form, part);
                }
            }
        }

        /// <summary>Selects the list entry that contains the text (list=text: in the list of that name), or else puts the text into the first text box.</summary>
        private static void FillPart(Form form, string text)
        {
            int equals = text.IndexOf('=');
            string listName = equals > 0 && Controls(form).Any(c => c.Name == text.Substring(0, equals)) ? text.Substring(0, equals) : null;
            string entry = listName == null ? text : text.Substring(equals + 1);
            foreach (Control control in Controls(form).Where(c => c.Visible && (listName == null || c.Name == listName)))
            {
                if (control is ListBox list && Select(list.Items, entry, i => list.SelectedIndex = i))
                {
                    return;
                }
                if (control is ComboBox combo && Select(combo.Items, entry, i => combo.SelectedIndex = i))
                {
                    return;
                }
            }
            Control box = Controls(form).OfType<TextBox>().FirstOrDefault(t => t.Visible && t.Enabled && !t.ReadOnly)
                ?? (Control)Controls(form).OfType<ComboBox>().FirstOrDefault(c => c.Visible && c.Enabled && c.DropDownStyle != ComboBoxStyle.DropDownList);
            if (box != null)
            {
                box.Text = text;
            }
        }

        private static bool Select(System.Collections.IList items, string text, Action<int> select)
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (Convert.ToString(items[i]).IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    select(i);
                    return true;
                }
            }
            return false;
        }

        /// <summary>The texts the form shows: labels, text boxes, list entries (the selected one marked), list view and tree rows and check boxes.</summary>
        private static IEnumerable<string> Describe(Form form)
        {
            foreach (Control control in Controls(form).Where(c => c.Visible))
            {
                switch (control)
                {
                    case ListBox list:
                        yield return string.Join(", ", list.Items.Cast<object>().Select((x, i) => (list.GetSelected(i) ? "*" : string.Empty) + x));
                        break;
                    case ComboBox combo:
                        yield return string.Join(", ", combo.Items.Cast<object>().Select((x, i) => (combo.SelectedIndex == i ? "*" : string.Empty) + x));
                        break;
                    case DevExpress.XtraTreeList.TreeList tree:
                        yield return string.Join(", ", Rows(tree.Nodes).Select(x => string.Join(" / ", tree.Columns.Select(c => x.GetValue(c.FieldName)))));
                        break;
                    case ListView view:
                        yield return string.Join(", ", view.Items.Cast<ListViewItem>().Select(i => string.Join(" / ", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(x => x.Text).Where(t => t.Length > 0))));
                        break;
                    case CheckBox check:
                        yield return (check.Checked ? "[x] " : "[ ] ") + check.Text;
                        break;
                    case TextBox box:
                        yield return "[" + box.Text + "]";
                        break;
                    case Label label when label.Text.Length > 0:
                        yield return label.Text;
                        break;
                }
            }
        }

        private static IEnumerable<DevExpress.XtraTreeList.Nodes.TreeListNode> Rows(IEnumerable<DevExpress.XtraTreeList.Nodes.TreeListNode> nodes)
        {
            return nodes.SelectMany(x => new[] { x }.Concat(Rows(x.Nodes)));
        }

        private static IEnumerable<Control> Controls(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in Controls(child))
                {
                    yield return grandChild;
                }
            }
        }
    }
}
