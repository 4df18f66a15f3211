using System;
using System.Collections.Generic;

namespace torneTec.InterfaceDefinitions.PlatformManagement
{
    /// <summary>
    /// The platform types of the automation interface; same values as PfmPlatformType.
    /// </summary>
    public enum PlatformType
    {
        /// <summary>A generic module platform.</summary>
        GenericModulePlatform = PfmPlatformType.GenericModulePlatform,
        /// <summary>A virtual ECU.</summary>
        VirtualEcu = PfmPlatformType.PfmPlatformVirtualEcu,
        /// <summary>A PC.</summary>
        Pc = PfmPlatformType.Pc,
        /// <summary>A fake device.</summary>
        Fake = PfmPlatformType.Fake,
        /// <summary>An ECU.</summary>
        Ecu = PfmPlatformType.Ecu,
    }

    /// <summary>
    /// The project and experiment support of the host.
    /// </summary>
    public interface IProjectExperimentHelper
    {
        /// <summary>Tells whether the platform is in the experiment.</summary>
        bool IsPlatformInExperiment(IPlatformObject platform);

        /// <summary>Adds the platform to the experiment.</summary>
        void AddPlatformToExperiment(torneTec.ProjectExperimentInternalLib5.IDSExperiment experiment, IPlatformObject platform);

        /// <summary>Gets the active experiment, or null when no experiment is open.</summary>
        torneTec.ProjectExperimentInternalLib5.IDSExperiment GetActiveExperiment();

        /// <summary>Gets the platforms of the active experiment.</summary>
        List<IPlatformObject> GetAllPlatformObjectsFromActiveExperiment();

        /// <summary>Gets the platforms of the active project.</summary>
        List<IPlatformObject> GetAllPlatformObjectsFromActiveProject();

        /// <summary>Gets the navigator item of the multiprocessor member, or null.</summary>
        object GetCorrespondingMpMemberItem(IPlatformObject member, bool fromProject);

        /// <summary>Gets the navigator item of the platform, or null.</summary>
        object GetCorrespondingPlatformItem(IPlatformObject platform, bool fromProject);

        /// <summary>Gets the platform of the navigator item, or null.</summary>
        IPlatformObject GetCorrespondingPlatformObject(object navigatorItem);

        /// <summary>Gets the multiprocessor platform that owns the member item, or null.</summary>
        IPlatformObject GetMpGroupParent(object navigatorItem);

        /// <summary>Gets a new events object of the platform's navigator item, or null when it has none.</summary>
        INavigatorItemSupportEvents GetNewNavigatorEventsObject(IPlatformObject platform, bool isMpMember, bool fromProject);

        /// <summary>Tells whether the multiprocessor member is in the project.</summary>
        bool IsMPMemberInProject(IPlatformObject member);

        /// <summary>Tells whether the navigator item is a multiprocessor member item.</summary>
        bool IsMpMemberItem(object navigatorItem);

        /// <summary>Tells whether the navigator item is a platform item.</summary>
        bool IsPlatformItem(object navigatorItem);

        /// <summary>Selects the navigator item.</summary>
        void SelectNavigatorItem(object navigatorItem);
    }

    /// <summary>
    /// Creates automation facades of a platform.
    /// </summary>
    public interface IFacadeFactory
    {
        /// <summary>Creates a facade, or null when the platform has none.</summary>
        object NewFacade(object context);
    }

    /// <summary>
    /// An automation facade of a platform.
    /// </summary>
    public interface IPlatformFacadeBase
    {
        /// <summary>Gets the platform behind the facade.</summary>
        IPlatformObject OwnerPlatform { get; }
    }

    /// <summary>
    /// Limits the number of instances of a platform class in one experiment.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class MaximumOfExperimentInstancesAttribute : Attribute
    {
        /// <summary>Initializes the attribute with the limit.</summary>
        public MaximumOfExperimentInstancesAttribute(int count)
        {
            Count = count;
        }

        /// <summary>Gets the limit.</summary>
        public int Count { get; }
    }

    /// <summary>
    /// Tells whether a platform class supports global platforms.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class SupportsGlobalPlatformAttribute : Attribute
    {
        /// <summary>Initializes the attribute.</summary>
        public SupportsGlobalPlatformAttribute(bool isGlobalPlatformSupported)
        {
            IsGlobalPlatformSupported = isGlobalPlatformSupported;
        }

        /// <summary>Gets whether global platforms are supported.</summary>
        public bool IsGlobalPlatformSupported { get; }
    }

    /// <summary>
    /// The product settings of the host.
    /// </summary>
    public interface IProductSettingsProviderInternal
    {
        /// <summary>Reads a setting, or the default when it is not set.</summary>
        object ReadSetting(string section, string key, object defaultValue, Type type);

        /// <summary>Writes a setting.</summary>
        void WriteSetting(string section, string key, object value);
    }

    /// <summary>
    /// Sections and keys of the platform management settings.
    /// </summary>
    public static class PlatformManagementSettings
    {
        /// <summary>The general settings.</summary>
        public const string SectionGeneralSettings = "GeneralSettings";

        /// <summary>The version of the platform automation interface.</summary>
        public const string SettingPlatformAutomationAPIVersion = "PlatformAutomationAPIVersion";

        /// <summary>Whether message dialogs are shown (1) or not (0).</summary>
        public const string SettingDisplayMessageDialogs = "DisplayMessageDialogs";

        /// <summary>Whether the platform state overview is shown (1) or not (0).</summary>
        public const string SettingDisplayPlatformStateOverview = "DisplayPlatformStateOverview";

        /// <summary>The default of SettingDisplayPlatformStateOverview: shown.</summary>
        public const int DefaultValueSettingDisplayPlatformStateOverview = 1;

        /// <summary>The download order of the platforms, a PmDownloadOrder value.</summary>
        public const string SettingEnableAlphabeticalSortingDownloadOrder = "EnableAlphabeticalSortingDownloadOrder";

        /// <summary>Whether simulation time groups are enabled (1) or not.</summary>
        public const string SettingEnableSimulationTimeGroups = "EnableSimulationTimeGroups";

        /// <summary>
        /// The orders in which the platforms are downloaded.
        /// </summary>
        public enum PmDownloadOrder
        {
            /// <summary>The reverse order of adding (the default).</summary>
            enumReverse = 0,
            /// <summary>Ascending by display name.</summary>
            enumAsc = 1,
            /// <summary>Descending by display name.</summary>
            enumDesc = 2,
        }
    }
}
