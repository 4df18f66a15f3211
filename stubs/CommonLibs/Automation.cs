// Stand-in for the host's automation libraries: automation event attributes, event source
// information and automation object providers.
using System;

namespace torneTec.Common.Automation
{
    /// <summary>Marks an object whose properties automation may read and write.</summary>
    public interface IAutomationPropertiesSupport
    {
    }
}

namespace torneTec.Common.Automation.Events
{
    /// <summary>Names the interface whose events a class raises to automation clients.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class CLRAutomationEventInterfaceAttribute : Attribute
    {
        /// <summary>Initializes the attribute with the event interface.</summary>
        public CLRAutomationEventInterfaceAttribute(Type eventInterface)
        {
            EventInterface = eventInterface;
        }

        /// <summary>Gets the event interface.</summary>
        public Type EventInterface { get; }
    }
}

namespace torneTec.Common.Types.Automation.Events
{
    /// <summary>The children of an automation event source.</summary>
    public interface IEventSourceInformations
    {
    }

    /// <summary>Identifies an automation event source.</summary>
    public interface IEventSourceInformation
    {
        /// <summary>Gets the unique key of the source.</summary>
        int[] UniqueKey { get; }

        /// <summary>Sets the unique key of the source.</summary>
        void SetUniqueKey(int[] uniqueKey);

        /// <summary>Gets the child sources.</summary>
        IEventSourceInformations Children { get; }

        /// <summary>Gets the child source with the id.</summary>
        IEventSourceInformation GetSourceInfoByID(int id);

        /// <summary>Gets the name of the source.</summary>
        string Name { get; }
    }

    /// <summary>Gives an automation event source its parent.</summary>
    public interface IEventSourceParentInformation
    {
        /// <summary>Gets the parent source.</summary>
        IEventSourceInformation Parent { get; }

        /// <summary>Sets the parent source.</summary>
        void SetParent(IEventSourceInformation parent);
    }
}

namespace torneTec.Common.Automation.Implementation
{
    /// <summary>Provides automation objects for a context.</summary>
    public interface IAutomationObjectProviderWithContext
    {
    }
}
