// Loader of achievement_list.csv: the achievements, with the scenario, difficulty and triggers that earn each.
using System.Collections.Generic;
using Assets.Script.Plugin.Utilities;


public class AchievementTableConfig : Singleton<AchievementTableConfig>
{
    private List<AchievementTableItem> m_AllData;

    /// <summary>
    /// Loads the CSV text through ConfigLoader and replaces any earlier list, so a second Init
    /// discards the first load's items.
    /// </summary>
    public void Init(string strCsvPath)
    {
        string strCvsData = Singleton<ConfigLoader>.Instance.LoadConfig(strCsvPath);

        m_AllData = new List<AchievementTableItem>();

        CsvReaderAdapter csv = new CsvReaderAdapter(strCvsData, false);

        for (int i = 0; i < csv.BodyLineCount; i++)
        {
            AchievementTableItem item = new AchievementTableItem();
            // Each body line, in file order, fills one item.
            item.Read(csv, i);
            m_AllData.Add(item);
        }
    }

    public List<AchievementTableItem> GetItemList()
    {
        // This is the live list, not a copy, and it is null until Init has run.
        return m_AllData;
    }
}
