// Namespace the files import (alias IODMessageAdaptersEvent in AddPlatformProvider.RenameAndComponentConnections.cs) that holds no type they need.
namespace EventMessagesPlatformManagement.Common.MessageAdapters.Event
{
}
