// Stand-in for the host's sequence controller: holds the experiment, online and measurement
// states that the sequences of the host set, and runs the sequences: each step raises the
// handlers the providers attached to it, in the order of the sequence.
using System;
using System.Collections.Generic;
using System.Linq;
using torneTec.Common.ServiceProviderInterfaces;
using torneTec.ControlDesk.ProgressBar;
using torneTec.ControlDeskSequenceController.Enums;

namespace torneTec.ControlDeskSequenceController.Enums
{
    /// <summary>The sequences of the host.</summary>
    public enum SequenceTypes
    {
        /// <summary>Loads an experiment.</summary>
        LoadExperiment,
        /// <summary>Closes an experiment.</summary>
        CloseExperiment,
        /// <summary>Imports an experiment into the project.</summary>
        ImportExperiment,
        /// <summary>Removes an experiment from the project.</summary>
        RemoveExperiment,
        /// <summary>Loads a project.</summary>
        LoadProject,
        /// <summary>Closes a project.</summary>
        CloseProject,
        /// <summary>Starts online calibration on all platforms.</summary>
        StartGlobalOnlineCalibration,
        /// <summary>Stops online calibration on all platforms.</summary>
        StopGlobalOnlineCalibration,
        /// <summary>Starts online calibration on some platforms.</summary>
        StartLocalOnlineCalibration,
        /// <summary>Stops online calibration on some platforms.</summary>
        StopLocalOnlineCalibration,
        /// <summary>Starts the measurement on all platforms.</summary>
        StartGlobalMeasurement,
        /// <summary>Stops the measurement on all platforms.</summary>
        StopGlobalMeasurement,
        /// <summary>Starts the measurement on some platforms.</summary>
        StartLocalMeasurement,
        /// <summary>Stops the measurement on some platforms.</summary>
        StopLocalMeasurement,
        /// <summary>Starts delayed adjustment.</summary>
        StartDelayedAdjustment,
        /// <summary>Stops delayed adjustment.</summary>
        StopDelayedAdjustment,
        /// <summary>Starts the internal delayed adjustment.</summary>
        StartInternalDelayedAdjustment,
        /// <summary>Stops the internal delayed adjustment.</summary>
        StopInternalDelayedAdjustment,
        /// <summary>Publishes the variable description of a platform.</summary>
        PublishVariableDescription,
        /// <summary>Withdraws the variable description of a platform.</summary>
        WithdrawVariableDescription,
        /// <summary>Changes the transport layer of a platform.</summary>
        ChangeTransportLayer,
        /// <summary>Reloads the variable description of a platform.</summary>
        ReloadVariableDescription,
        /// <summary>Activates a variable description of a platform.</summary>
        ActivateVariableDescription,
        /// <summary>Adds a variable description to a platform.</summary>
        AddVariableDescription,
        /// <summary>Deletes a variable description of a platform.</summary>
        DeleteVariableDescription,
        /// <summary>A sequence of the application itself.</summary>
        Application,
        /// <summary>Alias of LoadExperiment.</summary>
        stLoadExperiment = LoadExperiment,
        /// <summary>Alias of CloseExperiment.</summary>
        stCloseExperiment = CloseExperiment,
        /// <summary>Alias of LoadExperiment.</summary>
        ExperimentLoad = LoadExperiment,
        /// <summary>Alias of CloseExperiment.</summary>
        ExperimentClose = CloseExperiment,
        /// <summary>Alias of LoadExperiment (the steps the feature providers take part in).</summary>
        LoadExperimentFeatureProviders = LoadExperiment,
        /// <summary>Alias of StopGlobalOnlineCalibration.</summary>
        GlobalOnlineCalibrationStop = StopGlobalOnlineCalibration,
        /// <summary>Alias of StartGlobalMeasurement.</summary>
        GlobalMeasurementStart = StartGlobalMeasurement,
        /// <summary>Alias of StartLocalMeasurement.</summary>
        LocalMeasurementStart = StartLocalMeasurement,
        /// <summary>Alias of StopLocalMeasurement.</summary>
        LocalMeasurementStop = StopLocalMeasurement,
        /// <summary>Alias of StartInternalDelayedAdjustment.</summary>
        InternalDelayedAdjustmentStart = StartInternalDelayedAdjustment,
        /// <summary>Alias of StopInternalDelayedAdjustment.</summary>
        InternalDelayedAdjustmentStop = StopInternalDelayedAdjustment,
    }
}

