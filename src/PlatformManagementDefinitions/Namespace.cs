// Namespace the files import (AddPlatformPreselectionProvider.cs) that holds no type they need.
namespace torneTec.PlatformManagement.Definitions
{
}
