// Sub-namespaces of the feature provider that the files import but that hold no type of their own.
namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo.Commands
{
}

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo.Providers
{
}

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo.Tools
{
}

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo.Devices
{
}

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo.Options
{
}

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo.ModuleReset
{
}

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo.Discontinued
{
}

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo.ConfigurationAccess
{
}

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo.ConfigurationAccess.ComponentManagement
{
}

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo.COMRenameSupport.Experiment
{
}

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo.COMRenameSupport.Hardware
{
}

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo.COMRenameSupport.SetupTable
{
}

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo.SequenceControlling
{
}
