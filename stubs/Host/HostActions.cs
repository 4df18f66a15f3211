// The host stand-in's user actions: experiments, the navigator tree and its menus, menu and toolbar
// commands, detected devices, dialog answers, automation and feature switches, automation calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using torneTec;
using torneTec.Common.Automation;
using torneTec.Common.FeatureManager;
using torneTec.Common.MessageHandler;
using torneTec.ControlDeskSequenceController.Enums;
using torneTec.ControlDeskSequenceController.Interfaces;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.Internal;
using torneTec.PlatformObjects.Devices;


namespace Host
{
    /// <summary>A running host with the plug-in loaded: the user's actions.</summary>
    public partial class HostSession
    {
        private const int CheckBoxFlag = 1024;
        private const int CheckedFlag = 2048;

        private HostCommandManager Commands => (HostCommandManager)FeatureManager.Coordinator.CommandManager;

        private bool ExecuteAction(string command, string[] args)
        {
            if (ExecuteData(command, args))
            {
                return true;
            }
            switch (command)
            {
                case "experiment":
                    Experiment(args[0], Arg(args, 1));
                    return true;
                case "tree":
                    output.Write(ProjectExperimentSupport.Dump());
                    return true;
                case "command":
                    output.WriteLine("Command " + args[0] + (Commands.Execute(int.Parse(args[0])) ? " done" : Commands.Ids.Contains(int.Parse(args[0])) ? ": disabled" : ": no handler"));
                    return true;
                case "ui":
                    output.WriteLine(Commands.UpdateUi(int.Parse(args[0]), out bool enabled, out string text)
                        ? "Command " + args[0] + ": enabled " + enabled + (string.IsNullOrEmpty(text) ? string.Empty : " \"" + text + "\"")
                        : "Command " + args[0] + ": no handler");
                    return true;
                case "menu":
                    NavigatorMenu(Item(args[0]), Arg(args, 1));
                    return true;
                case "remove":
                    output.WriteLine((ProjectExperimentSupport.RequestRemove(Item(args[0])) ? "Removed " : "Kept ") + args[0]);
                    return true;
                case "select":
                    ProjectExperimentSupport.SelectNavigatorItem(Item(args[0]));
                    output.WriteLine("Selected " + args[0]);
                    return true;
                case "check":
                    HostNavigatorItem checkItem = Item(args[0]);
                    checkItem.ExtendedFlags = args[1] == "on" ? checkItem.ExtendedFlags | CheckedFlag : checkItem.ExtendedFlags & ~CheckedFlag;
                    output.WriteLine("Checkbox " + args[0] + ": " + ((checkItem.ExtendedFlags & CheckedFlag) != 0 ? "on" : "off"));
                    return true;
                case "detect":
                    IPlatformObject device = HostDevices.Detect(FeatureManager, Parse<PfmPlatformType>(args[0]), args[1], args.Skip(2).ToArray());
                    output.WriteLine("Detected " + device.ProvidedPlatformType + " " + device.PoName);
                    return true;
                case "devicemenu":
                    DeviceMenu(args[0], Arg(args, 1));
                    return true;
                case "answer":
                    MessageLog.Answers.Enqueue(new[] { args[0].ToLowerInvariant(), args.Length > 1 ? string.Join(" ", args.Skip(1)) : null });
                    output.WriteLine("Answer queued: " + string.Join(" ", args));
                    return true;
                case "automation":
                    AutomationFlag.IsAutomated = args[0] == "on";
                    output.WriteLine("Automation " + AutomationFlag.IsAutomated);
                    return true;
                case "feature":
                    DSFeatureManager.SetFeatureValue(args[0], args[1] == "on");
                    output.WriteLine("Feature " + args[0] + " " + DSFeatureManager.IsFeatureEnabled(args[0]));
                    return true;
                case "call":
                    output.WriteLine(args[0] + "." + args[1] + ": " + Show(Call(CallTarget(args[0]), args[1], args.Skip(2).ToArray())));
                    return true;
            }
            return ExecutePlatform(command, args) || ExecuteWatch(command, args);
        }

        /// <summary>Opens a new experiment or closes the active one through the host's sequences.</summary>
        private void Experiment(string action, string name)
        {
            HostProject project = ProjectExperimentSupport.Project;
            HostExperiment experiment = project.ActiveExperiment;
            if (action == "new")
            {
                if (experiment != null && SequenceController.IsExperimentLoaded)
                {
                    Experiment("close", null);
                }
                experiment = project.AddExperiment(name, true);
            }
            else if (action != "close" || experiment == null)
            {
                output.WriteLine("Usage: experiment new <name> | experiment close (with an experiment open)");
                return;
            }
            SequenceTypes type = action == "new" ? SequenceTypes.LoadExperiment : SequenceTypes.CloseExperiment;
            ICSCSequence sequence = SequenceController.GetSequence(type);
            ICSCContext context = sequence.CreateInitialContext();
            if (context is CSCExperimentContext experimentContext)
            {
                experimentContext.Experiment = experiment;
            }
            if (((Sequence)sequence).Run(context).Success && action == "close")
            {
                project.ActiveExperiment = null;
            }
        }

