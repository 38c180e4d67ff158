/*
 * Holds one row of the objective table. Read fills each property from named CSV columns of one
 * line, and the private setters keep assignment inside this class.
 */
using Assets.Script.Plugin.Models;

public class ObjectiveTableStatic : FEBaseStaticModel, IConfigItem
{
	public ObjectiveTableStatic()
	{

	}

	#region 静态生成数据控制变量

	public int Id { get; private set; }

	public int IsMainObj { get; private set; }

	public int TimeExp { get; private set; }

	public int ObjType { get; private set; }

	public int ObjValue { get; private set; }

	public int NextObj { get; private set; }

    public string PicName { get; private set; }

	public string LocObj { get; private set; }

    public string LocObjDetail { get; private set; }


	public string LocObjDetailTitle { get; private set; }


	#endregion


	/// <summary>
	/// Every field is looked up by header name on the same nLineNumber, so these strings must match
	/// the CSV headers exactly.
	/// </summary>
	public void Read(CsvReaderAdapter csvReader, int nLineNumber)
	{
		Id = csvReader.GetInt("ID", nLineNumber);

		IsMainObj = csvReader.GetInt("Is_Main_Obj", nLineNumber);

		// TimeExp is read from the column named Time_Expired.
		TimeExp = csvReader.GetInt("Time_Expired", nLineNumber);

		ObjType = csvReader.GetInt("Obj_Type", nLineNumber);

		ObjValue = csvReader.GetInt("Obj_Value", nLineNumber);

		NextObj = csvReader.GetInt("Next_Obj", nLineNumber);

        PicName = csvReader.GetString("Pic_Name", nLineNumber);

		LocObj = csvReader.GetString("LOC_OBJ", nLineNumber);

		LocObjDetail = csvReader.GetString("LOC_OBJ_DETAIL", nLineNumber);

		LocObjDetailTitle = csvReader.GetString("LOC_OBJ_DETAIL_TITLE", nLineNumber);
	}
}
