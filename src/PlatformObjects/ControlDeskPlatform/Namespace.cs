// Namespace the files import (PlatformHelper.cs) that holds no type they need yet.
namespace torneTec.PlatformObjects.ControlDeskPlatform
{
}
