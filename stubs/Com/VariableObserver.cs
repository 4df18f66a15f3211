// Stand-in for the host's device interfaces: the variable observer of a device.
namespace torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib
{
    /// <summary>A device that observes variables.</summary>
    public interface IVariableObserver
    {
        /// <summary>Fetches the observed data.</summary>
        void FetchDataFromObserver();
    }
}
