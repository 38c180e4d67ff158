/*
 * Groups hint rows from a CSV fetched through ConfigLoader into lists keyed by Hint_Type; GetList
 * returns the list for one type, and Init must run before it.
 */
using System.Collections.Generic;
using UnityEngine;

using Assets.Script.Plugin.Utilities;

public class LoadingTipItem
{
    public int nType { get; private set; }
    public string Loc { get; private set; }

    public void Read(CsvReaderAdapter csvReader, int nLineNum)
    {
        nType = csvReader.GetInt("Hint_Type", nLineNum);
        Loc = csvReader.GetString("Hint_Loc", nLineNum);
    }
}

public class LoadingTipConfig : Singleton<LoadingTipConfig>
{
    public Dictionary<int, List<LoadingTipItem>> AllData { get; private set; }

    public void Init(string strCvsPath)
    {
        string strCvsData = Singleton<ConfigLoader>.Instance.LoadConfig(strCvsPath);

        AllData = new Dictionary<int, List<LoadingTipItem>>();

        CsvReaderAdapter csv = new CsvReaderAdapter(strCvsData, false);
        for (int i = 0; i < csv.BodyLineCount; i++)
        {
            LoadingTipItem item = new LoadingTipItem(); 
            item.Read(csv, i);

            // The first row of a type creates its list; for example, rows of types 1, 2, 1 yield
            // two lists, with type 1 holding two items in file order.
            if (!AllData.ContainsKey(item.nType))
            {
                AllData.Add(item.nType, new List<LoadingTipItem>());
            }

            AllData[item.nType].Add(item);
        }
    }

    public List<LoadingTipItem> GetList(int nType)
    {
        // Returns null for a type with no rows; otherwise it returns the stored list itself, so
        // changes made by the caller alter the table.
        if (!AllData.ContainsKey(nType))
        {
            return null;
        }

        return AllData[nType];
    }

}
