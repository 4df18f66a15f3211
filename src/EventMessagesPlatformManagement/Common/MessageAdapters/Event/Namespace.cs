// Namespace the files import (alias IODMessageAdaptersEvent in AddPlatformProvider.3.cs) that holds no type they need yet.
namespace EventMessagesPlatformManagement.Common.MessageAdapters.Event
{
}
