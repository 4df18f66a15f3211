using torneTec.Common.MessageHandler;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo.Messages
{
    /// <summary>Asks whether to continue after a platform failed to start online calibration.</summary>
    public class ERROR_IDS_PROMPT_USER : PlatformManagementMessage
    {
        /// <summary>Initializes the message for platformName.</summary>
        public ERROR_IDS_PROMPT_USER(string platformName)
            : base(55, Severity.Question, "Online calibration could not be started on platform {0}. Do you want to continue?", platformName)
        {
        }
    }

    /// <summary>Asks whether to switch real-time execution on or off for all group members.</summary>
    public class IDS_Q_DISABLE_ENABLE_MIEIRT : PlatformManagementMessage
    {
        /// <summary>Initializes the message.</summary>
        public IDS_Q_DISABLE_ENABLE_MIEIRT()
            : base(56, Severity.Question, "The group members have inconsistent real-time execution settings. Yes executes all models in real time, No executes none in real time.")
        {
        }
    }

    /// <summary>Asks whether to switch real-time execution on for all group members.</summary>
    public class IDS_Q_ENABLE_MIEIRT : PlatformManagementMessage
    {
        /// <summary>Initializes the message.</summary>
        public IDS_Q_ENABLE_MIEIRT()
            : base(57, Severity.Question, "The group members have inconsistent real-time execution settings. Execute all models in real time?")
        {
        }
    }

    /// <summary>Asks whether to switch real-time execution off for all group members.</summary>
    public class IDS_Q_DISABLE_MIEIRT : PlatformManagementMessage
    {
        /// <summary>Initializes the message.</summary>
        public IDS_Q_DISABLE_MIEIRT()
            : base(58, Severity.Question, "The group members have inconsistent real-time execution settings. Execute no model in real time?")
        {
        }
    }

    /// <summary>Asks whether to remove a simulation time group that has members.</summary>
    public class IDS_W_REMOVE_STG : PlatformManagementMessage
    {
        /// <summary>Initializes the message.</summary>
        public IDS_W_REMOVE_STG()
            : base(59, Severity.Question, "The simulation time group has members. Do you want to remove it?")
        {
        }
    }
}
