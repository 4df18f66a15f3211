using System.Collections.Generic;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo.Dialogs
{
    /// <summary>
    /// The cell values of a tree row, by field name.
    /// </summary>
    public interface ITreeListRowData
    {
        /// <summary>Gets the value of the field, or null when it has none.</summary>
        object GetCellValue(string fieldName);

        /// <summary>Sets the value of the field.</summary>
        void SetCellValue(string fieldName, object value);
    }

    /// <summary>
    /// Cell values of a tree row kept in a dictionary.
    /// </summary>
    public class TreeListRowData : ITreeListRowData
    {
        private readonly Dictionary<string, object> cells = new Dictionary<string, object>();

        /// <summary>Gets the value of the field, or null when it has none.</summary>
        public object GetCellValue(string fieldName)
        {
            return cells.TryGetValue(fieldName, out object value) ? value : null;
        }

        /// <summary>Sets the value of the field.</summary>
        public void SetCellValue(string fieldName, object value)
        {
            cells[fieldName] = value;
        }
    }
}
