/*
 * Loads the empower UI table from CSV and indexes its rows by ability ID. Init reads each body row
 * into an EmpowerUIItem through Read and stores it by Empower_Ability_ID, replacing any earlier
 * data. GetItem and GetItemList serve lookups from that dictionary afterwards, so Init must come
 * first.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Script.Plugin.Utilities;


public class EmpowerUIItem 
{
    /// <summary>
    /// 技能ID
    /// </summary>
    public int EmpowerAbilityId { get; set; }

    /// <summary>
    /// 使用消耗红色星球的值
    /// </summary>
    public int Cost { get; set; }

    /// <summary>
    /// 酶的名称。序号对应 LOC_Table
    /// </summary>
    public string LocName { get; set; }

    /// <summary>
    /// 酶的说明。序号对应 LOC_Table
    /// </summary>
    public string LocExplain { get; set; }

    /// <summary>
    /// 激活前置条件
    /// </summary>
    public int PreRequestAbilityId01 { get; set; }

    /// <summary>
    /// 激活前置条件
    /// </summary>
    public int PreRequestAbilityId02 { get; set; }

    /// <summary>
    /// 激活前置条件序号
    /// </summary>
    public int PreRequestAbilityId03 { get; set; }

    /// <summary>
    /// Icon名称
    /// </summary>
    public string IconPath { get; set; }

    /// <summary>
    /// Maps one CSV body row, by index, to the fields. The three prerequisite IDs are read from
    /// separately numbered columns, and the name and description are read as strings from the
    /// LOC_NAME and LOC_Description columns.
    /// </summary>
    public void Read(CsvReaderAdapter csvReader, int nLineNumber)
    {
        EmpowerAbilityId = csvReader.GetInt("Empower_Ability_ID", nLineNumber);
        Cost = csvReader.GetInt("Cost", nLineNumber);
        LocName = csvReader.GetString("LOC_NAME", nLineNumber);
        LocExplain = csvReader.GetString("LOC_Description",nLineNumber);
        PreRequestAbilityId01 = csvReader.GetInt("Pre_Request_Ability_ID_01", nLineNumber);
        PreRequestAbilityId02 = csvReader.GetInt("Pre_Request_Ability_ID_02", nLineNumber);
        PreRequestAbilityId03 = csvReader.GetInt("Pre_Request_Ability_ID_03", nLineNumber);
        IconPath = csvReader.GetString("Icon_Path", nLineNumber);
    }
}


public class EmpowerUIConfig : Singleton<EmpowerUIConfig>
{
    /// <summary>
    /// Null until Init runs, so calling GetItem or GetItemList before Init throws.
    /// </summary>
    private Dictionary<int, EmpowerUIItem> m_AllData;

    public void Init(string strCsvPath)
    {
        string strCvsData = Singleton<ConfigLoader>.Instance.LoadConfig(strCsvPath);

        // A fresh dictionary is built on each Init, so rows from a previous load do not survive a
        // reload.
        m_AllData = new Dictionary<int, EmpowerUIItem>();

        CsvReaderAdapter csv = new CsvReaderAdapter(strCvsData, false);

        for (int i = 0; i < csv.BodyLineCount; i++)
        {
            EmpowerUIItem item = new EmpowerUIItem();
            item.Read(csv, i);

            // When two rows share an ability ID, the last row read wins. The new EmpowerUIItem
            // added here is only a placeholder that the next line replaces.
            if (!m_AllData.ContainsKey(item.EmpowerAbilityId))
            {
                m_AllData.Add(item.EmpowerAbilityId, new EmpowerUIItem());
            }

            m_AllData[item.EmpowerAbilityId] = item;
        }
    }

    /// <summary>
    /// A missing ID logs an error and yields null instead of throwing.
    /// </summary>
    public EmpowerUIItem GetItem(int id)
    {
        if (!m_AllData.ContainsKey(id))
        {
            Debug.LogError("EmpowerSlotConfig ID error: " + id);
            return null;
        }

        return m_AllData[id];
    }

    /// <summary>
    /// Builds a new list on every call from the dictionary's values. Changing an item in the list
    /// changes the stored item too, because the same objects are shared.
    /// </summary>
    public List<EmpowerUIItem> GetItemList()
    {
        List<EmpowerUIItem> list = new List<EmpowerUIItem>();

        foreach (var item in m_AllData.Values)
        {
            list.Add(item);
        }

        return list;
    }
}
