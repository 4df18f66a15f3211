using torneTec.Common.MessageHandler;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo.Messages
{
    /// <summary>A platform cannot be removed while online.</summary>
    public class ErrorRemoveBecauseOnline : PlatformManagementMessage
    {
        /// <summary>Initializes the message.</summary>
        public ErrorRemoveBecauseOnline()
            : base(60, Severity.Error, "The platform cannot be removed while the experiment is online.")
        {
        }
    }

    /// <summary>Asks whether to remove a platform.</summary>
    public class WarningRemovePlatform : PlatformManagementMessage
    {
        /// <summary>Initializes the message for platformName.</summary>
        public WarningRemovePlatform(string platformName)
            : base(61, Severity.Question, "Do you really want to remove the platform {0}?", platformName)
        {
        }
    }

    /// <summary>Heads the messages of checking a platform.</summary>
    public class InfoCheckErrorContextMessage : PlatformManagementMessage
    {
        /// <summary>Initializes the message for platformName.</summary>
        public InfoCheckErrorContextMessage(string platformName)
            : base(62, Severity.Info, "Checking the platform {0}.", platformName)
        {
        }
    }

    /// <summary>A hex file or its checksum is not valid.</summary>
    public class ErrorCheckHexFile : PlatformManagementMessage
    {
        /// <summary>Initializes the message for path.</summary>
        public ErrorCheckHexFile(string path)
            : base(63, Severity.Error, "The hex file {0} or its checksum is not valid.", path)
        {
        }
    }

    /// <summary>Pending activities block an action.</summary>
    public class ErrorActivitiesPending : PlatformManagementMessage
    {
        /// <summary>Initializes the message for activities.</summary>
        public ErrorActivitiesPending(string activities)
            : base(64, Severity.Error, "The action is not possible while the following activities are pending:{0}", activities)
        {
        }
    }
}
