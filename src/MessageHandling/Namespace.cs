// Namespace the files import (AddPlatformProvider.NavigatorNodes.cs) that holds no type they need.
namespace torneTec.PlatformManagement.MessageHandling
{
}
