// Message adaptors: no type of this namespace is used; the namespace is named by a using.
namespace torneTec.PlatformManagement.MessageAdaptors
{
}

// Event message adaptors: no type of this namespace is used; the namespace is named by a using.
namespace torneTec.PlatformManagement.MessageAdaptors.Event
{
}
