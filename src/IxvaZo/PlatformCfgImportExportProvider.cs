using System.Reflection;
using torneTec.Common.Automation;
using torneTec.Common.MessageHandler;
using torneTec.Common.MessageHandler.ComAdapter;
using torneTec.ExceptionLogger;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.Internal;
using torneTec.PlatformManagement.Automation;
using torneTec.PlatformManagement.Foundation;
using torneTec.Common.Serialization;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.Messages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo
{
    public sealed partial class PlatformCfgImportExportProvider : FeatureProviderBase, IXDeskCommand
    {
        /// <summary>
        /// Set while the GUI elements are inserted, and cleared again when they are removed.
        /// </summary>
        private ICommandManager commandManager;
        private IExperimentPlatformAccess platformAccess;
        /// <summary>
        /// Created lazily by the Serializer property and released when the GUI elements are
        /// removed.
        /// </summary>
        private IDSSerializeExt serializer;
 
        // message codes for Import/Export
        private const int InfoLoadingFile = 1017;
        /// <summary>
        /// Message codes passed to SubmitCommonMessage.
        /// </summary>
        private const int InfoSavingFile = 1018;
        private const int InfoFailed = 1021;
        private const int InfoSuccessful = 1020;
        private const int ErrorPathNotFound = 2000;

        // command ids for Import/Export
        private const int CommandIdImportConfiguration = 41013;
        private const int CommandIdExportConfiguration = 41014;

        /// <summary>
        /// Initializes the feature provider.
        /// </summary>
        /// <param name="featureManager">IFeatureManager instance</param> 
        /// <param name="configuration">Configuration information (null)</param>
        /// <returns>True = successful, False = otherwise</returns>
        public override bool Create(object featureManager, object configuration)
        {
            // The base class must succeed first, because FeatureManager is used below.
            if (!base.Create(featureManager, configuration))
            {
                return false;
            }

            //---> get required interfaces
            //get the platformAccess
            this.platformAccess = FeatureManager.GetFeature("AddPlatform")
                as IExperimentPlatformAccess;

            // Insert STAInvokerObject to PFM AppDomain
            try
            {
                // A failure here is only logged; creation continues.
                AppDomain.CurrentDomain.SetData("PFM_STA_INVOKER", new STAInvoker());
            }
            catch (Exception ex)
            {
                // Add some debug output if setting the data fail
                ExceptionLogger.UnexpectedExceptionLogFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType?.Name).Error(ex); 
            }

            //<--- get required interfaces
            //---> register at (to) get GUI element inserted/removed state changes
            IComponentStateEvents observerof = FeatureManager as IComponentStateEvents;

            // Commands can only be registered through these events, so the provider fails to
            // create without them.
            if (observerof != null)
            {
                observerof.OnInsertGUIElements += new EventHandler<ComponentStateEventArgs>(poStates_OnInsertGUIElements);
                observerof.OnRemoveGUIElements += new EventHandler<ComponentStateEventArgs>(poStates_OnRemoveGUIElements);
            }
            else
            {
                MessageWrapper.SubmitAndForget(new IDS_CONNECT_FAILED());
                return false;
            }
            //<--- register at (to) get GUI element inserted/removed state changes

            return true;
        }

        /// <summary>
        /// Verifies if the Specified configuration data can be used by the feature provider.
        /// </summary>
        /// <returns>
        ///		<para>0 = the configuration data is valid. </para>
        ///		<para>2 = the base verification failed. </para>
        /// </returns>
        public override Int64 VerifyConfiguration()
        {

            // Only the base verification result matters; any non-zero base result maps to 2.
            if (base.VerifyConfiguration() != 0) return 2;


            return 0;
        }

        /// <summary>
        /// Returns the index of the IDS_SUBMODULE_XX string in a module's resource file
        /// </summary>
        /// <value>The index of the IDS_SUBMODULE_XX string</value>
        protected override int SubModuleNumber
        {
            get
            {
                // Throws if the resource string is not an integer.
                return int.Parse(Properties.Resources.IDS_SUBMODULENUMBER);
            }
        }

        #region IXDeskCommand Members

        /// <summary>
        /// This method shall execute all necessary actions in the activated  
        /// state for/of a command id.
        /// </summary>
        /// <param name="itemId">unique id of the command</param>
        public void OnCommand(int itemId)
        {
            // special case import/export platform configuration
            switch (itemId)
            {
                case CommandIdImportConfiguration:
                    {
                        ImportExportConfiguration(true);
                        break;
                    }
                case CommandIdExportConfiguration:
                    {
                        ImportExportConfiguration(false);
                        break;
                    }

                default:
                    {
                        // nothing to do
                        break;
                    }
            }
        }

        /// <summary>
        /// By calling this method, ixvaZo asks whether the command with the given 
        /// id is enabled, disabled, checked, radio checked, and what the text is.
        /// </summary>
        /// <param name="itemId">unique id of the command</param>
        /// <param name="itemEnable">flag to indicate whether the command is enabled 
        ///                          or not, this flag represents the enable form of
        ///                          a command; valid versions are: true, false</param>
        /// <param name="itemCheck">flag to indicate whether the command is checked 
        ///                         or not, this flag represents the check form of
        ///                         a command; valid versions are: 0, 1, 2</param>
        /// <param name="itemRadio">flag to indicate whether the command is radio checked 
        ///                         or not, this flag represents the check form of
        ///                         a command; valid versions are: true, false
        ///                         in combination with itemCheck == CDS_ITEM_CHECKED</param>
        /// <param name="itemText">text of the command, depends on the context menu owner</param>
        public void OnUpdateCommandUi(int itemId, out bool itemEnable, out int itemCheck, out bool itemRadio, out string itemText)
        {// Note default return values should mask item !!!
            // init return values
            itemCheck = (int)eMenuCheckState.CDS_ITEM_UNCHECKED;
            itemEnable = false;
            itemRadio = false;
            itemText = null;
            IList<IPlatformObject> selectedObjects = GetPlatformObjects();

            switch (itemId)
            {
                case CommandIdImportConfiguration:
                case CommandIdExportConfiguration:
                    {
                        // Enabled only with a loaded experiment, at least one platform, and
                        // offline; every other case keeps the disabled defaults.
                        if ((0 < selectedObjects.Count)
                            && (GlobalStates.IsExperimentLoaded))
                        {
                            itemEnable = !GlobalStates.IsOnline;
                        }
                        break;
                    }

                default:
                    {
                        // use defaults
                        break;
                    }
            }
        }

        #endregion

        /// <summary>
        /// Handle the OnRemoveGUIElements
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">the empty EventArgs</param>
        private void poStates_OnRemoveGUIElements(object sender, ComponentStateEventArgs e)
        {
            // remove us as observer
            if (FeatureManager is IComponentStateEvents)
            {
                // Handlers are removed with new delegate instances; this works because delegate
                // equality compares target and method.
                IComponentStateEvents observerof = FeatureManager as IComponentStateEvents;
                if (null != observerof)
                {
                    observerof.OnInsertGUIElements -= new EventHandler<ComponentStateEventArgs>(poStates_OnInsertGUIElements);
                    observerof.OnRemoveGUIElements -= new EventHandler<ComponentStateEventArgs>(poStates_OnRemoveGUIElements);
                }
            }

            // unregister us
            if (null != commandManager)
            {
                // Unregistration happens only if registration got a command manager, and the
                // reference is cleared so a repeated removal is a no-op.
                commandManager.Unregister((CommandId)CommandIdImportConfiguration, this);
                commandManager.Unregister((CommandId)CommandIdExportConfiguration, this);
                commandManager = null;
            }

            // release interfaces
            this.platformAccess = null;
            this.serializer = null;
        }

        /// <summary>
        /// handles the OnInsertGUIElements of project experiment support
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">EventArgs</param>
        private void poStates_OnInsertGUIElements(object sender, ComponentStateEventArgs e)
        {
            // Register us
            commandManager = FeatureManager.Coordinator.CommandManager as ICommandManager;
            if (null != commandManager)
            {
                commandManager.Register((CommandId)CommandIdImportConfiguration, this);
                commandManager.Register((CommandId)CommandIdExportConfiguration, this);
            }
        }

        /// <summary>
        /// Imports the configuration of the experiment's platforms from a file or exports it to a
        /// file: asks for the file, checks it and the platforms, leaves connected platforms out of
        /// an import, runs the import or export and reports the result.
        /// </summary>
        /// <param name="import">If <see langword="true"/>, load the configuration from a file, otherwise save it.</param>
        private void ImportExportConfiguration(bool import)
        {
            // The commands work on all platforms of the experiment, as OnUpdateCommandUi offers them.
            List<IPlatformObject> impExpPlatforms = (null != platformAccess) ? GetPlatformObjects() : new List<IPlatformObject>();
            if (impExpPlatforms.Count == 0)
            {
                MessageWrapper.Submit(new IDS_NO_PLATFORMS_SELECTED());
                return;
            }

            // No file means the user cancelled (or nobody is there to ask); nothing is done then.
            string filePath = AskForConfigurationFile(import);
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }

            if (!PrepareImportExport(impExpPlatforms, filePath, import))
            {
                return;
            }

            if (import)
            {
                // Connected platforms are refused; PrepareImportExport has named them to the user.
                impExpPlatforms = impExpPlatforms.Where(platform => !PlatformHelper.IsPlatformConnected(platform)).ToList();
                if (impExpPlatforms.Count == 0)
                {
                    return;
                }
            }

            SubmitCommonMessage(import ? InfoLoadingFile : InfoSavingFile, Severity.Info, DialogFormat.Message, filePath);
            bool successful = DoImportExport(impExpPlatforms, filePath, import);
            if (successful)
            {
                SubmitCommonMessage(InfoSuccessful, Severity.Info, DialogFormat.Message, filePath);
            }
            else
            {
                SubmitCommonMessage(InfoFailed, Severity.Error, DialogFormat.OKOnly, filePath);
            }
        }

        /// <summary>
        /// Asks the user for the configuration file: an existing file to import, or a file to
        /// export to. Returns null when the user cancels, and under automation, where no dialog
        /// may block.
        /// </summary>
        /// <param name="import">If <see langword="true"/>, ask for a file to load, otherwise for a file to save.</param>
        /// <returns>The full path of the file, or null.</returns>
        private string AskForConfigurationFile(bool import)
        {
            if (AutomationFlag.IsAutomated)
            {
                return null;
            }

            using (System.Windows.Forms.FileDialog dialog = import
                ? (System.Windows.Forms.FileDialog)new System.Windows.Forms.OpenFileDialog { CheckFileExists = false }
                : new System.Windows.Forms.SaveFileDialog { OverwritePrompt = true })
            {
                dialog.Title = import ? "Import Platform Configuration" : "Export Platform Configuration";
                dialog.Filter = "Platform configuration (*.xml)|*.xml|All files (*.*)|*.*";
                dialog.DefaultExt = "xml";
                dialog.AddExtension = true;

                System.Windows.Forms.DialogResult result;
                IComponentServices componentServices = ServiceProviderHelper.ServiceProvider?.GetService(typeof(IComponentServices).GUID) as IComponentServices;
                if (componentServices != null && componentServices.ApplicationWindow != IntPtr.Zero)
                {
                    result = dialog.ShowDialog(new Foundation.Utils.NativeWindowWrapper(componentServices.ApplicationWindow));
                }
                else
                {
                    result = dialog.ShowDialog();
                }
                return result == System.Windows.Forms.DialogResult.OK ? dialog.FileName : null;
            }
        }

        /// <summary>
        /// Imports and exports platform configuration according to the passed
        /// flag. This flag determines whether the XML tree is saved to disk or
        /// if the configuration is loaded from disk to the XML tree.
        /// </summary>
        /// <param name="platforms">Reference to the object that stores the configuration object(s).</param>
        /// <param name="path">The file path to load/save the configuration.</param>
        /// <param name="import">If <see langword="true"/>, load the configuration from disk, otherwise save it.</param>
        /// <returns>True = successful else false</returns>
        private bool DoImportExport(IList<IPlatformObject> platforms, string path, bool import)
        {
            bool result = true;
            bool streamOpened = false;
            // result stays true unless a platform reports failure, an import file has no Device
            // section where one is looked for, or an exception is thrown.
            try
            {
                // get serialization interface
                StreamMode openMode = import ? StreamMode.Read : StreamMode.Create;    // read xml file OR create new .xml file and save into
                // Serializer may be null if creation failed; the NullReferenceException is caught
                // below and gives false.
                Serializer.OpenStream(openMode, path);
                streamOpened = true;
                bool doImportExport = !import;
                if (import)
                {// detect true if we import selected platform settings
                    // The Device section may be the current section or sit one or two levels
                    // deeper; at most two sections are opened to reach it.
                    string secname = Serializer.SectionName;
                    if (!object.Equals(secname, "Device"))
                    {
                        secname = null;
                        // A return value of 0 means the first open succeeded; one more level is
                        // tried only when that section is not the Device section.
                        if (Serializer.OpenSection(ref secname) == 0 && !object.Equals(secname, "Device"))
                        {
                            secname = null;
                            Serializer.OpenSection(ref secname);
                        }
                    }
                    doImportExport = object.Equals(secname, "Device");
                    result = doImportExport;
                }
                if (doImportExport)
                {
                    foreach (IPlatformObject currentPlatformObject in platforms)
                    {
                        IPlatformSerialization platform = currentPlatformObject as IPlatformSerialization;
                        if (null != platform)
                        {
                            bool serializeResult = false;
                            if (import)
                            {
                                // Connected platforms are skipped on import; the skip leaves
                                // serializeResult false, so the overall result becomes false.
                                if (!PlatformHelper.IsPlatformConnected(currentPlatformObject))
                                {// only disconnected platform settings shall be selected for import!
                                    serializeResult = platform.Deserialize(Serializer);
                                }
                            }
                            else
                            {
                                serializeResult = platform.Serialize(Serializer);
                            }
                            if (!serializeResult)
                            {
                                result = false;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.UnexpectedExceptionLogFactory.CreateLogger(System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType?.Name).Error(ex);
                result = false;
            }
            finally
            {
                // close stream whenever opened
                if (streamOpened)
                {
                    try
                    {
                       
                        Serializer.CloseStream();
                      

                    }
                    catch (Exception ex)
                    {
                        // A close failure is logged but does not change the result.
                        ExceptionLogger.UnexpectedExceptionLogFactory.CreateLogger(System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType?.Name).Error(ex);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Checks the file access mode and the selected platforms.
        /// Inform the user if PlatformObject must be disconnected for import
        /// </summary>
        /// <param name="impExpPlatforms">platform settings</param>
        /// <param name="filePath">file path to import/export</param>
        /// <param name="import">import or export</param>
        /// <returns>success of utility</returns>
        private bool PrepareImportExport(IList<IPlatformObject> impExpPlatforms, string filePath, bool import)
        {
            if (impExpPlatforms == null || impExpPlatforms.Count == 0)
            {
                MessageWrapper.Submit(new IDS_NO_PLATFORMS_SELECTED());
                return false;
            }

            // check if path is existing
            bool fileExists = File.Exists(filePath);
            // A missing file blocks only import; export will create it.
            if (!fileExists & import)
            {// affects only import
                SubmitCommonMessage(ErrorPathNotFound, Severity.Error, DialogFormat.OKOnly, filePath);
                return false;
            }
            if (fileExists && !import)
            {// affects only export and checks readonly protection
                // A read-only target makes export return false with no message to the user.
                if ((File.GetAttributes(filePath) & FileAttributes.ReadOnly) != 0)
                {
                    return false;// readonly file is not overwritten
                }
            }

            if (import)
            {//---> check state of Platform Objects - are selected PlatformObject's (groups) running (connected)
                List<string> platformConnected = new List<string>();
                foreach (IPlatformObject currentPlatform in impExpPlatforms)
                {
                    IBasePlatform platform = currentPlatform as IBasePlatform;
                    if (null != platform)
                    {
                        if (ConnectionState.PlatformConnected == (ConnectionState)(platform.GetPlatformState(PlatformStates.Connection)))
                        {
                            platformConnected.Add(currentPlatform.PoDisplayName);
                        }
                    }
                }
                // Connected platforms only produce a warning listing their names, one per line;
                // preparation still returns true and those platforms are later skipped.
                if (0 < platformConnected.Count)
                {
                    string list = string.Empty;

                    if (platformConnected != null)
                    {
                        foreach (string pName in platformConnected)
                        {
                            list += pName + "\n";
                        }
                    }
                    MessageWrapper.Submit(new IDS_PLATFORMS_CONNECTED(list));
                }
            }
            return true;
        }

        /// <summary>
        /// Returns a list of all platform objects.
        /// </summary>
        /// <returns>All platform objects.</returns>
        private List<IPlatformObject> GetPlatformObjects()
        {
            // platformAccess must be set; after the GUI elements are removed it is null and this
            // throws.
            return new List<IPlatformObject>(platformAccess.GetPlatforms(ExperimentPlatformAccessScope.All));
        }

        /// <summary>
        /// Gets the IDSSerialize interface
        /// </summary>
        private IDSSerializeExt Serializer
        {
            get
            {
                if (this.serializer == null)
                {
                    // Created once and reused; on failure the user is told and null is returned,
                    // so creation is retried on the next access.
                    this.serializer =  this.ObjectFactory.CreateFromQualifiedName<IDSSerializeExt>(ObjectFactoryTypeNames.XMLSerializeClass);

                    if (this.serializer == null)
                    {
                        MessageWrapper.SubmitAndForget(new IDS_INITIALIZATION_FAILED(ObjectFactoryTypeNames.XMLSerializeClass));
                    }
                }
                return this.serializer;
            }
        }

        private void SubmitCommonMessage(int msgCode, Severity sev, DialogFormat dlgFormat, params object[] pars)
        {
            IComParameterList cpl = null;
            // With no parameters, a null parameter list is passed instead of an empty one.
            if (pars != null && pars.Length > 0)
            {
                cpl = new ComParameterList();
                foreach (object par in pars)
                {
                    cpl.AddParameter(par);
                }
            }
            MessageWrapper.Submit(msgCode, (int)sev, (int)dlgFormat, cpl, 0, 0, PlatformManagementConstants.GetComponentName());
        }


        public PlatformCfgImportExportProvider() { }
    }
}    
