/*
 * Asks the user for a platform name in a small modal dialog and returns the trimmed name the user
 * accepts, or null on cancel. The controller keeps the open dialog in a field from its creation
 * until a finally block disposes it. A second call while that dialog is shown therefore throws,
 * and Dispose can close it from outside. The dialog checks the name only when it closes with OK.
 * An empty name, a name in the invalid set (ignoring case) or one the validator rejects keeps the
 * dialog open and shows the reason under the box.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.Internal;
using torneTec.PlatformManagement.Foundation.Utils;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo.Dialogs
{
    /// <summary>
    /// The controller of the platform name dialog (ObjectFactoryTypeNames.DefinePlatformNameController):
    /// shows the dialog with a proposed name and returns the name the user accepts, or null when
    /// the dialog is cancelled. A name is accepted when it is not empty, is none of the invalid
    /// names and passes the caller's validator.
    /// </summary>
    public sealed class DefinePlatformNameController : IPlatformNameDlgController, IDisposable
    {
        /// <summary>
        /// Non-null only while ShowPlatformNameDlg runs, which makes it the guard against a
        /// re-entrant call.
        /// </summary>
        private PlatformNameDialog dialog;

        /// <summary>Creates the controller; the object factory hands in the feature manager, which the dialog does not need.</summary>
        public DefinePlatformNameController(object featureManager)
        {
        }

        /// <summary>
        /// Shows the dialog modally over the owner window and returns the accepted name, or null
        /// when the user cancels; help runs the caller's help action.
        /// </summary>
        public string ShowPlatformNameDlg(string proposedName, IEnumerable<string> invalidNames, IntPtr ownerWindow, string title, Func<string, bool> validator, Action help)
        {
            // A call made during the modal loop, for example from an event handler, would
            // otherwise overwrite the field and lose the dialog that is already shown.
            if (dialog != null)
            {
                throw new InvalidOperationException("The platform name dialog is already shown.");
            }
            dialog = new PlatformNameDialog(proposedName, invalidNames, title, validator, help);
            try
            {
                // A non-zero handle is wrapped so that WinForms can use the native window as the
                // owner; IntPtr.Zero means no owner is given.
                DialogResult result = ownerWindow != IntPtr.Zero
                    ? dialog.ShowDialog(new NativeWindowWrapper(ownerWindow))
                    : dialog.ShowDialog();
                // Cancel, closing the window or any result other than OK yields null.
                return result == DialogResult.OK ? dialog.PlatformName : null;
            }
            finally
            {
                // Runs on every path, including an exception from ShowDialog, so the field returns
                // to null and the next call is allowed.
                dialog.Dispose();
                dialog = null;
            }
        }

        /// <summary>Closes a dialog that is still open.</summary>
        public void Dispose()
        {
            if (dialog != null)
            {
                dialog.Dispose();
                dialog = null;
            }
        }

        /// <summary>The dialog: a name box with OK, Cancel and Help.</summary>
        private sealed class PlatformNameDialog : Form
        {
            private readonly TextBox textName = new TextBox { Name = "textName", Dock = DockStyle.Top };
            private readonly Label labelHint = new Label { Name = "labelHint", Dock = DockStyle.Top, Height = 20, ForeColor = Color.DarkRed };
            private readonly HashSet<string> invalidNames;
            private readonly Func<string, bool> validator;
            private readonly Action help;

            public PlatformNameDialog(string proposedName, IEnumerable<string> invalidNames, string title, Func<string, bool> validator, Action help)
            {
                // With "Ecu1" in the set, typing "ECU1" is still rejected as in use; a null set of
                // invalid names becomes an empty one.
                this.invalidNames = new HashSet<string>(invalidNames ?? Enumerable.Empty<string>(), StringComparer.OrdinalIgnoreCase);
                this.validator = validator;
                this.help = help;
                Text = title ?? string.Empty;
                var label = new Label { Text = "Name:", Dock = DockStyle.Top, Height = 20 };
                var ok = new Button { Name = "buttonOK", Text = "OK", DialogResult = DialogResult.OK, AutoSize = true };
                var cancel = new Button { Name = "buttonCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, AutoSize = true };
                // Without a help action the button is disabled, and F1 then reaches help?.Invoke,
                // which does nothing.
                var helpButton = new Button { Name = "buttonHelp", Text = "Help", AutoSize = true, Enabled = help != null };
                helpButton.Click += (s, e) => this.help?.Invoke();
                var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
                buttons.Controls.Add(helpButton);
                buttons.Controls.Add(cancel);
                buttons.Controls.Add(ok);
                var body = new Panel { Dock = DockStyle.Fill, Padding = new Padding(8) };
                body.Controls.Add(labelHint);
                body.Controls.Add(textName);
                body.Controls.Add(label);
                Controls.Add(body);
                Controls.Add(buttons);
                AcceptButton = ok;
                CancelButton = cancel;
                ClientSize = new Size(360, 120);
                FormBorderStyle = FormBorderStyle.FixedDialog;
                MinimizeBox = false;
                MaximizeBox = false;
                ShowInTaskbar = false;
                StartPosition = FormStartPosition.CenterParent;
                textName.Text = proposedName ?? string.Empty;
                // Selecting the proposal lets the first keystroke replace it.
                textName.SelectAll();
                // Clears an earlier hint as soon as the user edits the name.
                textName.TextChanged += (s, e) => labelHint.Text = string.Empty;
            }

            public string PlatformName
            {
                // Trimmed, so "  Ecu1 " is checked and returned as "Ecu1", and a name of only
                // spaces becomes empty and fails Check.
                get { return textName.Text.Trim(); }
            }

            protected override void OnHelpRequested(HelpEventArgs hevent)
            {
                help?.Invoke();
                // Handled keeps the base call from passing the request on to the parent control.
                hevent.Handled = true;
                base.OnHelpRequested(hevent);
            }

            protected override void OnFormClosing(FormClosingEventArgs e)
            {
                // The OK button sets DialogResult before the form closes, so an OK click is
                // validated here; Cancel and closing the window skip the checks.
                if (DialogResult == DialogResult.OK)
                {
                    string problem = Check(PlatformName);
                    if (problem != null)
                    {
                        labelHint.Text = problem;
                        textName.Focus();
                        // Cancelling the close keeps the dialog open, so ShowDialog returns only
                        // for a name that passes or for a non-OK close.
                        e.Cancel = true;
                    }
                }
                base.OnFormClosing(e);
            }

            /// <summary>
            /// Runs the checks in order and returns the first failure: empty, then already in use,
            /// then the validator; null means the name is accepted.
            /// </summary>
            private string Check(string name)
            {
                if (name.Length == 0)
                {
                    return "Enter a name.";
                }
                if (invalidNames.Contains(name))
                {
                    return "The name is already in use.";
                }
                if (validator != null && !validator(name))
                {
                    return "The name is not valid.";
                }
                return null;
            }
        }
    }
}
