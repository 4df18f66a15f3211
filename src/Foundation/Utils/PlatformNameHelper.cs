using System.Text.RegularExpressions;

namespace torneTec.PlatformManagement.Foundation.Utils
{
    /// <summary>
    /// Syntax rules of platform names.
    /// </summary>
    public static class PlatformNameHelper
    {
        private static readonly Regex ValidName = new Regex(@"^[A-Za-z_][A-Za-z0-9_]*$");

        /// <summary>
        /// A valid name starts with a letter or an underscore and holds only letters, digits and
        /// underscores.
        /// </summary>
        public static bool IsValidPlatformName(string name)
        {
            return !string.IsNullOrEmpty(name) && ValidName.IsMatch(name);
        }
    }
}
