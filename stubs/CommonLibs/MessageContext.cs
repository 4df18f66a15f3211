// Stand-in for the host's message handler: the extended message context and the COM parameter list.
using System.Collections;
using System.Collections.Generic;

namespace torneTec.Common.MessageHandler.MessageWrapper
{
    /// <summary>
    /// A message context that remembers the worst severity of the messages added to it that have
    /// not been reported yet.
    /// </summary>
    public class ExtendedContext : IContext
    {
        /// <summary>Opens a context headed by the message.</summary>
        public ExtendedContext(BaseMessage contextMessage)
        {
            ContextMessage = contextMessage;
        }

        /// <summary>Gets the message that heads the context.</summary>
        public IMessage ContextMessage { get; }

        /// <summary>Gets or sets the worst severity not reported yet; Success when there is none.</summary>
        public Severity WorstUnreportedSeverity { get; set; } = Severity.Success;

        /// <summary>Adds a message under the context message and raises the worst unreported severity.</summary>
        public void AddMessage(IMessage message)
        {
            if (message == null)
            {
                return;
            }
            message.Parent = ContextMessage;
            if (Rank(message.Severity) > Rank(WorstUnreportedSeverity))
            {
                WorstUnreportedSeverity = message.Severity;
            }
        }

        /// <summary>Marks every message as reported: the worst unreported severity becomes Success.</summary>
        public void ResetWorstUnreportedSeverity()
        {
            WorstUnreportedSeverity = Severity.Success;
        }

        /// <summary>Closes the context.</summary>
        public void Dispose()
        {
        }

        private static int Rank(Severity severity)
        {
            switch (severity)
            {
                case Severity.Success:
                    return 0;
                case Severity.Info:
                    return 1;
                case Severity.Question:
                    return 2;
                case Severity.Warning:
                    return 3;
                default:
                    return 4;
            }
        }
    }
}

namespace torneTec.Common.MessageHandler.ComAdapter
{
    /// <summary>The parameters of a message handed through COM.</summary>
    public interface IComParameterList : IEnumerable
    {
        /// <summary>Gets the number of parameters.</summary>
        int Count { get; }

        /// <summary>Gets the parameter at the index.</summary>
        object Item(int index);

        /// <summary>Appends a parameter.</summary>
        void AddParameter(object parameter);
    }

    /// <summary>The host's parameter list: keeps the parameters in order.</summary>
    public class ComParameterList : IComParameterList
    {
        private readonly List<object> parameters = new List<object>();

        /// <inheritdoc/>
        public int Count => parameters.Count;

        /// <inheritdoc/>
        public object Item(int index) => parameters[index];

        /// <inheritdoc/>
        public void AddParameter(object parameter)
        {
            parameters.Add(parameter);
        }

        /// <summary>Gets the parameters as an array.</summary>
        public object[] ToArray() => parameters.ToArray();

        /// <inheritdoc/>
        public IEnumerator GetEnumerator() => parameters.GetEnumerator();
    }
}
