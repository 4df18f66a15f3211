// Imported by the platform management files; no type of its own is used.
namespace torneTec.InterfaceDefinitions.PlatformManagement.UI
{
}
