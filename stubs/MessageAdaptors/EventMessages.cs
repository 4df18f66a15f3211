// Stand-in for the host's event message adaptor namespace (only named by a using alias; no type is used).
namespace EventMessagesPlatformManagement.Common.MessageAdapters.Event
{
}
