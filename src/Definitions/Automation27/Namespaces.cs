// Automation 2.7 namespaces the files import; no type of theirs is used.
namespace torneTec.InterfaceDefinitions.PlatformManagement.Automation27
{
}

namespace torneTec.InterfaceDefinitions.PlatformManagement.Automation27.ExperimentPlatformCOMAccess
{
}
