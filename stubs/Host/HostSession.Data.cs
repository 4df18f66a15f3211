// The host stand-in's experiment data: experiments and the project saved to and loaded from files
// (the host's part of the file, its navigator items, and the plug-in's part, which the plug-in
// reads and writes through the host's events), old experiments opened, and any host sequence run
// with its context.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using torneTec;
using torneTec.Common.FeatureManager;
using torneTec.Common.Serialization;
using torneTec.ControlDesk.VariablesManagementInterfaces.Model;
using torneTec.ControlDeskSequenceController.Enums;
using torneTec.ControlDeskSequenceController.Interfaces;
using torneTec.InterfaceDefinitions.PlatformManagement;

namespace Host
{
    /// <summary>A running host with the plug-in loaded: saving and loading, sequences.</summary>
    public partial class HostSession
    {
        private const string PlugInSection = "PlatformManagement";
        private readonly Dictionary<string, HostVariableDescription> variableDescriptions = new Dictionary<string, HostVariableDescription>();

        private bool ExecuteData(string command, string[] args)
        {
            switch (command + " " + Arg(args, 0))
            {
                case "experiment save":
                    HostExperiment experiment = ProjectExperimentSupport.Project.ActiveExperiment ?? throw new InvalidOperationException("No experiment is open.");
                    experiment.WorkingRoot = Path.GetDirectoryName(Path.GetFullPath(args[1]));
                    Save(args[1], experiment.Name, true, experiment.PlatformRoot);
                    return true;
                case "experiment load":
                case "experiment legacy":
                    Load(args[1], args[0] == "legacy");
                    return true;
                case "project add":
                    output.WriteLine("Project platform " + ProjectExperimentSupport.AddPlatformToProject(Platform(args[1]))?.DisplayName);
                    return true;
                case "project save":
                    Save(args[1], ProjectExperimentSupport.Project.Name, false, ProjectExperimentSupport.Project.PlatformRoot);
                    return true;
                case "project load":
                    LoadProject(args[1]);
                    return true;
            }
            if (command == "sequence")
            {
                RunSequence(Parse<SequenceTypes>(args[0]), args.Skip(1).ToArray());
                return true;
            }
            return false;
        }

        /// <summary>Writes the file: the name, the plug-in's section (raised save event) and the navigator items below the root.</summary>
        private void Save(string file, string name, bool experiment, HostNavigatorItem root)
        {
            var stream = new XMLSerializeClass();
            stream.OpenStream(StreamMode.Create, Path.GetFullPath(file));
            stream.WriteData("Name", name);
            stream.WriteData("creator", "Host stand-in");
            string section = PlugInSection;
            stream.OpenSection(ref section);
            ProjectExperimentSupport.Serialize(stream, experiment, true);
            ToRoot(stream);
            section = "Navigator";
            stream.OpenSection(ref section);
            WriteItems(stream, root);
            stream.CloseStream();
            output.WriteLine((experiment ? "Experiment " : "Project ") + name + " saved to " + file);
        }

        private static void WriteItems(XMLSerializeClass stream, HostNavigatorItem parent)
        {
            foreach (HostNavigatorItem item in parent.Children.Where(x => !x.ToBeDeleted))
            {
                stream.NewSection("Item");
                stream.WriteData("Kind", item.Kind);
                stream.WriteData("Name", item.Name);
                stream.WriteData("DisplayName", item.DisplayName);
                stream.WriteData("Flags", item.ExtendedFlags);
                stream.WriteData("Icons", item.Icon + "," + item.StateIcon);
                WriteItems(stream, item);
                stream.CloseSection();
            }
        }

        /// <summary>
        /// Opens an experiment file through the LoadExperiment sequence: an old experiment is handed to the
        /// plug-in before the sequence; a saved one is read in its LoadExperiment step (plug-in section, then items).
        /// </summary>
        private void Load(string file, bool legacy)
        {
            XMLSerializeClass stream = Open(file);
            string name = Read(stream, "Name") ?? Path.GetFileNameWithoutExtension(file);
            if (legacy)
            {
                ProjectExperimentSupport.Serialize(stream, true, false, true);
                Experiment("new", name);
                return;
            }
            CSCSequenceStepHandler read = context =>
            {
                HostExperiment experiment = ProjectExperimentSupport.Project.ActiveExperiment;
                experiment.WorkingRoot = Path.GetDirectoryName(Path.GetFullPath(file));
                ReadFile(stream, true, experiment.PlatformRoot);
            };
            var steps = (ICSCSequenceEventsLoadExperiment)SequenceController.GetSequence(SequenceTypes.LoadExperiment);
            steps.LoadExperiment += read;
            try
            {
                Experiment("new", name);
            }
            finally
            {
                steps.LoadExperiment -= read;
            }
        }

