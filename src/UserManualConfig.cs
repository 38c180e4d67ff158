/*
 * Builds the user manual pages for each scenario from a CSV: Init reads each body line into a
 * UserManualItem and groups the items by Scenario_ID in file order, so one scenario can own
 * several pages. GetList returns that group for a scenario, or logs an error and returns null when
 * the scenario has none.
 */
using System.Collections.Generic;
using Assets.Script.Plugin.Utilities;
using UnityEngine;

public class UserManualItem
{
    public int Scenario_ID
    {
        get;
        private set;
    }

    public string LOC_Page_Title
    {
        get;
        private set;
    }

    public string[] Path_Icon
    {
        get;
        private set;
    }

    public float[] Icon_Scale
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
        Scenario_ID = csvReader.GetInt("Scenario_ID", nLineNum);
        LOC_Page_Title = csvReader.GetString("LOC_Page_Title", nLineNum);
        Path_Icon = new string[3];
        Icon_Scale = new float[3];
        LOC_Description = new string[3];

        // Column suffixes are 1-based, unlike ScenarioRedPlanetItem: i = 0 reads Path_Icon_1,
        // Icon_Scale_1 and LOC_Description_1. The loop bound uses Path_Icon.Length, which covers
        // all three arrays because each has length 3.
        for (int i = 0; i < Path_Icon.Length; i++)
        {
            Path_Icon[i] = csvReader.GetString("Path_Icon_" + (i+1), nLineNum);
            Icon_Scale[i] = csvReader.GetFloat("Icon_Scale_" + (i + 1), nLineNum);
            LOC_Description[i] = csvReader.GetString("LOC_Description_" + (i + 1), nLineNum);
        }
    }
}


/// Lobby/UserManual界面使用说明页面数值表的数据
public class UserManualConfig : Singleton<UserManualConfig>
{
    public Dictionary<int, List<UserManualItem>> m_AllData;

    public void Init(string strCvsPath)
    {
        string csvContent = ConfigLoader.Instance.LoadConfig(strCvsPath);

        m_AllData = new Dictionary<int, List<UserManualItem>>();

        CsvReaderAdapter csvReader = new CsvReaderAdapter(csvContent, false);
        for (int nLineNum = 0; nLineNum < csvReader.BodyLineCount; nLineNum++)
        {
            UserManualItem item = new UserManualItem();
            item.Read(csvReader, nLineNum);

            // The list is created on the first row of a scenario; later rows with the same ID
            // append to it, keeping CSV order.
            if (!m_AllData.ContainsKey(item.Scenario_ID))
            {
                m_AllData.Add(item.Scenario_ID, new List<UserManualItem>());
            }

            m_AllData[item.Scenario_ID].Add(item);
        }
    }

    public List<UserManualItem> GetList(int nScenarioID)
    {
        if (!m_AllData.ContainsKey(nScenarioID))
        {
            Debug.LogErrorFormat("UserManualConfig: ScenarioID {0} error", nScenarioID);
            return null;
        }
        // Returns the stored list itself, so changes made by the caller alter the shared table.
        return m_AllData[nScenarioID];
    }
}
