// The host stand-in: builds the host's services and the feature manager, and carries out the
// typed commands a user of the host would give through menus, sequences and automation.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using torneTec.CmnDSValueAccess;
using torneTec.Common.FeatureManager;
using torneTec.Common.MessageHandler;
using torneTec.Common.Configuration;
using torneTec.CmnDSMDMInterfacesLib;
using torneTec.Common.ServiceProviderInterfaces;
using torneTec.ControlDeskSequenceController.Interfaces;
using torneTec.GlobalStateManagerNXInternalLib;
using torneTec.InterfaceDefinitions.CDNGPlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo;
using torneTec;

namespace Host
{
    /// <summary>A running host with the plug-in loaded.</summary>
    public partial class HostSession
    {
        private readonly TextWriter output;
        private readonly SpServiceProvider services = new SpServiceProvider();
        private readonly List<Guid> registered = new List<Guid>();
        private bool veto;
        private DialogAnswerer answerer;

        /// <summary>Initializes the session; output receives everything it prints.</summary>
        public HostSession(TextWriter output)
        {
            this.output = output;
        }

        /// <summary>Gets the feature manager.</summary>
        public HostFeatureManager FeatureManager { get; private set; }

        /// <summary>Gets the global state manager.</summary>
        public GlobalStateManager GlobalStateManager { get; } = new GlobalStateManager();

        /// <summary>Gets the project/experiment support with the navigator tree.</summary>
        public ProjectExperimentSupportProvider ProjectExperimentSupport { get; private set; }

        /// <summary>Gets the product feature switches.</summary>
        public DSFeatureManager DSFeatureManager { get; } = new DSFeatureManager();

        /// <summary>Gets the sequence controller.</summary>
        public SequenceController SequenceController { get; } = new SequenceController();

        /// <summary>Registers the host's services, creates the providers and starts them.</summary>
        public void Start()
        {
            var logging = new NLog.Config.LoggingConfiguration();
            logging.AddRule(NLog.LogLevel.Error, NLog.LogLevel.Fatal, new NLog.Targets.MethodCallTarget("host", (e, a) => output.WriteLine("Logged: " + e.FormattedMessage + " " + e.Exception)));
            NLog.LogManager.Configuration = logging;
            MessageLog.Messages.Clear();
            MessageLog.Submitted += OnMessage;
            MessageLog.Answered += OnAnswered;
            MessageLog.Answers.Clear();
            torneTec.Common.Automation.AutomationFlag.IsAutomated = false;
            answerer = new DialogAnswerer(output);
            SequenceController.Log = output.WriteLine;
            torneTec.PlatformObjects.Devices.HostDevices.Log = output.WriteLine;
            FeatureManager = new HostFeatureManager(output.WriteLine);
            torneTec.PlatformObjects.Devices.HostDevices.Install(FeatureManager);
            DSFeatureManager.SetFeatureValue("PlatformManagement.ConfigurePlatforms", true);
            DSFeatureManager.SetFeatureValue("PlatformManagement.AddPlatforms", true);
            DSFeatureManager.SetFeatureValue("PlatformManagement.RenamePlatform", true);
            foreach (string action in new[] { "Add", "Configure", "Rename", "Remove" })
            {
                DSFeatureManager.SetFeatureValue("PlatformManagement." + action + "SimulationTimeGroups", true);
            }
            Register(GlobalStateManager, typeof(_GlobalStateManager));
            Register(SequenceController, typeof(ISequenceController));
            Register(DSFeatureManager, typeof(IDSFeatureManager));
            Register(new HostComponentServices(), typeof(IComponentServices));
            Register(new SettingsStore(), typeof(IReadSettings));
            Register(new HostPlatformSystemProvider(), typeof(IPlatformSystemProvider));
            Register(new HostBookmarkManager { Log = output.WriteLine }, typeof(IDSMeasurementBookmarkManager));
            Register(FeatureManager.PlatformObjectAccess, typeof(IPlatformObjectAccess));
            FeatureManager.AddFeature("PlatformIcons", new HostPlatformIcons());
            FeatureManager.AddFeature("ProgressbarProvider", new HostProgressProvider());
            FeatureManager.AddFeature("XGridProvider", new HostXGridProvider());
            FeatureManager.AddFeature("RefreshInterfaceConnectionProvider", new HostRefreshInterfaceConnectionProvider());
            FeatureManager.AddFeature("ProposedCalibrationProvider", new HostProposedCalibration());
            FeatureManager.AddFeature(PlatformManagementConstants.s_FeatureProviderContextmenuProvider, new HostContextMenuProvider());
            FeatureManager.AddFeature(PlatformManagementConstants.ProductSettingsProvider, new HostProductSettings());
            FeatureManager.AddFeature(PlatformManagementConstants.s_FeatureProviderNavigator, new HostNavigator());
            HostProject.Current = new HostProject("Project");
            ProjectExperimentSupport = new ProjectExperimentSupportProvider();
            FeatureManager.AddFeature(PlatformManagementConstants.s_FeatureProviderProjectExperimentSupport, ProjectExperimentSupport);
            FeatureManager.LoadConfiguration();
            FeatureManager.Start();
            StartPlatform();
            if (FeatureManager.GetFeature(PlatformManagementConstants.s_FeatureProviderGlobaleStateManager) is IGlobalStateProvider states)
            {
                states.StateChanging += (s, e) =>
                {
                    Print("StateChanging", e);
                    if (veto)
                    {
                        e.Result = TransitionResult.TransitionError;
                    }
                };
                states.StateChange += (s, e) => Print("StateChange", e);
                states.StateChanged += (s, e) => Print("StateChanged", e);
                states.GlobalNotification += (s, e) => output.WriteLine("GlobalNotification " + e.StateInfo + " " + string.Join(",", e.Params));
            }
            output.WriteLine("Ready. Type help for the commands.");
        }

