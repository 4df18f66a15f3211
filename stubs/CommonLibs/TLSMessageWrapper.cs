// Stand-in for the host's thread-local message wrapper: contexts whose closing is reported to a
// callback, on top of the host's message wrapper stand-in (in-memory message log).
using System;

namespace torneTec.Common.MessageHandler.MessageWrapper
{
    /// <summary>
    /// The host's thread-local message wrapper: creates message contexts that report their closing.
    /// </summary>
    public class TLSMessageWrapper : HostMessageWrapper
    {
        private sealed class ReportingContext : IContext
        {
            private readonly IContext inner;
            private readonly BaseMessage head;
            private readonly Func<bool, IContext, bool> closing;
            private bool disposed;

            public ReportingContext(IContext inner, BaseMessage head, Func<bool, IContext, bool> closing)
            {
                this.inner = inner;
                this.head = head;
                this.closing = closing;
            }

            public IMessage ContextMessage => inner.ContextMessage;

            public void Dispose()
            {
                if (disposed)
                {
                    return;
                }
                disposed = true;
                inner.Dispose();
                bool shown;
                lock (MessageLog.Messages)
                {
                    shown = MessageLog.Messages.Contains(head);
                }
                if (closing != null && closing(shown, this) && !shown)
                {
                    MessageLog.Submit(head);
                }
            }
        }

        /// <summary>Initializes a new wrapper.</summary>
        public TLSMessageWrapper(string component, int subModuleNumber, string moduleName)
            : base(component, subModuleNumber, moduleName)
        {
        }

        /// <summary>
        /// Opens a context headed by the message (shown only when a message is submitted in it
        /// when lazy). When the context is closed, the callback gets whether the head message was
        /// shown and the context; if it returns true, a head message not shown yet is shown then.
        /// </summary>
        public IContext CreateContext(BaseMessage message, bool lazy, Func<bool, IContext, bool> closing)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }
            IContext inner = lazy ? CreateLazyContext(message) : CreateContext(message);
            return new ReportingContext(inner, message, closing);
        }
    }
}
