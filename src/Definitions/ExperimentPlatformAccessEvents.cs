using System;
using System.Collections;

namespace torneTec.InterfaceDefinitions.PlatformManagement
{
    /// <summary>
    /// Arguments of the events about the platforms of a scope.
    /// </summary>
    public class ExperimentPlatformAccessBaseEventArgs : EventArgs
    {
        /// <summary>Gets or sets the scope of the platforms the event is about.</summary>
        public ExperimentPlatformAccessScope Scope { get; set; }
    }

    /// <summary>
    /// Arguments of the events about a single platform.
    /// </summary>
    public class ExperimentPlatformAccessEventArgs : ExperimentPlatformAccessBaseEventArgs
    {
        /// <summary>Gets or sets the experiment name of the platform.</summary>
        public string PlatformName { get; set; }
    }

    /// <summary>Handles an event about one experiment platform, given by its name.</summary>
    public delegate void ExperimentPlatformEventHandler(string platformName);

    /// <summary>Handles an event about several experiment platforms, given by their names.</summary>
    public delegate void ExperimentPlatformsEventHandler(IList platformNames);

    /// <summary>
    /// Arguments of the event raised before a platform is removed; a subscriber may cancel.
    /// </summary>
    public class RemovingPlatformEventArgs : EventArgs
    {
        /// <summary>Initializes a new instance.</summary>
        public RemovingPlatformEventArgs(IPlatformObject platformObject, PlatformObjectEventArgs.EventReason reason)
        {
            PlatformObject = platformObject;
            Reason = reason;
        }

        /// <summary>Gets the platform about to be removed.</summary>
        public IPlatformObject PlatformObject { get; }

        /// <summary>Gets why the platform is removed.</summary>
        public PlatformObjectEventArgs.EventReason Reason { get; }

        /// <summary>Gets or sets whether the removal is refused.</summary>
        public bool Cancel { get; set; }
    }
}
