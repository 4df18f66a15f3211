using torneTec.InterfaceDefinitions.PlatformManagement;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo
{
    /// <summary>
    /// Describes a func object, that is implemented in the provider.
    /// </summary>
    /// <param name="platform">The platform to take into account as argument.</param>
    /// <returns>True, if the platform should be returned. Otherwise false.</returns>
    public delegate bool PlatformContainmentFunc(IPlatformObject platform);
}
