using torneTec.Common.MessageHandler;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo.Messages
{
    /// <summary>No platforms are available.</summary>
    public class IDS_NO_DEVICES_AVAILABLE : PlatformManagementMessage
    {
        /// <summary>Initializes the message.</summary>
        public IDS_NO_DEVICES_AVAILABLE()
            : base(35, Severity.Warning, "No platforms are available.")
        {
        }
    }

    /// <summary>No platforms are selected.</summary>
    public class IDS_NO_PLATFORMS_SELECTED : PlatformManagementMessage
    {
        /// <summary>Initializes the message.</summary>
        public IDS_NO_PLATFORMS_SELECTED()
            : base(36, Severity.Warning, "No platforms are selected.")
        {
        }
    }

    /// <summary>Some platforms are connected and are skipped.</summary>
    public class IDS_PLATFORMS_CONNECTED : PlatformManagementMessage
    {
        /// <summary>Initializes the message for platformNames.</summary>
        public IDS_PLATFORMS_CONNECTED(string platformNames)
            : base(37, Severity.Warning, "The following platforms are connected and are not imported:\n{0}", platformNames)
        {
        }
    }

    /// <summary>A platform has no license for online calibration.</summary>
    public class IDS_WARNING_START_CALIBRATION_ON_PLATFORMS_NO_LICENSE : PlatformManagementMessage
    {
        /// <summary>Initializes the message for platformName.</summary>
        public IDS_WARNING_START_CALIBRATION_ON_PLATFORMS_NO_LICENSE(string platformName)
            : base(38, Severity.Warning, "Online calibration is not started on the platform {0} because no license is available.", platformName)
        {
        }
    }

    /// <summary>A platform has no license for measurement.</summary>
    public class IDS_WARNING_START_MEASUREMENT_ON_PLATFORMS_NO_LICENSE : PlatformManagementMessage
    {
        /// <summary>Initializes the message for platformName.</summary>
        public IDS_WARNING_START_MEASUREMENT_ON_PLATFORMS_NO_LICENSE(string platformName)
            : base(39, Severity.Warning, "Measurement is not started on the platform {0} because no license is available.", platformName)
        {
        }
    }

    /// <summary>The real-time execution settings of the platforms are inconsistent.</summary>
    public class IDS_WARNING_INCONSISTENT_MIEIRT : PlatformManagementMessage
    {
        /// <summary>Initializes the message.</summary>
        public IDS_WARNING_INCONSISTENT_MIEIRT()
            : base(40, Severity.Warning, "The platforms have inconsistent 'model is executed in real time' settings.")
        {
        }
    }

    /// <summary>The real-time execution settings of the group members cannot be made consistent.</summary>
    public class IDS_WARNING_INCONSISTENT_REAL_TIME_EXECUTION : PlatformManagementMessage
    {
        /// <summary>Initializes the message.</summary>
        public IDS_WARNING_INCONSISTENT_REAL_TIME_EXECUTION()
            : base(41, Severity.Warning, "The group members have real-time execution settings that cannot be made consistent.")
        {
        }
    }

    /// <summary>A member of a simulation time group is not online.</summary>
    public class IDS_WARNING_GROUP_MEMBER_NOT_ONLINE : PlatformManagementMessage
    {
        /// <summary>Initializes the message for memberName, groupName.</summary>
        public IDS_WARNING_GROUP_MEMBER_NOT_ONLINE(string memberName, string groupName)
            : base(42, Severity.Warning, "The platform {0} of the simulation time group {1} is not online.", memberName, groupName)
        {
        }
    }

    /// <summary>A platform of the experiment is not supported.</summary>
    public class IDS_WARNING_UNSUPPORTED_PLATFORM2 : PlatformManagementMessage
    {
        /// <summary>Initializes the message for platformType, platformName.</summary>
        public IDS_WARNING_UNSUPPORTED_PLATFORM2(string platformType, string platformName)
            : base(43, Severity.Warning, "The platform {1} of type {0} is not supported.", platformType, platformName)
        {
        }
    }
}
