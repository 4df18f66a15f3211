// Namespace the files import (PlatformHelper.cs) that holds no type they need.
namespace torneTec.PlatformObjects.ControlDeskPlatform
{
}
