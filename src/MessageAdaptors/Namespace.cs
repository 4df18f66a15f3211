// Namespace the files import (AddPlatformProvider.VariableDescriptionSteps.cs, ExperimentSerialisationProvider.cs) that holds no type they need.
namespace torneTec.PlatformManagement.MessageAdaptors
{
}
