// What the app build says of itself (Resources/appDesc): its version (a System.Version string) and the date it was produced.
using System.Collections;

public class AppDescription
{
	public string AppVersion;
	public string ProducedDate;


	public AppDescription()
	{

	}

	public void FromJson(IDictionary dic)
	{
		if(dic.Contains("AppVersion"))
		{
			AppVersion = dic["AppVersion"] as string;
		}

		if(dic.Contains("ProducedDate"))
		{
			ProducedDate = dic["ProducedDate"] as string;
		}
	}
}
