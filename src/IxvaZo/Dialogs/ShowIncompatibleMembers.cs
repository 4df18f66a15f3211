using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using torneTec.Common.MessageHandler;
using torneTec.Common.MessageHandler.MessageWrapper;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo.Dialogs
{
    /// <summary>
    /// Lists the sync group members that cannot take part, each with its message, between an upper
    /// and a lower explanation. OK continues without them; Cancel (when offered) stops.
    /// </summary>
    public class ShowIncompatibleMembers : Form
    {
        /// <summary>
        /// Creates the dialog with the texts above and below the list, whether Cancel is offered,
        /// the message of each platform by display name and the message handler of the caller (the
        /// messages are already submitted through it, so the dialog only shows them).
        /// </summary>
        public ShowIncompatibleMembers(string upperText, string lowerText, bool showCancel, Dictionary<string, IMessage> platformMessages, IMessageHandler messageHandler)
        {
            Text = "Incompatible Members";

            var upper = new Label { Name = "labelUpper", Text = upperText ?? string.Empty, Dock = DockStyle.Top, AutoSize = false, Height = 40 };
            var lower = new Label { Name = "labelLower", Text = lowerText ?? string.Empty, Dock = DockStyle.Bottom, AutoSize = false, Height = 40 };
            var list = new ListView { Name = "listMembers", Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HeaderStyle = ColumnHeaderStyle.Nonclickable };
            list.Columns.Add("Platform", 160);
            list.Columns.Add("Message", 360);
            if (platformMessages != null)
            {
                foreach (KeyValuePair<string, IMessage> entry in platformMessages)
                {
                    string text = entry.Value == null ? string.Empty : entry.Value.GetMessageText();
                    list.Items.Add(new ListViewItem(new[] { entry.Key, text }));
                }
            }

            var ok = new Button { Name = "buttonOK", Text = "OK", DialogResult = DialogResult.OK, AutoSize = true };
            var cancel = new Button { Name = "buttonCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, AutoSize = true, Visible = showCancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);

            Controls.Add(list);
            Controls.Add(upper);
            Controls.Add(lower);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = showCancel ? cancel : ok;
            ClientSize = new Size(560, 300);
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }
    }
}
