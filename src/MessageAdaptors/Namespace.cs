// Namespace the files import (AddPlatformProviderSTA.cs, ExperimentSerialisationProvider.cs) that holds no type they need.
namespace torneTec.PlatformManagement.MessageAdaptors
{
}
