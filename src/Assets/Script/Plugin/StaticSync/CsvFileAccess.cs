/*
 * Reads a simple comma-separated file into a list of rows, each row being a list of strings. A
 * debug helper can print that grid to the Unity log. The parser splits on commas only and does not
 * handle quoting, so any line containing a double quote is reported and dropped. The first line
 * that is kept sets the column count, and every later row is padded or cut to that count.
 */
using System;
using UnityEngine;
namespace Assets.Script.Plugin.StaticSync
{
    using System.Collections.Generic;
    using System.IO;

    #region public method
    public class CsvFileAccess
    {
        public CsvFileAccess() { }

        /// <summary>
        /// Each cell is followed by a comma and each row by a newline. The dimension log reads
        /// data[0], so the list must contain at least one row.
        /// </summary>
        public static void DebugOutputGrid(List<List<string>> data)
        {
            string textString = string.Empty;

            for (int i = 0; i < data.Count; i++)
            {
                for (int j = 0; j < data[i].Count; j++)
                {
                    textString += data[i][j];
                    textString += ",";
                }

                textString += "\n";
            }

            Debug.Log("line " + data.Count + ",column " + data[0].Count);
            Debug.Log(textString);
        }

        /// <summary>
        /// data is cleared first and then filled in place. The method returns true only if the
        /// whole file was read without an exception. If an exception happens part way, it is
        /// logged, false is returned, and any rows added before the failure stay in data.
        /// </summary>
        public static bool OpenCsvFile(string filePath,ref List<List<string>> data)
        {
            bool bSuccess = false;

            data.Clear();

            FileStream fileStream = null;
            StreamReader streamReader = null;

            try
            {
                fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                streamReader = new StreamReader(fileStream);
                string line = string.Empty;
                string[] nullsplit = null;
                string[] headsplit = null;
                int nMaxColumn = 0;

                bool bFiesrt = true;
                while ((line = streamReader.ReadLine()) != null)
                {
                    // A skipped line never reaches the header check. If the first line contains a
                    // quote, the next kept line becomes the header.
                    if (line.Contains("\""))
                    {
                        Debug.LogError("don't have \"\" in csv file " + filePath);
                        continue;
                    }

                    if (bFiesrt == true)
                    {
                        bFiesrt = false;
                        headsplit = line.Split(',');
                        nMaxColumn = 0;
                        List<string> line1Contents = new List<string>();
                        // Header cells are taken only up to the first empty cell. For example,
                        // "Id,Name,,Extra" gives the two columns Id and Name.
                        for (int i = 0;i< headsplit.Length;i++)
                        {
                            if (string.IsNullOrEmpty(headsplit[i]) == false)
                            {
                                nMaxColumn++;
                                line1Contents.Add(headsplit[i]);
                            }
                            else
                            {
                                break;
                            }
                        }
                        
                        data.Add(line1Contents);
                    }
                    else
                    {
                        nullsplit = line.Split(',');
                        bool bNulllsplit = true;
                        // A row whose cells are all empty, such as ",,," or a blank line, is
                        // skipped.
                        for (int i = 0;i< nullsplit.Length;i++)
                        {
                            if (string.IsNullOrEmpty(nullsplit[i]) == false)
                            {
                                bNulllsplit = false;
                                break;
                            }
                        }

                        if (bNulllsplit)
                            continue;

                        List<string> line2_NContents = new List<string>();
                        // Each row is shaped to the header width. For example, "7" under two
                        // columns becomes ["7", ""], and cells beyond the width are dropped.
                        for (int i = 0; i < nMaxColumn; i++)
                        {
                            line2_NContents.Add(i < nullsplit.Length ? nullsplit[i] : string.Empty);
                        }

                        data.Add(line2_NContents);
                    }
                }

                bSuccess = true;
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
            finally
            {

                // The reader and the stream are closed in finally, so the file is released on both
                // the success path and the failure path.
                if (streamReader != null)
                    streamReader.Close();
                if (fileStream != null)
                    fileStream.Close();
            }

            return bSuccess;
        }
    }
    #endregion
}
