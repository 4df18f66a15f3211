/*
 * Copies six general platform-management settings between an IGeneralSettingsPageProvider and a
 * sectioned serialization stream. Serialize scans the stream's subsections for the settings
 * section name, ignoring case under the current culture. It opens that section if found or creates
 * it otherwise, writes each value with booleans as 1 or 0, and closes it. Deserialize scans the
 * same way and, on a match, reads each value back; an absent value leaves that provider property
 * unchanged. Both methods catch any exception and write it to the trace output, so a failure can
 * leave settings partly written or partly applied without telling the caller.
 */
using System;
using torneTec.InterfaceDefinitions.PlatformManagement;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo
{
  public sealed class GeneralSettingsSerializer : Common.UserData.IDSUserDataInternal
  {
    private Common.UserData.IDSUserDataInternal m_Parent;
    private Common.UserData.UserSettingsLevel m_Level = Common.UserData.UserSettingsLevel.Application;
    private IGeneralSettingsPageProvider m_GeneralSettingsProvider;

    /// <summary>
    /// These names are fields rather than constants because OpenSection and ReadData take them by
    /// ref, and a constant cannot be passed by ref.
    /// </summary>
    private string m_RegKeyPmGeneralSettings = "PlatformManagementGeneralProperties";
    private string m_RegKeyResyncEnable = "ResyncEnable";
    private string m_RegKeyResyncRate = "ResyncRate";
    private string m_RegKeyHandleParameters = "HandleParametersOutside";
    private string m_RegKeyInitialSearch = "InitialSearch";
    private string m_RegKeyNetworkSearch = "InitialFullScan";
    private string m_RegKeyDisplayPlatformStateOverview = "DisplayPlatformStateOverview";


    public GeneralSettingsSerializer(IGeneralSettingsPageProvider generalSettingsProvider)
    {
      m_GeneralSettingsProvider = generalSettingsProvider;
    }

    public IGeneralSettingsPageProvider GeneralSettingsProvider
    {
      get { return m_GeneralSettingsProvider; }
      set { m_GeneralSettingsProvider = value; }
    }

    public Common.UserData.UserSettingsLevel Level
    {
      get { return m_Level; }
      set { m_Level = value; }
    }

    public Common.UserData.IDSUserDataInternal Parent
    {
      get { return m_Parent; }
      set { m_Parent = value; }
    }

    public void Serialize(Common.Serialization.IDSSerialize Stream)
    {
      try
      {
        bool found = false;
        string sKey = "";

        // GetSubsection returns the next subsection name through sKey, and the loop stops when it
        // comes back null, so an exhausted scan leaves found false.
        Stream.GetSubsection(ref sKey);
        while (sKey != null)
        {
          if (sKey.Equals(m_RegKeyPmGeneralSettings, StringComparison.CurrentCultureIgnoreCase))
          { found = true; break; }
          Stream.GetSubsection(ref sKey);
        }
        // An existing section is reused so no duplicate is created; a new one is made only when
        // the scan found none.
        if (found)
        { Stream.OpenSection(ref m_RegKeyPmGeneralSettings); }
        else
        { Stream.NewSection(m_RegKeyPmGeneralSettings); }

        int ret;
        // Booleans are stored as 1 for true and 0 for false.
        ret = Stream.WriteData(m_RegKeyResyncEnable, m_GeneralSettingsProvider.ResyncEnabled ? 1 : 0);
        ret = Stream.WriteData(m_RegKeyResyncRate, m_GeneralSettingsProvider.ResyncRate);
        ret = Stream.WriteData(m_RegKeyHandleParameters, m_GeneralSettingsProvider.ParameterCheckEnabled ? 1 : 0);
        ret = Stream.WriteData(m_RegKeyInitialSearch, m_GeneralSettingsProvider.InitialSearch ? 1 : 0);
        ret = Stream.WriteData(m_RegKeyNetworkSearch, m_GeneralSettingsProvider.NetworkSearch ? 1 : 0);
        ret = Stream.WriteData(m_RegKeyDisplayPlatformStateOverview, m_GeneralSettingsProvider.DisplayPlatformStateOverview ? 1 : 0);

        Stream.CloseSection();
      }
      catch (Exception ex)
      {
        System.Diagnostics.Trace.Write(ex.ToString());
      }
    }


    public void Deserialize(Common.Serialization.IDSSerialize Stream)
    {
      try
      {
        string skey = "";
        Stream.GetSubsection(ref skey);
        while (skey != null)
        {
          if (skey.Equals(m_RegKeyPmGeneralSettings, StringComparison.CurrentCultureIgnoreCase))
          {
            // Only the first matching subsection is read; the break below ends the scan once its
            // section is closed.
            Stream.OpenSection(ref m_RegKeyPmGeneralSettings);

            object objValue = null;

            // A null result keeps the provider's current setting. A present value is unboxed to
            // int, so a stored value of another type throws InvalidCastException and the remaining
            // reads are skipped.
            Stream.ReadData(ref m_RegKeyResyncEnable, out objValue);
            if (objValue != null)
            { m_GeneralSettingsProvider.ResyncEnabled = ((int)objValue == 0) ? false : true; }

            Stream.ReadData(ref m_RegKeyResyncRate, out objValue);
            if (objValue != null)
            { m_GeneralSettingsProvider.ResyncRate = (int)objValue; }

            Stream.ReadData(ref m_RegKeyHandleParameters, out objValue);
            if (objValue != null)
            { m_GeneralSettingsProvider.ParameterCheckEnabled = ((int)objValue == 0) ? false : true; }

            Stream.ReadData(ref m_RegKeyInitialSearch, out objValue);
            if (objValue != null)
            { m_GeneralSettingsProvider.InitialSearch = ((int)objValue == 0) ? false : true; }
            // Kept so that NetworkSearch can depend on the stored InitialSearch value, not only on
            // the provider's state.
            object objInitialSearch = objValue;

            // Example: NetworkSearch stored as 1 with InitialSearch stored as 0 gives false; with
            // InitialSearch absent and the provider already true, it gives true.
            Stream.ReadData(ref m_RegKeyNetworkSearch, out objValue);
            // NetworkSearch becomes true only when it is stored nonzero and InitialSearch is on,
            // as stored or, when absent, as currently set.
            if (objValue != null)
            { m_GeneralSettingsProvider.NetworkSearch = (((int)objValue != 0) && ((objInitialSearch != null) ? ((int)objInitialSearch != 0) : m_GeneralSettingsProvider.InitialSearch)) ? true : false; }

            Stream.ReadData(ref m_RegKeyDisplayPlatformStateOverview, out objValue);
            if (objValue != null)
            { m_GeneralSettingsProvider.DisplayPlatformStateOverview = ((int)objValue == 0) ? false : true; }

            Stream.CloseSection();
            break;
          }
          Stream.GetSubsection(ref skey);
        }
      }
      catch (Exception ex)
      {
        System.Diagnostics.Trace.Write(ex.ToString());
      }
    }

  }

}
