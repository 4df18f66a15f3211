// Namespace the files import (AddPlatformProvider.5.cs) that holds no type they need yet.
namespace torneTec.PlatformManagement.BasicControls
{
}
