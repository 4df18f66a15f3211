// Namespace the files import (AddPlatformProvider.3.cs) that holds no type they need yet.
namespace torneTec.PlatformObjects.InterfaceConnections.IxvaZo
{
}
