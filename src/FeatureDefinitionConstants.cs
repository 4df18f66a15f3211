/*
 * Holds three string constants, each a dotted PlatformManagement feature identifier: tree list
 * view style, configuring platforms and adding platforms.
 */
using torneTec.InterfaceDefinitions.PlatformManagement;

namespace torneTec.PlatformManagement.FeatureProvider
{
        class FeatureDefinitionConstants
        {
            public const string Feature_TreeListViewStyle = "PlatformManagement.TreeListViewStyle";
            public const string Feature_ConfigurePlatforms = "PlatformManagement.ConfigurePlatforms";
            public const string Feature_AddPlatforms = "PlatformManagement.AddPlatforms";
        }
   
}
