namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo
{
    using torneTec.InterfaceDefinitions.PlatformManagement;
    using torneTec.InterfaceDefinitions.PlatformManagement.Internal;
    using torneTec.Common.MessageHandler.MessageWrapper;
    using torneTec.PlatformManagement.Foundation.Utils;

    /// <summary>
    /// Set of methods to validate the name of a platform.
    /// </summary>
    class PlatformNameValidator
    {
        private IAddPlatformProvider addPlatformProvider;
        private IMessageWrapper messageHandlerWrapper;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="addPlatformProvider">Add-platform provider to use for communication with PlatformNameServer</param>
        /// <param name="messageHandlerWrapper">The message handler wrapper to use for creating message boxes</param>
        public PlatformNameValidator(IAddPlatformProvider addPlatformProvider, IMessageWrapper messageHandlerWrapper)
        {
            this.addPlatformProvider = addPlatformProvider;
            this.messageHandlerWrapper = messageHandlerWrapper;
        }
        #region IValidatePlatformName Members

        /// <summary>
        /// Determines whether the specified platform name is valid or not.
        /// </summary>
        /// <param name="platformName">Platform name to be validated</param>
        /// <returns>
        ///     <c>true</c> if the specified platform name is valid; otherwise, <c>false</c>.
        /// </returns>
        public bool IsValidPlatformName(string platformName)
        {
            // The local syntax check runs first, so the name server is queried only for names that
            // pass it.
            bool result = PlatformNameHelper.IsValidPlatformName(platformName);

            if (result)
            {
                // This requires the provider to also implement IAddPlatformProviderInternal and
                // its name server to implement IPlatformNameValidator; otherwise the casts throw.
                // Only the boolean part of the returned tuple is used.
                result = ((IPlatformNameValidator)((IAddPlatformProviderInternal)this.addPlatformProvider).PlatformNameServer).IsPlatformNameValid(platformName).Item1;
            }
            return result;
        }
        #endregion

    }
}
