/*
 * Reads a two-column Key/Value CSV through ConfigLoader into a string dictionary for lookups by
 * GetValue. Init must run first, because m_AllData stays null until then.
 */
using System.Collections.Generic;
using UnityEngine;

using Assets.Script.Plugin.Utilities;

public class GlobalValueItem 
{
    public string Key { get; private set; }
    public string Value { get; private set; }

    public void Read(CsvReaderAdapter csvReader, int nLineNum)
    {
        Key = csvReader.GetString("Key", nLineNum);
        Value = csvReader.GetString("Value", nLineNum);

    }
}

public class GlobalValueConfig : Singleton<GlobalValueConfig>
{
    public Dictionary<string, string> m_AllData = null;

    public void Init(string strCvsPath)
    {
        string strCvsData = Singleton<ConfigLoader>.Instance.LoadConfig(strCvsPath);

        m_AllData = new Dictionary<string, string>();

        CsvReaderAdapter csv = new CsvReaderAdapter(strCvsData, false);
        for (int i = 0; i < csv.BodyLineCount; i++)
        {
            GlobalValueItem item = new GlobalValueItem();
            item.Read(csv, i);

            // Only the first row for a key is stored; later duplicates are skipped.
            if (!m_AllData.ContainsKey(item.Key))
            {
                m_AllData.Add(item.Key, item.Value);
            }

        }

    }

    public string GetValue(string key)
    {
        // A missing key returns an empty string, which looks the same as a key stored with an
        // empty value.
        if (m_AllData.ContainsKey(key))
        {
            return m_AllData[key];
        }

        return string.Empty;
    }

}
