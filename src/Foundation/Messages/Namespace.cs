// Foundation messages: no message class of this namespace is used; the namespace is named by a using.
namespace torneTec.PlatformManagement.Foundation.Messages
{
}
