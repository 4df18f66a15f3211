namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo.Dialogs
{
    /// <summary>
    /// A calibration memory command offered for a device or page. Options are equal when their IDs are.
    /// </summary>
    public class CalibrationMemoryOption
    {
        /// <summary>Creates the option.</summary>
        public CalibrationMemoryOption(string displayText, int id, string description)
        {
            DisplayText = displayText;
            ID = id;
            Description = description;
        }

        /// <summary>Gets the text shown in the list.</summary>
        public string DisplayText { get; }

        /// <summary>Gets the command id; -1 is the "none" option.</summary>
        public int ID { get; }

        /// <summary>Gets the description of the command.</summary>
        public string Description { get; }

        /// <summary>Tells whether the other object is an option with the same ID.</summary>
        public override bool Equals(object obj)
        {
            return obj is CalibrationMemoryOption other && other.ID == ID;
        }

        /// <summary>Gets the hash code of the ID.</summary>
        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }

        /// <summary>Gets the display text.</summary>
        public override string ToString()
        {
            return DisplayText;
        }
    }
}
