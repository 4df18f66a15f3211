using System.Collections;
using torneTec.Common.DataTypes;

namespace torneTec.PlatformManagement.Foundation.Utils
{
    /// <summary>
    /// A string collection (IStrings) filled from a list; null entries are left out, other
    /// entries are added as their text.
    /// </summary>
    public class StringsImpl : StringsClass
    {
        /// <summary>Initializes an empty collection.</summary>
        public StringsImpl()
        {
        }

        /// <summary>Initializes the collection with the entries of the list.</summary>
        public StringsImpl(IEnumerable items)
        {
            if (items != null)
            {
                foreach (object item in items)
                {
                    if (item != null)
                    {
                        Add(item.ToString());
                    }
                }
            }
        }
    }
}
