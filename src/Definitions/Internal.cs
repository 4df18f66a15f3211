using System.Windows.Forms;

namespace torneTec.InterfaceDefinitions.PlatformManagement.Internal
{
    /// <summary>
    /// The states every platform reports.
    /// </summary>
    public interface IBasePlatform
    {
        /// <summary>Gets the value of the state; its type depends on the state asked for.</summary>
        dynamic GetPlatformState(PlatformStates state);
    }

    /// <summary>
    /// The icons of the experiment tree.
    /// </summary>
    public interface IPlatformIconProvider
    {
        /// <summary>Gets the image list of the experiment icons.</summary>
        ImageList GetExperimentIcons();
    }
}
