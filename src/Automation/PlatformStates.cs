namespace torneTec.PlatformManagement.Automation
{
    /// <summary>
    /// The measurement state of a platform (PlatformStates.Measurement).
    /// </summary>
    public enum MeasurementState
    {
        /// <summary>No measurement is running.</summary>
        NO_MEASUREMENT = 0,
        /// <summary>No measurement is running (same as NO_MEASUREMENT).</summary>
        Stopped = NO_MEASUREMENT,
        /// <summary>A continuous measurement is running.</summary>
        CONTINUOUS_MEASUREMENT = 1,
        /// <summary>A measurement is running (same as CONTINUOUS_MEASUREMENT).</summary>
        Running = CONTINUOUS_MEASUREMENT,
    }

    /// <summary>
    /// The calibration state of a platform (PlatformStates.Calibration, .CalibrationActiveState
    /// and .Mode).
    /// </summary>
    public enum PlatformCalibrationState
    {
        /// <summary>The platform does not calibrate.</summary>
        Disabled = 0,
        /// <summary>The calibration has not been started yet (same as Disabled).</summary>
        BEFORE_CALIBRATION = Disabled,
        /// <summary>The platform calibrates offline.</summary>
        OfflineCalibration = 1,
        /// <summary>The platform calibrates online.</summary>
        Calibrated = 2,
        /// <summary>The platform is in the online calibration mode (same as Calibrated).</summary>
        OnlineCalibration = Calibrated,
        /// <summary>The calibration is active (same as Calibrated).</summary>
        Active = Calibrated,
    }
}
