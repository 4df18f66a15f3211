using System.Globalization;
using System.Resources;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo.Properties
{
    /// <summary>
    /// The strings of Resources.resx.
    /// </summary>
    public static class Resources
    {
        /// <summary>Gets the resource manager.</summary>
        public static ResourceManager ResourceManager { get; } = new ResourceManager("torneTec.PlatformManagement.FeatureProvider.IxvaZo.Properties.Resources", typeof(Resources).Assembly);

        /// <summary>Gets or sets the culture of the strings.</summary>
        public static CultureInfo Culture { get; set; }

        /// <summary>Gets the resource IDS_SUBMODULENUMBER.</summary>
        public static string IDS_SUBMODULENUMBER => ResourceManager.GetString("IDS_SUBMODULENUMBER", Culture);

        /// <summary>Gets the resource IDS_COMPONENT_NAME.</summary>
        public static string IDS_COMPONENT_NAME => ResourceManager.GetString("IDS_COMPONENT_NAME", Culture);

        /// <summary>Gets the resource IDS_NOT_ALLOWED.</summary>
        public static string IDS_NOT_ALLOWED => ResourceManager.GetString("IDS_NOT_ALLOWED", Culture);

        /// <summary>Gets the resource ID_CMD_ADDPLATFORM.</summary>
        public static string ID_CMD_ADDPLATFORM => ResourceManager.GetString("ID_CMD_ADDPLATFORM", Culture);

        /// <summary>Gets the resource ID_CMD_STOP_MEASUREMENT.</summary>
        public static string ID_CMD_STOP_MEASUREMENT => ResourceManager.GetString("ID_CMD_STOP_MEASUREMENT", Culture);

        /// <summary>Gets the resource ID_CMD_START_MEASUREMENT.</summary>
        public static string ID_CMD_START_MEASUREMENT => ResourceManager.GetString("ID_CMD_START_MEASUREMENT", Culture);

        /// <summary>Gets the resource ID_CMD_ADD_PLATFORMS_FROM_FILE.</summary>
        public static string ID_CMD_ADD_PLATFORMS_FROM_FILE => ResourceManager.GetString("ID_CMD_ADD_PLATFORMS_FROM_FILE", Culture);

        /// <summary>Gets the resource ID_CMD_STOP_CAL_N_MEASUREMENT.</summary>
        public static string ID_CMD_STOP_CAL_N_MEASUREMENT => ResourceManager.GetString("ID_CMD_STOP_CAL_N_MEASUREMENT", Culture);

        /// <summary>Gets the resource ID_CMD_STOP_CALIBRATION.</summary>
        public static string ID_CMD_STOP_CALIBRATION => ResourceManager.GetString("ID_CMD_STOP_CALIBRATION", Culture);

        /// <summary>Gets the resource ID_CMD_START_CAL_N_MEASUREMENT.</summary>
        public static string ID_CMD_START_CAL_N_MEASUREMENT => ResourceManager.GetString("ID_CMD_START_CAL_N_MEASUREMENT", Culture);

        /// <summary>Gets the resource ID_CMD_START_CALIBRATION.</summary>
        public static string ID_CMD_START_CALIBRATION => ResourceManager.GetString("ID_CMD_START_CALIBRATION", Culture);

        /// <summary>Gets the resource ID_CMD_RENAME_SYNC_GROUP.</summary>
        public static string ID_CMD_RENAME_SYNC_GROUP => ResourceManager.GetString("ID_CMD_RENAME_SYNC_GROUP", Culture);

        /// <summary>Gets the resource ID_CMD_RENAMEDPLATFORM.</summary>
        public static string ID_CMD_RENAMEDPLATFORM => ResourceManager.GetString("ID_CMD_RENAMEDPLATFORM", Culture);

        /// <summary>Gets the resource ID_CMD_ENABLEPLATFORM.</summary>
        public static string ID_CMD_ENABLEPLATFORM => ResourceManager.GetString("ID_CMD_ENABLEPLATFORM", Culture);

        /// <summary>Gets the resource ID_CMD_DISCONNECTPLATFORM.</summary>
        public static string ID_CMD_DISCONNECTPLATFORM => ResourceManager.GetString("ID_CMD_DISCONNECTPLATFORM", Culture);

        /// <summary>Gets the resource ID_CMD_DISABLEPLATFORM.</summary>
        public static string ID_CMD_DISABLEPLATFORM => ResourceManager.GetString("ID_CMD_DISABLEPLATFORM", Culture);

        /// <summary>Gets the resource ID_CMD_CONNECTPLATFORM.</summary>
        public static string ID_CMD_CONNECTPLATFORM => ResourceManager.GetString("ID_CMD_CONNECTPLATFORM", Culture);

        /// <summary>Gets the resource ID_CMD_CONFIGURE_SYNC_GROUP.</summary>
        public static string ID_CMD_CONFIGURE_SYNC_GROUP => ResourceManager.GetString("ID_CMD_CONFIGURE_SYNC_GROUP", Culture);

        /// <summary>Gets the resource ID_CMD_CONFIGUREPLATFORM.</summary>
        public static string ID_CMD_CONFIGUREPLATFORM => ResourceManager.GetString("ID_CMD_CONFIGUREPLATFORM", Culture);

        /// <summary>Gets the resource ID_CMD_ADD_SYNC_GROUP.</summary>
        public static string ID_CMD_ADD_SYNC_GROUP => ResourceManager.GetString("ID_CMD_ADD_SYNC_GROUP", Culture);

        /// <summary>Gets the resource ID_CMD_ADD_GENERIC_ITEM.</summary>
        public static string ID_CMD_ADD_GENERIC_ITEM => ResourceManager.GetString("ID_CMD_ADD_GENERIC_ITEM", Culture);

        /// <summary>Gets the resource IDS_STOP_ONLINE_CALIBRATION.</summary>
        public static string IDS_STOP_ONLINE_CALIBRATION => ResourceManager.GetString("IDS_STOP_ONLINE_CALIBRATION", Culture);

        /// <summary>Gets the resource IDS_START_ONLINE_CALIBRATION.</summary>
        public static string IDS_START_ONLINE_CALIBRATION => ResourceManager.GetString("IDS_START_ONLINE_CALIBRATION", Culture);

        /// <summary>Gets the resource IDS_PLATFORM_NAME_INVALID.</summary>
        public static string IDS_PLATFORM_NAME_INVALID => ResourceManager.GetString("IDS_PLATFORM_NAME_INVALID", Culture);

        /// <summary>Gets the resource IDS_NONE.</summary>
        public static string IDS_NONE => ResourceManager.GetString("IDS_NONE", Culture);

        /// <summary>Gets the resource IDS_END.</summary>
        public static string IDS_END => ResourceManager.GetString("IDS_END", Culture);

        /// <summary>Gets the resource IDS_BEGIN.</summary>
        public static string IDS_BEGIN => ResourceManager.GetString("IDS_BEGIN", Culture);

        /// <summary>Gets the resource IDS_APPLY_ASSIGNMENT.</summary>
        public static string IDS_APPLY_ASSIGNMENT => ResourceManager.GetString("IDS_APPLY_ASSIGNMENT", Culture);

        /// <summary>Gets the resource IDS_ACTIVITIES.</summary>
        public static string IDS_ACTIVITIES => ResourceManager.GetString("IDS_ACTIVITIES", Culture);

        /// <summary>Gets the resource AddPlatformMenuItem.</summary>
        public static string AddPlatformMenuItem => ResourceManager.GetString("AddPlatformMenuItem", Culture);

        /// <summary>Gets the resource ProductContextCalDesk.</summary>
        public static string ProductContextCalDesk => ResourceManager.GetString("ProductContextCalDesk", Culture);

        /// <summary>Gets the resource IDS_SYNC_GROUP_INHERITANCE_RESTRICTION_EXEPTION.</summary>
        public static string IDS_SYNC_GROUP_INHERITANCE_RESTRICTION_EXEPTION => ResourceManager.GetString("IDS_SYNC_GROUP_INHERITANCE_RESTRICTION_EXEPTION", Culture);

        /// <summary>Gets the resource IDS_SYNC_GROUP_DEFAULT_VEOS_NAME.</summary>
        public static string IDS_SYNC_GROUP_DEFAULT_VEOS_NAME => ResourceManager.GetString("IDS_SYNC_GROUP_DEFAULT_VEOS_NAME", Culture);

        /// <summary>Gets the resource IDS_SYNC_GROUP_DEFAULT_NAME.</summary>
        public static string IDS_SYNC_GROUP_DEFAULT_NAME => ResourceManager.GetString("IDS_SYNC_GROUP_DEFAULT_NAME", Culture);

        /// <summary>Gets the resource IDS_STG_INCOMPATIBLE_UPPER.</summary>
        public static string IDS_STG_INCOMPATIBLE_UPPER => ResourceManager.GetString("IDS_STG_INCOMPATIBLE_UPPER", Culture);

        /// <summary>Gets the resource IDS_STG_INCOMPATIBLE_LOWER.</summary>
        public static string IDS_STG_INCOMPATIBLE_LOWER => ResourceManager.GetString("IDS_STG_INCOMPATIBLE_LOWER", Culture);

        /// <summary>Gets the resource IDS_START_CALIBRATION_FAILED.</summary>
        public static string IDS_START_CALIBRATION_FAILED => ResourceManager.GetString("IDS_START_CALIBRATION_FAILED", Culture);

        /// <summary>Gets the resource IDS_RENAME_IMPOSSIBLE_STATE.</summary>
        public static string IDS_RENAME_IMPOSSIBLE_STATE => ResourceManager.GetString("IDS_RENAME_IMPOSSIBLE_STATE", Culture);

        /// <summary>Gets the resource IDS_RENAME_ERRORNOTALLOWED.</summary>
        public static string IDS_RENAME_ERRORNOTALLOWED => ResourceManager.GetString("IDS_RENAME_ERRORNOTALLOWED", Culture);

        /// <summary>Gets the resource IDS_RENAMED_DEVICENAME_FAILED.</summary>
        public static string IDS_RENAMED_DEVICENAME_FAILED => ResourceManager.GetString("IDS_RENAMED_DEVICENAME_FAILED", Culture);

        /// <summary>Gets the resource IDS_PROMPT_USER.</summary>
        public static string IDS_PROMPT_USER => ResourceManager.GetString("IDS_PROMPT_USER", Culture);

        /// <summary>Gets the resource IDS_PLATFORM_UNPLUGGED_CAPTION.</summary>
        public static string IDS_PLATFORM_UNPLUGGED_CAPTION => ResourceManager.GetString("IDS_PLATFORM_UNPLUGGED_CAPTION", Culture);

        /// <summary>Gets the resource IDS_PLATFORM_PLUGGED_CAPTION.</summary>
        public static string IDS_PLATFORM_PLUGGED_CAPTION => ResourceManager.GetString("IDS_PLATFORM_PLUGGED_CAPTION", Culture);

        /// <summary>Gets the resource IDS_MEASUREMENT_DATA_LOSS_DESCRIPTION.</summary>
        public static string IDS_MEASUREMENT_DATA_LOSS_DESCRIPTION => ResourceManager.GetString("IDS_MEASUREMENT_DATA_LOSS_DESCRIPTION", Culture);

        /// <summary>Gets the resource IDS_MEASUREMENT_DATA_LOSS_CAPTION.</summary>
        public static string IDS_MEASUREMENT_DATA_LOSS_CAPTION => ResourceManager.GetString("IDS_MEASUREMENT_DATA_LOSS_CAPTION", Culture);

        /// <summary>Gets the resource IDS_DLG_TITLE_PLATFORM_NAME.</summary>
        public static string IDS_DLG_TITLE_PLATFORM_NAME => ResourceManager.GetString("IDS_DLG_TITLE_PLATFORM_NAME", Culture);

        /// <summary>Gets the resource IDS_CHECK_PLATFORM.</summary>
        public static string IDS_CHECK_PLATFORM => ResourceManager.GetString("IDS_CHECK_PLATFORM", Culture);

        /// <summary>Gets the resource IDS_CHECK_DEVICES.</summary>
        public static string IDS_CHECK_DEVICES => ResourceManager.GetString("IDS_CHECK_DEVICES", Culture);

        /// <summary>Gets the resource IDS_ADD_DEVICE_EXP.</summary>
        public static string IDS_ADD_DEVICE_EXP => ResourceManager.GetString("IDS_ADD_DEVICE_EXP", Culture);

        /// <summary>Gets the resource DLG_TITLE_CHOOSE_LOAD.</summary>
        public static string DLG_TITLE_CHOOSE_LOAD => ResourceManager.GetString("DLG_TITLE_CHOOSE_LOAD", Culture);

        /// <summary>Gets the resource COMExceptionPlatformWithinOtherSTG.</summary>
        public static string COMExceptionPlatformWithinOtherSTG => ResourceManager.GetString("COMExceptionPlatformWithinOtherSTG", Culture);

        /// <summary>Gets the resource COMExceptionPlatformNotSupportsSTG.</summary>
        public static string COMExceptionPlatformNotSupportsSTG => ResourceManager.GetString("COMExceptionPlatformNotSupportsSTG", Culture);

        /// <summary>Gets the resource COMExceptionPlatformNotAddableToSTG.</summary>
        public static string COMExceptionPlatformNotAddableToSTG => ResourceManager.GetString("COMExceptionPlatformNotAddableToSTG", Culture);

        /// <summary>Gets the resource COMExceptionMaximumInstancesReached.</summary>
        public static string COMExceptionMaximumInstancesReached => ResourceManager.GetString("COMExceptionMaximumInstancesReached", Culture);
    }
}
