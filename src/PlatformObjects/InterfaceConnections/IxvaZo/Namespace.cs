// Namespace the files import (AddPlatformProvider.RenameAndComponentConnections.cs) that holds no type they need.
namespace torneTec.PlatformObjects.InterfaceConnections.IxvaZo
{
}
