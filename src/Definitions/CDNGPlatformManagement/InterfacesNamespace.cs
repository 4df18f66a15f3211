// Imported by DeviceCoordinatorProvider.DeviceControl.cs; no type of its own is used.
namespace torneTec.InterfaceDefinitions.CDNGPlatformManagement.Interfaces
{
}
