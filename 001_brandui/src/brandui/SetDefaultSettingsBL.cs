/*
 * Loads cproperties.config from the application folder and applies its settings through SetEnvBL,
 * first the main data map and then each saved map.
 */
using System.IO;
using System.Collections;
using System.ServiceModel.Configuration;
using System.ServiceModel.Channels;
using iutility;
namespace brandui
{
  public class SetDefaultSettingsBL
  {
    public static void SetEnvironments()
    {
      string szFile = GblVal.AppPath + "\\cproperties.config";
      // When the file is absent, the method returns and no settings are applied.
      if (System.IO.File.Exists(szFile) == false)
        return;

      iutility.Properties.Load(szFile);

      PropertiesBL cLoadItem = new PropertiesBL();
      cLoadItem.LoadPropertyList();
      iutility.DataMap dm = cLoadItem.data;
      Hashtable htSaveData = cLoadItem.savedata;

      SetEnvBL cSetEnv = new SetEnvBL();
      cSetEnv.SetEnv(dm);

      // Saved maps are applied after the main map, in Hashtable enumeration order, which is not
      // defined.
      foreach (DictionaryEntry item in htSaveData)
      {
        iutility.DataMap refDM = (iutility.DataMap)item.Value;
        cSetEnv.SetEnv(refDM);
      }
    }

    /// <summary>
    /// Applies only the BH property list from the given file, with no saved maps.
    /// </summary>
    private static void LoadBHValues(string cfilename)
    {
      iutility.Properties.Load(cfilename);

      PropertiesBL cLoadItem = new PropertiesBL();
      cLoadItem.LoadBHPropertyList();
      iutility.DataMap dm = cLoadItem.BHdata;

      SetEnvBL cSetEnv = new SetEnvBL();
      cSetEnv.SetEnv(dm);
    }

  }
}
