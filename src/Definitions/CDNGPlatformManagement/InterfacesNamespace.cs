// Imported by DeviceCoordinatorProvider.DeviceControl.cs; no type of its own is used yet.
namespace torneTec.InterfaceDefinitions.CDNGPlatformManagement.Interfaces
{
}
