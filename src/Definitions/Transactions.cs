using System;
using System.Collections.Generic;
using System.Linq;

namespace torneTec.InterfaceDefinitions.PlatformManagement
{
    /// <summary>
    /// The kinds of transactions of the platform management.
    /// </summary>
    public enum TransactionType
    {
        /// <summary>A calibration.</summary>
        Calibration,
        /// <summary>A configuration change.</summary>
        Configuration,
        /// <summary>A device rename.</summary>
        DeviceRename,
        /// <summary>A programming of a device.</summary>
        Programming,
        /// <summary>The start of an online calibration.</summary>
        StartOnlineCalibration,
        /// <summary>A transaction that groups other transactions.</summary>
        ttGroupTransaction,
    }

    /// <summary>
    /// The states of a transaction.
    /// </summary>
    public enum TransactionState
    {
        /// <summary>The transaction is requested.</summary>
        Requested,
        /// <summary>The transaction is committed.</summary>
        Committed,
        /// <summary>The transaction is cancelled.</summary>
        Canceled,
        /// <summary>The transaction is reverted.</summary>
        Reverted,
    }

    /// <summary>
    /// Data of a change of a transaction's state: which transaction, its new state and the
    /// platforms it covers.
    /// </summary>
    public class TransactionStateEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes the event data.
        /// </summary>
        public TransactionStateEventArgs(Guid id, TransactionType transaction, TransactionState newValue, IEnumerable<string> affectedPlatforms, bool isLocalTransaction, string client = null)
        {
            ID = id;
            Transaction = transaction;
            NewValue = newValue;
            AffectedPlatforms = (affectedPlatforms ?? Enumerable.Empty<string>()).ToArray();
            IsLocalTransaction = isLocalTransaction;
            Client = client ?? (isLocalTransaction ? Environment.MachineName : string.Empty);
        }

        /// <summary>Gets the id of the transaction.</summary>
        public Guid ID { get; }

        /// <summary>Gets the type of the transaction.</summary>
        public TransactionType Transaction { get; }

        /// <summary>Gets the new state of the transaction.</summary>
        public TransactionState NewValue { get; }

        /// <summary>Gets the names of the platforms the transaction covers.</summary>
        public IEnumerable<string> AffectedPlatforms { get; }

        /// <summary>Gets whether the transaction was started by this application.</summary>
        public bool IsLocalTransaction { get; }

        /// <summary>Gets the client that holds the transaction.</summary>
        public string Client { get; }
    }

    /// <summary>
    /// The host's transaction state: grants transactions on platforms and records their states.
    /// </summary>
    public interface ITransactionState
    {
        /// <summary>Requests a transaction of the type on the platforms; false when it conflicts with a running one.</summary>
        bool RequestTransaction(TransactionType type, IEnumerable<string> affectedPlatforms, out Guid id);

        /// <summary>Sets the state of the transaction and raises the transaction state events.</summary>
        void SetTransactionState(Guid id, TransactionState state, IEnumerable<string> affectedPlatforms, string client);
    }
}
