// Names the files import through using aliases; no file uses them beyond the alias.
namespace torneTec.InterfaceDefinitions.PlatformManagement.Platform
{
}

// Imported through the alias Platform_Object; no file uses it beyond the alias.
namespace torneTec.InterfaceDefinitions.PlatformManagement.PlatformObject
{
}

// Imported through the alias PlatformAttributeFilter; no file uses it beyond the alias.
namespace torneTec.InterfaceDefinitions.PlatformManagement.PlatformAttributeFilter
{
}

// Imported through the alias LeafPlatformType; no file uses it beyond the alias.
namespace torneTec.InterfaceDefinitions.PlatformManagement.LeafPlatformType
{
}
