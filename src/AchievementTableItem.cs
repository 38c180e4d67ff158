/// <summary>
/// Holds one row of an achievement table, filled from a CSV reader by Read, which takes the row
/// number and copies each named column into its property. Integer columns go through GetInt and
/// text columns through GetString. Trigger_Value_1 is read as an int but Trigger_Value_2 as a
/// string, so the two trigger value columns are parsed differently and changing either column's
/// contents must respect that. The column header strings in Read must match the table's headers
/// exactly; renaming a property does not change which column it reads.
/// </summary>
public class AchievementTableItem
{

    public AchievementTableItem()
    {
    }


    public int ID { get; set; }

    public string AchievementID { get; set; }

    public int Scenario { get; set; }

    public string LocAchievementTitle { get; set; }

    public string LocAchievementDescription { get; set; }

    public string PathIconGameCenter { get; set; }

    public string PathIconInGame { get; set; }

    public int GameMode { get; set; }

    public string TriggerType1 { get; set; }

    public string TriggerOperation1 { get; set; }

    public int TriggerValue1 { get; set; }

    public string TriggerType2 { get; set; }

    public string TriggerOperation2 { get; set; }

    public string TriggerValue2 { get; set; }


    public void Read(CsvReaderAdapter csvReader, int nLineNumber)
    {
        ID = csvReader.GetInt("ID", nLineNumber);
        AchievementID = csvReader.GetString("Achievement_ID", nLineNumber);
        Scenario = csvReader.GetInt("Scenario", nLineNumber);
        LocAchievementTitle = csvReader.GetString("LOC_Achievement_Title", nLineNumber);
        LocAchievementDescription = csvReader.GetString("LOC_Achievement_Description", nLineNumber);
        PathIconGameCenter = csvReader.GetString("Path_Icon_GameCenter", nLineNumber);
        PathIconInGame = csvReader.GetString("Path_Icon_InGame", nLineNumber);
        GameMode = csvReader.GetInt("Game_Mode", nLineNumber);
        TriggerType1 = csvReader.GetString("Trigger_Type_1", nLineNumber);
        TriggerOperation1 = csvReader.GetString("Trigger_Operation_1", nLineNumber);
        TriggerValue1 = csvReader.GetInt("Trigger_Value_1", nLineNumber);
        TriggerType2 = csvReader.GetString("Trigger_Type_2", nLineNumber);
        TriggerOperation2 = csvReader.GetString("Trigger_Operation_2", nLineNumber);
        TriggerValue2 = csvReader.GetString("Trigger_Value_2", nLineNumber);

    }
}