namespace torneTec.ControlDeskSequenceController.Interfaces
{
    /// <summary>The states of the sequence controller.</summary>
    public interface ICSCStates
    {
        /// <summary>Gets whether an experiment is loaded.</summary>
        bool IsExperimentLoaded { get; }

        /// <summary>Gets whether the platforms are online.</summary>
        bool IsOnline { get; }

        /// <summary>Gets whether a measurement runs.</summary>
        bool IsMeasuring { get; }

        /// <summary>Gets whether adjustment is delayed.</summary>
        bool DelayedAdjustment { get; }

        /// <summary>Gets whether adjustment is delayed internally.</summary>
        bool InternalDelayedAdjustment { get; }
    }

    /// <summary>The context a sequence hands to its steps.</summary>
    public interface ICSCContext
    {
        /// <summary>Gets the sequence that runs.</summary>
        SequenceTypes SequenceType { get; }

        /// <summary>Gets or sets whether the sequence goes on after the current step; false fails it.</summary>
        bool ContinueSequence { get; set; }

        /// <summary>Gets or sets whether a failing step's own rollback runs too.</summary>
        bool ForceRollbackForFailingStep { get; set; }

        /// <summary>Gets the messages the steps collected.</summary>
        ICSCSequenceMessages Messages { get; }

        /// <summary>Gets the context of the sequence that runs this one, or null.</summary>
        ICSCContext Parent { get; }

        /// <summary>Gets the progress bar the steps report to.</summary>
        IProgressContext ProgressBarContext { get; }
    }

    /// <summary>A client of the sequence controller.</summary>
    public interface ICSCClientIdentity
    {
        /// <summary>Gets the name of the client.</summary>
        string Name { get; }
    }

    /// <summary>A step handler of a sequence.</summary>
    public delegate void CSCSequenceStepHandler(ICSCContext context);

    /// <summary>The steps of the load experiment sequence.</summary>
    public interface ICSCSequenceEventsLoadExperiment
    {
        /// <summary>Before the experiment is loaded.</summary>
        event CSCSequenceStepHandler PreLoadExperiment;

        /// <summary>The experiment is loaded.</summary>
        event CSCSequenceStepHandler LoadExperiment;

        /// <summary>The platforms of the experiment are created.</summary>
        event CSCSequenceStepHandler LoadExperimentInitializePlatforms;

        /// <summary>The platforms of the experiment are detected and connected.</summary>
        event CSCSequenceStepHandler LoadExperimentDetectAndConnectPlatforms;

        /// <summary>The platforms are told that the experiment is loaded.</summary>
        event CSCSequenceStepHandler LoadExperimentNotifyPlatforms;

        /// <summary>After the experiment is loaded.</summary>
        event CSCSequenceStepHandler PostLoadExperiment;
    }

    /// <summary>The steps of the close experiment sequence.</summary>
    public interface ICSCSequenceEventsCloseExperiment
    {
        /// <summary>Prepares the close while the platforms still exist.</summary>
        event CSCSequenceStepHandler PreCloseExperimentPreparation;

        /// <summary>Before the experiment is closed.</summary>
        event CSCSequenceStepHandler PreCloseExperiment;

        /// <summary>The platforms are told that the experiment closes.</summary>
        event CSCSequenceStepHandler CloseExperimentNotifyPlatforms;

        /// <summary>The experiment is closed.</summary>
        event CSCSequenceStepHandler CloseExperiment;

