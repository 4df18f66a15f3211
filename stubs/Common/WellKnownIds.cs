// Stand-in for the host's well-known ids.
namespace torneTec.ControlDesk.well_known_ids
{
    /// <summary>Help topic ids of the host's help.</summary>
    public enum HelpIds : uint
    {
        /// <summary>The dialog that asks for a platform name.</summary>
        IDH_DEFINE_PLATFORM_NAME = 0x2BC0,
    }
}
