// Stand-in for the host's interfaces the plug-in calls: configuration check results, the progress
// bar provider, the legacy raster service, measurement signals, number lists, device properties,
// device prerequisites and licence checks.
using System;
using System.Collections.Generic;

namespace torneTec.Common.FeatureManager
{
    /// <summary>The results of VerifyConfiguration of a feature provider.</summary>
    public enum ComponentConfigurationCheckResult
    {
        /// <summary>The configuration is complete.</summary>
        OK = 0,
        /// <summary>The configuration is not usable.</summary>
        ERROR = 1,
    }
}

namespace torneTec.Common.Foundation.GUIDataStructures
{
    /// <summary>The host's progress bar provider with activities that share one global progress.</summary>
    public interface IAdvancedProgressProvider
    {
        /// <summary>Attaches an activity of the weight, description and range to the global progress; returns its id.</summary>
        int AttachToGlobalActivity(int weight, string description, int range);

        /// <summary>Changes the description of the activity.</summary>
        void ChangeDescription(int activity, string description);

        /// <summary>Sets the progress of the activity within its range.</summary>
        void Progress(int activity, int progress);
    }
}

namespace torneTec.LegacyRasterService.Interfaces
{
    /// <summary>The raster service of older platforms (a service of the host's service provider).</summary>
    [System.Runtime.InteropServices.Guid("5D2E8B1A-3C47-4F6E-9A0B-7E1C2D4F6A83")]
    public interface ILegacyRasterService
    {
    }
}

namespace torneTec.Common.MeasurementConfiguration
{
    /// <summary>Access to the signals of the measurement configuration (a service of the host's service provider).</summary>
    [System.Runtime.InteropServices.Guid("B7A3F0C2-1E5D-4A68-8C9F-2D6E4B1A7C35")]
    public interface IMeasurementSignalAccess
    {
        /// <summary>Gets all signals of the measurement configuration.</summary>
        IEnumerable<IMeasurementSignal> GetAllSignals();
    }

    /// <summary>A signal of the measurement configuration.</summary>
    public interface IMeasurementSignal
    {
        /// <summary>Gets where the signal comes from.</summary>
        IMeasurementSignalOrigin Origin { get; }
    }

    /// <summary>The origin of a signal.</summary>
    public interface IMeasurementSignalOrigin
    {
        /// <summary>Gets the platform the signal comes from.</summary>
        IMeasurementSignalPlatform Platform { get; }
    }

    /// <summary>The platform a signal comes from.</summary>
    public interface IMeasurementSignalPlatform
    {
        /// <summary>Gets the display name of the platform.</summary>
        string DisplayName { get; }
    }
}

namespace torneTec.Common.DataTypes
{
    /// <summary>A collection of numbers.</summary>
    public interface ILongs : IEnumerable<int>
    {
        /// <summary>Gets the number of numbers.</summary>
        int Count { get; }

        /// <summary>Gets the number at the index.</summary>
        int Item(int index);
    }
}

namespace torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib
{
    /// <summary>The properties of a device.</summary>
    public interface IDeviceProperties
    {
        /// <summary>Reads a property.</summary>
        void GetProperty(string name, out object value);

        /// <summary>Sets a property, adding it when missing.</summary>
        void SetProperty(string name, object value);
    }
}

namespace torneTec.ControlDesk.Devices.Prerequisites
{
    /// <summary>What a device needs before its configuration can be changed.</summary>
    public interface IDevicePrerequisites
    {
        /// <summary>Gets whether the device must be disconnected before its variable description is replaced.</summary>
        bool MustDisconnectBeforeVariableDescriptionReplacement { get; }
    }
}

namespace torneTec.ControlDesk.Devices.Application
{
    /// <summary>The licence check of the application of a platform.</summary>
    public interface ILicenseCheck
    {
        /// <summary>Gets whether the licence allows the platform to go online.</summary>
        bool IsLicenseValidForOnlineTransition { get; }
    }
}
