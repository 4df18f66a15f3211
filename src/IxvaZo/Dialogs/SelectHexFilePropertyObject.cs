using System;
using System.Windows.Forms;
using torneTec.InterfaceDefinitions.PlatformManagement;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo.Dialogs
{
    /// <summary>
    /// The wizard page that selects the hex file of the platform being added; it is its own model.
    /// A file is taken over only when the wizard ends with OK and the validation accepts it.
    /// </summary>
    public class SelectHexFilePropertyObject : UserControl, ISelectHexFilePropertyObject, ISelectHexFileModel
    {
        private readonly TextBox textHexFile = new TextBox { Name = "textHexFile", Dock = DockStyle.Top };
        private Form wizard;

        /// <summary>Initializes the page.</summary>
        public SelectHexFilePropertyObject()
        {
            Dock = DockStyle.Fill;
            Controls.Add(textHexFile);
            Controls.Add(new Label { Text = "Hex file (optional):", Dock = DockStyle.Top });
        }

        /// <summary>Gets the model of the page: the page itself.</summary>
        public object Model => this;

        /// <summary>Gets or sets the function that gives the preselected hex file for a variable description name.</summary>
        public Func<string, string> PreSelectedHexFileGetter { get; set; }

        /// <summary>Gets or sets the function that tells whether a hex file (first) is valid for a platform (second).</summary>
        public Func<string, string, bool> HexFileValidationFunctor { get; set; }

        /// <summary>Gets or sets the selected hex file.</summary>
        public string SelectedHexFile { get; set; }

        /// <summary>Shows the selected file and watches the wizard for its end.</summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            textHexFile.Text = SelectedHexFile ?? string.Empty;
            wizard = FindForm();
            if (wizard != null)
            {
                wizard.FormClosed += Wizard_FormClosed;
            }
        }

        private void Wizard_FormClosed(object sender, FormClosedEventArgs e)
        {
            wizard.FormClosed -= Wizard_FormClosed;
            string hexFile = textHexFile.Text.Trim();
            if (wizard.DialogResult == DialogResult.OK && hexFile.Length > 0 && HexFileValidationFunctor?.Invoke(hexFile, string.Empty) != false)
            {
                SelectedHexFile = hexFile;
            }
        }
    }
}
