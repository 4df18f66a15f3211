// Stand-in for the host's devices: one plain platform object that keeps its state in memory (names,
// connection, plug state, enable state, properties, assignment, calibration memory, measurement,
// variable description, menu entries) and raises its events when that state changes; it reports a
// licence refusal and tells the host (HostDevices.Log) the global states, notifications, delayed
// adjustment steps and memory commands it gets. The classes named in the platform-types configuration derive from it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using torneTec.Common.FeatureManager;
using torneTec.Common.InterfaceDefinitions.DeviceInterfacesEnums;
using torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib;
using torneTec.Common.MessageHandler;
using torneTec.Common.Serialization;
using torneTec.Common.VariableFramework.RasterService.Interfaces.Consumer;
using torneTec.ControlDesk.Devices.Application;
using torneTec.ControlDesk.Devices.Prerequisites;
using torneTec.ControlDesk.Devices.Raster;
using torneTec.ControlDesk.Devices.VariableDescription;
using torneTec.ControlDesk.VariablesManagementInterfaces.Model;
using torneTec.ControlDesk.StateChanges;
using torneTec.ControlDeskSequenceController.Interfaces;
using torneTec.ControlDeskSequenceController.Interfaces.Context;
using torneTec.InterfaceDefinitions.CDNGPlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.Assignment;
using torneTec.InterfaceDefinitions.PlatformManagement.Internal;
using torneTec.InterfaceDefinitions.PlatformManagement.PlatformInterfaces;
using torneTec.PlatformManagement.Automation;
using torneTec.PlatformManagement.Foundation;

