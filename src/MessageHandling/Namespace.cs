// Namespace the files import (AddPlatformProvider.2.cs) that holds no type they need yet.
namespace torneTec.PlatformManagement.MessageHandling
{
}
