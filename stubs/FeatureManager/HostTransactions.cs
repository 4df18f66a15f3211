// Stand-in for the host's transaction state: grants transactions on platforms unless a running
// one covers the same platforms, and raises the transaction state events.
using System;
using System.Collections.Generic;
using System.Linq;
using torneTec.InterfaceDefinitions.PlatformManagement;

namespace torneTec.Common.FeatureManager
{
    /// <summary>The host's feature manager (transaction state).</summary>
    public partial class HostFeatureManager : ITransactionState, ITransactionStateEvents
    {
        private readonly Dictionary<Guid, Tuple<TransactionType, string[]>> transactions = new Dictionary<Guid, Tuple<TransactionType, string[]>>();

        /// <inheritdoc/>
        public bool RequestTransaction(TransactionType type, IEnumerable<string> affectedPlatforms, out Guid id)
        {
            string[] platforms = (affectedPlatforms ?? Enumerable.Empty<string>()).ToArray();
            if (transactions.Values.Any(t => t.Item2.Intersect(platforms, StringComparer.OrdinalIgnoreCase).Any()))
            {
                id = Guid.Empty;
                return false;
            }
            id = Guid.NewGuid();
            transactions[id] = Tuple.Create(type, platforms);
            return true;
        }

        /// <inheritdoc/>
        public void SetTransactionState(Guid id, TransactionState state, IEnumerable<string> affectedPlatforms, string client)
        {
            if (!transactions.TryGetValue(id, out Tuple<TransactionType, string[]> transaction))
            {
                return;
            }
            var args = new TransactionStateEventArgs(id, transaction.Item1, state, affectedPlatforms ?? transaction.Item2, true, client);
            TransactionStateChanging?.Invoke(this, args);
            if (state != TransactionState.Requested)
            {
                transactions.Remove(id);
            }
            TransactionStateChanged?.Invoke(this, args);
        }

        /// <inheritdoc/>
        public event EventHandler<TransactionStateEventArgs> TransactionStateChanging;

        /// <inheritdoc/>
        public event EventHandler<TransactionStateEventArgs> TransactionStateChanged;
    }
}
