namespace torneTec.PlatformManagement.Automation
{
    /// <summary>
    /// Whether a platform is connected, as GetPlatformState reports it for the connection state.
    /// </summary>
    public enum ConnectionState
    {
        /// <summary>The platform is not connected.</summary>
        EN100CS_CONNECTION_STATE_DISCONNECTED = 0,
        /// <summary>The platform is connected.</summary>
        EN100CS_CONNECTION_STATE_CONNECTED = 1,
        /// <summary>The platform is connected (other name).</summary>
        Connected = EN100CS_CONNECTION_STATE_CONNECTED,
        /// <summary>The platform is connected (other name).</summary>
        PlatformConnected = EN100CS_CONNECTION_STATE_CONNECTED,
    }
}
