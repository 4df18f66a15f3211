// Stand-in for the host's desk base interface library (CmnDS_BaseInterfaces).
using torneTec.Common.MessageHandler.MessageWrapper;

namespace torneTec.CmnDS_BaseInterfaces
{
    /// <summary>A desk of the host.</summary>
    public interface _Desk
    {
        /// <summary>Gets the application the desk belongs to.</summary>
        object GetApplication();
    }

    /// <summary>An object that reports its messages into a nested context.</summary>
    public interface INestedContextCreator
    {
        /// <summary>Sets the context the messages go to.</summary>
        void SetContext(IContext context, bool replace);
    }
}
