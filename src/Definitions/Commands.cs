namespace torneTec.InterfaceDefinitions.PlatformManagement
{
    /// <summary>
    /// Ids of the commands the platform management registers with the host's command manager.
    /// </summary>
    public enum CommandId
    {
        /// <summary>Changes the configuration assigned to an ECU.</summary>
        c_provideChangeEcuAssignedConfiguration = 41015,
        /// <summary>Shows the properties of the selected platform.</summary>
        SELECTED_PLATFORM_PROVIDER = 41016,
    }

    /// <summary>
    /// Ids of the buttons and menu entries of the calibration and measurement commands.
    /// </summary>
    public enum Commands
    {
        /// <summary>Starts the online calibration (button).</summary>
        BTN_ONLINE_CALIBRATION_START = 41101,
        /// <summary>Stops the online calibration (button).</summary>
        BTN_ONLINE_STOPPING = 41102,
        /// <summary>Switches to the proposed calibration page (button).</summary>
        BTN_ONLINE_PROP_CAL = 41103,
        /// <summary>Switches to the working page (button).</summary>
        BTN_ONLINE_WORKING_PAGE = 41104,
        /// <summary>Switches to the reserved working page (button).</summary>
        BTN_ONLINE_WORKING_PAGE_RESERVED = 41105,
        /// <summary>Starts the measurement (platform menu: start measuring).</summary>
        BTN_START_MEASUREMENT = 41034,
        /// <summary>Stops the measurement, then the calibration (platform menu: stop measuring).</summary>
        BTN_STOP_MEASUREMENT = 41036,
        /// <summary>Starts the online calibration first where it is not running, then the measurement (platform menu).</summary>
        MNU_START_MEASUREMENT = 41033,
        /// <summary>Stops the measurement, then the calibration (platform menu).</summary>
        MNU_STOP_MEASUREMENT = 41037,
        /// <summary>Starts the online calibration (platform menu).</summary>
        MNU_START_ONLINECALIBRATION = 41032,
        /// <summary>Stops the online calibration (platform menu).</summary>
        MNU_STOP_ONLINECALIBRATION = 41035,
    }

    /// <summary>
    /// The host's command manager: routes command ids to the registered command handlers.
    /// </summary>
    public interface ICommandManager
    {
        /// <summary>Registers the handler of the command.</summary>
        void Register(CommandId id, IXDeskCommand handler);

        /// <summary>Registers the handler of the button or menu entry.</summary>
        void Register(Commands id, IXDeskCommand handler);

        /// <summary>Removes the handler of the command.</summary>
        void Unregister(CommandId id, IXDeskCommand handler);

        /// <summary>Removes the handler of the button or menu entry.</summary>
        void Unregister(Commands id, IXDeskCommand handler);
    }
}
