// Stand-in for the host's sequence controller: holds the experiment, online and measurement
// states that the sequences of the host set, and runs the sequences: each step raises the
// handlers the providers attached to it, in the order of the sequence.
using System;
using System.Collections.Generic;
using torneTec.Common.ServiceProviderInterfaces;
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
        /// <summary>Alias of LoadExperiment.</summary>
        stLoadExperiment = LoadExperiment,
        /// <summary>Alias of CloseExperiment.</summary>
        stCloseExperiment = CloseExperiment,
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

        /// <summary>After the experiment is loaded.</summary>
        event CSCSequenceStepHandler PostLoadExperiment;
    }

    /// <summary>The steps of the close experiment sequence.</summary>
    public interface ICSCSequenceEventsCloseExperiment
    {
        /// <summary>Before the experiment is closed.</summary>
        event CSCSequenceStepHandler PreCloseExperiment;

        /// <summary>After the experiment is closed.</summary>
        event CSCSequenceStepHandler PostCloseExperiment;
    }

    /// <summary>The sequence controller.</summary>
    [System.Runtime.InteropServices.Guid("FAEDE66F-3C09-4C53-90EB-E04F0FBE655F")]
    public interface ISequenceController
    {
        /// <summary>Gets the sequence of the type.</summary>
        object GetSequence(SequenceTypes type);
    }

    /// <summary>A sequence of the host: named steps run in order.</summary>
    public class Sequence : ICSCSequenceEventsLoadExperiment, ICSCSequenceEventsCloseExperiment, ICSCContext
    {
        private static readonly Dictionary<SequenceTypes, string[]> Steps = new Dictionary<SequenceTypes, string[]>
        {
            { SequenceTypes.LoadExperiment, new[] { "PreLoadExperiment", "PostLoadExperiment" } },
            { SequenceTypes.CloseExperiment, new[] { "PreCloseExperiment", "PostCloseExperiment" } },
        };

        private readonly Dictionary<string, CSCSequenceStepHandler> handlers = new Dictionary<string, CSCSequenceStepHandler>();

        /// <summary>Initializes the sequence of the type.</summary>
        public Sequence(SequenceTypes type)
        {
            SequenceType = type;
        }

        /// <inheritdoc/>
        public SequenceTypes SequenceType { get; }

        /// <summary>Runs the steps in order; returns the names of the steps that had handlers.</summary>
        public List<string> Run()
        {
            var ran = new List<string>();
            foreach (string step in Steps[SequenceType])
            {
                if (handlers.TryGetValue(step, out CSCSequenceStepHandler handler) && handler != null)
                {
                    handler(this);
                    ran.Add(step);
                }
            }
            return ran;
        }

        private void Add(string step, CSCSequenceStepHandler handler)
        {
            handlers.TryGetValue(step, out CSCSequenceStepHandler existing);
            handlers[step] = existing + handler;
        }

        private void Remove(string step, CSCSequenceStepHandler handler)
        {
            handlers.TryGetValue(step, out CSCSequenceStepHandler existing);
            handlers[step] = existing - handler;
        }

        /// <inheritdoc/>
        public event CSCSequenceStepHandler PreLoadExperiment { add => Add(nameof(PreLoadExperiment), value); remove => Remove(nameof(PreLoadExperiment), value); }

        /// <inheritdoc/>
        public event CSCSequenceStepHandler PostLoadExperiment { add => Add(nameof(PostLoadExperiment), value); remove => Remove(nameof(PostLoadExperiment), value); }

        /// <inheritdoc/>
        public event CSCSequenceStepHandler PreCloseExperiment { add => Add(nameof(PreCloseExperiment), value); remove => Remove(nameof(PreCloseExperiment), value); }

        /// <inheritdoc/>
        public event CSCSequenceStepHandler PostCloseExperiment { add => Add(nameof(PostCloseExperiment), value); remove => Remove(nameof(PostCloseExperiment), value); }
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

        /// <inheritdoc/>
        public object GetSequence(SequenceTypes type)
        {
            if (!sequences.TryGetValue(type, out Sequence sequence))
            {
                sequences[type] = sequence = new Sequence(type);
            }
            return sequence;
        }

        /// <summary>Runs the sequence of the type and sets the experiment state it leads to.</summary>
        public List<string> Run(SequenceTypes type)
        {
            if (type == SequenceTypes.LoadExperiment)
            {
                IsExperimentLoaded = true;
            }
            List<string> ran = ((Sequence)GetSequence(type)).Run();
            if (type == SequenceTypes.CloseExperiment)
            {
                IsExperimentLoaded = false;
            }
            return ran;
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