        /// <summary>Prints the context menu of the item, or runs one of its entries.</summary>
        private void NavigatorMenu(HostNavigatorItem item, string id)
        {
            if (id != null)
            {
                output.WriteLine("Menu " + item.Name + " " + id + (ProjectExperimentSupport.ExecuteCommand(int.Parse(id), item) ? " done" : ": not handled"));
                return;
            }
            ProvideCommandsEventArgs menu = ProjectExperimentSupport.RequestCommands(item);
            output.WriteLine("Menu " + item.Name + ":");
            for (int i = 0; i < menu.Ids.Count; i++)
            {
                output.WriteLine("  " + menu.Ids[i] + " " + menu.Commands[i]);
            }
        }

        /// <summary>Prints the platform tree's context menu of a detected device, or runs one of its entries.</summary>
        private void DeviceMenu(string name, string id)
        {
            IPlatformObject platform = ((IPlatformObjectAccess)FeatureManager.PlatformObjectAccess).GetPlatformObject(name) ?? throw new ArgumentException("No device " + name);
            FeatureManager.SelectedPlatform = name;
            string nodeType = platform is IPlatformGroup ? "MpSystem" : "ProcessorBoard";
            var menus = ((HostContextMenuProvider)FeatureManager.GetFeature(PlatformManagementConstants.s_FeatureProviderContextmenuProvider)).RequestMenu(new HostHardwareNode(nodeType)).MenuItems;
            if (id == null)
            {
                output.WriteLine("Device menu " + name + ":");
            }
            foreach (var menu in menus)
            {
                var invoke = (IContextMenuInvoke)menu.Key;
                foreach (XmlElement entry in menu.Value.GetElementsByTagName("Item"))
                {
                    int command = int.Parse(entry.GetAttribute("Id"));
                    if (id == null)
                    {
                        output.WriteLine("  " + command + " " + invoke.GetMenuItemText(nodeType, name, command, 0) + (invoke.GetMenuItemEnabled(this, nodeType, name, command, 0) ? string.Empty : " (disabled)"));
                    }
                    else if (command == int.Parse(id) && !invoke.GetMenuItemEnabled(this, nodeType, name, command, 0))
                    {
                        output.WriteLine("Device menu " + name + " " + id + ": disabled");
                    }
                    else if (command == int.Parse(id))
                    {
                        invoke.InvokeMenuCommand(nodeType, name, command, 0);
                        output.WriteLine("Device menu " + name + " " + id + " done");
                    }
                }
            }
        }

        /// <summary>Finds a navigator item by name or display name, in the active experiment first; "parent/child" finds a child of an item.</summary>
        private HostNavigatorItem Item(string name)
        {
            HostProject project = ProjectExperimentSupport.Project;
            var items = (project.ActiveExperiment?.Items ?? Enumerable.Empty<HostNavigatorItem>())
                .Concat(project.RootItem.Descendants()).Concat(project.Experiments.SelectMany(x => x.Items)).ToList();
            int slash = name.LastIndexOf('/');
            return items.FirstOrDefault(x => x.Name == name) ?? items.FirstOrDefault(x => x.DisplayName == name)
                ?? items.FirstOrDefault(x => string.Equals(x.DisplayName, name, StringComparison.OrdinalIgnoreCase))
                ?? (slash > 0 ? Item(name.Substring(0, slash)).Children.FirstOrDefault(x => x.Name == name.Substring(slash + 1) || x.DisplayName == name.Substring(slash + 1)) : null)
                ?? throw new ArgumentException("No navigator item " + name);
        }

        /// <summary>Calls a public member of the object (or of an interface it implements) as an automation client does; with out or ref parameters the result is followed by their values.</summary>
        private object Call(object target, string member, string[] args)
        {
            var type = target.GetType();
            var candidates = type.GetInterfaces().SelectMany(i => i.GetMethods())
                .Concat(type.GetMethods(BindingFlags.Public | BindingFlags.Instance))
                .Where(m => m.Name == member || m.Name == "get_" + member)
                .Where(m => m.GetParameters().Count(p => !p.IsOptional && !p.IsOut) <= args.Length && m.GetParameters().Length >= args.Length)
                .OrderBy(m => m.GetParameters().Length).ToList();
            // The first candidate whose parameters take the typed arguments is called.
            object[] values = null;
            MethodInfo method = candidates.FirstOrDefault(m => (values = Arguments(m, args)) != null) ?? throw new MissingMemberException(type.Name, member);
            try
            {
                object result = method.Invoke(target, values);
                // A method that answers through one out parameter gives that value; with more out or ref
                // parameters the result is followed by their values.
                ParameterInfo[] parameters = method.GetParameters();
                ParameterInfo[] outs = parameters.Where(p => p.IsOut).ToArray();
                return method.ReturnType == typeof(void) && outs.Length == 1 ? values[outs[0].Position]
                    : parameters.Any(p => p.ParameterType.IsByRef) ? new[] { result }.Concat(values.Where((v, i) => parameters[i].ParameterType.IsByRef)).ToArray() : result;
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
        }

