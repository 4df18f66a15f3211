using torneTec.Common.MessageHandler;
using torneTec.Common.MessageHandler.MessageWrapper;

namespace torneTec.PlatformManagement.Foundation.Utils
{
    /// <summary>
    /// A message context of the current thread, headed by its context message; handed to the
    /// device coordinator's verification together with the thread's message wrapper.
    /// </summary>
    public class TLSExtendedContext : IContext
    {
        /// <summary>
        /// Opens a context headed by the given message.
        /// </summary>
        public TLSExtendedContext(BaseMessage contextMessage)
        {
            ContextMessage = contextMessage;
        }

        /// <summary>Gets the message that heads the context.</summary>
        public IMessage ContextMessage { get; }

        /// <summary>Closes the context.</summary>
        public void Dispose()
        {
        }
    }
}
