// Namespaces the files import that hold no type of their own.
namespace torneTec.InterfaceDefinitions.PlatformManagement.Devices
{
}

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo.IxvaZoAdapter
{
}

namespace torneTec.PlatformManagement.Model
{
}

namespace torneTec.PlatformManagement.ProgressBar
{
}
