// Stand-in for the host's common libraries: namespaces that the plug-in names in using directives.

// Named by a using directive; holds no type the plug-in needs.
namespace torneTec.Common.BasicVarDesc
{
}

// Named by a using directive; holds no type the plug-in needs.
namespace torneTec.Common.ComBase.PerformanceMeasurement
{
}

// Named by a using directive; holds no type the plug-in needs.
namespace torneTec.Common.DataTypes.Automation
{
}

// Named by a using directive; holds no type the plug-in needs.
namespace torneTec.Common.EntryPoint
{
}

// Named by a using directive; holds no type the plug-in needs.
namespace torneTec.Common.Foundation.BasicDataStructures
{
}

// Named by a using directive; holds no type the plug-in needs.
namespace torneTec.Common.Foundation.BasicDataStructures.Collections
{
}

// Named by a using directive; holds no type the plug-in needs.
namespace torneTec.Common.Foundation.Extensions
{
}

// Named by a using directive; holds no type the plug-in needs.
namespace torneTec.Common.Foundation.NativeWrappers
{
}

// Named by a using directive; holds no type the plug-in needs.
namespace torneTec.Common.HorribleTROOLSWrapHack
{
}

// Named by a using directive; holds no type the plug-in needs.
namespace torneTec.Common.Message
{
}


// Named by a using directive; holds no type the plug-in needs.
namespace torneTec.Common.MessageHandlerInterfaces
{
}

// Named by a using directive; holds no type the plug-in needs.
namespace torneTec.Common.NativeApi
{
}

// Named by a using directive; holds no type the plug-in needs.
namespace torneTec.Common.UserData
{
}

// Named by a using directive; holds no type the plug-in needs.
namespace torneTec.Common.Utility.AssemblyDiagnostics.ReflectionBasedAssemblyLoader
{
}

// Named by a using directive; holds no type the plug-in needs.
namespace torneTec.Common.VariableFramework
{
}

// Named by a using directive; holds no type the plug-in needs.
namespace torneTec.Common.VariableFramework.VariableDescription
{
}

// Named by a using directive; holds no type the plug-in needs.
namespace torneTec.Common.VariableManagementInterfaces.VariableDescriptions
{
}

// Named by a using directive; holds no type the plug-in needs.
namespace torneTec.Common.VariableManagementInterfaces.VariableManager
{
}

// Named by a using directive; holds no type the plug-in needs.
namespace torneTec.ControlDeskNG.Automation
{
}

// Named by a using directive; holds no type the plug-in needs.
namespace torneTec.ControlDeskNG.Automation.AutomationExceptions
{
}

// Named by a using directive; holds no type the plug-in needs.
namespace torneTec.ControlDeskNG.Dialogs.Dialogs
{
}

// Named by a using directive; holds no type the plug-in needs.
namespace torneTec.ControlDeskNG.Foundation.DataTypes
{
}

// Named by a using directive; holds no type the plug-in needs.
namespace torneTec.ControlDeskNG.Foundation.DataTypes.GUID
{
}

// Named by a using directive; holds no type the plug-in needs.
namespace torneTec.ControlDeskNG.Foundation.DataTypes.Info
{
}

// Named by a using directive; holds no type the plug-in needs.
namespace torneTec.ControlDeskNG.GlobalStateManagement.Interfaces.Foundation
{
}

// Named by a using directive; holds no type the plug-in needs.
namespace torneTec.ControlDeskNG.Misc
{
}

// Named by a using directive; holds no type the plug-in needs.
namespace torneTec.ControlDeskNG.VariableFramework.Interfaces.Import
{
}

// Named by a using directive; holds no type the plug-in needs.
namespace torneTec.ControlDeskNGAutomationDefinitions
{
}

// Named by a using directive; holds no type the plug-in needs.
namespace torneTec.Foundation.DataTypes.DataStructures
{
}

// Named by a using directive; holds no type the plug-in needs.
namespace torneTec.Global.Lib.PageRelayAPI
{
}

// Named by a using directive; holds no type the plug-in needs.
namespace torneTec.LegacyRasterService
{
}

// Named by a using directive; holds no type the plug-in needs.
namespace torneTec.LegacyVarDescClasses
{
}

// Named by a using directive; holds no type the plug-in needs.
namespace torneTec.LegacyVarDescInterfaces
{
}

// Named by a using directive; holds no type the plug-in needs.
namespace torneTec.Modeling.Implementation.Variables.ManagementInterfaces
{
}

// Named by a using directive; holds no type the plug-in needs.
namespace torneTec.Modeling.InterfaceDefinitions
{
}

// Named by a using directive; holds no type the plug-in needs.
namespace torneTec.Platform.PlatformFoundation.Serialization
{
}

// Named by a using directive; holds no type the plug-in needs.
namespace torneTec.PlatformBase
{
}

// Named by a using directive; holds no type the plug-in needs.
namespace torneTec.PlatformBase.Abstraction
{
}

