// Namespace the files import (alias in DeviceCoordinatorProvider.7.cs) that holds no type they need yet.
namespace torneTec.PlatformManagement.Configuration.PlatformAccessAdvance
{
}
