/*
 * Supplies behaviac with file bytes: on Windows standalone players it reads the file straight from
 * disk, and elsewhere it defers to the base FileManager.
 */
using System;
using behaviac;
using UnityEngine;
using System.IO;
/// <summary>
/// behaviac FileManager
/// </summary>
public class BehaviacFileManager : FileManager {
	public BehaviacFileManager()
	{
		
	}
	
    public override void FileClose(string filePath, string ext, byte[] pBuffer)
    {  
        base.FileClose(filePath, ext, pBuffer);
    }
	
    public override byte[] FileOpen(string filePath, string ext)
    {
        if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            string str = filePath + ext;
            // Turns forward slashes into backslashes to form a Windows path.
            string strTemp = str.Replace("/", "\\");
            FileStream fs = new FileStream(strTemp, FileMode.Open);
            BinaryReader r = new BinaryReader(fs);  
            // Reads the whole file in one call; the cast to int bounds the length that can be
            // read.
            byte[] bt = r.ReadBytes((int)fs.Length);
            fs.Close();
            return bt;
        }
        else
        {
            return base.FileOpen(filePath, ext);
        }
    }
}
