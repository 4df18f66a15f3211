// Stand-in for the host's sequence controller: the contexts its sequences hand to their steps,
// the messages the steps collect on them and the progress bar they report to.
using System.Collections.Generic;
using System.Linq;
using torneTec.Common.MessageHandler;
using torneTec.ControlDesk.ProgressBar;
using torneTec.ControlDeskSequenceController.Enums;

namespace torneTec.ControlDeskSequenceController.Enums
{
    /// <summary>The outcome of an online calibration start.</summary>
    public enum OnlineCalibrationTransitionResults
    {
        /// <summary>The platforms went online.</summary>
        Success,
        /// <summary>The start was cancelled.</summary>
        Ignored,
        /// <summary>The start failed.</summary>
        Error,
    }
}

namespace torneTec.ControlDeskSequenceController.Interfaces
{
    /// <summary>The messages the steps of a sequence collect.</summary>
    public interface ICSCSequenceMessages
    {
        /// <summary>Gets whether any message was collected.</summary>
        bool ContainsMessages { get; }

        /// <summary>Adds the message.</summary>
        void AddMessage(IMessage message);

        /// <summary>Adds the messages of another sequence.</summary>
        void ImportMessages(ICSCSequenceMessages messages);

        /// <summary>Puts the collected messages under the parent message.</summary>
        void CollectMessages(IMessage parent);
    }

    /// <summary>The context of a local online calibration start.</summary>
    public interface ICSCContextStartLocalOnlineCalibration : ICSCContext
    {
        /// <summary>Gets or sets the platforms to start.</summary>
        string[] AffectedPlatforms { get; set; }

        /// <summary>Gets or sets the outcome of the memory synchronization.</summary>
        OnlineCalibrationTransitionResults TransitionResult { get; set; }

        /// <summary>Gets or sets whether the platform state dialog is left out.</summary>
        bool SuppressStateCheck { get; set; }

        /// <summary>Gets or sets whether the user cancelled the start.</summary>
        bool OnlineCalibrationCanceled { get; set; }
    }

    /// <summary>The context of a local online calibration stop.</summary>
    public interface ICSCContextStopLocalOnlineCalibration : ICSCContext
    {
        /// <summary>Gets or sets the platforms to stop.</summary>
        string[] AffectedPlatforms { get; set; }
    }

    /// <summary>The context of a local measurement start.</summary>
    public interface ICSCContextStartLocalMeasurement : ICSCContext
    {
        /// <summary>Gets or sets the platforms to start.</summary>
        string[] AffectedPlatforms { get; set; }

        /// <summary>Gets or sets the outcome of the start.</summary>
        MeasurementTransitionResults TransitionResult { get; set; }
    }

    /// <summary>The context of a local measurement stop.</summary>
    public interface ICSCContextStopLocalMeasurement : ICSCContext
    {
        /// <summary>Gets or sets the platforms to stop.</summary>
        string[] AffectedPlatforms { get; set; }
    }

    /// <summary>The context of a delayed adjustment start.</summary>
    public interface ICSCContextStartDelayedAdjustment : ICSCContext
    {
        /// <summary>Gets or sets the platforms concerned.</summary>
        string[] AffectedPlatforms { get; set; }
    }

    /// <summary>The context of a delayed adjustment stop.</summary>
    public interface ICSCContextStopDelayedAdjustment : ICSCContext
    {
        /// <summary>Gets or sets the platforms concerned.</summary>
        string[] AffectedPlatforms { get; set; }
    }

    /// <summary>The context of an internal delayed adjustment start.</summary>
    public interface ICSCContextStartInternalDelayedAdjustment : ICSCContext
    {
        /// <summary>Gets or sets the platforms concerned.</summary>
        string[] AffectedPlatforms { get; set; }
    }

    /// <summary>The context of an internal delayed adjustment stop.</summary>
    public interface ICSCContextStopInternalDelayedAdjustment : ICSCContext
    {
        /// <summary>Gets or sets the platforms concerned.</summary>
        string[] AffectedPlatforms { get; set; }
    }

    /// <summary>The context of an experiment load.</summary>
    public interface ICSCContextLoadExperiment : ICSCContext
    {
        /// <summary>Gets the experiment that is loaded.</summary>
        object Experiment { get; }
    }

    /// <summary>The context of an experiment import.</summary>
    public interface ICSCContextImportExperiment : ICSCContext
    {
        /// <summary>Gets the experiment that is imported.</summary>
        object Experiment { get; }
    }

    /// <summary>The context of an experiment removal.</summary>
    public interface ICSCContextRemoveExperiment : ICSCContext
    {
        /// <summary>Gets the experiment that is removed.</summary>
        object Experiment { get; }
    }

    /// <summary>Builds the parent messages of sequences.</summary>
    public static class SequenceMessages
    {
        /// <summary>Gets the message that heads the messages of a sequence run, or null when it collected none.</summary>
        public static BaseMessage GetParentMessage(SequenceTypes type, bool success, ICSCSequenceMessages messages)
        {
            return GetParentMessage(type, success, new[] { messages });
        }

        /// <summary>Gets the message that heads the messages of several runs of a sequence, or null when they collected none.</summary>
        public static BaseMessage GetParentMessage(SequenceTypes type, bool success, IEnumerable<ICSCSequenceMessages> messages)
        {
            if (messages == null || !messages.Any(m => m != null && m.ContainsMessages))
            {
                return null;
            }
            return success
                ? new BaseMessage((int)type, Severity.Success, "{0} succeeded.", type)
                : new BaseMessage((int)type, Severity.Error, "{0} failed.", type);
        }
    }

