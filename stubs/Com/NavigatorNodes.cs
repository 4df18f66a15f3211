// Stand-in for the host's device navigator node interface (DeviceInterfacesLib) and its
// navigator command importer.
namespace torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib
{
    /// <summary>The navigator nodes of a device: icons, state overlays and node attributes.</summary>
    public interface INavigatorNodes
    {
        /// <summary>Gets the tree icon index of the node type.</summary>
        void GetNodeTreeIcon(string nodeType, out int icon);

        /// <summary>Gets the state overlay index of the node type.</summary>
        void GetNodeStateOverlay(string nodeType, out int stateOverlay);

        /// <summary>Sets an attribute of a sub node of the node type.</summary>
        void SetNodeAttribute(string nodeType, int subNodeId, object value);
    }

    /// <summary>Reads the navigator commands of a device; the values of their menu item attributes.</summary>
    public static class NavigatorCommandsImporter
    {
        /// <summary>The values of the type attribute (attribute 3) of a menu item.</summary>
        public enum TypeAttributeValues
        {
            /// <summary>A command.</summary>
            command = 0,
            /// <summary>A pop-up menu.</summary>
            popup = 1,
            /// <summary>A separator.</summary>
            separator = 2,
            /// <summary>A check flag.</summary>
            flag = 3,
        }

        /// <summary>The values of the enabled attribute (attribute 1) of a menu item.</summary>
        public enum EnabledAttributeValues
        {
            /// <summary>Disabled.</summary>
            disabled = 0,
            /// <summary>Enabled (also the simple automation access the platform dialogs ask for).</summary>
            enabled = 1,
        }
    }
}