        /// <summary>Opens a project file: the open experiment and project close, the project is read in the LoadProject sequence's LoadProject step.</summary>
        private void LoadProject(string file)
        {
            XMLSerializeClass stream = Open(file);
            if (SequenceController.IsExperimentLoaded)
            {
                Experiment("close", null);
            }
            SequenceController.Run(SequenceTypes.CloseProject, null);
            HostProject.Current = new HostProject(Read(stream, "Name") ?? Path.GetFileNameWithoutExtension(file));
            CSCSequenceStepHandler read = context => ReadFile(stream, false, HostProject.Current.PlatformRoot);
            var steps = (ICSCSequenceEventsLoadProject)SequenceController.GetSequence(SequenceTypes.LoadProject);
            steps.LoadProject += read;
            try
            {
                SequenceController.Run(SequenceTypes.LoadProject, null);
            }
            finally
            {
                steps.LoadProject -= read;
            }
        }

        private static XMLSerializeClass Open(string file)
        {
            var stream = new XMLSerializeClass();
            if (stream.OpenStream(StreamMode.Read, Path.GetFullPath(file)) != 0)
            {
                throw new FileNotFoundException("No file " + file);
            }
            return stream;
        }

        /// <summary>Raises the read event with the plug-in's section, then inserts the stored navigator items.</summary>
        private void ReadFile(XMLSerializeClass stream, bool experiment, HostNavigatorItem root)
        {
            ProjectExperimentSupport.PlatformByName = name => ((IExperimentPlatformAccess)FeatureManager.GetFeature("AddPlatform")).GetPlatform(name);
            string section = PlugInSection;
            if (stream.OpenSection(ref section) == 0)
            {
                ProjectExperimentSupport.Serialize(stream, experiment, false);
                ToRoot(stream);
            }
            section = "Navigator";
            if (stream.OpenSection(ref section) == 0)
            {
                ReadItems(stream, root);
            }
            stream.CloseStream();
        }

        private void ReadItems(XMLSerializeClass stream, HostNavigatorItem parent)
        {
            string section = null;
            while (stream.OpenSection(ref section) == 0)
            {
                int[] icons = (Read(stream, "Icons") ?? "0,0").Split(',').Select(int.Parse).ToArray();
                var item = new HostNavigatorItem(Parse<HostNavigatorItemKind>(Read(stream, "Kind")), Read(stream, "Name"), Read(stream, "DisplayName"))
                {
                    ExtendedFlags = int.Parse(Read(stream, "Flags") ?? "0"),
                    Icon = icons[0],
                    StateIcon = icons[1],
                    Domain = parent.Top().Kind == HostNavigatorItemKind.Project ? ItemDomain.Project : ItemDomain.LocalExperiment,
                };
                int bound = ProjectExperimentSupport.InsertItem(item, parent);
                output.WriteLine("Inserted [" + item.Kind + "] " + item.DisplayName + (bound == 1 ? ": bound" : ": not bound"));
                ReadItems(stream, item);
                stream.CloseSection();
                section = null;
            }
        }

        private static string Read(IDSSerialize stream, string key)
        {
            return stream.ReadData(ref key, out object value) == 0 ? value as string : null;
        }

        private static void ToRoot(IDSSerialize stream)
        {
            while (stream.SectionName.Length > 0)
            {
                stream.CloseSection();
            }
        }

        /// <summary>Finds a platform of the plug-in by display name or id, else a detected device by name.</summary>
        private IPlatformObject Platform(string name)
        {
            return (IPlatformObject)Convert(name, typeof(IPlatformObject)) ?? throw new ArgumentException("No platform " + name);
        }

        /// <summary>
        /// Runs the sequence with a context of its type: a platform argument is its id (PlatformId or AffectedPlatforms),
        /// key=value sets a context property (a variable description by its name, kept for later sequences).
        /// </summary>
        private void RunSequence(SequenceTypes type, string[] args)
        {
            ICSCSequence sequence = SequenceController.GetSequence(type);
            ICSCContext context = sequence.CreateInitialContext();
            foreach (string arg in args)
            {
                string[] pair = arg.Contains("=") ? arg.Split(new[] { '=' }, 2) : new[] { context.GetType().GetProperty("PlatformId") != null ? "PlatformId" : "AffectedPlatforms", arg };
                var property = context.GetType().GetProperty(pair[0]) ?? throw new ArgumentException("The context of " + type + " has no " + pair[0]);
                object value = pair[1];
                if (typeof(IVariableDescription).IsAssignableFrom(property.PropertyType) || typeof(IVDVariableDescription).IsAssignableFrom(property.PropertyType))
                {
                    value = variableDescriptions.TryGetValue(pair[1], out HostVariableDescription known) ? known : variableDescriptions[pair[1]] = new HostVariableDescription(pair[1]);
                }
                else if (pair[0] == "PlatformId" || pair[0] == "AffectedPlatforms")
                {
                    string id = Platform(pair[1]).PoExperimentName;
                    value = pair[0] == "PlatformId" ? (object)id : new[] { id };
                }
                else
                {
                    value = Convert(pair[1], property.PropertyType);
                }
                property.SetValue(context, value);
            }
            sequence.Run(context);
        }
    }
}
