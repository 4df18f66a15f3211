// Stand-in for the host's Windows services: the global state management permissions.
namespace torneTec.WindowsServices.Interfaces.GlobalStateManagement
{
    /// <summary>The permissions of the global state management.</summary>
    public static class Permissions
    {
    }
}
