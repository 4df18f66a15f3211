/*
 * Offers the platform-specific file dialog as a feature-provider service by forwarding each
 * request unchanged to a static dialog wrapper.
 */
namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo
{
    using System.Collections.Generic;
    using torneTec.InterfaceDefinitions.CDNGPlatformManagement;
    using torneTec.InterfaceDefinitions.PlatformManagement;
    using torneTec.PlatformManagement.Foundation;
    using CDNGDialogLibrary.Dialogs;

    /// <summary>
    /// Feature provider class that offers platform-specific dialog features
    /// </summary>
    class PlatformSpecificFileDialogWrapperProvider : FeatureProviderBase, IPlatformSpecificFileDialogWrapper
    {
        /// <summary>
        ///     Gets the sub module number.
        /// </summary>
        protected override int SubModuleNumber
        {
            // The number is parsed from the resource string on every read, so a non-numeric
            // resource value makes int.Parse throw.
            get { return int.Parse(Properties.Resources.IDS_SUBMODULENUMBER); }
        }
        #region References
        /// <summary>
        /// The explicit interface implementation means the dialog can be reached only through an
        /// IPlatformSpecificFileDialogWrapper reference, not through the class type.
        /// </summary>
        PlatformSpecificFileDialogResult IPlatformSpecificFileDialogWrapper.ShowDialog(IEnumerable<PfmPlatformType> platformTypes, PlatformSpecificFileType fileTypeBitFlag, nint parentHandle, bool allowMultiSelect, string initialDirectory, string fileName)
        {
            return PlatformSpecificFileDialogWrapper.ShowDialog(platformTypes, fileTypeBitFlag, parentHandle, allowMultiSelect, initialDirectory, fileName);
        }
        #endregion
    }
}
