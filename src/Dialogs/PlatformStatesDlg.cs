using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using torneTec.Common.MessageHandler;
using torneTec.Common.MessageHandler.MessageWrapper;
using torneTec.InterfaceDefinitions.PlatformManagement;

namespace torneTec.PlatformManagement.Dialogs
{
    /// <summary>
    /// Shows the platforms that were checked (reached what the action asked for or not) with their state text and, on
    /// request, the messages that explain the states. OK goes on; Cancel tells the caller to stop.
    /// </summary>
    public class PlatformStatesDlg : Form
    {
        private readonly ListView listPlatforms = new ListView { Name = "listPlatforms", Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HeaderStyle = ColumnHeaderStyle.Nonclickable };
        private readonly Button buttonDetails = new Button { Name = "buttonDetails", Text = "Details...", AutoSize = true, Enabled = false };
        private readonly List<IMessage> details = new List<IMessage>();

        /// <summary>Creates the dialog with its controls.</summary>
        public PlatformStatesDlg()
        {
            Text = "Platform States";
            listPlatforms.Columns.Add("Platform", 180);
            listPlatforms.Columns.Add("State", 120);
            listPlatforms.Columns.Add("Information", 320);

            var ok = new Button { Name = "buttonOK", Text = "OK", DialogResult = DialogResult.OK, AutoSize = true };
            var cancel = new Button { Name = "buttonCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, AutoSize = true };
            buttonDetails.Click += (s, e) => OnShowDetails();
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            buttons.Controls.Add(buttonDetails);

            Controls.Add(listPlatforms);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new Size(640, 280);
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }

        /// <summary>Gets or sets the feature manager of the calling provider.</summary>
        public IFeatureManager FeatureManager { get; set; }

        /// <summary>
        /// Adds one row per entry; an entry is { state text, platform object, succeeded flag }.
        /// </summary>
        public void CheckedPlatforms(List<object[]> platforms)
        {
            if (platforms == null)
            {
                return;
            }
            listPlatforms.BeginUpdate();
            try
            {
                foreach (object[] entry in platforms)
                {
                    if (entry == null || entry.Length < 3)
                    {
                        continue;
                    }
                    string text = entry[0] as string ?? string.Empty;
                    IPlatformObject platform = entry[1] as IPlatformObject;
                    bool succeeded = entry[2] is bool flag && flag;
                    string name = platform != null ? platform.PoDisplayName : string.Empty;
                    var item = new ListViewItem(new[] { name, succeeded ? "Succeeded" : "Failed", text })
                    {
                        Tag = platform,
                        ForeColor = succeeded ? SystemColors.WindowText : Color.DarkRed,
                    };
                    listPlatforms.Items.Add(item);
                }
            }
            finally
            {
                listPlatforms.EndUpdate();
            }
        }

        /// <summary>Adds the messages (with their child messages) that the details show; the child messages not yet listed are listed as rows too.</summary>
        public void AddDetails(List<IMessage> messages)
        {
            if (messages != null)
            {
                foreach (IMessage message in messages)
                {
                    if (message != null)
                    {
                        details.Add(message);
                        foreach (IMessage child in message.Children ?? new IMessage[0])
                        {
                            if (listPlatforms.Items.Cast<ListViewItem>().Any(row => row.SubItems[2].Text == child.GetMessageText()))
                            {
                                continue;
                            }
                            listPlatforms.Items.Add(new ListViewItem(new[] { string.Empty, string.Empty, child.GetMessageText() }));
                        }
                    }
                }
            }
            buttonDetails.Enabled = details.Count > 0;
        }

        /// <summary>
        /// Applies the tree list view style of the host's feature value
        /// "PlatformManagement.TreeListViewStyle": "Streamlined" shows the rows without grid lines;
        /// any other value or none keeps the classic look with grid lines.
        /// </summary>
        public void SetTreeListStyle(string style)
        {
            bool streamlined = string.Equals(style, "Streamlined", StringComparison.OrdinalIgnoreCase)
                || string.Equals(style, "Streamline", StringComparison.OrdinalIgnoreCase);
            listPlatforms.GridLines = !streamlined;
            listPlatforms.BorderStyle = streamlined ? BorderStyle.None : BorderStyle.Fixed3D;
        }

        /// <summary>Shows the texts of the detail messages, children indented below their parent.</summary>
        protected virtual void OnShowDetails()
        {
            var text = new StringBuilder();
            foreach (IMessage message in details)
            {
                AppendMessage(text, message, 0);
            }
            MessageBox.Show(this, text.ToString(), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>Appends the message text and those of its children, one line each.</summary>
        private static void AppendMessage(StringBuilder text, IMessage message, int depth)
        {
            text.Append(' ', depth * 4).AppendLine(message.GetMessageText());
            if (message.Children != null)
            {
                foreach (IMessage child in message.Children)
                {
                    if (child != null && depth < 16)
                    {
                        AppendMessage(text, child, depth + 1);
                    }
                }
            }
        }
    }
}
