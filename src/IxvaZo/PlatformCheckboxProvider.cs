/*
 * Keeps the check boxes of platform items in the navigator in step with each platform's enabled
 * state, and turns a check box toggled on an item back into enabling or disabling the platform.
 * Whether the box is shown and whether it is checked are two bits of the item's ExtendedFlags;
 * whether it can be edited is the READ_ONLY bit of its ViewFlags. The static flag
 * handleOnItemChanged is cleared around every flag change made here, and OnItemChanged acts only
 * while that flag is set. All state is static and shared by every instance; Create stores the
 * feature manager that calls made without one fall back to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.ProjectExperimentInternalLib5;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo
{
    public sealed class PlatformCheckboxProvider
    {
        // extended flag: check box of the navigator item is shown
        private const int CheckBoxFlag = 1024;
        // extended flag: check box of the navigator item is checked
        private const int CheckedFlag = 2048;

        /// <summary>
        /// InitCheckBox, UpdateDisableEnabledDeviceDisplayState, CheckNaviGatorItem and
        /// OnItemChanged test this first and return without touching any item while it is false.
        /// </summary>
        private static bool supportCheckboxes = true;
        /// <summary>
        /// True while OnItemChanged may act. Methods that change flags themselves save this value,
        /// clear it and then restore the saved value, so a nested call keeps an outer caller's
        /// cleared state.
        /// </summary>
        private static bool handleOnItemChanged = true;
        /// <summary>
        /// Filled on first use by UpdateVisualCheckboxEditableState(IPlatformObject) and not looked
        /// up again once it is set.
        /// </summary>
        private static IProjectExperimentHelper currentProjectExperiment;
        /// <summary>
        /// Set by Create; used as the fallback manager and to enable or disable platforms in
        /// OnItemChanged.
        /// </summary>
        private static IFeatureManager featureManager = null;

        /// <summary>
        /// Only a non-null manager is stored. A null argument returns false and leaves any earlier
        /// manager in place.
        /// </summary>
        public bool Create(IFeatureManager featMngr)
        {
            bool success = false;
            if (featMngr != null)
            {
                featureManager = featMngr;
                success = true;
            }
            return success;
        }

        public static void InitCheckBox(IDSNavigatorItem7 item, IPlatformObject platform)
        {
            if (!supportCheckboxes)
            {
                return;
            }

            // Items of platforms for which IsPlatformMpMember is true get no check box. For every
            // other platform the box is shown and its checked state is set to match the platform's
            // enabled state.
            if (item != null && platform != null && !PlatformHelper.IsPlatformMpMember(platform.PoName))
            {
                bool wasActive = handleOnItemChanged;
                handleOnItemChanged = false;

                item.ExtendedFlags |= CheckBoxFlag;
                bool enable = PlatformHelper.IsPlatformEnabled(platform);
                UpdateNavigatorItemState(item, enable);

                handleOnItemChanged = wasActive;

                // This runs after the check box bit has been set, which
                // SetNavigatorItemEnableEditableState needs before it will change READ_ONLY.
                UpdateVisualCheckboxEditableState(platform, item); // update just ones (single selection)
            }
        }

        // UpdateNavigatorItemState
        private static void UpdateNavigatorItemState(IDSNavigatorItem7 navItem, bool enable)
        {
            // Only group and board group items get the checked bit and a text mode: bold gray when
            // enabled, plain when disabled. The text mode is written only when it differs from the
            // current one.
            if (((int)DSNavigatorItemTypes.DS_NAVIGATORITEM_GROUP == (int)navItem.Type)
                || ((int)DSNavigatorItemTypes.DS_NAVIGATORITEM_BOARD_GROUP == (int)navItem.Type))
            {
                SetCheckBoxCheckedState(ref navItem, enable);
                if (enable)
                {
                    if ((int)TextMode.TM_BOLDGRAY != (int)navItem.TextMode)
                    {
                        navItem.TextMode = (int)TextMode.TM_BOLDGRAY;
                    }
                }
                else
                {
                    if ((int)TextMode.TM_PLAIN != (int)navItem.TextMode)
                    {
                        navItem.TextMode = (int)TextMode.TM_PLAIN;
                    }
                }
            }


            // Recurses only into children of board group type, so nested board groups follow the
            // same enabled state while other children are left as they are.
            IDSNavigatorItems subItems = (IDSNavigatorItems)navItem.GetChildren();

            foreach (IDSNavigatorItem subItem in subItems)
            {
                if ((int)DSNavigatorItemTypes.DS_NAVIGATORITEM_BOARD_GROUP == (int)subItem.Type)
                {
                    UpdateNavigatorItemState(subItem as IDSNavigatorItem7, enable);
                }
            }
        }

        /// <summary>
        /// Refreshes the items of every root platform, using the passed manager or else the stored
        /// one. Nothing happens when there is no manager, when the project experiment or platform
        /// access feature is missing, or when there are no root platforms.
        /// </summary>
        public static void UpdateDisableEnabledDeviceDisplayState(IFeatureManager featMngr = null)
        {
            if (!supportCheckboxes)
            {
                return;
            }

            IFeatureManager manager = null;
            if (featMngr != null)
            {
                manager = featMngr;
            }
            else if (featureManager != null)
            {
                manager = featureManager;
            }

            if (manager != null)
            {
                IProjectExperimentHelper projectExperiment = manager.GetFeature(PlatformManagementConstants.s_FeatureProviderProjectExperimentSupport) as IProjectExperimentHelper;
                if (projectExperiment != null)
                {
                    IExperimentPlatformAccess platformAccess = manager.GetFeature("AddPlatform") as IExperimentPlatformAccess;
                    if (platformAccess != null)
                    {
                        IEnumerable<IPlatformObject> rootDevices = platformAccess.GetPlatforms(ExperimentPlatformAccessScope.Root);
                        if (rootDevices != null && rootDevices.Count() > 0)
                        {
                            // remember state
                            bool wasActive = handleOnItemChanged;
                            handleOnItemChanged = false;

                            foreach (IPlatformObject platform in rootDevices)
                            {
                                // A platform can have two corresponding items, fetched once with
                                // true and once with false; each one that exists is updated.
                                IDSNavigatorItem7 navItem = projectExperiment.GetCorrespondingPlatformItem(platform, true) as IDSNavigatorItem7;
                                if (navItem != null)
                                {
                                    CheckNaviGatorItem(navItem, platform);
                                }
                                navItem = projectExperiment.GetCorrespondingPlatformItem(platform, false) as IDSNavigatorItem7;
                                if (navItem != null)
                                {
                                    CheckNaviGatorItem(navItem, platform);
                                }
                            }

                            // restore state
                            handleOnItemChanged = wasActive;

                        }
                    }
                }
            }
        }

        // CheckNaviGatorItem
        private static void CheckNaviGatorItem(IDSNavigatorItem7 navItem, IPlatformObject platform)
        {
            if (!supportCheckboxes)
            {
                return;
            }

            if (navItem != null && platform != null)
            {
                // Board group items lose both check box bits and are skipped here, so they show no
                // box of their own.
                if ((int)DSNavigatorItemTypes.DS_NAVIGATORITEM_BOARD_GROUP == (int)navItem.Type)
                {
                    // remove both flags
                    navItem.ExtendedFlags &= ~CheckBoxFlag;
                    navItem.ExtendedFlags &= ~CheckedFlag;
                    return;
                }

                bool isPlatformEnabled = PlatformHelper.IsPlatformEnabled(platform);
                // Read before any flag is changed and passed on below, so the editable state is
                // applied only after the check box bit has been made certain.
                bool isPlatformEnabledEditable = PlatformHelper.IsPlatformEnableStateEditable(platform);

                SetCheckBoxCheckedState(ref navItem, isPlatformEnabled);

                // always show the check box (independent from value)
                if ((CheckBoxFlag != (navItem.ExtendedFlags & CheckBoxFlag)))
                {
                    navItem.ExtendedFlags |= CheckBoxFlag;
                }
                // The editable state is set once the item carries the check box flag.
                SetNavigatorItemEnableEditableState(isPlatformEnabledEditable, navItem);

                // For group items this sets the checked bit again, then adjusts the text mode and
                // carries the state down to board group children.
                UpdateNavigatorItemState(navItem, isPlatformEnabled);
            }
        }

        private static void SetCheckBoxCheckedState(ref IDSNavigatorItem7 navItem, bool enable)
        {
            // Example: ExtendedFlags 1024 means the box is shown but unchecked. With enable true,
            // 1024 & 2048 is 0, so the bit is not yet set and the flags become 3072. A second call
            // with true changes nothing.
            bool isAlreadyChecked = CheckedFlag == (navItem.ExtendedFlags & CheckedFlag);
            if (enable != isAlreadyChecked)
            {
                if (enable)
                {
                    navItem.ExtendedFlags |= CheckedFlag;
                }
                else
                {
                    navItem.ExtendedFlags &= ~CheckedFlag;
                }
            }
        }

        /// <summary>
        /// A changed ExtendedFlags on a group item is read as a user toggle, and a changed
        /// ViewFlags refreshes the item's editability. The handling flag is cleared while this runs
        /// and set back to true afterwards, so changes made during the handling are ignored.
        /// property must not be null, because Equals is called on it.
        /// </summary>
        public void OnItemChanged(Object item, string property)
        {
            if (!supportCheckboxes)
            {
                return;
            }

            if (handleOnItemChanged)
            {
                handleOnItemChanged = false;

                if (property.Equals("ExtendedFlags"))          // User toggeld the CheckBox?
                {
                    IDSNavigatorItem7 navItem = item as IDSNavigatorItem7;
                    if (navItem != null && ((int)DSNavigatorItemTypes.DS_NAVIGATORITEM_GROUP == (int)navItem.Type))
                    {
                        IPlatformObject platform = PlatformHelper.GetPlatformObjectFromExperiment(navItem.Name);
                        if (platform != null)
                        {
                            bool isCurrentEnabled = PlatformHelper.IsPlatformEnabled(platform);
                            bool newEnabled = CheckedFlag == (navItem.ExtendedFlags & CheckedFlag);
                            // The platform is switched only when the checked bit disagrees with
                            // its current state. Example: for an enabled platform, flags of 1024
                            // after an uncheck give 1024 & 2048 = 0, so newEnabled is false and
                            // the platform is disabled.
                            if (isCurrentEnabled != newEnabled)
                            {
                                PlatformHelper.EnableOrDisablePlatform(platform, newEnabled, featureManager);
                            }
                        }
                    }
                }
                else if (property.Equals("ViewFlags"))        // update visual editable state
                {
                    IDSNavigatorItem7 navItem = item as IDSNavigatorItem7;
                    if (navItem != null && ((int)DSNavigatorItemTypes.DS_NAVIGATORITEM_GROUP == (int)navItem.Type))
                    {
                        UpdateVisualCheckboxEditableState(navItem);
                    }
                }

                handleOnItemChanged = true;
            }
        }

        internal static void UpdateVisualCheckboxEditableState(IDSNavigatorItem7 navigatorItem)
        {
            if (navigatorItem != null)
            {
                IPlatformObject platform = PlatformHelper.GetPlatformObjectFromExperiment(navigatorItem.Name);
                if (platform != null)
                {
                    UpdateVisualCheckboxEditableState(platform, navigatorItem);
                }
            }
        }

        internal static void UpdateVisualCheckboxEditableState(IPlatformObject currentPlatformObject)
        {
            // Create must have stored a feature manager before the first call, because GetFeature
            // is called on it without a check.
            if (currentProjectExperiment == null)
            {
                currentProjectExperiment = featureManager.GetFeature(PlatformManagementConstants.s_FeatureProviderProjectExperimentSupport) as IProjectExperimentHelper;
            }

            if (currentProjectExperiment != null && currentPlatformObject != null)
            {
                // Only the item fetched with false is updated here; the other corresponding item
                // is left as it is.
                IDSNavigatorItem7 navItem = currentProjectExperiment.GetCorrespondingPlatformItem(currentPlatformObject, false) as IDSNavigatorItem7;
                UpdateVisualCheckboxEditableState(currentPlatformObject, navItem);
            }
        }

        private static void UpdateVisualCheckboxEditableState(IPlatformObject currentPlatformObject, IDSNavigatorItem7 navItem)
        {
            bool enableEditable = PlatformHelper.IsPlatformEnableStateEditable(currentPlatformObject);
            SetNavigatorItemEnableEditableState(enableEditable, navItem);
        }

        /// <summary>
        /// Unlike most entry points this does not test supportCheckboxes, and it changes only the
        /// checked state and text mode, not editability.
        /// </summary>
        public static void SetNavigatorItemEnableState(bool platformEnabled, IDSNavigatorItem7 navigatorItem)
        {
            if (navigatorItem != null)
            {
                bool wasActive = handleOnItemChanged;
                handleOnItemChanged = false;

                UpdateNavigatorItemState(navigatorItem, platformEnabled);

                handleOnItemChanged = wasActive;
            }
        }

        public static void SetNavigatorItemEnableEditableState(bool platformEnabledEditable, IDSNavigatorItem7 navigatorItem)
        {
            // The check box is editable only when the platform's state is editable and
            // IsConfigurePlatformAllowed also returns true; the second check runs only when the
            // first passes.
            if (platformEnabledEditable)
            {
                platformEnabledEditable = PlatformHelper.IsConfigurePlatformAllowed();
            }

            // Items without a visible check box are left untouched.
            if (navigatorItem != null && CheckBoxFlag == (navigatorItem.ExtendedFlags & CheckBoxFlag))
            {
                bool isReadOnlyMode = ((int)ViewFlags.READ_ONLY == ((int)navigatorItem.ViewFlags & (int)ViewFlags.READ_ONLY));

                bool wasActive = handleOnItemChanged;
                handleOnItemChanged = false;

                // READ_ONLY is changed only when it disagrees with the editable state: it is
                // cleared for an editable item that is read-only and set for a non-editable item
                // that is not. When the two already match, ViewFlags is not written.
                if (platformEnabledEditable & isReadOnlyMode)
                {// remove ViewFlags.READ_ONLY
                    navigatorItem.ViewFlags &= ~(ViewFlags.READ_ONLY);
                }
                else if ((!platformEnabledEditable) && (!isReadOnlyMode))
                {// add ViewFlags.READ_ONLY
                    navigatorItem.ViewFlags |= (ViewFlags.READ_ONLY);
                }

                handleOnItemChanged = wasActive;
            }
        }
    }
}
