using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.Types;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo.Dialogs
{
    /// <summary>
    /// The wizard pane that configures a sync group: moves platforms between the member list and
    /// the list of platforms outside the group and picks the preferred master among the members.
    /// The lists of the result are changed in place as the user works.
    /// </summary>
    internal sealed class ConfigureSyncGroup : UserControl
    {
        private readonly ListBox listInside = new ListBox { Name = "listInside", Dock = DockStyle.Fill, SelectionMode = SelectionMode.MultiExtended, IntegralHeight = false };
        private readonly ListBox listOutside = new ListBox { Name = "listOutside", Dock = DockStyle.Fill, SelectionMode = SelectionMode.MultiExtended, IntegralHeight = false };
        private readonly Button buttonAdd = new Button { Name = "buttonAdd", Text = "<", Width = 40 };
        private readonly Button buttonRemove = new Button { Name = "buttonRemove", Text = ">", Width = 40 };
        private readonly ComboBox comboMaster = new ComboBox { Name = "comboMaster", DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill };
        private readonly bool readOnly;
        private bool updating;

        /// <summary>
        /// Creates the pane on the result (its lists are the initial state and receive the
        /// changes) for the group with the display name; a read-only pane only shows the state.
        /// </summary>
        public ConfigureSyncGroup(ConfigureSyncGroupResult result, string syncGroupDisplayName, bool readOnly)
        {
            ConfigResult = result ?? throw new ArgumentNullException(nameof(result));
            this.readOnly = readOnly;
            Text = syncGroupDisplayName;
            Dock = DockStyle.Fill;
            MinimumSize = new Size(420, 260);

            var caption = new Label { Text = "Simulation time group: " + syncGroupDisplayName, Dock = DockStyle.Top, AutoSize = false, Height = 24, TextAlign = ContentAlignment.MiddleLeft };

            var grid = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 3, RowCount = 2 };
            grid.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            grid.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 52));
            grid.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            grid.RowStyles.Add(new RowStyle(SizeType.Absolute, 20));
            grid.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            grid.Controls.Add(new Label { Text = "Members", Dock = DockStyle.Fill }, 0, 0);
            grid.Controls.Add(new Label { Text = "Available platforms", Dock = DockStyle.Fill }, 2, 0);
            grid.Controls.Add(listInside, 0, 1);
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(4, 40, 4, 4) };
            buttons.Controls.Add(buttonAdd);
            buttons.Controls.Add(buttonRemove);
            grid.Controls.Add(buttons, 1, 1);
            grid.Controls.Add(listOutside, 2, 1);

            var masterRow = new TableLayoutPanel { Dock = DockStyle.Bottom, ColumnCount = 2, RowCount = 1, Height = 30 };
            masterRow.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 110));
            masterRow.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            masterRow.Controls.Add(new Label { Text = "Preferred master:", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft }, 0, 0);
            masterRow.Controls.Add(comboMaster, 1, 0);

            Controls.Add(grid);
            Controls.Add(masterRow);
            Controls.Add(caption);

            buttonAdd.Click += (s, e) => MoveSelected(listOutside, ConfigResult.Outside, ConfigResult.Inside);
            buttonRemove.Click += (s, e) => MoveSelected(listInside, ConfigResult.Inside, ConfigResult.Outside);
            listOutside.DoubleClick += (s, e) => MoveSelected(listOutside, ConfigResult.Outside, ConfigResult.Inside);
            listInside.DoubleClick += (s, e) => MoveSelected(listInside, ConfigResult.Inside, ConfigResult.Outside);
            listInside.SelectedIndexChanged += (s, e) => UpdateButtons();
            listOutside.SelectedIndexChanged += (s, e) => UpdateButtons();
            comboMaster.SelectedIndexChanged += (s, e) => TakeMaster();

            Fill();
        }

        /// <summary>Gets the result: the members, the platforms outside and the preferred master as the user left them.</summary>
        public ConfigureSyncGroupResult ConfigResult { get; }

        /// <summary>Moves the selected names of the list from one result list to the other.</summary>
        private void MoveSelected(ListBox source, System.Collections.Generic.List<string> from, System.Collections.Generic.List<string> to)
        {
            if (readOnly)
            {
                return;
            }
            foreach (string name in source.SelectedItems.Cast<string>().ToList())
            {
                from.Remove(name);
                if (!to.Contains(name))
                {
                    to.Add(name);
                }
            }
            if (ConfigResult.PreferredMaster != null && !ConfigResult.Inside.Contains(ConfigResult.PreferredMaster))
            {
                ConfigResult.PreferredMaster = null;
            }
            Fill();
        }

        /// <summary>Shows the state of the result in the lists and the master choice.</summary>
        private void Fill()
        {
            updating = true;
            try
            {
                listInside.Items.Clear();
                listInside.Items.AddRange(ConfigResult.Inside.OrderBy(n => n, StringComparer.CurrentCultureIgnoreCase).Cast<object>().ToArray());
                listOutside.Items.Clear();
                listOutside.Items.AddRange(ConfigResult.Outside.OrderBy(n => n, StringComparer.CurrentCultureIgnoreCase).Cast<object>().ToArray());

                comboMaster.Items.Clear();
                comboMaster.Items.Add(SyncGroup.NoPreferredMaster);
                comboMaster.Items.AddRange(ConfigResult.Inside.OrderBy(n => n, StringComparer.CurrentCultureIgnoreCase).Cast<object>().ToArray());
                int index = ConfigResult.PreferredMaster == null ? 0 : comboMaster.Items.IndexOf(ConfigResult.PreferredMaster);
                comboMaster.SelectedIndex = index < 0 ? 0 : index;
                comboMaster.Enabled = !readOnly;
            }
            finally
            {
                updating = false;
            }
            UpdateButtons();
        }

        /// <summary>Takes the master choice into the result; the first entry means automatic.</summary>
        private void TakeMaster()
        {
            if (updating)
            {
                return;
            }
            ConfigResult.PreferredMaster = comboMaster.SelectedIndex <= 0 ? null : (string)comboMaster.SelectedItem;
        }

        /// <summary>Enables the move buttons when something is selected that can move.</summary>
        private void UpdateButtons()
        {
            buttonAdd.Enabled = !readOnly && listOutside.SelectedItems.Count > 0;
            buttonRemove.Enabled = !readOnly && listInside.SelectedItems.Count > 0;
        }
    }
}
