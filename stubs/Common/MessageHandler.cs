// Stand-in for the host's message handler: messages are kept in an in-memory log that the host
// stand-in prints; questions get the answer the host stand-in has set.
using System;
using System.Collections.Generic;

namespace torneTec.Common.MessageHandler
{
    /// <summary>Severity of a message.</summary>
    public enum Severity
    {
        /// <summary>Information.</summary>
        Info,
        /// <summary>Success.</summary>
        Success,
        /// <summary>Warning.</summary>
        Warning,
        /// <summary>Error.</summary>
        Error,
        /// <summary>Question.</summary>
        Question,
        /// <summary>Level 5.</summary>
        Level5,
    }

    /// <summary>The answer to a message.</summary>
    public enum DialogResultCode
    {
        /// <summary>OK.</summary>
        OK = 1,
        /// <summary>Cancel.</summary>
        Cancel = 2,
        /// <summary>Yes.</summary>
        Yes = 6,
        /// <summary>No.</summary>
        No = 7,
    }

    /// <summary>A message with its code, severity, text and parameters.</summary>
    public class BaseMessage
    {
        /// <summary>Initializes a new message.</summary>
        public BaseMessage(int code, Severity severity, string text, params object[] parameters)
        {
            Code = code;
            Severity = severity;
            Text = text;
            Parameters = parameters ?? new object[0];
        }

        /// <summary>Gets the code.</summary>
        public int Code { get; }

        /// <summary>Gets the severity.</summary>
        public Severity Severity { get; }

        /// <summary>Gets the text pattern.</summary>
        public string Text { get; }

        /// <summary>Gets the parameters.</summary>
        public object[] Parameters { get; }

        /// <summary>Gets the text with the parameters filled in.</summary>
        public string GetMessageText()
        {
            return Parameters.Length == 0 ? Text : string.Format(Text, Parameters);
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return Severity + " " + Code + ": " + GetMessageText();
        }
    }

    /// <summary>The host's message log.</summary>
    public static class MessageLog
    {
        /// <summary>Gets the submitted messages in order.</summary>
        public static List<BaseMessage> Messages { get; } = new List<BaseMessage>();

        /// <summary>Gets or sets the answer to questions.</summary>
        public static DialogResultCode Answer { get; set; } = DialogResultCode.Yes;

        /// <summary>Raised for each submitted message.</summary>
        public static event Action<BaseMessage> Submitted;

        /// <summary>Logs the message and returns the answer.</summary>
        public static DialogResultCode Submit(BaseMessage message)
        {
            Messages.Add(message);
            Submitted?.Invoke(message);
            return message.Severity == Severity.Question ? Answer : DialogResultCode.OK;
        }
    }
}

namespace torneTec.Common.MessageHandler.MessageWrapper
{
    /// <summary>A message context; closing it ends the context.</summary>
    public interface IContext : IDisposable
    {
    }

    /// <summary>Submits messages of one component and module.</summary>
    public interface IMessageWrapper
    {
        /// <summary>Submits the message without waiting for an answer.</summary>
        void SubmitAndForget(BaseMessage message);

        /// <summary>Submits the message and returns the answer.</summary>
        object Submit(BaseMessage message);

        /// <summary>Opens a context headed by the message.</summary>
        IContext CreateContext(BaseMessage message);

        /// <summary>Opens a context that is shown only when a message is submitted in it.</summary>
        IContext CreateLazyContext(BaseMessage message);
    }

    /// <summary>The host's message wrapper.</summary>
    public class HostMessageWrapper : IMessageWrapper
    {
        private sealed class Context : IContext
        {
            public void Dispose()
            {
            }
        }

        /// <summary>Initializes a new wrapper.</summary>
        public HostMessageWrapper(string component, int subModuleNumber, string moduleName)
        {
            Component = component;
        }

        /// <summary>Gets the component.</summary>
        public string Component { get; }

        /// <inheritdoc/>
        public void SubmitAndForget(BaseMessage message)
        {
            MessageLog.Submit(message);
        }

        /// <inheritdoc/>
        public object Submit(BaseMessage message)
        {
            return MessageLog.Submit(message);
        }

        /// <inheritdoc/>
        public IContext CreateContext(BaseMessage message)
        {
            MessageLog.Submit(message);
            return new Context();
        }

        /// <inheritdoc/>
        public IContext CreateLazyContext(BaseMessage message)
        {
            return new Context();
        }
    }
}

namespace torneTec.Common.MessageHandler
{
    /// <summary>The message handler of a component.</summary>
    public interface IMessageHandler
    {
        /// <summary>Submits the message; returns it.</summary>
        BaseMessage SubmitMessage(BaseMessage message, object context, object parent);
    }

    /// <summary>Creates message handlers.</summary>
    public static class MessageHandlerFactory
    {
        private sealed class Handler : IMessageHandler
        {
            public BaseMessage SubmitMessage(BaseMessage message, object context, object parent)
            {
                MessageLog.Submit(message);
                return message;
            }
        }

        /// <summary>Creates the handler of the component.</summary>
        public static IMessageHandler CreateMessageHandler(object component, int subModuleNumber, string componentName)
        {
            return new Handler();
        }
    }
}
