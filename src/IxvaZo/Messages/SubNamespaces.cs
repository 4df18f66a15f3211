// Hint messages: no hint message class is used; the namespace is named by a using.
namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo.Messages.Hints
{
}

// Warning messages of their own namespace: none is used; the namespace is named by a using.
namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo.Messages.Warnings
{
}

// Messages of the command server: none is used; the namespace is named by a using.
namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo.Messages.CommandServer
{
}
