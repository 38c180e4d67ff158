/*
 * Loads the red planet shop CSV through ConfigLoader into AllData, one RedPlanetShopItem per body
 * line keyed by product ID. Init must run before GetItem, which reads AllData.
 */
using System.Collections.Generic;
using Assets.Script.Plugin.Utilities;
using UnityEngine;

public class RedPlanetShopItem
{
    public string Red_Planet_Product_ID {
        get;
        private set;
    }
    public int Red_Planet_Number {
        get;
        private set;
    }
    public string Picture {
        get;
        private set;
    }

    public void Read(CsvReaderAdapter csvReader, int nLineNum) {
            
        // The ID comes from the Android_Red_Planet_Product_ID column, so only that column's values
        // become dictionary keys.
        Red_Planet_Product_ID = csvReader.GetString("Android_Red_Planet_Product_ID", nLineNum);
           
        Red_Planet_Number = csvReader.GetInt("Red_Planet_Number", nLineNum);
           
        Picture = csvReader.GetString("Picture", nLineNum);
       
    }
}
public class RedPlanetShopConfig : Singleton<RedPlanetShopConfig>
{
    public Dictionary<string, RedPlanetShopItem> AllData {
        get;
        private set;
    }

    public void Init(string strCvsPath)
    {
        string csvContent = ConfigLoader.Instance.LoadConfig(strCvsPath);
            
        AllData = new Dictionary<string, RedPlanetShopItem>();
            
        CsvReaderAdapter csvReader = new CsvReaderAdapter(csvContent, false);
        for (int nLineNum = 0; nLineNum < csvReader.BodyLineCount; nLineNum++)
        {
            RedPlanetShopItem item = new RedPlanetShopItem();

            item.Read(csvReader, nLineNum);
                
            // Add throws on a repeated product ID, which aborts Init while the rows read so far
            // remain in AllData.
            AllData.Add(item.Red_Planet_Product_ID, item);
        }
    }

    public RedPlanetShopItem GetItem(string id)
    {
        // An unknown ID returns null rather than throwing.
        if (!AllData.ContainsKey(id))
        {
            return null;
        }

        return AllData[id];
    }
}