        /// <summary>The platforms of the experiment are removed.</summary>
        event CSCSequenceStepHandler RemovePlatforms;

        /// <summary>After the experiment is closed.</summary>
        event CSCSequenceStepHandler PostCloseExperiment;
    }

    /// <summary>A sequence of the host.</summary>
    public interface ICSCSequence
    {
        /// <summary>Creates the context to run the sequence with.</summary>
        ICSCContext CreateInitialContext();

        /// <summary>Runs the sequence with the context.</summary>
        CSCSequenceResult Run(ICSCContext context);
    }

    /// <summary>The sequence controller.</summary>
    [System.Runtime.InteropServices.Guid("FAEDE66F-3C09-4C53-90EB-E04F0FBE655F")]
    public interface ISequenceController
    {
        /// <summary>Gets the sequence of the type.</summary>
        ICSCSequence GetSequence(SequenceTypes type);

        /// <summary>Gets the context of the innermost sequence that runs, or null.</summary>
        ICSCContext CurrentContext { get; }
    }

    /// <summary>The outcome of a sequence run.</summary>
    public class CSCSequenceResult
    {
        /// <summary>Gets whether every step ran and none failed.</summary>
        public bool Success { get; internal set; }

        /// <summary>Gets the steps that had handlers, in the order they ran (rollbacks end in _rollback).</summary>
        public List<string> Steps { get; } = new List<string>();

        /// <summary>Gets the exception a step threw, or null.</summary>
        public Exception Error { get; internal set; }
    }

    /// <summary>A sequence of the host: named steps run in order.</summary>
    public partial class Sequence : ICSCSequence
    {
        private const string Rollback = "_rollback";

        private static readonly Dictionary<SequenceTypes, string[]> Steps = new Dictionary<SequenceTypes, string[]>
        {
            { SequenceTypes.LoadExperiment, new[] { "PreLoadExperiment", "LoadExperiment", "LoadExperimentInitializePlatforms", "LoadExperimentDetectAndConnectPlatforms", "LoadExperimentNotifyPlatforms", "PostLoadExperiment" } },
            { SequenceTypes.CloseExperiment, new[] { "PreCloseExperimentPreparation", "PreCloseExperiment", "CloseExperimentNotifyPlatforms", "CloseExperiment", "RemovePlatforms", "PostCloseExperiment" } },
            { SequenceTypes.ImportExperiment, new[] { "PostImportExperiment" } },
            { SequenceTypes.RemoveExperiment, new[] { "RemoveExperimentPreparation" } },
            { SequenceTypes.LoadProject, new[] { "PreLoadProject", "LoadProject", "PostLoadProject" } },
            { SequenceTypes.CloseProject, new[] { "PreCloseProject", "CloseProject", "PostCloseProject" } },
            { SequenceTypes.StartGlobalOnlineCalibration, new[] { "AnnounceGlobalOnlineCalibrationStarting", "PrepareGlobalOnlineCalibrationStart", "StartOnlineCalibrationOnPlatforms", "FinalizeGlobalOnlineCalibrationStart" } },
            { SequenceTypes.StopGlobalOnlineCalibration, new[] { "StopOnlineCalibrationOnPlatforms", "FinalizeGlobalOnlineCalibrationStop" } },
            { SequenceTypes.StartLocalOnlineCalibration, new[] { "PrepareLocalOnlineCalibrationStart", "EnsurePlatformConnection", "ActivateCalibration", "PerformMemorySynchronization", "CheckOnlineState", "SynchronizeClocks", "DisplayOnlineCalibrationStartSuccess", "FinalizeLocalOnlineCalibrationStart" } },
            { SequenceTypes.StopLocalOnlineCalibration, new[] { "PrepareLocalOnlineCalibrationStop", "DeactivateCalibration", "FinalizeLocalOnlineCalibrationStop" } },
            { SequenceTypes.StartGlobalMeasurement, new[] { "AnnounceGlobalMeasurementStarting", "PrepareGlobalMeasurementStart", "StartMeasurementOnPlatforms", "StartDataCollectionTimer" } },
            { SequenceTypes.StopGlobalMeasurement, new[] { "StopMeasurementOnPlatforms", "StopDataCollectionTimer" } },
            { SequenceTypes.StartLocalMeasurement, new[] { "CheckLicensesForLocalMeasurement", "PrepareLocalMeasurementStart", "FinalizePreSynchronization", "StartMeasurement", "FinalizeLocalMeasurementStart" } },
            { SequenceTypes.StopLocalMeasurement, new[] { "PrepareLocalMeasurementStop", "StopMeasurement", "CleanupMeasurement" } },
            { SequenceTypes.StartDelayedAdjustment, new[] { "StartDelayedAdjustment" } },
            { SequenceTypes.StopDelayedAdjustment, new[] { "StopDelayedAdjustment", "FinalizeDelayedAdjustment" } },
            { SequenceTypes.StartInternalDelayedAdjustment, new[] { "StartInternalDelayedAdjustment" } },
            { SequenceTypes.StopInternalDelayedAdjustment, new[] { "StopInternalDelayedAdjustment", "FinalizeInternalDelayedAdjustment" } },
            { SequenceTypes.PublishVariableDescription, new[] { "ProcessPlatformInformation", "CreateRasterService" } },
            { SequenceTypes.WithdrawVariableDescription, new[] { "DisengageFromVariableDescription" } },
            { SequenceTypes.ChangeTransportLayer, new[] { "SwitchTransportLayer" } },
            { SequenceTypes.ReloadVariableDescription, new[] { "PrepareReloadVariableDescription", "VariableDescriptionReloaded" } },
            { SequenceTypes.ActivateVariableDescription, new[] { "PrepareActivateVariableDescription", "VariableDescriptionActivateded" } },
            { SequenceTypes.AddVariableDescription, new[] { "PrepareAddVariableDescription", "VariableDescriptionAdded" } },
            { SequenceTypes.DeleteVariableDescription, new[] { "DeleteVariableDescription" } },
            { SequenceTypes.Application, new string[0] },
        };

