using System;

namespace torneTec.PlatformManagement.Foundation
{
    /// <summary>
    /// Sets a flag for the lifetime of a using block (false unless told otherwise) and gives it
    /// back its earlier value when disposed, even when the block throws.
    /// </summary>
    public sealed class SafeFlagResetter : IDisposable
    {
        private readonly Action<bool> setter;
        private readonly bool formerValue;
        private bool disposed;

        /// <summary>Remembers the flag's value and sets it to false.</summary>
        public SafeFlagResetter(Func<bool> getter, Action<bool> setter)
            : this(getter, setter, false)
        {
        }

        /// <summary>Remembers the flag's value and sets it to the value for the block.</summary>
        public SafeFlagResetter(Func<bool> getter, Action<bool> setter, bool valueInBlock)
        {
            if (getter == null)
            {
                throw new ArgumentNullException(nameof(getter));
            }
            this.setter = setter ?? throw new ArgumentNullException(nameof(setter));
            formerValue = getter();
            setter(valueInBlock);
        }

        /// <summary>Gets the value the flag had before.</summary>
        public bool FormerValue => formerValue;

        /// <summary>Gives the flag back its earlier value (once).</summary>
        public void Dispose()
        {
            if (!disposed)
            {
                disposed = true;
                setter(formerValue);
            }
        }
    }
}
