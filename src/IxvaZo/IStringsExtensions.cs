/*
 * Copies an IStrings collection into a new array sized by its Count, keeping the enumeration
 * order.
 */
using torneTec.Common.DataTypes;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo
{
    static public class IStringsExtensions
    {
        static public string[] ToArray(this IStrings strings)
        {
            string[] result = new string[strings.Count];
            int i = 0;
            foreach (string s in strings)
            {
                result[i] = s;
                i++;
            }
            return result;
        }
    }
}