        private readonly Dictionary<string, CSCSequenceStepHandler> handlers = new Dictionary<string, CSCSequenceStepHandler>();

        /// <summary>Initializes the sequence of the type.</summary>
        public Sequence(SequenceTypes type)
        {
            SequenceType = type;
        }

        /// <summary>Gets the sequence type.</summary>
        public SequenceTypes SequenceType { get; }

        /// <summary>Gets the names of the steps, in the order they run.</summary>
        public IReadOnlyList<string> StepNames => Steps[SequenceType];

        /// <summary>Describes each step that has handlers: the step and the classes of its handlers.</summary>
        public IEnumerable<string> Describe()
        {
            foreach (string step in StepNames.SelectMany(s => new[] { s, s + Rollback }))
            {
                if (handlers.TryGetValue(step, out CSCSequenceStepHandler handler) && handler != null)
                {
                    yield return SequenceType + "." + step + ": " + string.Join(", ", handler.GetInvocationList().Select(d => d.Method.DeclaringType.Name));
                }
            }
        }

        /// <summary>Gets or sets the controller that runs the sequence; it tracks the running contexts and the states.</summary>
        public SequenceController Controller { get; set; }

        /// <summary>Creates the sequence of the type with the step events of that type.</summary>
        public static Sequence Create(SequenceTypes type)
        {
            return CreateTyped(type) ?? new Sequence(type);
        }

        /// <inheritdoc/>
        public ICSCContext CreateInitialContext()
        {
            CSCContext context = NewContext();
            context.SequenceType = SequenceType;
            context.Parent = Controller?.CurrentContext;
            context.ProgressBarContext = context.Parent?.ProgressBarContext ?? new CSCProgressContext();
            return context;
        }

