// Stand-in for the host's tool automation type library (ControlDeskNG calibration management).
namespace ToolAutomation.ControlDeskNG
{
    /// <summary>The result of starting the online calibration by automation.</summary>
    public enum StartOnlineCalibrationResult
    {
        /// <summary>The online calibration was started.</summary>
        Successful,
        /// <summary>The online calibration was already active.</summary>
        OnlineStateAlreadyActive,
        /// <summary>The calibration check failed.</summary>
        CalibrationCheckFailed,
    }

    /// <summary>The state of the online calibration.</summary>
    public enum OnlineCalibrationState
    {
        /// <summary>The online calibration is stopped.</summary>
        Stopped,
        /// <summary>The online calibration is active.</summary>
        Active,
    }

    /// <summary>The proposed calibration of the platforms.</summary>
    public interface IXaProposedCalibration
    {
    }

    /// <summary>Called when the online calibration has started.</summary>
    public delegate void IXaCalibrationManagementEvents_OnlineCalibrationStarted_EventHandler();

    /// <summary>Called when the online calibration has stopped.</summary>
    public delegate void IXaCalibrationManagementEvents_OnlineCalibrationStopped_EventHandler();

    /// <summary>Called when the online calibration of a platform has started.</summary>
    public delegate void IXaCalibrationManagementEvents_PlatformOnlineCalibrationStarted_EventHandler(object platform);

    /// <summary>Called when the online calibration of a platform is starting.</summary>
    public delegate void IXaCalibrationManagementEvents_PlatformOnlineCalibrationStarting_EventHandler(object platform);

    /// <summary>Called when the online calibration of a platform failed to start.</summary>
    public delegate void IXaCalibrationManagementEvents_PlatformOnlineCalibrationStartingFailed_EventHandler(object platform);

    /// <summary>Called when the online calibration of a platform has stopped.</summary>
    public delegate void IXaCalibrationManagementEvents_PlatformOnlineCalibrationStopped_EventHandler(object platform);

    /// <summary>The calibration management of the automation interface.</summary>
    public interface IXaCalibrationManagement
    {
        /// <summary>Activates the reference page of the platforms that support it.</summary>
        void ActivateReferencePageForSupportingPlatforms();

        /// <summary>Activates the working page of the platforms that support it.</summary>
        void ActivateWorkingPageForSupportingPlatforms();

        /// <summary>Gets the proposed calibration.</summary>
        IXaProposedCalibration ProposedCalibration { get; }

        /// <summary>Refreshes the connected parameters.</summary>
        void RefreshConnectedParameters();

        /// <summary>Starts the online calibration.</summary>
        StartOnlineCalibrationResult StartOnlineCalibration();

        /// <summary>Gets the state of the online calibration.</summary>
        OnlineCalibrationState State { get; }

        /// <summary>Stops the online calibration.</summary>
        void StopOnlineCalibration();
    }

    /// <summary>The events of the calibration management.</summary>
    public interface IXaCalibrationManagementEvents
    {
        /// <summary>The online calibration has started.</summary>
        event IXaCalibrationManagementEvents_OnlineCalibrationStarted_EventHandler OnlineCalibrationStarted;

        /// <summary>The online calibration has stopped.</summary>
        event IXaCalibrationManagementEvents_OnlineCalibrationStopped_EventHandler OnlineCalibrationStopped;

        /// <summary>The online calibration of a platform has started.</summary>
        event IXaCalibrationManagementEvents_PlatformOnlineCalibrationStarted_EventHandler PlatformOnlineCalibrationStarted;

        /// <summary>The online calibration of a platform is starting.</summary>
        event IXaCalibrationManagementEvents_PlatformOnlineCalibrationStarting_EventHandler PlatformOnlineCalibrationStarting;

        /// <summary>The online calibration of a platform failed to start.</summary>
        event IXaCalibrationManagementEvents_PlatformOnlineCalibrationStartingFailed_EventHandler PlatformOnlineCalibrationStartingFailed;

        /// <summary>The online calibration of a platform has stopped.</summary>
        event IXaCalibrationManagementEvents_PlatformOnlineCalibrationStopped_EventHandler PlatformOnlineCalibrationStopped;
    }
}

namespace ToolAutomation.ControlDeskNG.COMEvents
{
    /// <summary>The COM source interface of the calibration management events.</summary>
    [System.Runtime.InteropServices.Guid("5B0C2E61-7F43-4D8A-9E1B-3C6A2F8D4E17")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    public interface IXaCalibrationManagementEvents
    {
        /// <summary>The online calibration has started.</summary>
        void OnlineCalibrationStarted();

        /// <summary>The online calibration has stopped.</summary>
        void OnlineCalibrationStopped();

        /// <summary>The online calibration of a platform has started.</summary>
        void PlatformOnlineCalibrationStarted(object platform);

        /// <summary>The online calibration of a platform is starting.</summary>
        void PlatformOnlineCalibrationStarting(object platform);

        /// <summary>The online calibration of a platform failed to start.</summary>
        void PlatformOnlineCalibrationStartingFailed(object platform);

        /// <summary>The online calibration of a platform has stopped.</summary>
        void PlatformOnlineCalibrationStopped(object platform);
    }
}
