// Namespace the files import (AddPlatformPreselectionProvider.cs) that holds no type they need yet.
namespace torneTec.PlatformManagement.Definitions
{
}
