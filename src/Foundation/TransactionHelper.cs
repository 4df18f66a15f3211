using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using torneTec.InterfaceDefinitions.PlatformManagement;

namespace torneTec.PlatformManagement.Foundation
{
    /// <summary>
    /// Works with one transaction of the host's transaction state: starts it (or wraps one started
    /// elsewhere), finishes or cancels it, and finds the running transactions that conflict with
    /// given platforms. Disposing a transaction it started finishes it.
    /// </summary>
    public sealed class TransactionHelper : IDisposable
    {
        private static readonly ConditionalWeakTable<ITransactionState, TransactionTable> Tables = new ConditionalWeakTable<ITransactionState, TransactionTable>();

        private readonly ITransactionState transactionState;

        private readonly TransactionType type;

        private readonly TransactionTable table;

        private bool startedHere;

        private bool closed;

        /// <summary>
        /// Initializes a helper for a new transaction of the given type; StartTransaction starts it.
        /// </summary>
        public TransactionHelper(ITransactionState transactionState, TransactionType type)
        {
            this.transactionState = transactionState;
            this.type = type;
            table = GetTable(transactionState);
        }

        /// <summary>
        /// Initializes a helper for the running transaction with the given id.
        /// </summary>
        public TransactionHelper(ITransactionState transactionState, Guid id)
        {
            this.transactionState = transactionState;
            table = GetTable(transactionState);
            ID = id;
            ActiveTransaction known = table?.Find(id);
            if (known != null)
            {
                type = known.Type;
            }
        }

        /// <summary>Gets the id of the transaction, Guid.Empty while none is started.</summary>
        public Guid ID { get; private set; }

        /// <summary>Gets the type of the transaction.</summary>
        public TransactionType Type
        {
            get { return type; }
        }

        /// <summary>
        /// Requests the transaction from the host and marks it requested; returns false when there
        /// is no transaction state or the host refuses. A started transaction returns true again.
        /// </summary>
        public bool StartTransaction()
        {
            return StartTransaction(Enumerable.Empty<string>());
        }

        /// <summary>
        /// Requests the transaction for the given platforms and marks it requested; returns false
        /// when there is no transaction state or the host refuses.
        /// </summary>
        public bool StartTransaction(IEnumerable<string> affectedPlatforms)
        {
            if (transactionState == null || closed)
            {
                return false;
            }
            if (ID != Guid.Empty)
            {
                return true;
            }

            string[] platforms = (affectedPlatforms ?? Enumerable.Empty<string>()).ToArray();
            Guid id;
            if (!transactionState.RequestTransaction(type, platforms, out id))
            {
                return false;
            }

            ID = id;
            startedHere = true;
            table.Add(new ActiveTransaction(id, type, platforms, Environment.MachineName));
            transactionState.SetTransactionState(id, TransactionState.Requested, platforms, null);
            return true;
        }

        /// <summary>
        /// Commits the transaction for the given platforms; does nothing when none is started.
        /// </summary>
        public void FinishTransaction(IEnumerable<string> affectedPlatforms)
        {
            Close(TransactionState.Committed, affectedPlatforms);
        }

        /// <summary>
        /// Cancels the transaction for the given platforms; does nothing when none is started.
        /// </summary>
        public void CancelTransaction(IEnumerable<string> affectedPlatforms)
        {
            Close(TransactionState.Canceled, affectedPlatforms);
        }

        /// <summary>
        /// Gets the running transactions, other than this one, that cover any of the given
        /// platforms.
        /// </summary>
        public IEnumerable<ActiveTransaction> GetConflictingTransactions(IEnumerable<string> platformNames)
        {
            if (table == null || platformNames == null)
            {
                return Enumerable.Empty<ActiveTransaction>();
            }

            var names = new HashSet<string>(platformNames.Where(n => !string.IsNullOrEmpty(n)), StringComparer.Ordinal);
            return table.Snapshot()
                .Where(t => t.ID != ID && t.AffectedPlatforms.Any(names.Contains))
                .ToList();
        }

        /// <summary>
        /// Gets the text that tells the user what a transaction of the given type does.
        /// </summary>
        public static string GetTransactionDescription(TransactionType type)
        {
            switch (type)
            {
                case TransactionType.Calibration:
                    return "Online calibration";
                case TransactionType.StartOnlineCalibration:
                    return "Start of online calibration";
                case TransactionType.Configuration:
                    return "Platform configuration";
                case TransactionType.Programming:
                    return "Platform programming";
                case TransactionType.DeviceRename:
                    return "Platform renaming";
                case TransactionType.ttGroupTransaction:
                    return "Group operation";
                default:
                    return type.ToString();
            }
        }

        /// <summary>
        /// Finishes a transaction this helper started and has not closed yet.
        /// </summary>
        public void Dispose()
        {
            if (startedHere && !closed)
            {
                ActiveTransaction own = table?.Find(ID);
                FinishTransaction(own != null ? own.AffectedPlatforms : Enumerable.Empty<string>());
            }
            closed = true;
        }

        private void Close(TransactionState state, IEnumerable<string> affectedPlatforms)
        {
            if (transactionState == null || ID == Guid.Empty || closed)
            {
                return;
            }

            closed = true;
            table.Remove(ID);
            transactionState.SetTransactionState(ID, state, (affectedPlatforms ?? Enumerable.Empty<string>()).ToArray(), null);
        }

        private static TransactionTable GetTable(ITransactionState transactionState)
        {
            if (transactionState == null)
            {
                return null;
            }
            return Tables.GetValue(transactionState, source => new TransactionTable(source as ITransactionStateEvents));
        }

        /// <summary>
        /// The running transactions of one transaction state, kept up to date from its events and
        /// from the helpers that start transactions.
        /// </summary>
        private sealed class TransactionTable
        {
            private readonly Dictionary<Guid, ActiveTransaction> running = new Dictionary<Guid, ActiveTransaction>();

            public TransactionTable(ITransactionStateEvents events)
            {
                if (events != null)
                {
                    events.TransactionStateChanged += OnTransactionStateChanged;
                }
            }

            public void Add(ActiveTransaction transaction)
            {
                lock (running)
                {
                    running[transaction.ID] = transaction;
                }
            }

            public void Remove(Guid id)
            {
                lock (running)
                {
                    running.Remove(id);
                }
            }

            public ActiveTransaction Find(Guid id)
            {
                lock (running)
                {
                    ActiveTransaction found;
                    return running.TryGetValue(id, out found) ? found : null;
                }
            }

            public List<ActiveTransaction> Snapshot()
            {
                lock (running)
                {
                    return running.Values.ToList();
                }
            }

            private void OnTransactionStateChanged(object sender, TransactionStateEventArgs e)
            {
                if (e == null || e.ID == Guid.Empty)
                {
                    return;
                }

                if (e.NewValue == TransactionState.Requested)
                {
                    Add(new ActiveTransaction(e.ID, e.Transaction, e.AffectedPlatforms, e.Client));
                }
                else if (e.NewValue == TransactionState.Committed || e.NewValue == TransactionState.Canceled || e.NewValue == TransactionState.Reverted)
                {
                    Remove(e.ID);
                }
            }
        }
    }
}
