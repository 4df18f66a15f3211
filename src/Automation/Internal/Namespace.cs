// Namespace the files import (NavigatorItemCommandsProvider.cs) that holds no type they need yet.
namespace torneTec.PlatformManagement.Automation.Internal
{
}
