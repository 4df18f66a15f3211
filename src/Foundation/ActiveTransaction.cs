using System;
using System.Collections.Generic;
using System.Linq;
using torneTec.InterfaceDefinitions.PlatformManagement;

namespace torneTec.PlatformManagement.Foundation
{
    /// <summary>
    /// A running transaction as TransactionHelper reports it: id, type, platforms and the client
    /// that holds it.
    /// </summary>
    public sealed class ActiveTransaction
    {
        /// <summary>
        /// Initializes the record of a running transaction.
        /// </summary>
        public ActiveTransaction(Guid id, TransactionType type, IEnumerable<string> affectedPlatforms, string client)
        {
            ID = id;
            Type = type;
            AffectedPlatforms = (affectedPlatforms ?? Enumerable.Empty<string>()).ToArray();
            Client = client ?? string.Empty;
        }

        /// <summary>Gets the id of the transaction.</summary>
        public Guid ID { get; }

        /// <summary>Gets the type of the transaction.</summary>
        public TransactionType Type { get; }

        /// <summary>Gets the names of the platforms the transaction covers.</summary>
        public IReadOnlyList<string> AffectedPlatforms { get; }

        /// <summary>Gets the client that holds the transaction.</summary>
        public string Client { get; }
    }
}
