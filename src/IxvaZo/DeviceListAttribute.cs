namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo
{
    /// <summary>
    /// Attributes by which the device coordinator lists devices (the codes of GetDeviceListByAttribute).
    /// </summary>
    public enum Attribute
    {
        /// <summary>The online devices.</summary>
        ATTRIBUTE_DEVICE_BY_RUNNING = 1,
        /// <summary>The online and enabled devices that take part in online calibration.</summary>
        ATTRIBUTE_DEVICE_BY_ONLINECALIBRATION = 12,
        /// <summary>The online and enabled devices that are synchronized.</summary>
        ATTRIBUTE_DEVICE_BY_SYNCHRONIZATION = 12,
        /// <summary>The online and enabled devices that take part in a measurement.</summary>
        ATTRIBUTE_DEVICE_FOR_MEASUREMENT = 12,
    }
}
