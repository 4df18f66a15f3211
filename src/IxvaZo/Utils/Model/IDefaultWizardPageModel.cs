namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo.Utils.Model
{
    /// <summary>
    /// The model of the default wizard page that shows a wizard page object that is no control.
    /// </summary>
    public interface IDefaultWizardPageModel
    {
        /// <summary>Gets or sets the title of the page.</summary>
        string PageTitle { get; set; }

        /// <summary>Sets the page object the page shows.</summary>
        void SetPageData(object pageData);
    }
}
