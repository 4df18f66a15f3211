using torneTec.Common.MessageHandler;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo.Messages
{
    /// <summary>The requested action is not allowed.</summary>
    public class ErrorNotAllowed : PlatformManagementMessage
    {
        /// <summary>Initializes the message.</summary>
        public ErrorNotAllowed()
            : base(5, Severity.Error, "This action is not allowed.")
        {
        }
    }

    /// <summary>A measurement was requested without any platform.</summary>
    public class IDS_START_MEASUREMENT_NO_SENSE : PlatformManagementMessage
    {
        /// <summary>Initializes the message.</summary>
        public IDS_START_MEASUREMENT_NO_SENSE()
            : base(6, Severity.Error, "A measurement cannot be started because the experiment has no platforms.")
        {
        }
    }

    /// <summary>The global online calibration could not be started.</summary>
    public class IDS_RAISE_STARTGLOBALONLINECALIBRATION_FAILED : PlatformManagementMessage
    {
        /// <summary>Initializes the message.</summary>
        public IDS_RAISE_STARTGLOBALONLINECALIBRATION_FAILED()
            : base(7, Severity.Error, "Starting the global online calibration failed.")
        {
        }
    }

    /// <summary>The global online calibration could not be stopped.</summary>
    public class IDS_RAISE_STOPGLOBALONLINECALIBRATION_FAILED : PlatformManagementMessage
    {
        /// <summary>Initializes the message.</summary>
        public IDS_RAISE_STOPGLOBALONLINECALIBRATION_FAILED()
            : base(8, Severity.Error, "Stopping the global online calibration failed.")
        {
        }
    }

    /// <summary>The online calibration of a platform could not be started.</summary>
    public class IDS_ONLINE_CAL_FAILED : PlatformManagementMessage
    {
        /// <summary>Initializes the message for platformName.</summary>
        public IDS_ONLINE_CAL_FAILED(string platformName)
            : base(9, Severity.Error, "Online calibration could not be started on platform {0}.", platformName)
        {
        }
    }

    /// <summary>A platform is not connected.</summary>
    public class IDS_DEVICE_DISCONNECTED : PlatformManagementMessage
    {
        /// <summary>Initializes the message for platformName.</summary>
        public IDS_DEVICE_DISCONNECTED(string platformName)
            : base(10, Severity.Error, "The platform {0} is not connected.", platformName)
        {
        }
    }

    /// <summary>Configuring the platform is not possible now.</summary>
    public class IDS_CONFIGURE_IMPOSSIBLE : PlatformManagementMessage
    {
        /// <summary>Initializes the message.</summary>
        public IDS_CONFIGURE_IMPOSSIBLE()
            : base(11, Severity.Error, "The platform cannot be configured in its current state.")
        {
        }
    }

    /// <summary>An operation of the device coordinator failed.</summary>
    public class IDS_METHOD_FAILED : PlatformManagementMessage
    {
        /// <summary>Initializes the message.</summary>
        public IDS_METHOD_FAILED()
            : base(12, Severity.Error, "The operation failed.")
        {
        }
    }

    /// <summary>An operation failed on some of the platforms.</summary>
    public class IDS_METHOD_FAILED2 : PlatformManagementMessage
    {
        /// <summary>Initializes the message.</summary>
        public IDS_METHOD_FAILED2()
            : base(13, Severity.Error, "The operation failed on one or more platforms.")
        {
        }
    }

    /// <summary>Synchronizing a platform failed.</summary>
    public class IDS_SYNC_FAILED : PlatformManagementMessage
    {
        /// <summary>Initializes the message for deviceName.</summary>
        public IDS_SYNC_FAILED(string deviceName)
            : base(14, Severity.Error, "Synchronizing the platform {0} failed.", deviceName)
        {
        }
    }

    /// <summary>Notifying a platform failed.</summary>
    public class IDS_NOTIFY_FAILED : PlatformManagementMessage
    {
        /// <summary>Initializes the message for platformName, methodName.</summary>
        public IDS_NOTIFY_FAILED(string platformName, string methodName)
            : base(15, Severity.Error, "The platform {0} could not be notified ({1}).", platformName, methodName)
        {
        }
    }

    /// <summary>The platform check found errors.</summary>
    public class IDS_CHECK_ERROR : PlatformManagementMessage
    {
        /// <summary>Initializes the message.</summary>
        public IDS_CHECK_ERROR()
            : base(16, Severity.Error, "Errors were found while checking the platforms.")
        {
        }
    }

    /// <summary>No platform of the experiment is enabled.</summary>
    public class IDS_NO_DEVICE_ENABLED : PlatformManagementMessage
    {
        /// <summary>Initializes the message.</summary>
        public IDS_NO_DEVICE_ENABLED()
            : base(17, Severity.Error, "No platform is enabled.")
        {
        }
    }

    /// <summary>No platform is online.</summary>
    public class IDS_NO_DEVICE_ONLINE : PlatformManagementMessage
    {
        /// <summary>Initializes the message.</summary>
        public IDS_NO_DEVICE_ONLINE()
            : base(18, Severity.Error, "No platform is online.")
        {
        }
    }

    /// <summary>No platform started measuring.</summary>
    public class IDS_NO_DEVICE_MEASUREING : PlatformManagementMessage
    {
        /// <summary>Initializes the message.</summary>
        public IDS_NO_DEVICE_MEASUREING()
            : base(19, Severity.Error, "No platform is measuring.")
        {
        }
    }

    /// <summary>Online calibration cannot be started.</summary>
    public class IDS_START_ONLINE_NOT_POSSIBLE : PlatformManagementMessage
    {
        /// <summary>Initializes the message.</summary>
        public IDS_START_ONLINE_NOT_POSSIBLE()
            : base(20, Severity.Error, "Online calibration cannot be started because no online platform is enabled.")
        {
        }
    }

    /// <summary>Renaming is not possible in the current state.</summary>
    public class IDS_RENAME_IMPOSSIBLE_STATE : PlatformManagementMessage
    {
        /// <summary>Initializes the message.</summary>
        public IDS_RENAME_IMPOSSIBLE_STATE()
            : base(21, Severity.Error, "The platform cannot be renamed in its current state.")
        {
        }
    }

    /// <summary>Renaming is not possible for a platform of the project (a global platform).</summary>
    public class IDS_RENAME_IMPOSSIBLE_GLOBAL : PlatformManagementMessage
    {
        /// <summary>Initializes the message.</summary>
        public IDS_RENAME_IMPOSSIBLE_GLOBAL()
            : base(22, Severity.Error, "The platform cannot be renamed because it belongs to the project.")
        {
        }
    }

    /// <summary>A method got an invalid argument.</summary>
    public class IDS_INVALID_ARG : PlatformManagementMessage
    {
        /// <summary>Initializes the message for methodName, argumentName.</summary>
        public IDS_INVALID_ARG(string methodName, string argumentName)
            : base(23, Severity.Error, "{0}: the argument {1} is invalid.", methodName, argumentName)
        {
        }
    }

    /// <summary>Creating a device failed.</summary>
    public class IDS_CREATE_DEVICE_FAILED : PlatformManagementMessage
    {
        /// <summary>Initializes the message.</summary>
        public IDS_CREATE_DEVICE_FAILED()
            : base(24, Severity.Error, "The device could not be created.")
        {
        }
    }

    /// <summary>An unexpected exception occurred.</summary>
    public class IDS_EXCEPTION : PlatformManagementMessage
    {
        /// <summary>Initializes the message for exceptionMessage.</summary>
        public IDS_EXCEPTION(string exceptionMessage)
            : base(25, Severity.Error, "An unexpected error occurred: {0}", exceptionMessage)
        {
        }
    }

    /// <summary>Connecting the platform is not possible.</summary>
    public class IDS_CONNECT_IMPOSSIBLE : PlatformManagementMessage
    {
        /// <summary>Initializes the message.</summary>
        public IDS_CONNECT_IMPOSSIBLE()
            : base(26, Severity.Error, "The platform cannot be connected in its current state.")
        {
        }
    }

    /// <summary>Connecting the platform is not possible while it is disabled.</summary>
    public class IDS_CONNECT_IMPOSSIBLE2 : PlatformManagementMessage
    {
        /// <summary>Initializes the message.</summary>
        public IDS_CONNECT_IMPOSSIBLE2()
            : base(27, Severity.Error, "The platform cannot be connected because it is disabled.")
        {
        }
    }

    /// <summary>Disconnecting the platform is not possible.</summary>
    public class IDS_DISCONNECT_IMPOSSIBLE : PlatformManagementMessage
    {
        /// <summary>Initializes the message.</summary>
        public IDS_DISCONNECT_IMPOSSIBLE()
            : base(28, Severity.Error, "The platform cannot be disconnected in its current state.")
        {
        }
    }

    /// <summary>Adding a simulation time group is not possible.</summary>
    public class IDS_ADD_STG_IMPOSSIBLE_INHERITANCE : PlatformManagementMessage
    {
        /// <summary>Initializes the message.</summary>
        public IDS_ADD_STG_IMPOSSIBLE_INHERITANCE()
            : base(29, Severity.Error, "The simulation time group cannot be added because of the platform inheritance.")
        {
        }
    }

    /// <summary>Configuring a simulation time group is not possible.</summary>
    public class IDS_CONFIGURE_SYNC_GROUP_IMPOSSIBLE : PlatformManagementMessage
    {
        /// <summary>Initializes the message.</summary>
        public IDS_CONFIGURE_SYNC_GROUP_IMPOSSIBLE()
            : base(30, Severity.Error, "The simulation time group cannot be configured in its current state.")
        {
        }
    }

    /// <summary>Deleting a simulation time group is not possible.</summary>
    public class IDS_DELETE_SYNC_GROUP_IMPOSSIBLE : PlatformManagementMessage
    {
        /// <summary>Initializes the message.</summary>
        public IDS_DELETE_SYNC_GROUP_IMPOSSIBLE()
            : base(31, Severity.Error, "The simulation time group cannot be deleted in its current state.")
        {
        }
    }

    /// <summary>Renaming a simulation time group is not possible.</summary>
    public class IDS_RENAME_SYNC_GROUP_IMPOSSIBLE : PlatformManagementMessage
    {
        /// <summary>Initializes the message.</summary>
        public IDS_RENAME_SYNC_GROUP_IMPOSSIBLE()
            : base(32, Severity.Error, "The simulation time group cannot be renamed in its current state.")
        {
        }
    }

    /// <summary>A group member is not supported by the group.</summary>
    public class IDS_ERROR_GROUP_MEMBER_UNSUPPORTED : PlatformManagementMessage
    {
        /// <summary>Initializes the message for memberName, groupName.</summary>
        public IDS_ERROR_GROUP_MEMBER_UNSUPPORTED(string memberName, string groupName)
            : base(33, Severity.Error, "The platform {0} is not supported as a member of the simulation time group {1}.", memberName, groupName)
        {
        }
    }

    /// <summary>An object could not be initialized.</summary>
    public class IDS_INITIALIZATION_FAILED : PlatformManagementMessage
    {
        /// <summary>Initializes the message for typeName.</summary>
        public IDS_INITIALIZATION_FAILED(string typeName)
            : base(34, Severity.Error, "The initialization of {0} failed.", typeName)
        {
        }
    }
}
