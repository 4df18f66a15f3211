// Automation namespaces the files import; no type of theirs is used.
namespace torneTec.InterfaceDefinitions.PlatformManagement.Automation
{
}

namespace torneTec.InterfaceDefinitions.PlatformManagement.Automation.Async
{
}
