// Namespace the files import (AddPlatformProvider.ConfigureAndPlatformAccess.cs) that holds no type they need.
namespace torneTec.PlatformManagement.BasicControls
{
}
