// Stand-in for the host's message handler: messages are kept in an in-memory log that the host
// stand-in prints; questions take the next answer of the host stand-in's answer queue.
// A message submitted with no parent while a context is open goes under the innermost one, except
// those of a component's message handler, which name their parent themselves.
using System;
using System.Collections.Generic;
using System.Linq;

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

    /// <summary>How a message is shown.</summary>
    public enum DialogFormat
    {
        /// <summary>Not shown in a dialog.</summary>
        None = 0,
        /// <summary>Shown in the message list.</summary>
        Message = 1,
        /// <summary>Shown in a message box.</summary>
        MessageBox = 2,
        /// <summary>A message box replaced by a context message.</summary>
        MessageBox_ReplacedByContextMessage = 3,
        /// <summary>Shown with an OK button.</summary>
        OK = 4,
        /// <summary>Shown with only an OK button.</summary>
        OKOnly = 5,
        /// <summary>Shown modally.</summary>
        MODAL = 6,
        /// <summary>Shown until the user acknowledges it.</summary>
        USER_ACKNOWLEDGE = 7,
        /// <summary>Shown as an information dialog.</summary>
        DialogFlagInfo = 8,
        /// <summary>Shown with Retry, Ignore and Abort buttons.</summary>
        RetryIgnoreAbortVB = 9,
    }

    /// <summary>A submitted message; messages form a tree of details.</summary>
    public interface IMessage
    {
        /// <summary>Gets the code.</summary>
        int MessageCode { get; }

        /// <summary>Gets or sets the severity.</summary>
        Severity Severity { get; set; }

        /// <summary>Gets or sets how the message is shown.</summary>
        DialogFormat DialogFormat { get; set; }

        /// <summary>Gets how the message is shown.</summary>
        DialogFormat DialogInfo { get; }

        /// <summary>Gets the parameters.</summary>
        object[] Parameters { get; }

        /// <summary>Gets or sets the module the message is about.</summary>
        string ModuleName { get; set; }

        /// <summary>Gets or sets the parent message; setting it moves the message.</summary>
        IMessage Parent { get; set; }

        /// <summary>Gets a copy of the child messages.</summary>
        IEnumerable<IMessage> Children { get; }

        /// <summary>Gets the first child message, or null.</summary>
        IMessage FirstChild { get; }

        /// <summary>Adds a child message.</summary>
        void AddChild(IMessage child);

        /// <summary>Gets the text with the parameters filled in.</summary>
        string GetMessageText();
    }

    /// <summary>A message with its code, severity, text and parameters.</summary>
    public class BaseMessage : IMessage
    {
        private static readonly Dictionary<int, string> Catalog = new Dictionary<int, string>();
        private readonly List<IMessage> children = new List<IMessage>();
        private IMessage parent;

        /// <summary>Initializes a new message.</summary>
        public BaseMessage(int code, Severity severity, string text, params object[] parameters)
        {
            Code = code;
            Severity = severity;
            Text = text;
            Parameters = parameters ?? new object[0];
            if (text != null)
            {
                lock (Catalog)
                {
                    Catalog[code] = text;
                }
            }
        }

        /// <summary>Gets the code.</summary>
        public int Code { get; }

        /// <summary>Gets the code.</summary>
        public int MessageCode => Code;

        /// <summary>Gets or sets the severity.</summary>
        public Severity Severity { get; set; }

        /// <summary>Gets or sets how the message is shown.</summary>
        public DialogFormat DialogFormat { get; set; } = DialogFormat.Message;

        /// <summary>Gets how the message is shown.</summary>
        public DialogFormat DialogInfo => DialogFormat;

        /// <summary>Gets or sets the module the message is about.</summary>
        public string ModuleName { get; set; }

        /// <summary>Gets or sets the parent message; setting it moves the message.</summary>
        public IMessage Parent
        {
            get
            {
                return parent;
            }
            set
            {
                if (value == this)
                {
                    return;
                }
                if (parent is BaseMessage oldParent)
                {
                    lock (oldParent.children)
                    {
                        oldParent.children.Remove(this);
                    }
                }
                parent = value;
                if (value is BaseMessage newParent)
                {
                    lock (newParent.children)
                    {
                        newParent.children.Add(this);
                    }
                }
            }
        }

        /// <summary>Gets a copy of the child messages.</summary>
        public IEnumerable<IMessage> Children
        {
            get
            {
                lock (children)
                {
                    return children.ToArray();
                }
            }
        }

        /// <summary>Gets the first child message, or null.</summary>
        public IMessage FirstChild
        {
            get
            {
                lock (children)
                {
                    return children.FirstOrDefault();
                }
            }
        }

        /// <summary>Adds a child message.</summary>
        public void AddChild(IMessage child)
        {
            if (child != null)
            {
                child.Parent = this;
            }
        }

        /// <summary>Gets the text registered for the code, or null.</summary>
        public static string LookUpText(int code)
        {
            lock (Catalog)
            {
                return Catalog.TryGetValue(code, out string text) ? text : null;
            }
        }

        /// <summary>Gets the text pattern.</summary>
        public string Text { get; }

        /// <summary>Gets the parameters.</summary>
        public object[] Parameters { get; }

        /// <summary>Gets the text with the parameters filled in.</summary>
        public string GetMessageText()
        {
            string text = Text ?? string.Empty;
            return Parameters.Length == 0 ? text : string.Format(text, Parameters);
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
        [ThreadStatic]
        private static List<IMessage> openContexts;

        /// <summary>Gets the submitted messages in order.</summary>
        public static List<BaseMessage> Messages { get; } = new List<BaseMessage>();

        /// <summary>Gets the queued answers to dialogs and questions: the button (ok, cancel, yes, no) and a text or null.</summary>
        public static Queue<string[]> Answers { get; } = new Queue<string[]>();

        /// <summary>Raised for each answer given to a question: the question and what was answered.</summary>
        public static event Action<IMessage, string> Answered;

        /// <summary>Answers a question with the next queued answer; with none queued it is answered No.</summary>
        public static DialogResultCode Answer(IMessage question)
        {
            string answer = Answers.Count > 0 ? Answers.Dequeue()[0] : null;
            var code = answer == null ? DialogResultCode.No : (DialogResultCode)Enum.Parse(typeof(DialogResultCode), answer, true);
            Answered?.Invoke(question, answer == null ? "no answer queued, answered No" : "answered " + code);
            return code;
        }

        /// <summary>Raised for each submitted message.</summary>
        public static event Action<BaseMessage> Submitted;

        /// <summary>Logs the message; with no parent it goes under the innermost open context unless it is not to be collected.</summary>
        public static DialogResultCode Submit(BaseMessage message, bool collect = true)
        {
            IMessage context = CurrentContext;
            if (collect && context != null && context != message && message.Parent == null)
            {
                message.Parent = context;
            }
            Messages.Add(message);
            Submitted?.Invoke(message);
            return DialogResultCode.OK;
        }

        /// <summary>Logs the message; a question is answered from the queue.</summary>
        public static DialogResultCode Ask(BaseMessage message)
        {
            Submit(message);
            return message.Severity == Severity.Question ? Answer(message) : DialogResultCode.OK;
        }

        /// <summary>Gets the message of the innermost open context of this thread, or null.</summary>
        public static IMessage CurrentContext => openContexts != null && openContexts.Count > 0 ? openContexts[openContexts.Count - 1] : null;

        /// <summary>Opens a context headed by the message on this thread.</summary>
        public static void OpenContext(IMessage message)
        {
            (openContexts ?? (openContexts = new List<IMessage>())).Add(message);
        }

        /// <summary>Closes the context headed by the message on this thread.</summary>
        public static void CloseContext(IMessage message)
        {
            openContexts?.Remove(message);
        }
    }
}

