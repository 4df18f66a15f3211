using System;
using System.Collections.Generic;
using torneTec.Common.MessageHandler;
using torneTec.Common.MessageHandler.MessageWrapper;

namespace torneTec.PlatformManagement.Foundation.Utils
{
    /// <summary>
    /// A message context of the current thread: opening one makes it the thread's current context
    /// (nested in the one that was current), messages added while it is open are collected in it,
    /// and disposing it makes the outer context current again.
    /// </summary>
    public class TLSExtendedContext : IContext
    {
        [ThreadStatic]
        private static TLSExtendedContext current;

        private readonly List<BaseMessage> messages = new List<BaseMessage>();

        private bool disposed;

        /// <summary>
        /// Opens a context headed by the given message on the current thread.
        /// </summary>
        public TLSExtendedContext(BaseMessage contextMessage)
        {
            ContextMessage = contextMessage;
            Parent = current;
            current = this;
        }

        /// <summary>Gets the open context of the current thread, or null.</summary>
        public static TLSExtendedContext Current
        {
            get { return current; }
        }

        /// <summary>Gets the message that heads the context.</summary>
        public IMessage ContextMessage { get; }

        /// <summary>Gets the context that was current when this one was opened.</summary>
        public TLSExtendedContext Parent { get; }

        /// <summary>Gets the messages collected in the context.</summary>
        public IReadOnlyList<BaseMessage> Messages
        {
            get { return messages; }
        }

        /// <summary>Gets the worst severity of the collected messages, Success when there is none.</summary>
        public Severity WorstSeverity
        {
            get
            {
                Severity worst = Severity.Success;
                foreach (BaseMessage message in messages)
                {
                    if (Rank(message.Severity) > Rank(worst))
                    {
                        worst = message.Severity;
                    }
                }
                return worst;
            }
        }

        /// <summary>
        /// Collects a message in the context; a closed context passes it to its parent.
        /// </summary>
        public void Add(BaseMessage message)
        {
            if (message == null)
            {
                return;
            }
            if (disposed)
            {
                Parent?.Add(message);
                return;
            }
            messages.Add(message);
        }

        /// <summary>
        /// Closes the context and makes its parent the current context of the thread again.
        /// </summary>
        public void Dispose()
        {
            if (disposed)
            {
                return;
            }
            disposed = true;
            if (ReferenceEquals(current, this))
            {
                current = Parent;
            }
        }

        private static int Rank(Severity severity)
        {
            switch (severity)
            {
                case Severity.Success:
                    return 0;
                case Severity.Info:
                    return 1;
                case Severity.Warning:
                    return 2;
                case Severity.Question:
                    return 3;
                default:
                    return 4;
            }
        }
    }
}