    /// <summary>The messages a sequence run collected.</summary>
    public class CSCSequenceMessages : ICSCSequenceMessages
    {
        /// <summary>Gets the collected messages in order.</summary>
        public List<IMessage> Messages { get; } = new List<IMessage>();

        /// <summary>Gets the message the collected messages were put under, or null.</summary>
        public IMessage Parent { get; private set; }

        /// <inheritdoc/>
        public bool ContainsMessages => Messages.Count > 0;

        /// <inheritdoc/>
        public void AddMessage(IMessage message)
        {
            if (message != null)
            {
                Messages.Add(message);
            }
        }

        /// <inheritdoc/>
        public void ImportMessages(ICSCSequenceMessages messages)
        {
            if (messages is CSCSequenceMessages other && other != this)
            {
                Messages.AddRange(other.Messages);
            }
        }

        /// <inheritdoc/>
        public void CollectMessages(IMessage parent)
        {
            Parent = parent;
        }
    }

    /// <summary>The progress bar of a sequence run: keeps the values the steps set.</summary>
    public class CSCProgressContext : IProgressContext
    {
        /// <inheritdoc/>
        public int Value { get; set; }

        /// <inheritdoc/>
        public int Minimum { get; set; }

        /// <inheritdoc/>
        public int Maximum { get; set; } = 100;

        /// <inheritdoc/>
        public bool IsIndeterminate { get; set; }

        /// <inheritdoc/>
        public string Status { get; set; } = string.Empty;
    }

    /// <summary>The context of a sequence run.</summary>
    public class CSCContext : ICSCContext
    {
        /// <inheritdoc/>
        public SequenceTypes SequenceType { get; internal set; }

        /// <inheritdoc/>
        public bool ContinueSequence { get; set; } = true;

        /// <inheritdoc/>
        public bool ForceRollbackForFailingStep { get; set; }

        /// <inheritdoc/>
        public ICSCSequenceMessages Messages { get; } = new CSCSequenceMessages();

        /// <inheritdoc/>
        public ICSCContext Parent { get; internal set; }

        /// <inheritdoc/>
        public IProgressContext ProgressBarContext { get; internal set; }
    }

    /// <summary>The context of a sequence run on some platforms.</summary>
    public class CSCPlatformsContext : CSCContext
    {
        /// <summary>Gets or sets the names of the platforms concerned.</summary>
        public string[] AffectedPlatforms { get; set; } = new string[0];
    }

    /// <summary>The context of a local online calibration start.</summary>
    public sealed class CSCContextStartLocalOnlineCalibration : CSCPlatformsContext, ICSCContextStartLocalOnlineCalibration
    {
        /// <inheritdoc/>
        public OnlineCalibrationTransitionResults TransitionResult { get; set; } = OnlineCalibrationTransitionResults.Success;

        /// <inheritdoc/>
        public bool SuppressStateCheck { get; set; }

        /// <inheritdoc/>
        public bool OnlineCalibrationCanceled { get; set; }
    }

    /// <summary>The context of a local online calibration stop.</summary>
    public sealed class CSCContextStopLocalOnlineCalibration : CSCPlatformsContext, ICSCContextStopLocalOnlineCalibration
    {
    }

    /// <summary>The context of a local measurement start.</summary>
    public sealed class CSCContextStartLocalMeasurement : CSCPlatformsContext, ICSCContextStartLocalMeasurement
    {
        /// <inheritdoc/>
        public MeasurementTransitionResults TransitionResult { get; set; } = MeasurementTransitionResults.Success;
    }

    /// <summary>The context of a local measurement stop.</summary>
    public sealed class CSCContextStopLocalMeasurement : CSCPlatformsContext, ICSCContextStopLocalMeasurement
    {
    }

    /// <summary>The context of a delayed adjustment start.</summary>
    public sealed class CSCContextStartDelayedAdjustment : CSCPlatformsContext, ICSCContextStartDelayedAdjustment
    {
    }

    /// <summary>The context of a delayed adjustment stop.</summary>
    public sealed class CSCContextStopDelayedAdjustment : CSCPlatformsContext, ICSCContextStopDelayedAdjustment
    {
    }

    /// <summary>The context of an internal delayed adjustment start.</summary>
    public sealed class CSCContextStartInternalDelayedAdjustment : CSCPlatformsContext, ICSCContextStartInternalDelayedAdjustment
    {
    }

    /// <summary>The context of an internal delayed adjustment stop.</summary>
    public sealed class CSCContextStopInternalDelayedAdjustment : CSCPlatformsContext, ICSCContextStopInternalDelayedAdjustment
    {
    }

    /// <summary>The context of a sequence run on an experiment.</summary>
    public class CSCExperimentContext : CSCContext
    {
        /// <summary>Gets or sets the experiment concerned.</summary>
        public object Experiment { get; set; }
    }

    /// <summary>The context of an experiment load.</summary>
    public sealed class CSCContextLoadExperiment : CSCExperimentContext, ICSCContextLoadExperiment
    {
    }

    /// <summary>The context of an experiment import.</summary>
    public sealed class CSCContextImportExperiment : CSCExperimentContext, ICSCContextImportExperiment
    {
    }

    /// <summary>The context of an experiment removal.</summary>
    public sealed class CSCContextRemoveExperiment : CSCExperimentContext, ICSCContextRemoveExperiment
    {
    }
}
