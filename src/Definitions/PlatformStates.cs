namespace torneTec.InterfaceDefinitions.PlatformManagement
{
    /// <summary>
    /// The states a platform reports through GetPlatformState.
    /// </summary>
    public enum PlatformStates
    {
        /// <summary>No particular state.</summary>
        None = 0,
        /// <summary>The connection state.</summary>
        Connection = 1,
        /// <summary>The connection state (old name).</summary>
        PFM_STATE_CONNECTION = Connection,
        /// <summary>The connection state (other name).</summary>
        PlatformConnection = Connection,
        /// <summary>The calibration state.</summary>
        Calibration = 2,
        /// <summary>The calibration state (other name).</summary>
        PlatformCalibration = Calibration,
        /// <summary>The measurement state.</summary>
        Measurement = 3,
        /// <summary>The measurement state (other name).</summary>
        PlatformMeasurement = Measurement,
        /// <summary>The online/offline mode of the calibration.</summary>
        Mode = 4,
        /// <summary>The plug health state.</summary>
        PlugHealth = 5,
        /// <summary>The active state of the calibration.</summary>
        CalibrationActiveState = 6,
        /// <summary>Whether the platform needs routing.</summary>
        ExperimentPlatformState_routing_needed = 7,
    }
}
