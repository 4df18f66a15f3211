// Namespace the files import (AddPlatformProviderSTA.cs, ExperimentSerialisationProvider.cs) that holds no type they need yet.
namespace torneTec.PlatformManagement.MessageAdaptors
{
}
