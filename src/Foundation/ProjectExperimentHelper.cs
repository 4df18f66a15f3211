using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo;
using torneTec.ProjectExperimentInternalLib5;

namespace torneTec.PlatformManagement.Foundation
{
    /// <summary>
    /// Answers questions about the navigator items of the host's open project.
    /// </summary>
    public static class ProjectExperimentHelper
    {
        /// <summary>The node type of the experiment nodes of loadable applications.</summary>
        public const string ApplicationNodeType = "LoadableApplication";

        /// <summary>Gets the platform management root item of the active experiment, or null.</summary>
        public static object GetPlatformManagementRootItem()
        {
            return new ProjectExperimentSupportProvider().GetRootItem();
        }

        /// <summary>Tells whether the navigator item stands for an application node of a platform's tree.</summary>
        public static bool IsApplicationNode(IDSNavigatorItem navigatorItem)
        {
            IExperimentNode node = GetExperimentNodeFromNavigatorItem(navigatorItem);
            return node != null && string.Equals(node.NodeType, ApplicationNodeType);
        }

        /// <summary>Gets the experiment node the navigator item stands for, or null.</summary>
        public static IExperimentNode GetExperimentNodeFromNavigatorItem(IDSNavigatorItem navigatorItem)
        {
            // The node is looked up in the tree of the platform that owns the item's parent.
            var item = navigatorItem as IDSNavigatorItem4;
            if (item == null || item.Parent == null)
            {
                return null;
            }
            return PlatformHelper.GetExperimentNodeFromNavigatorItem(item);
        }
    }
}
