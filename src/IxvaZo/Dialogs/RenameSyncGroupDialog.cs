using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo.Dialogs
{
    /// <summary>
    /// Asks for the new display name of a sync group. OK is only possible for a name that is not
    /// empty, differs from the old name and is not used by another sync group.
    /// </summary>
    public class RenameSyncGroupDialog : Form
    {
        private readonly TextBox textName = new TextBox { Name = "textName", Dock = DockStyle.Top };
        private readonly Label labelHint = new Label { Name = "labelHint", Dock = DockStyle.Top, Height = 20, ForeColor = Color.DarkRed };
        private readonly Button buttonOK = new Button { Name = "buttonOK", Text = "OK", DialogResult = DialogResult.OK, AutoSize = true };
        private readonly Button buttonCancel = new Button { Name = "buttonCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, AutoSize = true };
        private string oldName = string.Empty;
        private string[] existingNames = new string[0];

        /// <summary>Creates the dialog with its controls.</summary>
        public RenameSyncGroupDialog()
        {
            Text = "Rename Simulation Time Group";
            var label = new Label { Text = "New name:", Dock = DockStyle.Top, Height = 20 };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            buttons.Controls.Add(buttonCancel);
            buttons.Controls.Add(buttonOK);
            var body = new Panel { Dock = DockStyle.Fill, Padding = new Padding(8) };
            body.Controls.Add(labelHint);
            body.Controls.Add(textName);
            body.Controls.Add(label);
            Controls.Add(body);
            Controls.Add(buttons);
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            ClientSize = new Size(340, 120);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            textName.TextChanged += (s, e) => CheckName(false);
            CheckName(false);
        }

        /// <summary>Gets or sets the current name of the sync group; it is the initial text.</summary>
        public string OldName
        {
            get { return oldName; }
            set
            {
                oldName = value ?? string.Empty;
                textName.Text = oldName;
                textName.SelectAll();
                CheckName(false);
            }
        }

        /// <summary>Gets or sets the display names already in use, which the new name must not take.</summary>
        public string[] ExistingNames
        {
            get { return existingNames; }
            set
            {
                existingNames = value ?? new string[0];
                CheckName(false);
            }
        }

        /// <summary>Gets the new name as entered, without surrounding blanks.</summary>
        public string NewName
        {
            get { return textName.Text.Trim(); }
        }

        /// <summary>Keeps the dialog open when OK is pressed with a name that is not acceptable.</summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (DialogResult == DialogResult.OK && !CheckName(true))
            {
                e.Cancel = true;
            }
            base.OnFormClosing(e);
        }

        /// <summary>Checks the entered name, shows why it is not acceptable and enables OK accordingly.</summary>
        private bool CheckName(bool focusOnError)
        {
            string name = NewName;
            string problem = null;
            if (name.Length == 0)
            {
                problem = "Enter a name.";
            }
            else if (string.Equals(name, oldName, StringComparison.Ordinal))
            {
                problem = string.Empty;
            }
            else if (existingNames.Any(n => !string.Equals(n, oldName, StringComparison.Ordinal) && string.Equals(n, name, StringComparison.OrdinalIgnoreCase)))
            {
                problem = "A simulation time group with this name already exists.";
            }
            labelHint.Text = problem ?? string.Empty;
            buttonOK.Enabled = problem == null;
            if (problem != null && focusOnError)
            {
                textName.Focus();
            }
            return problem == null;
        }
    }
}
