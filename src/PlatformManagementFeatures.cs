namespace torneTec.PlatformManagement.FeatureProvider
{
    /// <summary>
    ///     Provides XIL API Platform Management related feature names
    /// </summary>
    /// <remarks>
    ///     <para>Feature names are used to check if a certain functionality is available on the current system.</para>
    ///     <para>
    ///         <see cref="PlatformManagementFeatureProvider"/> provides information related to the feature names
    ///         when XIL API Platform Management is licensed.
    ///     </para>
    /// </remarks>
    public class PlatformManagementFeatures
    {
        #region Feature defintions
        /// <summary>
        /// Feature name for switching the PlatformManagement.TreeListViewStyle functionality on or off
        /// </summary>
        /// <remarks>
        /// Expected parameter value in <see cref="PlatformManagementFeatureProvider"/> is a 
        /// <see cref="PlatformManagementTreeListViewStyle"/>.
        /// </remarks>
        public const string Feature_TreeListViewStyle = "PlatformManagement.TreeListViewStyle";
        /// <summary>
        /// Feature name for switching the PlatformManagement.RenameSimulationTimeGroups functionality on or off
        /// </summary>
        /// <remarks>
        /// Expected parameter value in <see cref="PlatformManagementFeatureProvider"/> is true or false.
        /// </remarks>
        public const string Feature_RenameSimulationTimeGroups = "PlatformManagement.RenameSimulationTimeGroups";
        /// <summary>
        /// Feature name for switching the PlatformManagement.RenamePlatform functionality on or off
        /// </summary>
        /// <remarks>
        /// Expected parameter value in <see cref="PlatformManagementFeatureProvider"/> is true or false.
        /// </remarks>
        public const string Feature_RenamePlatform = "PlatformManagement.RenamePlatform";
        /// <summary>
        /// Feature name for switching the PlatformManagement.RemoveSimulationTimeGroups functionality on or off
        /// </summary>
        /// <remarks>
        /// Expected parameter value in <see cref="PlatformManagementFeatureProvider"/> is true or false.
        /// </remarks>
        public const string Feature_RemoveSimulationTimeGroups = "PlatformManagement.RemoveSimulationTimeGroups";
        /// <summary>
        /// Feature name for switching the PlatformManagement.ConfigureSimulationTimeGroups functionality on or off
        /// </summary>
        /// <remarks>
        /// Expected parameter value in <see cref="PlatformManagementFeatureProvider"/> is true or false.
        /// </remarks>
        public const string Feature_ConfigureSimulationTimeGroups = "PlatformManagement.ConfigureSimulationTimeGroups";
        /// <summary>
        /// Feature name for switching the PlatformManagement.ConfigurePlatforms functionality on or off
        /// </summary>
        /// <remarks>
        /// Expected parameter value in <see cref="PlatformManagementFeatureProvider"/> is true or false.
        /// </remarks>
        public const string Feature_ConfigurePlatforms = "PlatformManagement.ConfigurePlatforms";
        /// <summary>
        /// Feature name for switching the PlatformManagement.AddSimulationTimeGroups functionality on or off
        /// </summary>
        /// <remarks>
        /// Expected parameter value in <see cref="PlatformManagementFeatureProvider"/> is true or false.
        /// </remarks>
        public const string Feature_AddSimulationTimeGroups = "PlatformManagement.AddSimulationTimeGroups";
        /// <summary>
        /// Feature name for switching the PlatformManagement.AddPlatforms functionality on or off
        /// </summary>
        /// <remarks>
        /// Expected parameter value in <see cref="PlatformManagementFeatureProvider"/> is true or false.
        /// </remarks>
        public const string Feature_AddPlatforms = "PlatformManagement.AddPlatforms";
        #endregion
    }
}
