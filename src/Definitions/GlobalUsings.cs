// The files name the interfaces of the platform interfaces namespace as
// "PlatformInterfaces.X" (DeviceCoordinatorProvider.GlobalStatesAndTransactions.cs); this alias makes that name reach the
// namespace from every namespace of the plug-in.
global using PlatformInterfaces = torneTec.InterfaceDefinitions.PlatformManagement.PlatformInterfaces;