namespace torneTec.Common.MessageHandler.MessageWrapper
{
    /// <summary>A message context; closing it ends the context.</summary>
    public interface IContext : IDisposable
    {
        /// <summary>Gets the message that heads the context; submitted messages become its children.</summary>
        IMessage ContextMessage { get; }
    }

    /// <summary>Submits messages of one component and module.</summary>
    public interface IMessageWrapper
    {
        /// <summary>Submits the message without waiting for an answer.</summary>
        void SubmitAndForget(BaseMessage message);

        /// <summary>Submits the message and returns the answer.</summary>
        object Submit(BaseMessage message);

        /// <summary>Submits the message registered under the code with the parameters and returns the answer.</summary>
        object Submit(int messageCode, int severity, int dialogFormat, ComAdapter.IComParameterList parameters, int helpContext, int parentWindow, string component);

        /// <summary>Opens a context headed by the message.</summary>
        IContext CreateContext(BaseMessage message);

        /// <summary>Opens a context that is shown only when a message is submitted in it.</summary>
        IContext CreateLazyContext(BaseMessage message);

        /// <summary>Sets the window that owns the message dialogs.</summary>
        void SetParentWindowHandle(WinFormsReplacement.IWin32Window parent);
    }

    /// <summary>The host's message wrapper.</summary>
    public class HostMessageWrapper : IMessageWrapper
    {
        /// <summary>Gets the window that owns the message dialogs.</summary>
        public WinFormsReplacement.IWin32Window ParentWindow { get; private set; }