namespace torneTec.PlatformObjects.Devices
{
    /// <summary>A device of the host: a platform object that is also its own internal device interfaces.</summary>
    public class DevicePlatform : IPlatformObject, IPlatformObjectBase, IBasePlatform, IPlatformProperties, IPlatformInformation,
        IEnablePlatformProperty, IConnectionEvents, ICalibrationEvents, IMeasurementEvents, IPlatformObjectEvents, IPlatformMeasurement,
        IPlatformCalibration, IPlatformAssignment, IPlatformAssignment2, IPlatformRegister, IAssignedPlatform, IPlatformSerialization,
        IPlatformSyncGroupMember, IPlatformVerification, IPrepareCalibrationMeasurement, ISupportMeasurementOnly, ILicenseCheck,
        IRasterServiceProvider, ISupportTransportLayerSwitch, ISupportingCleanUpOnDeleteVariableDescription,
        _Device, IDeviceState, INavigatorNodes, INavigatorNodes2, IDeviceProperties, IDeviceProperties2, IDevicePrerequisites,
        IDelayedAdjustmentStateChanges
    {
        // Calibration memory: page 1 is the working page (type 0), page 2 the reference page (type 1); the ECU keeps
        // what it was flashed with ("E") until an upload or download makes it match the data set.
        private const int ActivateCommand = 1, UploadCommand = 2, DownloadCommand = 3, LicenceRefused = 9135;
        private static readonly string[] PageNames = { "WorkingPage", "ReferencePage" };
        private static int lastDeviceId;

        private readonly PfmPlatformType type;
        private readonly Dictionary<PlatformProperty, object> properties = new Dictionary<PlatformProperty, object>();
        private readonly Dictionary<string, object> deviceProperties = new Dictionary<string, object> { ["PredefinedBehavior"] = 1 };
        private readonly Dictionary<PlatformStates, object> states = new Dictionary<PlatformStates, object>();
        private readonly Dictionary<int, object> nodeAttributes = new Dictionary<int, object>();
        private readonly Dictionary<IVDVariableDescription, IRasterService> rasterServices = new Dictionary<IVDVariableDescription, IRasterService>();
        private readonly string[] dataSetChecksums = { "0", "0" }, ecuChecksums = { "E", "E" };
        private readonly List<string[]> memoryImages = new List<string[]>();
        private readonly List<MenuEntry> menu = new List<MenuEntry>();
        private IFeatureManager featureManager;
        private IAssignmentInfo assignment;
        private IPlatformObject assigned;
        private DevicePlatform user;
        private object variableDescription, rasters, masterReferenceClock, measurementStart;
        private string displayName;
        private bool connected, plugged = true, enabled = true, active = true, polling, resourcesHeld;
        private PlatformCalibrationState calibration = PlatformCalibrationState.Disabled;
        private MeasurementState measurement = MeasurementState.Stopped;
        private int activePage = 1;

        /// <summary>Initializes a device of the type.</summary>
        protected DevicePlatform(PfmPlatformType type)
        {
            this.type = type;
            DeviceId = Interlocked.Increment(ref lastDeviceId);
            properties[PlatformProperty.PoDescription] = string.Empty;
            properties[PlatformProperty.Membership] = DeviceMembershipValue.NotMember;
            properties[PlatformProperty.DeviceInExperiment] = DeviceMembershipValue.None;
            properties[PlatformProperty.ModulePlatformMember] = false;
            properties[PlatformProperty.IsDefaultBoard] = false;
            properties[PlatformProperty.PPJLog2GlobalStateEntered] = PlatformStateFlags.PSFNone;
            menu.Add(new MenuEntry(1, "Clear Description", () => SetProperty(PlatformProperty.PoDescription, string.Empty)));
            menu.Add(new MenuEntry(2, "Edit Description...", () => { }) { ShowsWizard = true, Wizard = () => DevicePage.Edit(this) });
        }

        /// <summary>Gets or sets whether the device's hardware is plugged; a device that is not plugged cannot connect.</summary>
        public bool Plugged
        {
            get { DevicePlatform hardware = Hardware; return hardware == null || hardware == this ? plugged : hardware.plugged; }
            set
            {
                if (plugged != value)
                {
                    plugged = value;
                    PlugChanged(value);
                }
            }
        }

        // The plug event is raised, an unplugged device disconnects, and the experiment platform that last used the hardware follows.
        private void PlugChanged(bool value)
        {
            (value ? PlatformPlugged : PlatformUnplugged)?.Invoke(this, EventArgs.Empty);
            if (!value)
            {
                Disconnect();
            }
            user?.PlugChanged(value);
            OnChanged();
        }

        /// <summary>Gets or sets whether a simulation runs on the device (its simulation sub-state).</summary>
        public bool SimulationRunning { get; set; }

        /// <summary>Gets the registration information of a detected device; null for an experiment platform.</summary>
        public IPlatformRegisterInfo RegisterInfo { get; internal set; }

        /// <summary>Gets the module platform this device is a member of, or null.</summary>
        internal GenericModulePlatform Parent { get; set; }

        /// <summary>Gets the detected device whose hardware this platform uses, or null.</summary>
        internal DevicePlatform Hardware => RegisterInfo != null ? this : assigned as DevicePlatform ?? HostDevices.FindHardware(featureManager, assignment?.SerialNumber);

        /// <summary>Gets the tree icon: the one set as node attribute 2 (the disabled icon), else 1 when connected and 0 when not.</summary>
        internal int TreeIcon => nodeAttributes.TryGetValue(2, out object icon) ? Convert.ToInt32(icon) : connected ? 1 : 0;

        /// <summary>Gets the state overlay: 5 connected, 6 unplugged, 0 otherwise.</summary>
        internal int StateOverlay => connected ? 5 : !Plugged ? 6 : 0;

        /// <summary>Gets the entries of the device's context menu.</summary>
        internal IReadOnlyList<MenuEntry> MenuEntries => menu;

        /// <summary>Gets the assignment informations of the members; none for a single device.</summary>
        protected virtual IEnumerable<IAssignmentInfo> MemberAssignments => new IAssignmentInfo[0];

        /// <summary>Describes the device's own hardware (a detected device).</summary>
        internal IPlatformRegisterInfo DescribeHardware() => new PlatformRegisterInfo
        {
            Name = PoName, PlatformType = type.ToString(), BoardName = type.ToString(), SerialNumber = "SN" + DeviceId.ToString("D4"),
        };

        /// <summary>Called after the names, the connection, the plug or the enable state changed.</summary>
        protected virtual void OnChanged()
        {
        }

        /// <inheritdoc/>
        public string PoName { get; set; } = string.Empty;

        /// <inheritdoc/>
        public string PoExperimentName { get; set; } = string.Empty;

        /// <summary>Gets or sets whether the platform is active; a member tells its module platform.</summary>
        public bool PoActive
        {
            get => active;
            set { active = value; Parent?.MemberVisibilityChanged(this); }
        }

        /// <inheritdoc/>
        public string PoDisplayName
        {
            get => displayName;
            set { displayName = value; OnChanged(); }
        }

        /// <inheritdoc/>
        public object PoInternalInterfaces => this;

        /// <inheritdoc/>
        public PfmPlatformType ProvidedPlatformType => type;

        /// <inheritdoc/>
        public bool Create(IFeatureManager featureManager, object configuration)
        {
            this.featureManager = featureManager;
            return true;
        }

        /// <summary>Gives the configuration page: the device description in a text box.</summary>
        public object[] ProvideWizardPages(WizardPurpose purpose, int subPurpose) => new object[] { new DevicePage(this) };

        /// <inheritdoc/>
        public void Dispose()
        {
            Disconnect();
            SetAssignedPlatform(null);
        }

        /// <summary>Connects to the hardware (the detected device, the assigned one or the one of the assignment); fails when it is missing or unplugged.</summary>
        public virtual void Connect()
        {
            DevicePlatform hardware = Hardware;
            if (hardware == null || !hardware.plugged)
            {
                // The device reports the failure in the message context of the caller, then throws.
                torneTec.Common.MessageHandler.MessageLog.Submit(new torneTec.Common.MessageHandler.BaseMessage(1001, torneTec.Common.MessageHandler.Severity.Error, "No plugged hardware is found for {0}.", PoDisplayName));
                throw new COMException("No plugged hardware is found for " + PoDisplayName + ".");
            }
            if (hardware != this && assigned == null)
            {
                SetAssignedPlatform(hardware);
            }
            if (!connected)
            {
                connected = true;
                PlatformConnected?.Invoke(this, EventArgs.Empty);
                OnChanged();
            }
        }

        /// <summary>Disconnects; calibration and measurement stop with it.</summary>
        public virtual void Disconnect()
        {
            if (connected)
            {
                ((IPlatformMeasurement)this).StopMeasurement(null);
                ((IPlatformCalibration)this).StopCalibration();
                connected = false;
                PlatformDisconnected?.Invoke(this, EventArgs.Empty);
                OnChanged();
            }
        }

        dynamic IBasePlatform.GetPlatformState(PlatformStates state)
        {
            switch (state)
            {
                case PlatformStates.Connection:
                    return connected ? ConnectionState.Connected : ConnectionState.EN100CS_CONNECTION_STATE_DISCONNECTED;
                case PlatformStates.Calibration:
                case PlatformStates.Mode:
                case PlatformStates.CalibrationActiveState:
                    return calibration;
                case PlatformStates.Measurement:
                    return measurement;
                case PlatformStates.PlugHealth:
                    return !polling ? PfmPlugState.PlugHealthStatePollingDisabled : Plugged ? PfmPlugState.PlugHealthStatePlugged : PfmPlugState.PlugHealthStateUnplugged;
                default:
                    return states.TryGetValue(state, out object value) ? value : null;
            }
        }

        void IBasePlatform.SetPlatformState(PlatformStates state, object value) => states[state] = value;
        void IBasePlatform.HandleRessources(bool acquire) => resourcesHeld = acquire;
        void IPlatformVerification.Verify() => polling = true;

        /// <inheritdoc/>
        public bool GetProperty(PlatformProperty property, out object value) => properties.TryGetValue(property, out value);

        /// <summary>Writes the property; a new description makes the platform dirty.</summary>
        public bool SetProperty(PlatformProperty property, object value)
        {
            properties[property] = value;
            if (property == PlatformProperty.PoDescription)
            {
                Dirty();
            }
            return true;
        }

        // Device properties: EnablePlatform is the enable state, IsDeviceInExperiment the DeviceInExperiment property.
        private object ReadDeviceProperty(string name) =>
            name == "EnablePlatform" ? enabled : name == "IsDeviceInExperiment" ? properties[PlatformProperty.DeviceInExperiment] : deviceProperties.TryGetValue(name, out object value) ? value : null;

        void IDeviceProperties.GetProperty(string name, out object value) => value = ReadDeviceProperty(name);
        void IDeviceProperties2.GetProperty(string name, out object value) => value = ReadDeviceProperty(name);
        int IDeviceProperties2.IsProperty(string name) => ReadDeviceProperty(name) != null ? 1 : 0;
        void IDeviceProperties.SetProperty(string name, object value)
        {
            if (name == "IsDeviceInExperiment")
            {
                properties[PlatformProperty.DeviceInExperiment] = value;
            }
            else
            {
                deviceProperties[name] = value;
            }
        }

        bool IPlatformInformation.HasPlatformInformation(PlatformInformation information) => information == PlatformInformation.PI_ROOT_ICON
            || information == PlatformInformation.ImplicitCalibration || information == PlatformInformation.ConnectionMode || information == PlatformInformation.VariableDescription;

        object IPlatformInformation.GetPlatformInformation(PlatformInformation information) =>
            information == PlatformInformation.PI_ROOT_ICON ? TreeIcon : information == PlatformInformation.VariableDescription ? variableDescription
            : information == PlatformInformation.ImplicitCalibration || information == PlatformInformation.ConnectionMode ? (object)true : null;

        /// <summary>Always false: the licence of no device allows the online transition.</summary>
        public bool IsLicenseValidForOnlineTransition => false;
        bool ISupportMeasurementOnly.MeasurementOnlyModeEnabled { get; set; }

        // A device is offline while its variable description is replaced.
        bool IDevicePrerequisites.MustDisconnectBeforeVariableDescriptionReplacement => true;

        /// <summary>Gets or sets whether the platform is enabled; enabling drops the disabled icon.</summary>
        public bool EnablePlatform
        {
            get => enabled;
            set
            {
                if (enabled != value)
                {
                    enabled = value;
                    if (value)
                    {
                        nodeAttributes.Remove(2);
                    }
                    EnablePlatformChanged?.Invoke(this, new EnablePlatformEventArgs(this));
                    Dirty();
                    OnChanged();
                }
            }
        }

        // The enable state can be changed while the platform is not online.
        bool IEnablePlatformProperty.EnablePlatformEditable => calibration == PlatformCalibrationState.Disabled;

        /// <summary>Gets or sets the assignment; a detected device describes its own hardware.</summary>
        public IAssignmentInfo AssignmentInfo
        {
            get => assignment ?? (RegisterInfo == null ? new DeviceAssignment() : new DeviceAssignment
            {
                Mode = Parent != null ? PfmAssignmentMode.Assigned : PfmAssignmentMode.PfmAssignmentModeSerialNumber,
                BoardName = RegisterInfo.BoardName, SerialNumber = RegisterInfo.SerialNumber, ProcessorName = RegisterInfo.Name,
                PlatformType = RegisterInfo.PlatformType, Children = MemberAssignments,
            });
            set => assignment = value;
        }

        /// <inheritdoc/>
        public IPlatformObject AssignedPlatform => assigned;

        /// <summary>Gets or sets the experiment platform assigned to this device's hardware.</summary>
        public object AssociatedExtension { get; set; }

        /// <summary>Takes the assignment of the registered hardware; null register information changes nothing.</summary>
        public void AssignFromRegisterInfo(PfmAssignmentMode mode, IPlatformRegisterInfo registerInfo)
        {
            if (registerInfo != null && registerInfo != RegisterInfo)
            {
                assignment = HostDevices.FindHardware(featureManager, registerInfo.SerialNumber)?.AssignmentInfo
                    ?? new DeviceAssignment { Mode = mode, BoardName = registerInfo.BoardName, SerialNumber = registerInfo.SerialNumber, ProcessorName = registerInfo.Name, PlatformType = registerInfo.PlatformType };
                Dirty();
            }
        }

        /// <summary>Assigns the platform to the hardware of a detected device; null drops the assignment.</summary>
        public void SetAssignedPlatform(IPlatformObject platform)
        {
            if (assigned is DevicePlatform old && old.AssociatedExtension == this)
            {
                old.AssociatedExtension = null;
            }
            assigned = platform;
            if (platform is DevicePlatform hardware)
            {
                hardware.AssociatedExtension = this;
                hardware.user = this;
                assignment = hardware.AssignmentInfo;
            }
        }

        // Going online is refused while disconnected and because the licence refuses the online transition.
        void IPlatformCalibration.StartCalibration()
        {
            if (calibration != PlatformCalibrationState.Calibrated)
            {
                PlatformOnlineCalibrationStarting?.Invoke(this, EventArgs.Empty);
                if (!connected || !IsLicenseValidForOnlineTransition)
                {
                    Refused("online calibration");
                    PlatformOnlineCalibrationStartingFailed?.Invoke(this, EventArgs.Empty);
                    return;
                }
                calibration = PlatformCalibrationState.Calibrated;
                PlatformOnlineCalibrationStarted?.Invoke(this, EventArgs.Empty);
                EnablePlatformEditableChanged?.Invoke(this, new EnablePlatformEventArgs(this));
            }
        }

        // A connected device reports that its licence refuses the transition.
        private void Refused(string transition)
        {
            if (connected)
            {
                MessageLog.Submit(new BaseMessage(LicenceRefused, Severity.Warning, "{0}: the licence refuses the {1}.", PoDisplayName, transition) { ModuleName = PoDisplayName });
            }
        }

        void IPlatformCalibration.StopCalibration()
        {
            if (calibration == PlatformCalibrationState.Calibrated)
            {
                calibration = PlatformCalibrationState.Disabled;
                PlatformOnlineCalibrationStopped?.Invoke(this, EventArgs.Empty);
                EnablePlatformEditableChanged?.Invoke(this, new EnablePlatformEventArgs(this));
            }
        }

        void IPlatformCalibration.Upload() => ExecuteMemoryCommand(UploadCommand, -1);
        void IPlatformCalibration.Download() => ExecuteMemoryCommand(DownloadCommand, -1);
        void IPlatformCalibration.ExecuteCalibrationMemoryCmd(int commandId, int pageType) => ExecuteMemoryCommand(commandId, pageType);

        // Activate makes the page of the type active; Upload copies the ECU into the data set, Download the other way (-1: every page); the device tells the host.
        private void ExecuteMemoryCommand(int commandId, int pageType)
        {
            for (int page = 0; page < PageNames.Length; page++)
            {
                if (pageType == -1 || pageType == page)
                {
                    activePage = commandId == ActivateCommand ? page + 1 : activePage;
                    dataSetChecksums[page] = commandId == UploadCommand ? ecuChecksums[page] : dataSetChecksums[page];
                    ecuChecksums[page] = commandId == DownloadCommand ? dataSetChecksums[page] : ecuChecksums[page];
                    Tell((commandId == ActivateCommand ? "Activate " : commandId == UploadCommand ? "Upload " : commandId == DownloadCommand ? "Download " : "Skip ") + PageNames[page]);
                }
            }
        }

        bool IPlatformCalibration.IsCalibrationMemoryConsistent => dataSetChecksums.SequenceEqual(ecuChecksums);
        int IPlatformCalibration.ActiveCalibrationMemoryPage => activePage;
        bool IPlatformCalibration.ReadCalibrationMemoryPage(int pageIndex, out string pageName, out int pageType)
        {
            bool exists = pageIndex >= 1 && pageIndex <= PageNames.Length;
            pageName = exists ? PageNames[pageIndex - 1] : string.Empty;
            pageType = exists ? pageIndex - 1 : -1;
            return exists;
        }

        // 0 when the page's checksums agree (no command applies), 1 otherwise.
        int IPlatformCalibration.ReadCalibrationMemoryPageState(int pageIndex, int pageType) =>
            pageType >= 0 && pageType < PageNames.Length && dataSetChecksums[pageType] != ecuChecksums[pageType] ? 1 : 0;

        // Upload and Download for the device (index 0) and its pages, Activate for the pages; Upload is preselected while inconsistent.
        void IPlatformCalibration.ReadCalibrationMemoryCommands(int pageIndex, out int[] commandIds, out string[] commandNames, out string[] commandDescriptions, out int selectedCommandId)
        {
            bool page = pageIndex >= 1 && pageIndex <= PageNames.Length;
            commandIds = page ? new[] { ActivateCommand, UploadCommand, DownloadCommand } : new[] { UploadCommand, DownloadCommand };
            commandNames = commandIds.Select(id => id == ActivateCommand ? "Activate" : id == UploadCommand ? "Upload" : "Download").ToArray();
            commandDescriptions = commandNames.Select(name => name + (page ? " the page" : " the memory")).ToArray();
            selectedCommandId = dataSetChecksums.SequenceEqual(ecuChecksums) ? -1 : UploadCommand;
        }

        void IPlatformCalibration.ReadCalibrationMemoryChecksums(int pageIndex, int pageType, out string dataSetChecksum, out string ecuChecksum)
        {
            bool known = pageType >= 0 && pageType < PageNames.Length;
            dataSetChecksum = known ? dataSetChecksums[pageType] : string.Empty;
            ecuChecksum = known ? ecuChecksums[pageType] : string.Empty;
        }

        // A memory image is {page it fills, data set checksum it replaced}; working images fill the working page.
        bool IPlatformCalibration.AddMemoryImage(int memoryClass, int requestedIndex, out int index)
        {
            memoryImages.Add(new[] { memoryClass == (int)PlatformMemoryClassification.PfmMemWorking ? "0" : "1", null });
            index = memoryImages.Count - 1;
            return true;
        }

        // A hex file of the format is loaded; its checksum becomes the data set checksum of the image's page.
        bool IPlatformCalibration.LoadMemoryImage(int index, string fileName, HexFileFormats format)
        {
            string text = index >= 0 && index < memoryImages.Count && File.Exists(fileName) ? File.ReadAllText(fileName).TrimStart() : string.Empty;
            if (!text.StartsWith(format == HexFileFormats.IntelHex ? ":" : "S", StringComparison.Ordinal))
            {
                return false;
            }
            int page = int.Parse(memoryImages[index][0]);
            memoryImages[index][1] = memoryImages[index][1] ?? dataSetChecksums[page];
            dataSetChecksums[page] = text.Sum(c => (long)c).ToString("X");
            return true;
        }

        // The page gets back the checksum it had before the image was loaded.
        bool IPlatformCalibration.RemoveMemoryImage(int index)
        {
            if (index < 0 || index >= memoryImages.Count)
            {
                return false;
            }
            int page = int.Parse(memoryImages[index][0]);
            dataSetChecksums[page] = memoryImages[index][1] ?? dataSetChecksums[page];
            memoryImages.RemoveAt(index);
            return true;
        }

        void IPlatformMeasurement.PreStartMeasurement(string rasterName) => PlatformMeasurementStarting?.Invoke(this, EventArgs.Empty);

        // Measuring is refused while disconnected and because the licence refuses the online transition.
        void IPlatformMeasurement.StartMeasurement(string rasterName)
        {
            if (!connected || !IsLicenseValidForOnlineTransition)
            {
                Refused("measurement");
                PlatformMeasurementStartingFailed?.Invoke(this, EventArgs.Empty);
                return;
            }
            measurement = MeasurementState.Running;
            PlatformMeasurementStarted?.Invoke(this, EventArgs.Empty);
        }

        void IPlatformMeasurement.PostStartMeasurement(object startTime, string rasterName) => measurementStart = startTime;
        void IPlatformMeasurement.StopMeasurement(string rasterName)
        {
            if (measurement == MeasurementState.Running)
            {
                measurement = MeasurementState.Stopped;
                PlatformMeasurementStopped?.Invoke(this, EventArgs.Empty);
            }
        }

        // The device measures in memory: there is nothing to synchronize, fetch or prepare.
        void IPlatformMeasurement.Synchronize() { }
        void IPlatformMeasurement.FetchData() { }
        void IPrepareCalibrationMeasurement.PreparePlatform() { }
        MeasurementState IPlatformMeasurement.GetMeasurementState() => measurement;
        object _Device.VariableDescription => variableDescription;
        void IPrepareCalibrationMeasurement.InsertVariableDescription(object variableDescription) => this.variableDescription = variableDescription;

        // What the sequences hand the device for its variable description is shown on the host's output.
        void _Device.PutVariableDescription(object variableDescription, object context)
        {
            this.variableDescription = variableDescription;
            Show("variable description " + (variableDescription ?? "none"));
        }

        void _Device.UpdateRasters(object variableDescription)
        {
            rasters = variableDescription;
            Show("rasters of " + variableDescription);
        }

        // The rasters are dropped; UpdateRasters rebuilds them for the new transport layer.
        void ISupportTransportLayerSwitch.SwitchTransportLayer(ICSCContextChangeTransportLayer context)
        {
            rasters = null;
            Show("transport layer switched");
        }

        void ISupportingCleanUpOnDeleteVariableDescription.CleanUpOnDeleteVariableDescription(ICSCContextDeleteVariableDescription context)
        {
            variableDescription = rasters = null;
            Show("variable description deleted");
        }

        void IRasterServiceProvider.CreateRasterService(IVDVariableDescription variableDescription, ICSCContextCreateRasterService context)
        {
            rasterServices[variableDescription] = context.RasterService = new RasterService();
            Show("raster service of " + variableDescription + " created");
        }

        void IRasterServiceProvider.RemoveRasterService(IVDVariableDescription variableDescription)
        {
            rasterServices.Remove(variableDescription);
            Show("raster service of " + variableDescription + " removed");
        }

        private void Show(string received) => (featureManager?.Coordinator as HostCoordinator)?.Log("Device " + PoDisplayName + ": " + received);

        /// <inheritdoc/>
        public int DeviceId { get; }

        string _Device.DeviceName => string.IsNullOrEmpty(PoExperimentName) ? PoName : PoExperimentName;

        // The licence command (135) is refused.
        void _Device.ExecuteCommand(int command, ref object instance, ref object result, ref object param1, ref object param2) =>
            result = command == 135 ? (object)IsLicenseValidForOnlineTransition : null;

        // States: 0 communication, 1 hex file, 4 activity, 8 features, 16 monitoring, 17 recorder (int); 2 simulation sub-state, 3 simulation state (uint).
        void IDeviceState.GetState(int stateIndex, out object state)
        {
            bool measuring = measurement == MeasurementState.Running;
            state = stateIndex == (int)DeviceStateNameIndices.DeviceStateNameComm ? (connected ? (int)DeviceStateCommIndexNames.DeviceStateCommOnline : 0)
                : stateIndex == 1 ? (memoryImages.Count > 0 ? 4 : 0)
                : stateIndex == 2 ? (uint)(SimulationRunning ? DEVICESTATE_SIMSUBSTATE.SS_SIMULATION : DEVICESTATE_SIMSUBSTATE.SS_NO_SIMULATION)
                : stateIndex == 3 ? (uint)(measuring ? DEVICESTATE_SIMSTATE.SS_SIMULATION : DEVICESTATE_SIMSTATE.SS_INIT_SIMULATION)
                : stateIndex == (int)DeviceStateNameIndices.DeviceStateNameActivity ? (int)(enabled ? DeviceStateActivityIndexNames.DeviceStateActivityEnabled : DeviceStateActivityIndexNames.DeviceStateActivityDisabled)
                : stateIndex == (int)PfmAreaMonitoring.Monitoring ? (!connected ? 0 : calibration == PlatformCalibrationState.Calibrated ? 256 : 1280)
                : stateIndex == (int)PfmAreaRecorder.Recording ? (int)(measuring ? PfmRecorderState.PfmRecRecording : connected ? PfmRecorderState.PfmRecReady : PfmRecorderState.PfmRecIdle)
                : (object)0;
        }

        // Global state changes and notifications leave the device as it is; it tells the host what it was told. A notification succeeds (0).
        void IDeviceState.PreNotifyGlobalState(int stateId, int newValue, int oldValue, object param1, object param2, object param3) => Told("PreNotifyGlobalState", stateId, oldValue, newValue);
        void IDeviceState.NotifyGlobalState(int stateId, int newValue, int oldValue, object param1, object param2, object param3) => Told("NotifyGlobalState", stateId, oldValue, newValue);
        void IDeviceState.PostNotifyGlobalState(int stateId, int newValue, int oldValue, object param1, object param2, object param3) => Told("PostNotifyGlobalState", stateId, oldValue, newValue);
        int IDeviceState.PerformGlobalNotification(int globalState, object param1, object param2, object param3)
        {
            Tell("PerformGlobalNotification " + globalState + " " + string.Join(",", param1, param2, param3));
            return 0;
        }

        // The device holds back its adjustments while a delayed adjustment runs; it tells the host of each step.
        void IDelayedAdjustmentStateChanges.StartDelayedAdjustment(ICSCContext context) => Tell("StartDelayedAdjustment");
        void IDelayedAdjustmentStateChanges.StopDelayedAdjustment(ICSCContext context) => Tell("StopDelayedAdjustment");
        void IDelayedAdjustmentStateChanges.CleanupDelayedAdjustment(ICSCContext context) => Tell("CleanupDelayedAdjustment");
        void IDelayedAdjustmentStateChanges.StartInternalDelayedAdjustment(ICSCContext context) => Tell("StartInternalDelayedAdjustment");
        void IDelayedAdjustmentStateChanges.StopInternalDelayedAdjustment(ICSCContext context) => Tell("StopInternalDelayedAdjustment");
        void IDelayedAdjustmentStateChanges.CleanupInternalDelayedAdjustment(ICSCContext context) => Tell("CleanupInternalDelayedAdjustment");

        private void Told(string call, int stateId, int oldValue, int newValue) => Tell(call + " " + (GlobalState)stateId + " " + oldValue + " -> " + newValue);

        private void Tell(string what) => HostDevices.Log?.Invoke("Device " + PoDisplayName + ": " + what);
        void INavigatorNodes.GetNodeTreeIcon(string nodeType, out int icon) => icon = TreeIcon;
        void INavigatorNodes.GetNodeStateOverlay(string nodeType, out int stateOverlay) => stateOverlay = StateOverlay;
        void INavigatorNodes.SetNodeAttribute(string nodeType, int subNodeId, object value) => nodeAttributes[subNodeId] = value;

        // Menu entries count from 1; attributes: 0 text, 1 enabled state, 3 type (a command; 4 when a wizard follows its handler), 5 command id (the wizard purpose).
        void INavigatorNodes2.GetMenuItemAttribute(string nodeType, int menuItemId, int attribute, out object value)
        {
            MenuEntry entry = menuItemId >= 1 && menuItemId <= menu.Count ? menu[menuItemId - 1] : null;
            var enabledValue = entry?.Enabled == true ? NavigatorCommandsImporter.EnabledAttributeValues.enabled : NavigatorCommandsImporter.EnabledAttributeValues.disabled;
            value = entry == null ? null : attribute == 0 ? entry.DisplayText : attribute == 1 ? (int)enabledValue
                : attribute == 3 ? (entry.ShowsWizard ? 4 : (int)NavigatorCommandsImporter.TypeAttributeValues.command) : attribute == 5 ? (object)entry.CommandID : null;
        }

        // The handler of the entry runs; a wizard follows (promptName true) for an entry that shows one.
        void INavigatorNodes2.CallMenuItemHandler(string nodeType, int menuItemId, ref object promptName, ref object handlerProgId, ref object resource, ref object resourceId)
        {
            bool entryFound = menuItemId >= 1 && menuItemId <= menu.Count;
            if (entryFound)
            {
                menu[menuItemId - 1].Handler();
            }
            promptName = entryFound && menu[menuItemId - 1].ShowsWizard;
        }

        void INavigatorNodes2.GetFirstMenuItem(string nodeType, out int menuItemIndex) => menuItemIndex = nodeType == "Device" && menu.Count > 0 ? 1 : -1;
        void INavigatorNodes2.GetFirstSubMenuItem(string nodeType, int menuItemIndex, out int subMenuItemIndex) => subMenuItemIndex = -1;
        void INavigatorNodes2.GetNextMenuItem(string nodeType, ref int menuItemIndex) => menuItemIndex = menuItemIndex >= 1 && menuItemIndex < menu.Count ? menuItemIndex + 1 : -1;
        bool IPlatformSyncGroupMember.SyncGroupMaster { get; set; }

        bool IPlatformSyncGroupMember.SyncGroupMember { get; set; }

        bool IPlatformSyncGroupMember.UseSimTimestamps { get; set; }

        bool IPlatformSyncGroupMember.UseTimeStampRounding { get; set; }

        // The reference clock is the master's one while the device follows it, else the device itself.
        object IPlatformSyncGroupMember.getReferenceClock() => masterReferenceClock ?? this;
        void IPlatformSyncGroupMember.enableMasterReferenceClock(object referenceClock) => masterReferenceClock = referenceClock;
        void IPlatformSyncGroupMember.disableMasterReferenceClock() => masterReferenceClock = null;

        // A Device section (name, type, display name, description, enable state, hardware, real-time mode of a simulator,
        // number of time traces) is written into the DeviceFactory section.
        bool IPlatformSerialization.Serialize(IDSSerialize stream, object context)
        {
            string factory = "DeviceFactory";
            if (stream == null || stream.OpenSection(ref factory) != 0)
            {
                return false;
            }
            bool written = stream.NewSection("Device") == 0;
            if (written)
            {
                IAssignmentInfo info = AssignmentInfo;
                var data = new Dictionary<string, object>
                {
                    ["DeviceName"] = PoExperimentName, ["DeviceType"] = PlatformObjectTypeConverter.GetDeviceType((long)type), ["DisplayName"] = PoDisplayName,
                    ["Description"] = properties[PlatformProperty.PoDescription], ["Enabled"] = enabled, ["BoardName"] = info.BoardName,
                    ["SerialNumber"] = info.SerialNumber, ["ProcessorName"] = info.ProcessorName,
                    ["ModelIsExecutedInRealTime"] = (this as IVirtualValidationProperties)?.ModelIsExecutedInRealTime,
                    ["TimeTraceCount"] = deviceProperties.TryGetValue("TimeTraceCount", out object traces) ? traces : null,
                };
                written = data.Where(d => d.Value != null).All(d => stream.WriteData(d.Key, d.Value) == 0);
                stream.CloseSection();
            }
            stream.CloseSection();
            return written;
        }

        // Description, enable state, hardware, real-time mode and number of time traces are read from the device's own Device section:
        // the one the stream stands in or one beside it, that its Serialize wrote (by its device name); nothing when there is none.
        bool IPlatformSerialization.Deserialize(IDSSerialize stream)
        {
            string Read(string key) => stream.ReadData(ref key, out object value) == 0 ? value as string : null;
            if (stream?.SectionName != "Device" || (Read("DeviceName") != PoExperimentName && !OpenOwnDeviceSection(stream)))
            {
                return false;
            }
            properties[PlatformProperty.PoDescription] = Read("Description") ?? properties[PlatformProperty.PoDescription];
            EnablePlatform = !bool.TryParse(Read("Enabled"), out bool on) || on;
            if (Read("TimeTraceCount") is string traceCount)
            {
                deviceProperties["TimeTraceCount"] = traceCount;
            }
            if (this is IVirtualValidationProperties validation && bool.TryParse(Read("ModelIsExecutedInRealTime"), out bool realTime))
            {
                validation.ModelIsExecutedInRealTime = realTime;
            }
            string serialNumber = Read("SerialNumber");
            if (!string.IsNullOrEmpty(serialNumber) && RegisterInfo == null)
            {
                assignment = HostDevices.FindHardware(featureManager, serialNumber)?.AssignmentInfo
                    ?? new DeviceAssignment { Mode = PfmAssignmentMode.PfmAssignmentModeSerialNumber, SerialNumber = serialNumber, BoardName = Read("BoardName"), ProcessorName = Read("ProcessorName") };
            }
            return true;
        }

        // Opens the Device section beside the current one whose device name is the device's; else stands in the first one and gives false.
        private bool OpenOwnDeviceSection(IDSSerialize stream)
        {
            string section = stream.CloseSection() == 0 ? stream.SectionName : null;
            stream.CloseSection();
            stream.OpenSection(ref section); // opened again, so that its sections are gone through from the first
            for (section = null; stream.OpenSection(ref section) == 0; section = null)
            {
                string key = "DeviceName";
                if (section == "Device" && stream.ReadData(ref key, out object name) == 0 && Equals(name, PoExperimentName))
                {
                    return true;
                }
                stream.CloseSection();
            }
            section = "Device";
            stream.OpenSection(ref section);
            return false;
        }

        /// <inheritdoc/>
        public event EventHandler PlatformConnected, PlatformDisconnected, PlatformPlugged, PlatformUnplugged;

        /// <inheritdoc/>
        public event EventHandler<EventArgs> PlatformOnlineCalibrationStarted, PlatformOnlineCalibrationStarting, PlatformOnlineCalibrationStartingFailed, PlatformOnlineCalibrationStopped;

        /// <summary>The measurement events; the data loss events come only when the hardware loses data (LoseData).</summary>
        public event EventHandler PlatformMeasurementStarted, PlatformMeasurementStarting, PlatformMeasurementStartingFailed, PlatformMeasurementStopped, PlatformMeasurementDataLost;

        /// <summary>Raised when the hardware loses data (LoseData).</summary>
        public event MeasurementEventHandler PlatformMeasurementDataLossDetected;

        /// <summary>The hardware loses measurement data at the time stamp: the device reports the loss and that it detected it.</summary>
        public void LoseData(double timestamp)
        {
            PlatformMeasurementDataLost?.Invoke(this, EventArgs.Empty);
            PlatformMeasurementDataLossDetected?.Invoke(this, new DataLoss { Timestamp = timestamp });
        }

        private sealed class DataLoss : IMeasurementEventArgs
        {
            public double Timestamp { get; set; }
        }

        /// <inheritdoc/>
        public event EventHandler<EnablePlatformEventArgs> EnablePlatformChanged, EnablePlatformEditableChanged;

        /// <inheritdoc/>
        public event EventHandler<PlatformDirtyEventArgs> OnPlatformDirty;

        private void Dirty() => OnPlatformDirty?.Invoke(this, new PlatformDirtyEventArgs { PlatformObject = this });

        /// <summary>The raster service of a variable description.</summary>
        private sealed class RasterService : IRasterService
        {
            public void Dispose()
            {
            }
        }
    }
}