        /// <summary>Converts the typed arguments to the method's parameters (an object parameter named for a platform takes the platform of the name; defaults for the rest); null when one does not convert.</summary>
        private object[] Arguments(MethodInfo method, string[] args)
        {
            try
            {
                return method.GetParameters().Select((p, i) => i >= args.Length ? (p.IsOut ? null : p.DefaultValue)
                    : p.ParameterType == typeof(object) && p.Name.IndexOf("platform", StringComparison.OrdinalIgnoreCase) >= 0 ? Convert(args[i], typeof(IPlatformObject)) ?? args[i]
                    : Convert(args[i], p.ParameterType)).ToArray();
            }
            catch (Exception ex) when (ex is ArgumentException || ex is FormatException || ex is InvalidCastException)
            {
                return null;
            }
        }

        /// <summary>
        /// Converts a typed argument to the parameter type: text, number, bool, enum name, platform name (also for an
        /// object parameter), comma list; "strings:a,b" and "longs:1,2" give the host's string and number collections; a
        /// dictionary parameter gets the host's verification information (context and message wrapper).
        /// </summary>
        private object Convert(string text, Type type)
        {
            if (text == "null")
            {
                return null;
            }
            if (text.StartsWith("strings:", StringComparison.OrdinalIgnoreCase))
            {
                var strings = new torneTec.Common.DataTypes.StringsClass();
                text.Substring(8).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList().ForEach(strings.Add);
                return strings;
            }
            if (text.StartsWith("longs:", StringComparison.OrdinalIgnoreCase))
            {
                return new torneTec.Common.DataTypes.LongsClass(text.Substring(6).Split(',').Select(int.Parse));
            }
            if (type == typeof(IDictionary<string, object>))
            {
                // The verification information the host hands over: its context, headed by the text, and its message wrapper.
                return new Dictionary<string, object>
                {
                    ["ContextMessage"] = new torneTec.PlatformManagement.Foundation.Utils.TLSExtendedContext(new BaseMessage(0, Severity.Info, text)),
                    ["TLSMessageWrapper"] = new torneTec.Common.MessageHandler.MessageWrapper.TLSMessageWrapper("Host", 0, text),
                };
            }
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>)))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                string[] parts = text.Split(',');
                Array array = Array.CreateInstance(element, parts.Length);
                for (int i = 0; i < parts.Length; i++)
                {
                    array.SetValue(Convert(parts[i], element), i);
                }
                return array;
            }
            if (type.IsEnum && (!text.Contains(",") || type.IsDefined(typeof(FlagsAttribute), false)))
            {
                return Enum.Parse(type, text, true);
            }
            if (typeof(IPlatformObject).IsAssignableFrom(type))
            {
                return ((IExperimentPlatformAccess)FeatureManager.GetFeature("AddPlatform")).GetPlatform(text)
                    ?? ((IPlatformObjectAccess)FeatureManager.PlatformObjectAccess).GetPlatformObject(text);
            }
            if (type == typeof(object))
            {
                return int.TryParse(text, out int number) ? number : (object)text;
            }
            return System.Convert.ChangeType(text, type.IsByRef ? type.GetElementType() : type);
        }

        /// <summary>Prints a returned value: a platform by its names, a list or dictionary by its entries.</summary>
        private static string Show(object value)
        {
            switch (value)
            {
                case null:
                    return "null";
                case string text:
                    return text;
                case IPlatformObject platform:
                    return platform.PoDisplayName + " (" + platform.PoExperimentName + ")";
                case IDictionary dictionary:
                    return "{" + string.Join("; ", dictionary.Keys.Cast<object>().Select(k => k + "=" + Show(dictionary[k]))) + "}";
                case IEnumerable list:
                    return "[" + string.Join(", ", list.Cast<object>().Select(Show)) + "]";
                case IEnumerator items:
                    var shown = new List<string>();
                    while (items.MoveNext())
                    {
                        shown.Add(Show(items.Current));
                    }
                    return "[" + string.Join(", ", shown) + "]";
                default:
                    return value.ToString();
            }
        }

        /// <summary>A node of the host's platform tree.</summary>
        private sealed class HostHardwareNode : IHardwareNode
        {
            public HostHardwareNode(string hardwareType)
            {
                HardwareType = hardwareType;
            }

            public string HardwareType { get; }
        }
    }
}
