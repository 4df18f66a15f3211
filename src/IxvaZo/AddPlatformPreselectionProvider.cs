/*
 * Remembers and restores the last platform type chosen when adding a platform, stored as
 * "LastPlatform" under "Options\AddPlatformSettings" through a product settings provider. Create
 * subscribes to the feature manager's component state events. The connect event looks up the
 * settings provider and the remove event clears it, so reads and writes only take effect between
 * those two events. The getter checks the stored value against the supported platform types before
 * returning it.
 */
using System;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.Internal;
using torneTec.PlatformManagement.Definitions;
using torneTec.PlatformManagement.Foundation;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.Messages;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo
{
    public class AddPlatformPreselectionProvider : FeatureProviderBase, IAddPlatformPreselectionProvider
    {
        /// <summary>
        /// ReadSetting and write Setting are located here
        /// </summary>
        private IProductSettingsProviderInternal settingProvider = null;

        /// <summary>
        /// Returns false when base creation fails or when the feature manager does not expose
        /// IComponentStateEvents; in the latter case no handlers are attached, so the settings
        /// provider is never obtained.
        /// </summary>
        public override bool Create(object featureManager, object configuration)
        {
            if (!base.Create(featureManager, configuration))
            {
                return false;
            }

            // Get the IComponentStateEvents interface
            IComponentStateEvents events = FeatureManager as IComponentStateEvents;
            if (events != null)
            {
                events.OnConnectToOtherComponents += poStates_OnConnectToOtherComponents;
                events.OnRemoveComponentConnections += poStates_OnRemoveComponentConnections;
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// See description of base class
        /// </summary>
        protected override int SubModuleNumber
        {
            get
            {
                // Parsed from the resource string on every read; int.Parse throws if that string
                // is not an integer.
                return int.Parse(Properties.Resources.IDS_SUBMODULENUMBER);
            }
        }

        internal void poStates_OnConnectToOtherComponents(object sender, ComponentStateEventArgs e)
        {
            // The as-cast yields null when the feature is absent or of another type, which makes
            // the getter return 0 and the setter do nothing.
            settingProvider = FeatureManager.GetFeature(PlatformManagementConstants.ProductSettingsProvider) as IProductSettingsProviderInternal;
        }

        internal void poStates_OnRemoveComponentConnections(object sender, ComponentStateEventArgs e)
        {
            try
            {
                settingProvider = null;
            }
            catch (Exception ex)
            {
                MessageWrapper.SubmitAndForget(new IDS_EXCEPTION(ex.Message));
            }
        }

        #region IAddPlatformPreselectionProvider Members

        /// <summary>
        /// Preselection to save and recall the last selected platform type
        /// </summary>
        public int PreSelectedPlatform 
        { 
            get
            {
                int iLastAddPlatform = 0;
                if (settingProvider != null)
                {
                    // The default 0 is passed along with the expected type int.
                    object last = settingProvider.ReadSetting("Options\\AddPlatformSettings", 
                        "LastPlatform", 0, typeof(int));
                    int iValue = 23;

                    if (last != null)
                    {
                        // TryParse overwrites iValue in every case. When the text is not an
                        // integer, control falls through to return 0. A stored 5 that is supported
                        // returns 5, while an unsupported one returns the first supported type.
                        if (int.TryParse(last != null ? last.ToString() : null, out iValue))
                        {
                            if (PlatformHelper.IsPlatformSupported(iValue) == true)
                            {
                                return iValue;
                            }
                            else
                            {
                                return (int)PlatformHelper.GetFirstSupportedPlatformType();
                            }
                        }
                    }
                }

                return iLastAddPlatform;
            }
            set
            {
                if (settingProvider != null)
                {
                    // The value is written without any support check; validation happens only when
                    // the value is read back.
                    settingProvider.WriteSetting("Options\\AddPlatformSettings",
                        "LastPlatform", value);
                }
            }
        }
        #endregion
    }
}
