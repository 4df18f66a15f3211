// Foundation namespaces the files import that hold no type they need.
namespace torneTec.PlatformManagement.Foundation.Di.Helper
{
}

namespace torneTec.PlatformManagement.Foundation.Di.Status
{
}

namespace torneTec.PlatformManagement.Foundation.FeatureProvider
{
}

namespace torneTec.PlatformManagement.Foundation.Resources
{
}

namespace torneTec.PlatformManagement.Foundation.Transaction
{
}

namespace torneTec.PlatformManagement.Foundation.UserNotifications
{
}
