using System;

namespace torneTec.InterfaceDefinitions.PlatformManagement
{
    /// <summary>
    /// The global states of the global state manager.
    /// </summary>
    public enum GlobalState
    {
        /// <summary>No state (notifications).</summary>
        None = 0,
        /// <summary>Online.</summary>
        Online = 1,
        /// <summary>Measuring.</summary>
        Measuring = 2,
        /// <summary>Simulation.</summary>
        Simulation = 3,
        /// <summary>Fault.</summary>
        Fault = 4,
        /// <summary>Clearing.</summary>
        Clearing = 5,
        /// <summary>Busy.</summary>
        Busy = 6,
        /// <summary>Delayed adjustment.</summary>
        DelayedAdjustment = 7,
        /// <summary>Internal delayed adjustment.</summary>
        InternalDelayedAdjustment = 8,
        /// <summary>Online (extended).</summary>
        OnlineEx = 9,
        /// <summary>Measuring (extended).</summary>
        MeasuringEx = 10,
        /// <summary>Online state (a BoolState; other name of Online).</summary>
        OnlineState = Online,
        /// <summary>Measurement state (a MeasureState; other name of Measuring).</summary>
        MeasurementState = Measuring,
        /// <summary>Measuring (other name).</summary>
        Measurement = Measuring,
        /// <summary>A measurement is being prepared.</summary>
        MeasurementPrepare = 13,
        /// <summary>An online calibration is being prepared.</summary>
        OnlineCalibrationPrepare = 14,
        /// <summary>A device user interface is being accessed.</summary>
        AccessDeviceUI = 15,
        /// <summary>A device has been started.</summary>
        Started = 16,
        /// <summary>A start (of the measurement) is announced.</summary>
        Starting = 17,
        /// <summary>The start of the global online calibration is announced.</summary>
        GlobalState_StartOnlineCalibration = 18,
    }

    /// <summary>
    /// The global notifications of the global state manager.
    /// </summary>
    public enum GlobalNotification
    {
        /// <summary>No notification.</summary>
        None = 0,
        /// <summary>A global action of a provider; the infos name the action.</summary>
        GlobalAction = 100,
    }

    /// <summary>
    /// The result of a state transition.
    /// </summary>
    public enum TransitionResult
    {
        /// <summary>The transition is allowed.</summary>
        OK = 0,
        /// <summary>The transition is refused.</summary>
        TransitionError = 1,
        /// <summary>The transition was cancelled by the user.</summary>
        TresCancelled = 2,
        /// <summary>The transition ended with a result of the subscriber's own.</summary>
        Custom = 3,
        /// <summary>The transition is allowed (other name).</summary>
        Successful = OK,
        /// <summary>The transition is allowed (other name).</summary>
        TresSuccess = OK,
        /// <summary>The transition is refused (other name).</summary>
        Fail = TransitionError,
        /// <summary>The transition is refused (other name).</summary>
        Failed = TransitionError,
        /// <summary>The transition is refused (other name).</summary>
        TresFailure = TransitionError,
        /// <summary>The transition is refused (other name).</summary>
        TransitionResult_Failed = TransitionError,
    }

    /// <summary>
    /// A boolean global state value.
    /// </summary>
    public enum BoolState
    {
        /// <summary>False.</summary>
        False = 0,
        /// <summary>True.</summary>
        True = 1,
    }

    /// <summary>
    /// The measurement state value.
    /// </summary>
    public enum MeasureState
    {
        /// <summary>Not measuring.</summary>
        MeasureStopped = 0,
        /// <summary>Measuring online.</summary>
        MeasureOnline = 1,
        /// <summary>Measuring offline.</summary>
        MeasureOffline = 2,
    }

    /// <summary>
    /// Arguments of the global state events.
    /// </summary>
    public class GlobalStateEventArgs : EventArgs
    {
        /// <summary>Initializes a new instance.</summary>
        public GlobalStateEventArgs(GlobalState state, int stateInfo, int oldStateInfo, object[] parameters)
        {
            State = state;
            StateInfo = stateInfo;
            OldStateInfo = oldStateInfo;
            Params = parameters;
            Result = TransitionResult.OK;
        }

        /// <summary>Gets the state.</summary>
        public GlobalState State { get; }

        /// <summary>Gets the new value (the notification id for notifications).</summary>
        public int StateInfo { get; }

        /// <summary>Gets the old value.</summary>
        public int OldStateInfo { get; }

        /// <summary>Gets the three parameters.</summary>
        public object[] Params { get; }

        /// <summary>Gets or sets the answer of the subscribers.</summary>
        public TransitionResult Result { get; set; }
    }

    /// <summary>
    /// Handler of the global state events.
    /// </summary>
    public delegate void GlobalStateEventHandler(object sender, GlobalStateEventArgs e);

    /// <summary>
    /// Access to the global states.
    /// </summary>
    [System.Runtime.InteropServices.Guid("634BDD8C-7A33-4C05-BF75-799CCB5A21E8")]
    public interface IGlobalStateProvider
    {
        /// <summary>Gets the value of a state.</summary>
        bool GetGlobalState(GlobalState state, out int value);

        /// <summary>Sets the value of a state.</summary>
        bool SetGlobalState(GlobalState state, int value, object[] infos, out TransitionResult success);

        /// <summary>Sends a notification.</summary>
        bool SendGlobalNotification(GlobalNotification notification, object[] infos);

        /// <summary>Occurs on a global notification.</summary>
        event GlobalStateEventHandler GlobalNotification;

        /// <summary>Occurs when a global state changes.</summary>
        event GlobalStateEventHandler StateChange;

        /// <summary>Occurs after a global state has changed.</summary>
        event GlobalStateEventHandler StateChanged;

        /// <summary>Occurs before a global state changes.</summary>
        event GlobalStateEventHandler StateChanging;
    }
}