        /// <inheritdoc/>
        public void SetParentWindowHandle(WinFormsReplacement.IWin32Window parent)
        {
            ParentWindow = parent;
        }

        private sealed class Context : IContext
        {
            private readonly BaseMessage head;
            private bool logged;

            public Context(BaseMessage head, bool lazy)
            {
                this.head = head;
                MessageLog.OpenContext(head);
                MessageLog.Submitted += OnSubmitted;
                if (!lazy)
                {
                    Log();
                }
            }

            public IMessage ContextMessage => head;

            public void Dispose()
            {
                MessageLog.Submitted -= OnSubmitted;
                MessageLog.CloseContext(head);
            }

            private void OnSubmitted(BaseMessage message)
            {
                if (!logged && message != head && message.Parent == head)
                {
                    Log();
                }
            }

            private void Log()
            {
                logged = true;
                MessageLog.CloseContext(head);
                MessageLog.Submit(head);
                MessageLog.OpenContext(head);
            }
        }

        /// <summary>Initializes a new wrapper.</summary>
        public HostMessageWrapper(string component, int subModuleNumber, string moduleName)
        {
            Component = component;
            ModuleName = moduleName;
        }

        /// <summary>Gets the module whose name the messages carry when they name none.</summary>
        public string ModuleName { get; }

        private BaseMessage Stamp(BaseMessage message)
        {
            message.ModuleName = message.ModuleName ?? ModuleName;
            return message;
        }

        /// <summary>Gets the component.</summary>
        public string Component { get; }

        /// <inheritdoc/>
        public void SubmitAndForget(BaseMessage message)
        {
            MessageLog.Submit(Stamp(message));
        }

        /// <inheritdoc/>
        public object Submit(BaseMessage message)
        {
            return MessageLog.Ask(Stamp(message));
        }

        /// <inheritdoc/>
        public object Submit(int messageCode, int severity, int dialogFormat, ComAdapter.IComParameterList parameters, int helpContext, int parentWindow, string component)
        {
            object[] values = parameters == null ? new object[0] : parameters.Cast<object>().ToArray();
            string text = BaseMessage.LookUpText(messageCode) ?? "Message " + messageCode + (values.Length > 0 ? ": " + string.Join(", ", values) : string.Empty);
            return MessageLog.Ask(new BaseMessage(messageCode, (Severity)severity, text, values));
        }

        /// <inheritdoc/>
        public IContext CreateContext(BaseMessage message)
        {
            return new Context(Stamp(message), false);
        }

        /// <inheritdoc/>
        public IContext CreateLazyContext(BaseMessage message)
        {
            return new Context(Stamp(message), true);
        }
    }
}

namespace torneTec.Common.MessageHandler
{
    /// <summary>The message handler of a component.</summary>
    public interface IMessageHandler
    {
        /// <summary>Submits the message under the parent; returns it.</summary>
        IMessage SubmitMessage(IMessage message, object context = null, object parent = null);

        /// <summary>Submits the message as a child of the context; returns it.</summary>
        IMessage SubmitChildMessage(IMessage message, object context = null);

