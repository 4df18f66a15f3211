// Imported by the platform management files; no type of its own is used yet.
namespace torneTec.InterfaceDefinitions.PlatformManagement.Property
{
}
