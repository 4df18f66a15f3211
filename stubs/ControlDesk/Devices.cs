// Stand-in for the host's ControlDesk device connect definitions.
namespace torneTec.ControlDesk.Devices.Connect
{
    /// <summary>Why a platform is connected.</summary>
    public enum ConnectContext
    {
        /// <summary>The default context.</summary>
        ConnectContextDefault = 0,
        /// <summary>Connected by the user.</summary>
        ConnectContextManual = 1,
        /// <summary>Connected when a platform is added.</summary>
        Connect = 2,
        /// <summary>Connected while the experiment is activated.</summary>
        ActivateExperiment = 3,
        /// <summary>Connected while the experiment platforms are checked.</summary>
        CheckExperimentPlatform = 4,
        /// <summary>Connected at start-up.</summary>
        FromStartup = 5,
        /// <summary>Connected for online calibration.</summary>
        OnlineCalibration = 6,
        /// <summary>Connected for a quick verification.</summary>
        VerificationQuick = 7,
        /// <summary>Connected by force.</summary>
        CC_FORCE_FORCE = 8,
    }

    /// <summary>Tells whether a platform can be connected now.</summary>
    public interface IConnectCapabilities
    {
        /// <summary>Gets whether connecting is possible.</summary>
        bool IsConnectPossible { get; }
    }
}
