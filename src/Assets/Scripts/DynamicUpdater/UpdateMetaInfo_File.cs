// One downloadable file of an update (metaInfo.txt's FileList): where to get it and the MD5 of its decoded content.
using System.Collections;
using System.Collections.Generic;

public class UpdateMetaInfo_File
{
	public string FileUrl;
	public string FileMD5;


	public UpdateMetaInfo_File()
	{

	}

	public IDictionary ToJson()
	{
		Dictionary<string, object> dic = new Dictionary<string, object>();
		dic.Add("FileUrl", FileUrl);
		dic.Add("FileMD5", FileMD5);
		return dic;
	}

	public void FromJson(IDictionary dic)
	{
		if(dic.Contains("FileUrl"))
		{
			FileUrl = dic["FileUrl"] as string;
		}

		if(dic.Contains("FileMD5"))
		{
			FileMD5 = dic["FileMD5"] as string;
		}
	}
}
