// Imported by AddPlatformProvider.NavigatorNodes.cs; no type of its own is used.
namespace torneTec.InterfaceDefinitions.Recording
{
}
