using torneTec.Common.Automation;
using torneTec.Common.Serialization;
using torneTec.Common.UserData;
using torneTec.ExceptionLogger;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo;
using System;
using System.Runtime.InteropServices;

namespace torneTec.PlatformManagement.FeatureProvider
{
    /// <summary>
    /// Serializer for pre-selection of last platform in the AddPlatformDlg.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("torneTec.AddPlatformPreSelectionSerializer.2")]
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IDSUserDataInternal))]
    public class AddPlatformPreSelectionSerializer : IDSUserDataInternal
    {
        /// <summary>
        /// The parent of this saver node.
        /// </summary>
        private IDSUserDataInternal parent;

        /// <summary>
        /// The location level of the user data.
        /// </summary>
        private UserSettingsLevel level;

        /// <summary>
        /// The value name of the last selected platform.
        /// </summary>
        private const string regKeyLastPlatform = "LastPlatform";

        /// <summary>
        /// pre selected platform which is saved to the user settings
        /// </summary>
        private int preSelectedPlatform = 22;

        /// <summary>
        /// Property for the pre selected platform which is saved to the user settings
        /// </summary>
        public int PreSelectedPlatform
        {
            // Returns the stored platform type number. It stays at its initial value until
            // Deserialize reads a saved value or a caller sets one.
            get { return this.preSelectedPlatform; }
            set { this.preSelectedPlatform = value; }
        }

        /// <summary>
        /// Property to save user data to different location if needed.
        /// </summary>
        public UserSettingsLevel Level
        {
            get { return this.level; }
            set { this.level = value; }
        }

        /// <summary>
        /// Property to access the parent of this saver node.
        /// </summary>
        public IDSUserDataInternal Parent
        {
            get { return this.parent; }
            set { this.parent = value; }
        }

        /// <summary>
        /// property for the section name
        /// </summary>
        private string regKeyAddPlatformSettings = "AddPlatformSettings";

        /// <summary>
        /// IDSUserDataInternal.Serialize() is called when settings need to be saved to registry.
        /// </summary>
        /// <param name="stream">The data stream.</param>
        public void Serialize(IDSSerialize stream)
        {
            // Saving is best effort. A failing stream is logged here and never reaches the caller.
            try
            {
                // create key
                stream.OpenSection(ref this.regKeyAddPlatformSettings);

                // add values
                stream.WriteData(regKeyLastPlatform, this.preSelectedPlatform);

                // close key
                stream.CloseSection();
            }
            catch (Exception ex)
            {
                // if an error shows up the settings are not saved
                var log = UnexpectedExceptionLogFactory.CreateLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType?.Name);
                // Logs under the declaring type's name so saving and loading failures share one
                // logger category.
                log.Error(ex);
            }
        }

        /// <summary>
        /// IDSUserDataInternal.Deserialize() is called when settings need to be loaded from registry.
        /// </summary>
        /// <param name="stream">The data stream.</param>
        public void Deserialize(IDSSerialize stream)
        {
            // If any step throws, the exception is logged and preSelectedPlatform keeps its
            // previous value.
            try
            {
                bool found = false;
                // The stream fills this by reference on each call. A null result marks the end of
                // the subsection list.
                string subSection = string.Empty;

                // open registry key
                stream.GetSubsection(ref subSection);
                // Walks the subsections one by one until the settings section is found or the list
                // is exhausted. With no subsections, the loop body never runs.
                while (subSection != null)
                {
                    // Section names are matched case-insensitively, so a stored
                    // "addplatformsettings" is still recognised.
                    if (subSection.Equals(regKeyAddPlatformSettings, StringComparison.CurrentCultureIgnoreCase))
                    {
                        found = true;
                        break;
                    }
                    else
                    {
                        stream.GetSubsection(ref subSection);
                    }
                }

                // If the section was never written, nothing is opened or read and the initial
                // value stays.
                if (found)
                {
                    // Local copies are needed because OpenSection and ReadData take their names by
                    // reference and could otherwise rewrite the fields.
                    string sectionName = this.regKeyAddPlatformSettings;
                    string valueName = regKeyLastPlatform;
                    stream.OpenSection(ref sectionName);
                    object tmpObj = null;
                    stream.ReadData(ref valueName, out tmpObj);
                    // Only a stored int is taken; a missing or differently typed value keeps the
                    // previous value, and the section is closed either way.
                    if (tmpObj is int)
                    {
                        this.preSelectedPlatform = (int)tmpObj;
                    }

                    // close registry key
                    stream.CloseSection();
                }
            }
            catch (Exception ex)
            {
                // if an error shows up the settings are not loaded
                var log = UnexpectedExceptionLogFactory.CreateLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType?.Name);
                log.Error(ex);
            }
        }
    }
}
