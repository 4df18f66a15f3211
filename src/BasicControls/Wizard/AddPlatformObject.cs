using System;
using System.Windows.Forms;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.Internal;
using torneTec.PlatformManagement.ControlLibrary.Controllers;

namespace torneTec.PlatformManagement.BasicControls.Wizard
{
    /// <summary>
    /// The add-platform wizard page: the list of platform types and detected devices of its
    /// controller's model, or (without a property page) the name of the platform being added. When
    /// the wizard closes, the page applies or cancels and raises its control events.
    /// </summary>
    public class AddPlatformObject : UserControl, IAddPlatformPropertyObject, IAddPlatformPropertyObjectInternal, IPlatformManagementControl, IPlatformManagementControlEvents
    {
        private readonly Label caption = new Label { Dock = DockStyle.Top, Height = 24 };
        private readonly ListBox platforms = new ListBox { Dock = DockStyle.Fill };
        private Form wizard;

        /// <summary>Initializes the page.</summary>
        public AddPlatformObject()
        {
            Dock = DockStyle.Fill;
            Controls.Add(platforms);
            Controls.Add(caption);
        }

        /// <summary>Occurs when the control is initialized.</summary>
        public event PlatformManagementControlEventHandler ControlInitialize;

        /// <summary>Occurs when the user applies the control.</summary>
        public event PlatformManagementControlEventHandler ControlApply;

        /// <summary>Occurs when the user cancels the control.</summary>
        public event PlatformManagementControlEventHandler ControlCancel;

        /// <summary>Occurs when the control is cleaned up.</summary>
        public event PlatformManagementControlEventHandler ControlCleanUp;

        /// <summary>Gets or sets whether the list of platforms is shown.</summary>
        public bool ShowPropertyPage { get; set; }

        /// <summary>Gets the id of the platform the page shows.</summary>
        public string PlatformId => PlatformName ?? string.Empty;

        /// <summary>Gets or sets the controller of the page.</summary>
        public object Controller { get; set; }

        /// <summary>Gets or sets the name of the platform being added.</summary>
        public string PlatformName { get; set; }

        /// <summary>Gets the model of the controller.</summary>
        public object Model => (Controller as IControllerBase)?.Model;

        /// <summary>Shows the model's entries, or the platform name, and watches the wizard for its end.</summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            var model = Model as AddPlatformModel;
            platforms.Visible = ShowPropertyPage && model != null;
            caption.Text = platforms.Visible ? "Select the platform/device to add:" : "Platform: " + PlatformName;
            if (platforms.Visible)
            {
                platforms.Items.AddRange(model.Texts.ToArray());
                platforms.SelectedIndex = model.SelectedIndex;
            }
            wizard = FindForm();
            if (wizard != null)
            {
                wizard.FormClosed += Wizard_FormClosed;
            }
            ControlInitialize?.Invoke(this);
        }

        private void Wizard_FormClosed(object sender, FormClosedEventArgs e)
        {
            wizard.FormClosed -= Wizard_FormClosed;
            if (wizard.DialogResult == DialogResult.OK)
            {
                if (Model is AddPlatformModel model)
                {
                    model.SelectedIndex = platforms.SelectedIndex;
                    model.Apply();
                }
                ControlApply?.Invoke(this);
            }
            else
            {
                ControlCancel?.Invoke(this);
            }
            ControlCleanUp?.Invoke(this);
        }
    }
}
