// Stand-in for the host's navigator item types (ProjectExperimentInternalLib5): item types, text
// modes, view flags and the item collection. The item type enumerations all describe the value of
// IDSNavigatorItem.Type, so they share one numbering.
using System.Collections;

namespace torneTec.ProjectExperimentInternalLib5
{
    /// <summary>The types of navigator items (the interop name of the type library enumeration).</summary>
    public enum tagDSNAVIGATORITEMTYPE
    {
        /// <summary>An item of unknown type.</summary>
        dsNIT_UNKNOWN = 0,
        /// <summary>A frame (e.g. the platform management root).</summary>
        dsNIT_FRAME = 1,
        /// <summary>An experiment.</summary>
        dsNIT_EXPERIMENT = 2,
        /// <summary>A platform node of a vendor device.</summary>
        dsNIT_VENDOR_NODE = 3,
        /// <summary>A platform node of a plug-in.</summary>
        dsNIT_PLUGIN_NODE = 4,
        /// <summary>A synchronization group.</summary>
        dsNIT_SYNC_GROUP = 5,
        /// <summary>A group of boards.</summary>
        dsNIT_BOARD_GROUP = 6,
        /// <summary>The forms of an experiment.</summary>
        dsNIT_EXPERIMENT_FORMS = 7,
    }

    /// <summary>The types of navigator items (the typedef name of tagDSNAVIGATORITEMTYPE).</summary>
    public enum DSNAVIGATORITEMTYPE
    {
        /// <summary>An item of unknown type.</summary>
        dsNIT_UNKNOWN = tagDSNAVIGATORITEMTYPE.dsNIT_UNKNOWN,
        /// <summary>A frame (e.g. the platform management root).</summary>
        dsNIT_FRAME = tagDSNAVIGATORITEMTYPE.dsNIT_FRAME,
        /// <summary>An experiment.</summary>
        dsNIT_EXPERIMENT = tagDSNAVIGATORITEMTYPE.dsNIT_EXPERIMENT,
        /// <summary>A platform node of a vendor device.</summary>
        dsNIT_VENDOR_NODE = tagDSNAVIGATORITEMTYPE.dsNIT_VENDOR_NODE,
        /// <summary>A platform node of a plug-in.</summary>
        dsNIT_PLUGIN_NODE = tagDSNAVIGATORITEMTYPE.dsNIT_PLUGIN_NODE,
        /// <summary>A synchronization group.</summary>
        dsNIT_SYNC_GROUP = tagDSNAVIGATORITEMTYPE.dsNIT_SYNC_GROUP,
        /// <summary>A group of boards.</summary>
        dsNIT_BOARD_GROUP = tagDSNAVIGATORITEMTYPE.dsNIT_BOARD_GROUP,
        /// <summary>The forms of an experiment.</summary>
        dsNIT_EXPERIMENT_FORMS = tagDSNAVIGATORITEMTYPE.dsNIT_EXPERIMENT_FORMS,
    }

    /// <summary>The navigator item types as the checkbox support names them.</summary>
    public enum DSNavigatorItemTypes
    {
        /// <summary>A platform (group) item.</summary>
        DS_NAVIGATORITEM_GROUP = tagDSNAVIGATORITEMTYPE.dsNIT_VENDOR_NODE,
        /// <summary>A group of boards below a platform.</summary>
        DS_NAVIGATORITEM_BOARD_GROUP = tagDSNAVIGATORITEMTYPE.dsNIT_BOARD_GROUP,
    }

    /// <summary>The navigator item types of the experiment forms.</summary>
    public enum DSNavigatorItemType
    {
        /// <summary>The forms of an experiment.</summary>
        DSExperimentForms = tagDSNAVIGATORITEMTYPE.dsNIT_EXPERIMENT_FORMS,
    }

    /// <summary>How the text of a navigator item is drawn (IDSNavigatorItem7.TextMode).</summary>
    public enum TextMode
    {
        /// <summary>Plain text.</summary>
        TM_PLAIN = 0,
        /// <summary>Bold text.</summary>
        TM_BOLD = 1,
        /// <summary>Gray text.</summary>
        TM_GRAY = 2,
        /// <summary>Bold gray text.</summary>
        TM_BOLDGRAY = TM_BOLD | TM_GRAY,
    }

    /// <summary>The view flags of a navigator item (IDSNavigatorItem7.ViewFlags).</summary>
    [System.Flags]
    public enum ViewFlags
    {
        /// <summary>No flag.</summary>
        NONE = 0,
        /// <summary>The item cannot be edited.</summary>
        READ_ONLY = 1,
        /// <summary>The item is hidden.</summary>
        HIDDEN = 2,
    }

    /// <summary>A collection of navigator items (the children of an item).</summary>
    public interface IDSNavigatorItems : IEnumerable
    {
        /// <summary>Gets the number of items.</summary>
        int Count { get; }

        /// <summary>Gets the item at the zero-based index.</summary>
        IDSNavigatorItem Item(int index);
    }
}
