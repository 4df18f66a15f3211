// Imported by DeviceCoordinatorProvider.3.cs; no type of its own is used yet.
namespace torneTec.InterfaceDefinitions.CDNGPlatformManagement.Interfaces
{
}
