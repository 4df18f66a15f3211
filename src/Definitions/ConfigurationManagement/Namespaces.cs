// Configuration management namespaces imported by AddPlatformProvider.PlatformEventsAndNames.cs; no type of theirs is used.
namespace torneTec.InterfaceDefinitions.ConfigurationManagement.Interfaces
{
}

namespace torneTec.InterfaceDefinitions.ConfigurationManagement.Types.Configurations.Sources.SourceTypes
{
}
