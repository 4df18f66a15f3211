using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraTreeList;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo.Dialogs
{
    /// <summary>
    /// The dialog listing the devices and pages whose calibration memory is inconsistent, with the
    /// command to apply to each. Its behaviour comes from a CalibrationMemoryViewModel.
    /// </summary>
    public class CalibrationMemoryDialog : Form
    {
        /// <summary>The devices and their pages.</summary>
        public TreeList treeListDevices;

        /// <summary>Closes the dialog without applying commands (measurement only).</summary>
        public Button buttonMeasurementOnly;

        /// <summary>Shows the help.</summary>
        public Button buttonHelp;

        /// <summary>Applies the chosen commands.</summary>
        public Button buttonOK;

        /// <summary>Closes the dialog.</summary>
        public Button buttonCancel;

        /// <summary>Creates the dialog with its controls.</summary>
        public CalibrationMemoryDialog()
        {
            treeListDevices = new TreeList { Name = "treeListDevices", Dock = DockStyle.Fill, AccessibleName = "accTreeListDevices" };
            treeListDevices.Columns.Add(new TreeListColumn { FieldName = "PageName", Caption = "Device / Page" });
            treeListDevices.Columns.Add(new TreeListColumn { FieldName = "Command", Caption = "Command" });
            treeListDevices.Columns.Add(new TreeListColumn { FieldName = "Information", Caption = "Information" });
            treeListDevices.Columns.Add(new TreeListColumn { FieldName = "DataSetCrc", Caption = "Data set checksum" });
            treeListDevices.Columns.Add(new TreeListColumn { FieldName = "EcuCrc", Caption = "ECU checksum" });

            buttonOK = new Button { Name = "buttonOK", Text = "OK", DialogResult = DialogResult.OK, AutoSize = true };
            buttonCancel = new Button { Name = "buttonCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, AutoSize = true };
            buttonMeasurementOnly = new Button { Name = "buttonMeasurementOnly", Text = "Measurement Only", AutoSize = true };
            buttonHelp = new Button { Name = "buttonHelp", Text = "Help", AutoSize = true };

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Padding = new Padding(6) };
            buttons.Controls.AddRange(new Control[] { buttonHelp, buttonCancel, buttonMeasurementOnly, buttonOK });

            Controls.Add(treeListDevices);
            Controls.Add(buttons);
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            ClientSize = new Size(760, 360);
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }
    }
}
