using System;
using System.Globalization;
using torneTec.InterfaceDefinitions.PlatformManagement;

namespace torneTec.PlatformManagement.Foundation
{
    /// <summary>
    /// Converts between the device type numbers of the device interfaces (and the streams) and
    /// the platform types. Both use the same numbers; numbers that are no platform type convert
    /// to PfmPlatformType.Unknown (platform type) or -1 (device type).
    /// </summary>
    public static class PlatformObjectTypeConverter
    {
        /// <summary>Gets the platform type (a PfmPlatformType value) of the device type; Unknown (0) when there is none.</summary>
        public static long GetPlatformType(long deviceType)
        {
            return IsPlatformType(deviceType) ? deviceType : (long)PfmPlatformType.Unknown;
        }

        /// <summary>Gets the device type of the platform type (a PfmPlatformType value); -1 when there is none.</summary>
        public static long GetDeviceType(long platformType)
        {
            return IsPlatformType(platformType) && platformType != (long)PfmPlatformType.Unknown ? platformType : -1;
        }

        /// <summary>
        /// Converts a device type read from a stream (a number or a platform type name) to the
        /// platform type; null when it names none.
        /// </summary>
        public static PfmPlatformType? ConvertPlatformType(string deviceType)
        {
            if (string.IsNullOrWhiteSpace(deviceType))
            {
                return null;
            }
            string text = deviceType.Trim();
            if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out long number))
            {
                long platformType = GetPlatformType(number);
                return platformType == (long)PfmPlatformType.Unknown ? (PfmPlatformType?)null : (PfmPlatformType)platformType;
            }
            if (Enum.TryParse(text, false, out PfmPlatformType named) && Enum.IsDefined(typeof(PfmPlatformType), named) && named != PfmPlatformType.Unknown)
            {
                return named;
            }
            return null;
        }

        private static bool IsPlatformType(long value)
        {
            return value >= int.MinValue && value <= int.MaxValue && Enum.IsDefined(typeof(PfmPlatformType), (int)value);
        }
    }
}
