using System;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo
{
    /// <summary>
    /// Exposes the general platform management options as properties backed by the project settings
    /// store; every get and set goes straight to the store, so nothing is cached here.
    /// </summary>
    public sealed class GeneralSettingsPageProvider : InterfaceDefinitions.PlatformManagement.IGeneralSettingsPageProvider
    {
        /// <summary>
        /// May be null; only DisplayHelp uses it and it checks for null first.
        /// </summary>
        private InterfaceDefinitions.PlatformManagement.IFeatureManager featureManager;
        /// <summary>
        /// The section name of the properties section in the ControlDesk-Project.
        /// </summary>
        private string sectionName = "Options\\PlatformManagementGeneralProperties";

        /// <summary>
        /// The name of the resync enable element in the properties section of the ControlDesk-Project.
        /// </summary>
        private string resyncEnableName = "ResyncEnable";

        /// <summary>
        /// The name of the variable observer enable element in the properties section of the ControlDesk-Project.
        /// </summary>
        private string variableObserverEnableName = "VariableObserverEnable";

        /// <summary>
        /// The name of the resync rate element in the Section Properties section of the ControlDesk-Project.
        /// </summary>
        private string resyncRateName = "ResyncRate";

        /// <summary>
        /// The name of the handle parameters outside element in the Section Properties section of the ControlDesk-Project.
        /// </summary>
        private string handleParametersName = "HandleParametersOutside";

        /// <summary>
        /// The name of the variable observer rate element in the Properties section of the ControlDesk-Project.
        /// </summary>
        private string variableObserverRateName = "VariableObserverRate";

        /// <summary>
        /// The feature manager is kept only for showing help, so passing null still leaves all
        /// settings usable.
        /// </summary>
        public GeneralSettingsPageProvider(torneTec.InterfaceDefinitions.PlatformManagement.IFeatureManager featureManager)
        {
            this.featureManager = featureManager;
        }

        #region IGeneralSettingsPageProvider Members

        /// <summary>
        /// Gets or sets the parameter check.
        /// </summary>
        /// <value>The parameter check.</value>
        public bool ParameterCheckEnabled
        {
            get
            {
                // Stored as an integer; any non-zero value reads as enabled, and a missing entry
                // falls back to the shared default.
                return ServiceProviderHelper.ServiceProvider.GetService<Common.Configuration.IReadSettings>().ReadInt32(this.sectionName, this.handleParametersName, InterfaceDefinitions.PlatformManagement.PlatformManagementSettings.DefaultValueSettingHandleParametersOutside) != 0;
            }
            set
            {
                // Always writes exactly 0 or 1, so a non-zero value other than 1 is normalised on
                // the next save.
                ServiceProviderHelper.ServiceProvider.GetService<Common.Configuration.IWriteSettings>().WriteInt32(this.sectionName, this.handleParametersName, !value ? 0 : 1);
            }
        }

        /// <summary>
        /// Gets or sets the resync enabled.
        /// </summary>
        /// <value>The resync enabled.</value>
        public bool ResyncEnabled
        {
            get 
            { 
                // Same 0/1 integer encoding as the other flags; the default applies when the entry
                // is absent.
                return ServiceProviderHelper.ServiceProvider.GetService<Common.Configuration.IReadSettings>().ReadInt32(this.sectionName, this.resyncEnableName, InterfaceDefinitions.PlatformManagement.PlatformManagementSettings.DefaultValueSettingResyncEnable) != 0;
            }
            set 
            {
                ServiceProviderHelper.ServiceProvider.GetService<Common.Configuration.IWriteSettings>().WriteInt32(this.sectionName, this.resyncEnableName, !value ? 0 : 1);
            }
        }

        /// <summary>
        /// Gets or sets the variable observer enabled.
        /// </summary>
        /// <value>The variable observer enabled.</value>
        public bool VariableObserverEnabled
        {
            get 
            {
                // Non-zero means enabled; the default comes from the shared settings constants.
                return ServiceProviderHelper.ServiceProvider.GetService<Common.Configuration.IReadSettings>().ReadInt32(this.sectionName, this.variableObserverEnableName, InterfaceDefinitions.PlatformManagement.PlatformManagementSettings.DefaultValueSettingVariableObserverEnable) != 0;
            }
            set 
            {
                ServiceProviderHelper.ServiceProvider.GetService<Common.Configuration.IWriteSettings>().WriteInt32(this.sectionName, this.variableObserverEnableName, !value ? 0 : 1);
            }
        }

        /// <summary>
        /// Gets or sets the resync rate.
        /// </summary>
        /// <value>The resync rate.</value>
        public int ResyncRate
        {
            get 
            {
                // Returned as stored with no range check, so callers see whatever value was
                // written, including zero or negative.
                return ServiceProviderHelper.ServiceProvider.GetService<Common.Configuration.IReadSettings>().ReadInt32(this.sectionName, this.resyncRateName, InterfaceDefinitions.PlatformManagement.PlatformManagementSettings.DefaultValueSettingResyncRate);
            }
            set 
            {
                // Written unchanged; no clamping happens here.
                ServiceProviderHelper.ServiceProvider.GetService<Common.Configuration.IWriteSettings>().WriteInt32(this.sectionName, this.resyncRateName, value);
            }
        }

        public void DisplayHelp(int helpContextId, string helpFile, IntPtr parentWindow)
        {            
            // Without a feature manager the help request is silently dropped.
            if (featureManager != null)
            {
                // The argument order differs from this method's own parameter order: file first,
                // then context id.
                featureManager.DisplayHelpMessage(helpFile, helpContextId, parentWindow);
            }
        }

        /// <summary>
        /// Gets or sets the variable observer rate.
        /// </summary>
        /// <value>The variable observer rate.</value>
        public int VariableObserverRate
        {
            get
            {
                // Read without validation; the default applies only when the entry is missing.
                return ServiceProviderHelper.ServiceProvider.GetService<Common.Configuration.IReadSettings>().ReadInt32(this.sectionName, this.variableObserverRateName, InterfaceDefinitions.PlatformManagement.PlatformManagementSettings.DefaultValueSettingVariableObserverRate);
            }
            set
            {
                ServiceProviderHelper.ServiceProvider.GetService<Common.Configuration.IWriteSettings>().WriteInt32(this.sectionName, this.variableObserverRateName, value);
            }
        }

        #endregion
    }
} // namespace
