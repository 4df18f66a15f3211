// Stand-ins for the host's wizard dialog and property sheet: plain WinForms dialogs.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace torneTec.Common.Types.Wizard
{
    /// <summary>A wizard that shows its panes one after the other.</summary>
    public class WizardDialog : Form
    {
        private readonly List<Control> panes = new List<Control>();
        private readonly Panel host = new Panel { Dock = DockStyle.Fill };
        private readonly Button next = new Button { Text = "Next", Dock = DockStyle.Right };
        private int current;

        /// <summary>Initializes the wizard.</summary>
        public WizardDialog()
        {
            var bar = new Panel { Dock = DockStyle.Bottom, Height = 30 };
            bar.Controls.Add(next);
            bar.Controls.Add(new Button { Text = "Cancel", Dock = DockStyle.Right, DialogResult = DialogResult.Cancel });
            Controls.Add(host);
            Controls.Add(bar);
            next.Click += (s, e) => Show(current + 1);
        }

        /// <summary>Gets the panes.</summary>
        public IList<Control> Panes => panes;

        /// <summary>Adds a pane.</summary>
        public void AddWizardPane(Control pane)
        {
            panes.Add(pane);
        }

        /// <summary>Shows the wizard modally; it ends with OK after the last pane.</summary>
        public DialogResult ShowWizard()
        {
            Show(0);
            return ShowDialog();
        }

        /// <summary>Shows the wizard modally in front of the owner; it ends with OK after the last pane.</summary>
        public DialogResult ShowWizard(IWin32Window owner)
        {
            Show(0);
            return ShowDialog(owner);
        }

        private void Show(int index)
        {
            if (index >= panes.Count)
            {
                DialogResult = DialogResult.OK;
                return;
            }
            current = index;
            host.Controls.Clear();
            if (panes[index] != null)
            {
                host.Controls.Add(panes[index]);
            }
            next.Text = index == panes.Count - 1 ? "Finish" : "Next";
        }
    }
}

namespace torneTec.Common.Foundation.GUIDataStructures.Misc
{
    /// <summary>A property sheet showing property objects.</summary>
    public class DSCPropSheetWizardWrapper : IDisposable
    {
        private Form form;

        /// <summary>Gets the property objects.</summary>
        public Dictionary<int, object> PropertyObjects { get; private set; }

        /// <summary>Creates the sheet with the title.</summary>
        public bool Create(IntPtr parent, string title)
        {
            form = new Form { Text = title, Size = new Size(400, 300) };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            form.Controls.Add(ok);
            form.AcceptButton = ok;
            return true;
        }

        /// <summary>Sets auto apply.</summary>
        public void SetAutoApply(bool autoApply)
        {
        }

        /// <summary>Sets whether resizing is allowed.</summary>
        public void SetResizingAllowed(bool allowed)
        {
            form.FormBorderStyle = allowed ? FormBorderStyle.Sizable : FormBorderStyle.FixedDialog;
        }

        /// <summary>Sets whether the sheet takes the size of the page.</summary>
        public void SetResizeToPage(bool resize)
        {
        }

        /// <summary>Sets the property objects.</summary>
        public void SetPropertyObjects(Dictionary<int, object> objects)
        {
            PropertyObjects = objects;
        }

        /// <summary>Enables help.</summary>
        public void EnableHelp(object application)
        {
            form.HelpButton = application != null;
        }

        /// <summary>Shows the sheet modally and returns how it was closed.</summary>
        public IntPtr DoModal()
        {
            return new IntPtr((int)form.ShowDialog());
        }

        /// <summary>Releases the sheet.</summary>
        public void Dispose()
        {
            form?.Dispose();
        }
    }
}
