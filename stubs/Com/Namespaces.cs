// Stand-in for the host's COM/device interop libraries: namespaces the plug-in names in usings but
// from which it needs no type; each is declared empty so the usings resolve.
namespace DEVICELib { }
namespace XGRIDLib { }
namespace torneTec.CmnDS_Types { }
namespace torneTec.Common.InterfaceDefinitions.CoordinatorInterfaces { }
namespace torneTec.Common.InterfaceDefinitions.CoordinatorInterfacesLib2 { }
namespace torneTec.Common.InterfaceDefinitions.DeviceInterfaces { }
namespace torneTec.Common.InterfaceDefinitions.PcHandlingInterfaceLib { }
namespace torneTec.ProjectExperiment { }
namespace torneTec.ProjectExperimentNX { }
namespace torneTec.ProjectExperimentNXInternalLib5 { }
namespace torneTec.GlobalStateManagement { }
namespace torneTec.GlobalStateManagerNX { }
namespace torneTec.GlobalStateManagerNXInternal { }
namespace CDNGPlatformManagementInterfaces { }
namespace ControlDeskInterfaces { }
namespace ControlDeskNGAutomationInterfaceDefinitions { }
namespace torneTec.Licensing { }
namespace torneTec.ControlDesk.Devices.Calibration { }
namespace torneTec.ControlDesk.Devices.Licensing { }
namespace torneTec.ControlDesk.VariableDescriptions { }
namespace torneTec.ControlDesk.VariablesManagement { }
namespace torneTec.ControlDesk.VariablesManagementInterfaces { }

// ExperimentSerialisationProvider.cs names this one at file level, where torneTec.COORDINAOTRINTERFACESLib2
// is meant.
namespace COORDINAOTRINTERFACESLib2 { }
