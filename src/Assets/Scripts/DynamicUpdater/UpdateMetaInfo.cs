/*
 * Holds an update package's metadata (a version, a size string and a file list) and converts it to
 * and from the dictionary form that JSON uses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Script.Plugin.Utilities;

public class UpdateMetaInfo
{
	public Version Version;
	public string  PkgSize;

	public List<UpdateMetaInfo_File> FileList;


	public UpdateMetaInfo()
	{

	}

	/// <summary>
	/// Builds a string-keyed dictionary that holds the version as text and each file entry as
	/// converted by its own ToJson.
	/// </summary>
	public IDictionary ToJson()
	{
		Dictionary<string, object> dic = new Dictionary<string, object>();
		dic.Add("Version", Version.ToString());
		dic.Add("PkgSize", PkgSize);
		List<IDictionary> fileDicList = new List<IDictionary>();
		foreach(UpdateMetaInfo_File file in FileList)
		{
			fileDicList.Add(file.ToJson());
		}
		dic.Add("FileList", fileDicList);
		return dic;
	}

	/// <summary>
	/// Missing keys leave PkgSize and FileList as they were, but reset Version to a default. A
	/// FileList value that is not a list is ignored.
	/// </summary>
	public void FromJson(IDictionary dic)
	{
		if(dic.Contains("Version"))
		{
			Version = new Version(dic["Version"] as string);
		}
		else
		{
			Version = new Version();
		}

		if(dic.Contains("PkgSize"))
		{
			PkgSize = dic["PkgSize"] as string;
		}

		if(dic.Contains("FileList"))
		{
			IList fileDicList = (dic["FileList"] as IList);
			if(fileDicList != null)
			{
				FileList = new List<UpdateMetaInfo_File>();
				foreach(object each in fileDicList)
				{
					UpdateMetaInfo_File file = new UpdateMetaInfo_File();
					file.FromJson(each as IDictionary);
					FileList.Add(file);
				}
			}
		}
	}
}
