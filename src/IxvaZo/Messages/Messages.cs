using torneTec.Common.MessageHandler;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo.Messages
{
    /// <summary>A feature could not be created.</summary>
    public class IDS_CREATE_FEATURE_FAILED : PlatformManagementMessage
    {
        /// <summary>Initializes the message for the named feature.</summary>
        public IDS_CREATE_FEATURE_FAILED(string feature) : base(1, Severity.Error, "The feature {0} could not be created.", feature) { }
    }

    /// <summary>The component events could not be connected.</summary>
    public class IDS_CONNECT_FAILED : PlatformManagementMessage
    {
        /// <summary>Initializes the message.</summary>
        public IDS_CONNECT_FAILED() : base(2, Severity.Error, "Connecting to the component events failed.") { }
    }

    /// <summary>The configuration of a component is invalid.</summary>
    public class IDS_VALIDATION_FAILED : PlatformManagementMessage
    {
        /// <summary>Initializes the message for the named component.</summary>
        public IDS_VALIDATION_FAILED(string component) : base(3, Severity.Error, "The configuration of {0} is invalid.", component) { }
    }

    /// <summary>A platform name is invalid.</summary>
    public class IDS_INVALID_PLATFORM_NAME : PlatformManagementMessage
    {
        /// <summary>Initializes the message for the name.</summary>
        public IDS_INVALID_PLATFORM_NAME(string name) : base(4, Severity.Error, "The platform name '{0}' is invalid.", name) { }
    }
}
