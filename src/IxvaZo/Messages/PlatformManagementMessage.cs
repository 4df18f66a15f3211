using torneTec.Common.MessageHandler;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo.Messages
{
    /// <summary>A message of the platform management: a host message with its dialog format and module name.</summary>
    public abstract class PlatformManagementMessage : BaseMessage
    {
        /// <summary>Initializes a new message with its code, severity, text and text parameters.</summary>
        protected PlatformManagementMessage(int code, Severity severity, string text, params object[] parameters)
            : base(code, severity, text, parameters)
        {
        }

        /// <summary>Gets the message code (the same as <see cref="BaseMessage.Code"/>).</summary>
        public int MessageCode
        {
            get { return Code; }
        }

        /// <summary>Gets or sets how the host shows the message.</summary>
        public DialogFormat DialogFormat { get; set; }

        /// <summary>Gets or sets the module (usually the platform display name) the message belongs to.</summary>
        public string ModuleName { get; set; }
    }
}