        /// <summary>Submits a message made of code, severity, format and parameters; returns it.</summary>
        IMessage SubmitChildMessage(int messageCode, Severity severity, DialogFormat dialogFormat, object[] parameters, object context = null, object parent = null);

        /// <summary>Submits a message about a module of a component; returns it.</summary>
        IMessage SubmitChildMessage(int messageCode, Severity severity, DialogFormat dialogFormat, object[] parameters, object context, string componentName, int subModuleNumber, string moduleName, object parent = null);

        /// <summary>Shows the message with its details; returns the answer.</summary>
        DialogResultCode DisplayMessages(IMessage message, object owner, string componentName);

        /// <summary>Gets the information about the product the handler's component belongs to.</summary>
        torneTec.InterfaceDefinitions.PlatformManagement.IProductInformation ProductInfo { get; }
    }

    /// <summary>Creates message handlers.</summary>
    public static class MessageHandlerFactory
    {
        private sealed class Handler : IMessageHandler
        {
            public IMessage SubmitMessage(IMessage message, object context, object parent)
            {
                if (parent is IMessage parentMessage && message != null)
                {
                    message.Parent = parentMessage;
                }
                if (message is BaseMessage baseMessage)
                {
                    // The call names its parent (or none): the message is not collected by the thread's open context.
                    MessageLog.Submit(baseMessage, false);
                }
                return message;
            }

            public IMessage SubmitChildMessage(IMessage message, object context)
            {
                if (context is MessageWrapper.IContext openContext && message != null && message != openContext.ContextMessage)
                {
                    message.Parent = openContext.ContextMessage;
                }
                return SubmitMessage(message, context, null);
            }

            public IMessage SubmitChildMessage(int messageCode, Severity severity, DialogFormat dialogFormat, object[] parameters, object context, object parent)
            {
                return SubmitChildMessage(messageCode, severity, dialogFormat, parameters, context, null, 0, null, parent);
            }

            public IMessage SubmitChildMessage(int messageCode, Severity severity, DialogFormat dialogFormat, object[] parameters, object context, string componentName, int subModuleNumber, string moduleName, object parent)
            {
                var message = new BaseMessage(messageCode, severity, BaseMessage.LookUpText(messageCode), parameters) { DialogFormat = dialogFormat, ModuleName = moduleName };
                if (context is MessageWrapper.IContext openContext)
                {
                    message.Parent = openContext.ContextMessage;
                }
                return SubmitMessage(message, context, parent);
            }

            public DialogResultCode DisplayMessages(IMessage message, object owner, string componentName)
            {
                return message != null && message.Severity == Severity.Question ? MessageLog.Answer(message) : DialogResultCode.OK;
            }

            public Handler(string componentName)
            {
                ProductInfo = new ProductInformation(componentName);
            }

            public torneTec.InterfaceDefinitions.PlatformManagement.IProductInformation ProductInfo { get; }
        }

        private sealed class ProductInformation : torneTec.InterfaceDefinitions.PlatformManagement.IProductInformation
        {
            public ProductInformation(string componentName)
            {
                ComponentName = componentName;
            }

            public string ComponentName { get; }

            public override string ToString()
            {
                return ComponentName ?? string.Empty;
            }
        }

        /// <summary>Creates the handler of the component.</summary>
        public static IMessageHandler CreateMessageHandler(object component, int subModuleNumber, string componentName)
        {
            return new Handler(componentName);
        }
    }
}

namespace torneTec.Common.MessageHandler.MessageWrapper.WinFormsReplacement
{
    /// <summary>A window given by its handle.</summary>
    public interface IWin32Window
    {
        /// <summary>Gets the handle of the window.</summary>
        System.IntPtr Handle { get; }
    }

    /// <summary>A window given by its handle.</summary>
    public class Win32WindowImpl : IWin32Window
    {
        /// <summary>Initializes the window of the handle.</summary>
        public Win32WindowImpl(System.IntPtr handle)
        {
            Handle = handle;
        }

        /// <inheritdoc/>
        public System.IntPtr Handle { get; }
    }
}
