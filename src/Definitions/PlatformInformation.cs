namespace torneTec.InterfaceDefinitions.PlatformManagement
{
    /// <summary>
    /// The pieces of information a platform provides.
    /// </summary>
    public enum PlatformInformation
    {
        /// <summary>The icon of the platform's root node.</summary>
        PI_ROOT_ICON,
        /// <summary>Whether the platform calibrates implicitly.</summary>
        ImplicitCalibration,
        /// <summary>The connection mode.</summary>
        ConnectionMode,
        /// <summary>The identity string.</summary>
        IdentityString,
        /// <summary>Whether the platform is an assigned placeholder.</summary>
        IsAssignedPlaceholderPlatform,
        /// <summary>Whether the platform is a Medini platform.</summary>
        IsMedini,
        /// <summary>Whether the platform supports hardware trees.</summary>
        SupportsHardwareTrees,
        /// <summary>The variable description.</summary>
        VariableDescription,
    }

    /// <summary>
    /// Information about a platform.
    /// </summary>
    public interface IPlatformInformation
    {
        /// <summary>Gets the piece of information.</summary>
        object GetPlatformInformation(PlatformInformation information);

        /// <summary>Tells whether the platform provides the piece of information.</summary>
        bool HasPlatformInformation(PlatformInformation information);
    }
}
