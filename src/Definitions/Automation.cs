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
    }
}
