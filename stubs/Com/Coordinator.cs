// Stand-in for the host's device coordinator COM classes: the coordinator object the platform
// management creates, its variable object coordinator, modify handler and desk. They keep their
// state (life cycle, measurement timer, raster reference points, plugged platforms) in memory.
using System;
using System.Collections.Generic;
using torneTec.CmnDS_BaseInterfaces;
using torneTec.COORDINAOTRINTERFACESLib2;
using torneTec.Common.MessageHandler.MessageWrapper;

namespace torneTec.VOCOORDINAOTRLib
{
    /// <summary>The life cycle states of the coordinator object.</summary>
    public enum CoordinatorLifeCycle
    {
        /// <summary>Not created yet.</summary>
        None,
        /// <summary>Created.</summary>
        Created,
        /// <summary>Prepared for the initialization.</summary>
        PreInitialized,
        /// <summary>Initialized.</summary>
        Initialized,
        /// <summary>Connected to the other components.</summary>
        Connected,
        /// <summary>Disconnected from the other components.</summary>
        Disconnected,
        /// <summary>Cleaned up.</summary>
        CleanedUp,
        /// <summary>Destroyed.</summary>
        Destroyed,
    }

    /// <summary>The coordinator object of the host.</summary>
    public class CoordinatorIFClassClass : _CoordinatorIFClass, _CoordinatorIFClass2, INestedContextCreator
    {
        private VOCoordinatorLib.VariableObjectCoordinatorClass voCoordinator;
        private ModifyHandlerClass modifyHandler;
        private DeskClass desk;

        /// <summary>Gets the life cycle state.</summary>
        public CoordinatorLifeCycle State { get; private set; }

        /// <summary>Gets the parameter given at creation.</summary>
        public object Parameter { get; private set; }

        /// <summary>Gets whether the measurement timer runs.</summary>
        public bool TimerRunning { get; private set; }

        /// <summary>Gets whether a stop of the measurement was requested.</summary>
        public bool StopRequested { get; private set; }

        /// <summary>Gets the context set for nested messages.</summary>
        public IContext Context { get; private set; }

        /// <summary>Gets whether the nested context replaces the current one.</summary>
        public bool ContextReplaces { get; private set; }

        /// <inheritdoc/>
        public void Create(object parameter)
        {
            Parameter = parameter;
            voCoordinator = new VOCoordinatorLib.VariableObjectCoordinatorClass();
            modifyHandler = new ModifyHandlerClass();
            desk = new DeskClass(parameter);
            State = CoordinatorLifeCycle.Created;
        }

        /// <inheritdoc/>
        public void PreInit()
        {
            RequireCreated();
            State = CoordinatorLifeCycle.PreInitialized;
        }

        /// <inheritdoc/>
        public void Initialize()
        {
            RequireCreated();
            State = CoordinatorLifeCycle.Initialized;
        }

        /// <inheritdoc/>
        public void ConnectToOtherComponents()
        {
            State = CoordinatorLifeCycle.Connected;
        }

        /// <inheritdoc/>
        public void RemoveComponentConnections()
        {
            TimerRunning = false;
            State = CoordinatorLifeCycle.Disconnected;
        }

        /// <inheritdoc/>
        public void Cleanup()
        {
            TimerRunning = false;
            Context = null;
            State = CoordinatorLifeCycle.CleanedUp;
        }

        /// <inheritdoc/>
        public void Destroy()
        {
            voCoordinator = null;
            modifyHandler = null;
            desk = null;
            State = CoordinatorLifeCycle.Destroyed;
        }

        /// <inheritdoc/>
        public object GetVOCoordinator()
        {
            return EnsureCreated().voCoordinator;
        }

        /// <inheritdoc/>
        public object GetModifyHandlerInterface()
        {
            return EnsureCreated().modifyHandler;
        }

        /// <inheritdoc/>
        public object GetDesk()
        {
            return EnsureCreated().desk;
        }

        /// <inheritdoc/>
        public void StartTimer()
        {
            TimerRunning = true;
            StopRequested = false;
        }

        /// <inheritdoc/>
        public void RequestStopMeasurement()
        {
            StopRequested = true;
            TimerRunning = false;
        }

        /// <inheritdoc/>
        public void SetContext(IContext context, bool replace)
        {
            Context = context;
            ContextReplaces = replace;
        }

        private CoordinatorIFClassClass EnsureCreated()
        {
            if (voCoordinator == null && State == CoordinatorLifeCycle.None)
            {
                Create(null);
            }
            return this;
        }

        private void RequireCreated()
        {
            if (State == CoordinatorLifeCycle.None || State == CoordinatorLifeCycle.Destroyed)
            {
                throw new InvalidOperationException("The coordinator has not been created.");
            }
        }
    }

    /// <summary>The modify handler of the coordinator.</summary>
    public class ModifyHandlerClass : _ModifyHandler
    {
    }