        /// <summary>Runs the steps with a new context; returns the names of the steps that had handlers.</summary>
        public List<string> Run()
        {
            return Run(CreateInitialContext()).Steps;
        }

        /// <summary>
        /// Runs the steps in order. A step fails when a handler throws or sets ContinueSequence to
        /// false; then the rollbacks of the steps done before it run in reverse order (and the
        /// failing step's own rollback first when it set ForceRollbackForFailingStep).
        /// </summary>
        public CSCSequenceResult Run(ICSCContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }
            var result = new CSCSequenceResult { Success = true };
            var done = new List<string>();
            Controller?.Enter(context);
            try
            {
                foreach (string step in Steps[SequenceType])
                {
                    context.ForceRollbackForFailingStep = false;
                    try
                    {
                        Raise(step, context, result);
                    }
                    catch (Exception ex)
                    {
                        result.Error = ex;
                        context.ContinueSequence = false;
                    }
                    if (!context.ContinueSequence)
                    {
                        result.Success = false;
                        if (context.ForceRollbackForFailingStep)
                        {
                            done.Add(step);
                        }
                        for (int i = done.Count - 1; i >= 0; i--)
                        {
                            try
                            {
                                Raise(done[i] + Rollback, context, result);
                            }
                            catch (Exception ex)
                            {
                                result.Error = result.Error ?? ex;
                            }
                        }
                        break;
                    }
                    done.Add(step);
                }
            }
            finally
            {
                Controller?.Leave(context, result.Success);
                Controller?.Log?.Invoke("Sequence " + typeof(SequenceTypes).GetFields().First(f => f.IsStatic && f.GetValue(null).Equals(SequenceType)).Name + ": " + (result.Success ? "done" : "failed") + " (" + string.Join(", ", result.Steps) + ")" + (result.Error == null ? string.Empty : ": " + result.Error.GetType().Name + " " + result.Error.Message));
            }
            return result;
        }

        /// <summary>Creates the context of this sequence type.</summary>
        protected virtual CSCContext NewContext()
        {
            return new CSCContext();
        }

        /// <summary>Attaches the handler to the step.</summary>
        protected void Add(string step, CSCSequenceStepHandler handler)
        {
            handlers.TryGetValue(step, out CSCSequenceStepHandler existing);
            handlers[step] = existing + handler;
        }

        /// <summary>Detaches the handler from the step.</summary>
        protected void Remove(string step, CSCSequenceStepHandler handler)
        {
            handlers.TryGetValue(step, out CSCSequenceStepHandler existing);
            handlers[step] = existing - handler;
        }