        /// <summary>Shuts the plug-in down in order and removes the host's services.</summary>
        public void ShutDown()
        {
            FeatureManager.ShutDown();
            registered.ForEach(services.UnregisterService);
            MessageLog.Submitted -= OnMessage;
            MessageLog.Answered -= OnAnswered;
            answerer.Dispose();
            output.WriteLine("Shut down.");
        }

        /// <summary>Carries out one command; false for quit.</summary>
        public bool Execute(string line)
        {
            string[] words = Regex.Matches(line, "\"([^\"]*)\"|\\S+").Cast<Match>().Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToArray();
            if (words.Length == 0)
            {
                return true;
            }
            try
            {
                return Execute(words[0].ToLowerInvariant(), words.Skip(1).ToArray());
            }
            catch (Exception ex)
            {
                output.WriteLine("Error: " + ex.Message);
                return true;
            }
        }

        private bool Execute(string command, string[] args)
        {
            switch (command)
            {
                case "quit":
                    return false;
                case "help":
                    output.WriteLine("features | state <GlobalState> <value> | getstate <GlobalState> | notify <GlobalNotification> [p1 p2 p3] | veto on|off");
                    output.WriteLine("online on|off | measuring on|off | parse <container file> | filedialog <Application,Variables,Data> <directory> [pattern] [multi]");
                    output.WriteLine("experiment new <name> | experiment close | tree | command <id> | ui <id> | menu <item> [id] | remove <item> | select <item> | check <item> on|off");
                    output.WriteLine("detect <PfmPlatformType> <name> [members] | devicemenu <name> [id] | answer ok|cancel|yes|no [text] | automation on|off | feature <flag> on|off | call <feature> <member> [args] | device <name> <property> <value>");
                    output.WriteLine("experiment save|load|legacy <file> | project add <platform> | project save|load <file> | sequence <SequenceType> [platform] [Property=value...]");
                    output.WriteLine("call <feature|PlatformObjectManager|SequenceController>[.member[:arg...]...] <member> [args]   (\"quoted words\" may hold blanks)");
                    output.WriteLine("sequences | valueaccess | messages | watch <feature> | quit");
                    break;
                case "features":
                    foreach (var feature in FeatureManager.Providers)
                    {
                        output.WriteLine(feature.Key + " = " + feature.Value.GetType().FullName);
                    }
                    break;
                case "state":
                    var result = GlobalStateHelper.SetGlobalState(Parse<GlobalState>(args[0]), int.Parse(args[1]), null, FeatureManager);
                    output.WriteLine("SetGlobalState " + args[0] + " = " + args[1] + ": " + (result == TransitionResult.OK ? "OK" : result == TransitionResult.TransitionError ? "TransitionError" : result.ToString()));
                    break;
                case "getstate":
                    output.WriteLine("GetGlobalState " + args[0] + ": " + GlobalStateHelper.GetGlobalState(Parse<GlobalState>(args[0]), FeatureManager));
                    break;
                case "notify":
                    var infos = new object[] { Arg(args, 1), Arg(args, 2), Arg(args, 3) };
                    output.WriteLine("SendGlobalNotification " + args[0] + ": " + GlobalStateHelper.SendGlobalNotification(Parse<GlobalNotification>(args[0]), infos, FeatureManager));
                    break;
                case "veto":
                    veto = args[0] == "on";
                    output.WriteLine("Veto " + (veto ? "on" : "off"));
                    break;
                case "online":
                    SequenceController.IsOnline = args[0] == "on";
                    output.WriteLine("Online " + SequenceController.IsOnline);
                    break;
                case "measuring":
                    SequenceController.IsMeasuring = args[0] == "on";
                    output.WriteLine("Measuring " + SequenceController.IsMeasuring);
                    break;
                case "parse":
                    var parser = services.GetService<IApplicationContainerParser>();
                    if (parser == null)
                    {
                        output.WriteLine("No application container parser service.");
                        break;
                    }
                    var info = parser.GetInfoApplication(args[0]);
                    output.WriteLine("Application " + info.Name + " version " + info.Version + " for " + info.PlatformType);
                    break;
                case "filedialog":
                    var dialog = (IPlatformSpecificFileDialogWrapper)FeatureManager.GetFeature("PlatformSpecificFileDialogWrapper");
                    var chosen = dialog.ShowDialog(new PfmPlatformType[0], Parse<PlatformSpecificFileType>(args[0]), IntPtr.Zero, args.Contains("multi"), args[1], Arg(args, 2) is string p && p != "multi" ? p : null);
                    output.WriteLine("File dialog " + chosen.DialogResult + ": " + string.Join(", ", chosen.FileNames.Select(Path.GetFileName)));
                    break;
                case "valueaccess":
                    var valueAccess = services.GetService(typeof(DSCValueAccess).GUID) as DSCValueAccess;
                    output.WriteLine(valueAccess == null ? "No value access service." : "Value access: started " + valueAccess.IsStarted + ", online " + valueAccess.IsOnline + ", measuring " + valueAccess.IsMeasuring);
                    break;
                case "sequences":
                    foreach (string line in SequenceController.Describe())
                    {
                        output.WriteLine(line);
                    }
                    break;
                case "messages":
                    MessageLog.Messages.ForEach(m => output.WriteLine(m));
                    break;
                default:
                    if (!ExecuteAction(command, args))
                    {
                        output.WriteLine("Unknown command " + command + ". Type help.");
                    }
                    break;
            }
            return true;
        }

        private void Register(object service, Type type)
        {
            services.RegisterService(service, type.GUID);
            registered.Add(type.GUID);
        }

        private static T Parse<T>(string text) where T : struct
        {
            return (T)Enum.Parse(typeof(T), text, true);
        }

        private static string Arg(string[] args, int index)
        {
            return index < args.Length ? args[index] : null;
        }

        private void Print(string name, GlobalStateEventArgs e)
        {
            output.WriteLine(name + " " + e.State + " " + e.OldStateInfo + " -> " + e.StateInfo);
        }

        private void OnAnswered(IMessage question, string answer)
        {
            output.WriteLine("Question " + question.MessageCode + ": " + answer);
        }

        private void OnMessage(BaseMessage message)
        {
            output.WriteLine("Message: " + message);
        }
    }
}
