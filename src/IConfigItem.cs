/// <summary>
/// Implemented by items that fill themselves from a CSV reader at a given line number.
/// </summary>
public interface IConfigItem
{
	void Read(CsvReaderAdapter csvReader, int nLineNumber);
}
