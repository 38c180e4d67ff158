/*
 * Builds a table of empower modifiers keyed by id from CSV text fetched through ConfigLoader, then
 * serves one row or all rows. Init must run after ConfigLoader.Load and before GetItem or
 * GetItemList, which use the dictionary it creates; each Init call replaces that dictionary.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Script.Plugin.Utilities;


public class EmpowerCollectionItem 
{
    /// <summary>
    /// 序号 编号
    /// </summary>
    public int EmpowerAbilityId { get; set; }

    /// <summary>
    /// 增益灾害类型 编号
    /// </summary>
    public int ModifyDisasterType { get; set; }

    /// <summary>
    /// 修改属性  编号
    /// </summary>
    public int ModifyType { get; set; }

    /// <summary>
    /// 修改值   数字
    /// </summary>
    public float ModifyValue { get; set; }

    /// <summary>
    /// Fills all four properties from the named columns of body row nLineNumber, which Init counts
    /// from zero.
    /// </summary>
    public void Read(CsvReaderAdapter csvReader, int nLineNumber)
    {
        EmpowerAbilityId = csvReader.GetInt("Empower_Ability_ID", nLineNumber);
        ModifyDisasterType = csvReader.GetInt("Modify_Disaster_Type", nLineNumber);
        ModifyType = csvReader.GetInt("Modify_Type", nLineNumber);
        ModifyValue = csvReader.GetFloat("Modify_Value",nLineNumber);
    }
}


public class EmpowerCollectionConfig : Singleton<EmpowerCollectionConfig>
{
    private Dictionary<int, EmpowerCollectionItem> m_AllData;

    public void Init(string strCsvPath)
    {
        string strCvsData = Singleton<ConfigLoader>.Instance.LoadConfig(strCsvPath);

        m_AllData = new Dictionary<int, EmpowerCollectionItem>();

        CsvReaderAdapter csv = new CsvReaderAdapter(strCvsData,false);

        for (int i = 0; i < csv.BodyLineCount; i++)
        {
            EmpowerCollectionItem item = new EmpowerCollectionItem();
            item.Read(csv, i);

            // A later row with the same EmpowerAbilityId overwrites the earlier one below, so each
            // id keeps its last row in the file.
            if (!m_AllData.ContainsKey(item.EmpowerAbilityId))
            {
                m_AllData.Add(item.EmpowerAbilityId, new EmpowerCollectionItem());
            }

            m_AllData[item.EmpowerAbilityId] = item;
        }
    }

    public EmpowerCollectionItem GetItem(int id)
    {
        // Unknown ids log an error and yield null, so callers must check the result.
        if (!m_AllData.ContainsKey(id))
        {
            Debug.LogError("EmpowerSlotConfig ID error: " + id);
            return null;
        }

        return m_AllData[id];
    }

    public List<EmpowerCollectionItem> GetItemList()
    {
        // Copies the values into a new list, so adding or removing entries leaves the table
        // unchanged, though the items themselves are shared.
        List<EmpowerCollectionItem> list = new List<EmpowerCollectionItem>();

        foreach (var item in m_AllData.Values)
        {
            list.Add(item);
        }

        return list;
    }
}
