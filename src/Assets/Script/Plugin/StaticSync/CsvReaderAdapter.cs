/*
 * Loads a whole CSV, either from a file path or from text, into memory with the LumenWorks
 * CsvReader, treating the first record as headers. It keeps a map from each header name to its
 * column index and a list of rows stored as string arrays. The typed getters all go through
 * GetString. A missing column reads as an empty string, which then becomes 0 or false in the typed
 * getters.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using LumenWorks.Framework.IO.Csv;

public class CsvReaderAdapter
{
    public CsvReaderAdapter(string str, bool bIsFilePath = true)
    {
        m_Headers = new Dictionary<string, int>();
        m_Body = new List<string[]>();
        // When bIsFilePath is false, str is parsed as CSV text rather than used as a path. The
        // file is opened with FileShare.ReadWrite so it can be read while another handle has it
        // open for writing.
        if (bIsFilePath)
        {
            var fileStream = new FileStream(str, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            var streamReader = new StreamReader(fileStream);
            using (var csvReader = new CsvReader(streamReader, true))
            {
                var headers = csvReader.GetFieldHeaders();
                for (var i = 0; i < headers.Length; ++i)
                {
                    // Header names must be unique, because Dictionary.Add throws on a repeated
                    // key.
                    m_Headers.Add(headers[i], i);
                }

                while (csvReader.ReadNextRecord())
                {
                    // Each record is copied into a new array sized to the header count, so every
                    // row has exactly one slot for each header.
                    var line = new string[headers.Length];
                    for (var i = 0; i < line.Length; ++i)
                    {
                        line[i] = csvReader[i];
                    }
                    m_Body.Add(line);
                }
            }
            streamReader.Close();
            fileStream.Close();
        }
        else
        {
            StringReader reader = new StringReader(str);
            using (var csvReader = new CsvReader(reader, true))
            {
                var headers = csvReader.GetFieldHeaders();
                for (var i = 0; i < headers.Length; ++i)
                {
                    m_Headers.Add(headers[i], i);
                }

                while (csvReader.ReadNextRecord())
                {
                    var line = new string[headers.Length];
                    for (var i = 0; i < line.Length; ++i)
                    {
                        line[i] = csvReader[i];
                    }
                    m_Body.Add(line);
                }
            }
            reader.Close();
        }
    }

    public string Name { get; set; }

    public int BodyLineCount
    {
        get { return m_Body.Count; }
    }

    /// <summary>
    /// Header lookup is exact and case-sensitive. nBodyLineNumber is zero-based over the data rows,
    /// and an index out of range throws from the list indexer.
    /// </summary>
    public string GetString(string strFieldName, int nBodyLineNumber)
    {
        if (!m_Headers.ContainsKey(strFieldName))
        {
            return string.Empty;
        }

        var nHeaderIndex = m_Headers[strFieldName];
        string value = m_Body[nBodyLineNumber][nHeaderIndex];
        return value == null ? string.Empty : value ;
    }

    public int GetInt(string strFieldName, int nBodyLineNumber)
    {
        string str = GetString(strFieldName, nBodyLineNumber);
        var nRet = 0;
        // The return value of TryParse is ignored, so an empty or invalid cell gives 0. Parsing
        // uses the current culture with integer style, so "1,000" gives 0.
        int.TryParse(str, out nRet);
        return nRet;
    }
    public short GetWord(string strFieldName, int nBodyLineNumber)
    {
        int num = GetInt(strFieldName, nBodyLineNumber);
        // The cast to short keeps only the low 16 bits in an unchecked context. For example, 70000
        // becomes 4464. GetByte works the same way with 8 bits, so 300 becomes 44.
        return (short)num;
    }
    public byte GetByte(string strFieldName, int nBodyLineNumber)
    {
        int num = GetInt(strFieldName, nBodyLineNumber);
        return (byte)num;
    }
    public float GetFloat(string strFieldName, int nBodyLineNumber)
    {
        string str = GetString(strFieldName, nBodyLineNumber);
        var nRet = 0.0f;
        // The invariant culture with AllowThousands means "1,234.5" reads as 1234.5 on any device.
        // A failed parse leaves 0.
        float.TryParse(str, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out nRet);
        return nRet;
    }
    public bool GetBool(string strFieldName, int nBodyLineNumber)
    {
        string str = GetString(strFieldName, nBodyLineNumber);
        // Only an empty cell or exactly "0" counts as false. Any other text, including "false",
        // returns true.
        if (string.IsNullOrEmpty(str) || str == "0")
        {
            return false;
        }
        else
        {
            return true;
        }
    }


    private Dictionary<string, int> m_Headers;
    private List<string[]> m_Body;
}
