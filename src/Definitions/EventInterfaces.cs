using System;
using torneTec.ProjectExperimentInternalLib5;

namespace torneTec.InterfaceDefinitions.PlatformManagement
{
    /// <summary>Handles a chosen command.</summary>
    public delegate void OnCommandEventHandler(ref CommandEventArgs e);

    /// <summary>
    /// The events of the project and experiment support of the host.
    /// </summary>
    public interface IProjectExperimentSupportEvents
    {
        /// <summary>A command was chosen.</summary>
        event OnCommandEventHandler OnCommand;

        /// <summary>The context menu commands of an item are requested.</summary>
        event OnProvideCommandsEventHandler OnProvideCommands;

        /// <summary>A stored item is inserted.</summary>
        event OnInsertItemsEventHandler OnInsertItems;

        /// <summary>An item is removed.</summary>
        event OnRemoveItemHandler OnRemoveItem;

        /// <summary>Wizard pages are requested.</summary>
        event OnProvideWizardPagesHandler OnProvideWizardPages;

        /// <summary>The project information is read.</summary>
        event OnExperimentInformationSerialisationHandler OnReadProjectInformation;

        /// <summary>The project information is saved.</summary>
        event OnExperimentInformationSerialisationHandler OnSaveProjectInformation;

        /// <summary>The experiment information is read.</summary>
        event OnExperimentInformationSerialisationHandler OnReadExperimentInformation;

        /// <summary>The experiment information is saved.</summary>
        event OnExperimentInformationSerialisationHandler OnSaveExperimentInformation;

        /// <summary>The experiment information of an older version is read.</summary>
        event OnExperimentInformationSerialisationHandler OnReadLegacyExperimentInformation;

        /// <summary>The data of an item is reloaded.</summary>
        event OnItemEventHandler OnReloadItemData;

        /// <summary>The navigator gains the focus.</summary>
        event OnFocusEventHandler OnGainFocus;
    }

    /// <summary>
    /// The events of the transaction states.
    /// </summary>
    public interface ITransactionStateEvents
    {
        /// <summary>Occurs before a transaction changes its state.</summary>
        event EventHandler<TransactionStateEventArgs> TransactionStateChanging;

        /// <summary>Occurs after a transaction has changed its state.</summary>
        event EventHandler<TransactionStateEventArgs> TransactionStateChanged;
    }
}
