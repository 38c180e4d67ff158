/*
 * Builds a lookup of scenario open flags from a CSV: Init reads every body line into a
 * ScenarioOpenItem and stores it by Scenario_ID, and GetItem serves lookups after that.
 */
using System.Collections.Generic;
using Assets.Script.Plugin.Utilities;
using UnityEngine;

public class ScenarioOpenItem
{
    public int Scenario_ID
    {
        get;
        private set;
    }

    public int Is_Open
    {
        get;
        private set;
    }

    public string[] Path_Icon
    {
        get;
        private set;
    }

    public string[] LOC_Description
    {
        get;
        private set;
    }

    public void Read(CsvReaderAdapter csvReader, int nLineNum)
    {
        // Only Scenario_ID and Is_Open are filled; Path_Icon and LOC_Description stay null.
        Scenario_ID = csvReader.GetInt("Scenario_ID", nLineNum);

        Is_Open = csvReader.GetInt("Is_Open", nLineNum);
    }
}


/// 关卡开放数值表的数据
public class ScenarioOpenConfig : Singleton<ScenarioOpenConfig>
{
    private Dictionary<int, ScenarioOpenItem> m_AllData;

    public void Init(string strCvsPath)
    {
        string csvContent = ConfigLoader.Instance.LoadConfig(strCvsPath);

        m_AllData = new Dictionary<int, ScenarioOpenItem>();

        CsvReaderAdapter csvReader = new CsvReaderAdapter(csvContent, false);
        for (int nLineNum = 0; nLineNum < csvReader.BodyLineCount; nLineNum++)
        {
            ScenarioOpenItem item = new ScenarioOpenItem();
            item.Read(csvReader, nLineNum);

            // When a Scenario_ID repeats, the first row is kept and later rows are dropped
            // silently.
            if (!m_AllData.ContainsKey(item.Scenario_ID))
            {
                m_AllData.Add(item.Scenario_ID, item);
            }
        }
    }

    public ScenarioOpenItem GetItem(int nScenarioID)
    {
        // A missing ID logs an error and returns null, so callers must check the result for null.
        if (!m_AllData.ContainsKey(nScenarioID))
        {
            Debug.LogErrorFormat("UserManualConfig: ScenarioID {0} error", nScenarioID);
            return null;
        }
        return m_AllData[nScenarioID];
    }
}