    /// <summary>The desk of the coordinator: the application it runs in.</summary>
    public class DeskClass : _Desk
    {
        private readonly object application;

        /// <summary>Creates the desk of an application.</summary>
        public DeskClass(object application)
        {
            this.application = application;
        }

        /// <inheritdoc/>
        public object GetApplication()
        {
            return application;
        }
    }
}

namespace torneTec.VOCoordinatorLib
{
    /// <summary>The host's variable object coordinator.</summary>
    public class VariableObjectCoordinatorClass : _VariableObjectCoordinator2, IVariableObjectCoordinator,
        IVariableObjectCoordinator2, IVariableObjectCoordinator3, ILocalStateChange
    {
        private readonly VariableSetsClass variableSets = new VariableSetsClass();
        private readonly Dictionary<string, long> localReferencePoints = new Dictionary<string, long>();
        private readonly Dictionary<string, bool> pluggedPlatforms = new Dictionary<string, bool>();
        private readonly List<string> bookmarks = new List<string>();

        /// <summary>Gets the counter value of the common raster reference point.</summary>
        public long ReferenceCounter { get; private set; }

        /// <summary>Gets the counter frequency of the reference points.</summary>
        public long Frequency { get; private set; }

        /// <summary>Gets the absolute reference point (seconds since 1970, UTC).</summary>
        public double AbsoluteReference { get; private set; }

        /// <summary>Gets how often the values of the variable objects were read again.</summary>
        public int RefreshCount { get; private set; }

        /// <summary>Gets whether the list of the measured devices has been built.</summary>
        public bool MeasuredDeviceListBuilt { get; private set; }

        /// <summary>Gets the bookmark texts written on plug state changes.</summary>
        public IReadOnlyList<string> Bookmarks => bookmarks;

        /// <inheritdoc/>
        public object VariableSets => variableSets;

        /// <summary>Gets the variable sets.</summary>
        public VariableSetsClass Sets => variableSets;

        /// <inheritdoc/>
        public void RefreshVOValues()
        {
            RefreshCount++;
        }

        /// <inheritdoc/>
        public void BuildDeviceListOfMeasuredDevices()
        {
            MeasuredDeviceListBuilt = true;
        }

        /// <inheritdoc/>
        public void SetReferencePointInRaster(long counterStart, long frequency)
        {
            ReferenceCounter = counterStart;
            Frequency = frequency;
        }

        /// <inheritdoc/>
        public void SetAbsoluteReferencePointInRaster(double seconds)
        {
            AbsoluteReference = seconds;
        }

        /// <inheritdoc/>
        public void SetLocalReferencePointInRaster(long counterStart, long frequency, string platformName)
        {
            localReferencePoints[platformName] = counterStart;
            Frequency = frequency;
        }

        /// <summary>Gets the local reference point of a platform, or null.</summary>
        public long? GetLocalReferencePoint(string platformName)
        {
            return localReferencePoints.TryGetValue(platformName, out long value) ? value : (long?)null;
        }

        /// <inheritdoc/>
        public void PlatformWasPlugged(string platformName, string message)
        {
            pluggedPlatforms[platformName] = true;
            bookmarks.Add(message);
        }

        /// <inheritdoc/>
        public void PlatformWasUnplugged(string platformName, string message)
        {
            pluggedPlatforms[platformName] = false;
            bookmarks.Add(message);
        }

        /// <summary>Gets whether a platform is plugged (null when never reported).</summary>
        public bool? IsPlugged(string platformName)
        {
            return pluggedPlatforms.TryGetValue(platformName, out bool value) ? value : (bool?)null;
        }
    }

    /// <summary>The variable sets of the coordinator, found by index or device name.</summary>
    public class VariableSetsClass : _VariableSets
    {
        private readonly List<VariableSetClass> sets = new List<VariableSetClass>();

        /// <summary>Adds the variable set of a device.</summary>
        public VariableSetClass Add(string deviceName)
        {
            var set = new VariableSetClass(deviceName);
            sets.Add(set);
            return set;
        }

        /// <summary>Removes the variable set of a device.</summary>
        public bool Remove(string deviceName)
        {
            return sets.RemoveAll(s => s.DeviceName == deviceName) > 0;
        }

        /// <inheritdoc/>
        public object this[object index]
        {
            get
            {
                if (index is string name)
                {
                    return sets.Find(s => s.DeviceName == name);
                }
                int i = Convert.ToInt32(index);
                return i >= 0 && i < sets.Count ? sets[i] : null;
            }
        }
    }

    /// <summary>The variable set of a device.</summary>
    public class VariableSetClass : _VariableSet2
    {
        /// <summary>Creates the variable set of a device.</summary>
        public VariableSetClass(string deviceName)
        {
            DeviceName = deviceName;
        }

        /// <inheritdoc/>
        public string DeviceName { get; }
    }
}
