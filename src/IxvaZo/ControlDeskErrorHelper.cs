namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo
{
    /// <summary>
    /// Error helpers of the add-platform provider, imported with "using static"; the files call none of them.
    /// </summary>
    public static class ControlDeskErrorHelper
    {
    }
}
