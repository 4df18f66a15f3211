// Imported by AddPlatformProvider.2.cs; no type of its own is used yet.
namespace torneTec.InterfaceDefinitions.Recording
{
}
