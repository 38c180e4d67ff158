/*
 * Loads the empower slot table from CSV into a dictionary keyed by slot ID and serves lookups from
 * it. Init reads each body row into an EmpowerSlotTableItem and stores it by Slot_ID. GetItem and
 * GetItemList then read that dictionary, so they need Init to have run first.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Script.Plugin.Utilities;


public class EmpowerSlotTableItem 
{
    /// <summary>
    /// ID
    /// </summary>
    public int SlotId { get; set; }

    /// <summary>
    /// Unlock_Scenario
    /// </summary>
    public int UnlockScenario { get; set; }

    /// <summary>
    /// Unlock_diffculty
    /// </summary>
    public int UnlockDiffculty { get; set; }

    /// <summary>
    /// Unlock_price
    /// </summary>
    public int UnlockPrice { get; set; }

    /// <summary>
    /// Reads one body row, by index, from the columns named here. The column names must match the
    /// CSV header text exactly.
    /// </summary>
    public void Read(CsvReaderAdapter csvReader, int nLineNumber)
    {
        SlotId = csvReader.GetInt("Slot_ID", nLineNumber);
        UnlockScenario = csvReader.GetInt("Unlock_Scenario", nLineNumber);
        UnlockDiffculty = csvReader.GetInt("Unlock_diffculty", nLineNumber);
        UnlockPrice = csvReader.GetInt("Unlock_price",nLineNumber);
    }
}


public class EmpowerSlotConfig : Singleton<EmpowerSlotConfig>
{
    /// <summary>
    /// Stays null until Init runs.
    /// </summary>
    private Dictionary<int, EmpowerSlotTableItem> m_AllData;

    public void Init(string strCsvPath)
    {
        string strCvsData = Singleton<ConfigLoader>.Instance.LoadConfig(strCsvPath);

        m_AllData = new Dictionary<int, EmpowerSlotTableItem>();

        CsvReaderAdapter csv = new CsvReaderAdapter(strCvsData,false);

        for (int i = 0; i < csv.BodyLineCount; i++)
        {
            EmpowerSlotTableItem item = new EmpowerSlotTableItem();
            item.Read(csv, i);

            // On a duplicate Slot_ID the placeholder is added only once, and the later row
            // overwrites it. If rows 0 and 4 both have Slot_ID 3, the entry for 3 ends up holding
            // row 4's values.
            if (!m_AllData.ContainsKey(item.SlotId))
            {
                m_AllData.Add(item.SlotId, new EmpowerSlotTableItem());
            }

            m_AllData[item.SlotId] = item;
        }
    }

    /// <summary>
    /// Unknown IDs log an error and return null, so callers must check for null.
    /// </summary>
    public EmpowerSlotTableItem GetItem(int id)
    {
        if (!m_AllData.ContainsKey(id))
        {
            Debug.LogError("EmpowerSlotConfig ID error: " + id);
            return null;
        }

        return m_AllData[id];
    }

    /// <summary>
    /// Copies the values into a new list on each call. The items themselves are shared with the
    /// dictionary, and the order follows Dictionary enumeration, not the CSV.
    /// </summary>
    public List<EmpowerSlotTableItem> GetItemList()
    {
        List<EmpowerSlotTableItem> list = new List<EmpowerSlotTableItem>();

        foreach (var item in m_AllData.Values)
        {
            list.Add(item);
        }

        return list;
    }
}
