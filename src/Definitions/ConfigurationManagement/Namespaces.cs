// Configuration management namespaces imported by AddPlatformProvider.6.cs; no type of theirs is used yet.
namespace torneTec.InterfaceDefinitions.ConfigurationManagement.Interfaces
{
}

namespace torneTec.InterfaceDefinitions.ConfigurationManagement.Types.Configurations.Sources.SourceTypes
{
}
