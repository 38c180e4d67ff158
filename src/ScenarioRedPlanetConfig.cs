/*
 * Loads per-scenario red planet requirements and rewards from a CSV into m_AllData keyed by
 * Scenario_ID. Init fills the table and GetItem looks rows up afterwards.
 */
using System.Collections.Generic;
using Assets.Script.Plugin.Utilities;
using UnityEngine;

public class ScenarioRedPlanetItem
{
    public int Scenario_ID
    {
        get;
        private set;
    }

    public int Require_Red_Planet_Number
    {
        get;
        private set;
    }

    public int[] Earn_Red_Planet_Number
    {
        get;
        private set;
    }

    public int[] Repeat_Earn_Red_Planet_Number
    {
        get;
        private set;
    }

    public void Read(CsvReaderAdapter csvReader, int nLineNum)
    {
        Scenario_ID = csvReader.GetInt("Scenario_ID", nLineNum);
        Require_Red_Planet_Number = csvReader.GetInt("Require_Red_Planet_Number", nLineNum);
        // Both arrays are fixed at three entries, one for each column suffix 0, 1 and 2.
        Earn_Red_Planet_Number = new int[3];
        Repeat_Earn_Red_Planet_Number = new int[3];

        for (int i = 0; i < 3; i++)
        {
            // Column names are built from the index, e.g. i = 2 reads Earn_Red_Planet_Number_2 and
            // Repeat_Earn_Red_Planet_Number_2.
            Earn_Red_Planet_Number[i] = csvReader.GetInt("Earn_Red_Planet_Number_" + i, nLineNum);
            Repeat_Earn_Red_Planet_Number[i] = csvReader.GetInt("Repeat_Earn_Red_Planet_Number_" + i, nLineNum);
        }
    }
}


/// 关卡红色星球消耗与奖励数值表的数据
public class ScenarioRedPlanetConfig : Singleton<ScenarioRedPlanetConfig>
{
    public Dictionary<int, ScenarioRedPlanetItem> m_AllData;

    public void Init(string strCvsPath)
    {
        string csvContent = ConfigLoader.Instance.LoadConfig(strCvsPath);

        m_AllData = new Dictionary<int, ScenarioRedPlanetItem>();

        CsvReaderAdapter csvReader = new CsvReaderAdapter(csvContent, false);
        for (int nLineNum = 0; nLineNum < csvReader.BodyLineCount; nLineNum++)
        {
            ScenarioRedPlanetItem item = new ScenarioRedPlanetItem();
            item.Read(csvReader, nLineNum);

            // Unlike ScenarioOpenConfig, a repeated Scenario_ID makes Add throw instead of being
            // skipped.
            m_AllData.Add(item.Scenario_ID, item);
        }
    }

    public ScenarioRedPlanetItem GetItem(int nScenario_ID)
    {
        // Direct indexing, so an unknown ID throws KeyNotFoundException rather than returning
        // null.
        return m_AllData[nScenario_ID];
    }
}
