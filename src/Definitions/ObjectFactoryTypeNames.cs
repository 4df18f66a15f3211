namespace torneTec.InterfaceDefinitions.PlatformManagement
{
    /// <summary>
    /// Type names of the objects that ObjectFactory and the host's type factories create.
    /// </summary>
    public static class ObjectFactoryTypeNames
    {
        /// <summary>The host's service provider.</summary>
        public const string ServiceProvider = "torneTec.Common.ServiceProviderInterfaces.SpServiceProvider";

        /// <summary>The host's property sheet wizard.</summary>
        public const string PropSheetWizardWrapper = "torneTec.Common.Foundation.GUIDataStructures.Misc.DSCPropSheetWizardWrapper";

        /// <summary>The host's XML serializer (an IDSSerializeExt).</summary>
        public const string XMLSerializeClass = "torneTec.Common.Serialization.XMLSerializeClass";

        /// <summary>The property object of the select-hex-file wizard page (an ISelectHexFilePropertyObject).</summary>
        public const string SelectHexFilePropertyObject = "torneTec.PlatformManagement.FeatureProvider.IxvaZo.Dialogs.SelectHexFilePropertyObject";

        /// <summary>The controller of the define-platform-name dialog (an IPlatformNameDlgController).</summary>
        public const string DefinePlatformNameController = "torneTec.PlatformManagement.FeatureProvider.IxvaZo.Dialogs.DefinePlatformNameController";

        /// <summary>The device properties implementation (an IDevicePropertiesInternal).</summary>
        public const string DevicePropertiesImplClass = "torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib.DevicePropertiesImplClass";

        /// <summary>The default wizard page (an IPlatformManagementControl with an IDefaultWizardPageModel).</summary>
        public const string DefaultWizardPage = "torneTec.PlatformManagement.WizardPagesLib.DefaultWizardPage";
    }
}