        private void Raise(string step, ICSCContext context, CSCSequenceResult result)
        {
            if (handlers.TryGetValue(step, out CSCSequenceStepHandler handler) && handler != null)
            {
                result.Steps.Add(step);
                handler(context);
            }
        }
    }

    /// <summary>Helpers for the sequence controller.</summary>
    public static class CSCUtility
    {
        /// <summary>Gets the states of the sequence controller service.</summary>
        public static ICSCStates GetStates()
        {
            return new SpServiceProvider().GetService(typeof(ISequenceController).GUID) as ICSCStates;
        }

        /// <summary>Applies the action to the sequence of the type, when there is one.</summary>
        public static void ApplyActionOnSequence<T>(SequenceTypes type, Action<T> action) where T : class
        {
            if ((new SpServiceProvider().GetService(typeof(ISequenceController).GUID) as ISequenceController)?.GetSequence(type) is T sequence)
            {
                action(sequence);
            }
        }
    }

    /// <summary>The host's sequence controller.</summary>
    public class SequenceController : ISequenceController, ICSCStates
    {
        private readonly Dictionary<SequenceTypes, Sequence> sequences = new Dictionary<SequenceTypes, Sequence>();
        private readonly Stack<ICSCContext> running = new Stack<ICSCContext>();

        /// <inheritdoc/>
        public ICSCSequence GetSequence(SequenceTypes type)
        {
            if (!sequences.TryGetValue(type, out Sequence sequence))
            {
                sequences[type] = sequence = Sequence.Create(type);
                sequence.Controller = this;
            }
            return sequence;
        }

        /// <inheritdoc/>
        public ICSCContext CurrentContext => running.Count > 0 ? running.Peek() : null;

        /// <summary>Gets or sets what receives a line for each sequence run: its result and the steps that had handlers.</summary>
        public Action<string> Log { get; set; }

        /// <summary>Describes the steps of all sequences that have handlers.</summary>
        public IEnumerable<string> Describe()
        {
            return sequences.OrderBy(s => s.Key.ToString()).SelectMany(s => s.Value.Describe());
        }

        /// <summary>Runs the sequence of the type and sets the state it leads to; returns the steps that had handlers.</summary>
        public List<string> Run(SequenceTypes type)
        {
            return Run(type, null).Steps;
        }

        /// <summary>Runs the sequence of the type on the platforms (when its context names platforms) and sets the state it leads to.</summary>
        public CSCSequenceResult Run(SequenceTypes type, IEnumerable<string> affectedPlatforms)
        {
            ICSCSequence sequence = GetSequence(type);
            ICSCContext context = sequence.CreateInitialContext();
            if (affectedPlatforms != null && context is CSCPlatformsContext platformsContext)
            {
                platformsContext.AffectedPlatforms = affectedPlatforms.ToArray();
            }
            return sequence.Run(context);
        }

        /// <summary>Marks the context as running; a load marks the experiment as loaded while it runs.</summary>
        internal void Enter(ICSCContext context)
        {
            running.Push(context);
            if (context.SequenceType == SequenceTypes.LoadExperiment)
            {
                IsExperimentLoaded = true;
            }
        }

        /// <summary>Ends the running context and sets the state its sequence leads to.</summary>
        internal void Leave(ICSCContext context, bool success)
        {
            running.Pop();
            bool topLevel = context.Parent == null;
            switch (context.SequenceType)
            {
                case SequenceTypes.LoadExperiment:
                    IsExperimentLoaded = success;
                    break;
                case SequenceTypes.CloseExperiment:
                    IsExperimentLoaded = !success && IsExperimentLoaded;
                    break;
                case SequenceTypes.StartGlobalOnlineCalibration:
                case SequenceTypes.StartLocalOnlineCalibration when topLevel:
                    IsOnline |= success;
                    break;
                case SequenceTypes.StopGlobalOnlineCalibration:
                case SequenceTypes.StopLocalOnlineCalibration when topLevel:
                    IsOnline &= !success;
                    break;
                case SequenceTypes.StartGlobalMeasurement:
                case SequenceTypes.StartLocalMeasurement when topLevel:
                    IsMeasuring |= success;
                    break;
                case SequenceTypes.StopGlobalMeasurement:
                case SequenceTypes.StopLocalMeasurement when topLevel:
                    IsMeasuring &= !success;
                    break;
                case SequenceTypes.StartDelayedAdjustment:
                    DelayedAdjustment |= success;
                    break;
                case SequenceTypes.StopDelayedAdjustment:
                    DelayedAdjustment &= !success;
                    break;
                case SequenceTypes.StartInternalDelayedAdjustment:
                    InternalDelayedAdjustment |= success;
                    break;
                case SequenceTypes.StopInternalDelayedAdjustment:
                    InternalDelayedAdjustment &= !success;
                    break;
            }
        }

        /// <inheritdoc/>
        public bool IsExperimentLoaded { get; set; }

        /// <inheritdoc/>
        public bool IsOnline { get; set; }

        /// <inheritdoc/>
        public bool IsMeasuring { get; set; }

        /// <inheritdoc/>
        public bool DelayedAdjustment { get; set; }

        /// <inheritdoc/>
        public bool InternalDelayedAdjustment { get; set; }
    }
}
