using torneTec.Common.MessageHandler;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo.Messages
{
    /// <summary>The platforms went online.</summary>
    public class IDS_STATE_ONLINE : PlatformManagementMessage
    {
        /// <summary>Initializes the message.</summary>
        public IDS_STATE_ONLINE()
            : base(44, Severity.Info, "The platforms are now calibrating.")
        {
        }
    }

    /// <summary>The online calibration of a platform was started.</summary>
    public class IDS_ONLINE_CAL_SUCCESS : PlatformManagementMessage
    {
        /// <summary>Initializes the message for platformName.</summary>
        public IDS_ONLINE_CAL_SUCCESS(string platformName)
            : base(45, Severity.Success, "Online calibration was started on platform {0}.", platformName)
        {
        }
    }

    /// <summary>Heads the messages of configuring a platform.</summary>
    public class IDS_INFO_CONFIGURE : PlatformManagementMessage
    {
        /// <summary>Initializes the message.</summary>
        public IDS_INFO_CONFIGURE()
            : base(46, Severity.Info, "Configuring the platform.")
        {
        }
    }

    /// <summary>Heads the messages of connecting a platform.</summary>
    public class IDS_INFO_CONNECT : PlatformManagementMessage
    {
        /// <summary>Initializes the message for platformName.</summary>
        public IDS_INFO_CONNECT(string platformName)
            : base(47, Severity.Info, "Connecting the platform {0}.", platformName)
        {
        }
    }

    /// <summary>The platform check found no errors.</summary>
    public class IDS_NO_ERRORS_FOUND : PlatformManagementMessage
    {
        /// <summary>Initializes the message.</summary>
        public IDS_NO_ERRORS_FOUND()
            : base(48, Severity.Info, "No errors were found.")
        {
        }
    }

    /// <summary>Heads the messages of stopping the measurement.</summary>
    public class IDS_STOP_MEASUREMENT : PlatformManagementMessage
    {
        /// <summary>Initializes the message.</summary>
        public IDS_STOP_MEASUREMENT()
            : base(49, Severity.Info, "Stopping the measurement.")
        {
        }
    }

    /// <summary>Heads the messages of starting online calibration.</summary>
    public class IDS_START_ONLINE : PlatformManagementMessage
    {
        /// <summary>Initializes the message.</summary>
        public IDS_START_ONLINE()
            : base(50, Severity.Info, "Starting online calibration.")
        {
        }
    }

    /// <summary>Heads the messages of checking a platform.</summary>
    public class IDS_CHECK_DEVICE : PlatformManagementMessage
    {
        /// <summary>Initializes the message for platformName.</summary>
        public IDS_CHECK_DEVICE(string platformName)
            : base(51, Severity.Info, "Checking the platform {0}.", platformName)
        {
        }
    }

    /// <summary>A platform is connected.</summary>
    public class IDS_DEVICE_CONNECTED : PlatformManagementMessage
    {
        /// <summary>Initializes the message for platformName.</summary>
        public IDS_DEVICE_CONNECTED(string platformName)
            : base(52, Severity.Info, "The platform {0} is connected.", platformName)
        {
        }
    }

    /// <summary>The processor name of a platform has changed.</summary>
    public class IDS_INFO_CPU_NAME_CHANGED : PlatformManagementMessage
    {
        /// <summary>Initializes the message for platformName.</summary>
        public IDS_INFO_CPU_NAME_CHANGED(string platformName)
            : base(53, Severity.Info, "The processor name of the platform {0} has changed.", platformName)
        {
            Severity = base.Severity;
        }

        /// <summary>Gets or sets the severity; the plug-in sets Level5 for changes made by other clients.</summary>
        public new Severity Severity { get; set; }
    }

    /// <summary>A platform was renamed.</summary>
    public class IDS_RENAMED_DEVICE_SUCCESSFULLY : PlatformManagementMessage
    {
        /// <summary>Initializes the message for platformType, oldName, newName.</summary>
        public IDS_RENAMED_DEVICE_SUCCESSFULLY(string platformType, string oldName, string newName)
            : base(54, Severity.Success, "The {0} platform {1} was renamed to {2}.", platformType, oldName, newName)
        {
        }
    }
}
