// Stand-in for the host's feature manager settings (IDSFeatureManager): feature values kept in memory.
using System;
using System.Collections.Generic;

namespace torneTec.Common.FeatureManager
{
    /// <summary>The host's feature switches and values.</summary>
    [System.Runtime.InteropServices.Guid("3F1A9E42-6C07-4B1D-A8E5-27D94C0B6F13")]
    public interface IDSFeatureManager
    {
        /// <summary>Gets the value of the feature, or null when unknown.</summary>
        object GetFeatureValue(string featureName);

        /// <summary>Gets whether the feature is enabled.</summary>
        bool IsFeatureEnabled(string featureName);
    }

    /// <summary>The host's feature switches: values set by the host, kept in memory.</summary>
    public class DSFeatureManager : IDSFeatureManager
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Sets the value of a feature.</summary>
        public void SetFeatureValue(string featureName, object value)
        {
            lock (values)
            {
                values[featureName] = value;
            }
        }

        /// <inheritdoc/>
        public object GetFeatureValue(string featureName)
        {
            lock (values)
            {
                return values.TryGetValue(featureName, out object value) ? value : null;
            }
        }

        /// <inheritdoc/>
        public bool IsFeatureEnabled(string featureName)
        {
            object value = GetFeatureValue(featureName);
            return value is bool enabled ? enabled : value is string text && bool.TryParse(text, out bool parsed) && parsed;
        }
    }
}
