namespace torneTec.InterfaceDefinitions.PlatformManagement
{
    /// <summary>
    /// The help topic ids of the platform management dialogs.
    /// </summary>
    public static class PlatformManagementHelpIDs
    {
        /// <summary>The help topic of the calibration memory dialog.</summary>
        public const int IDS_HELP_CALIBRATION_MEMORYDIALOG = 0x00002BC1;
    }
}
