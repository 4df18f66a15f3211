// Namespace the files import (NavigatorItemCommandsProvider.cs) that holds no type they need.
namespace torneTec.PlatformManagement.Automation.Internal
{
}
