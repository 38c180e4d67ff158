/*
 * Constructor-only smoke test that drives CWDictionary through its indexer, Add and Remove, and
 * logs what comes back, including reads of keys never set.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Assets.Script.Utilities;
/////////
/// Test
public class Test_CWDictionary
{
	public Test_CWDictionary()
	{
		string zrawr = null;
		zrawr = null;


		Dictionary<string, string>	testDic				= new Dictionary<string, string>();
		testDic["key"]		= "testvalue";
		testDic["key2"]		= "testvalue2";
		// Built from an existing Dictionary holding key and key2; key is then overwritten through
		// the indexer.
		CWDictionary<string, string> cwTestDic			= new CWDictionary<string, string>(testDic);
		cwTestDic["key"]	= "abc";

		Debug.Log("CWDictionary | cwTestDic[\"key\"]: " + cwTestDic["key"]);
		Debug.Log("CWDictionary | cwTestDic[\"key2\"]: " + cwTestDic["key2"]);
		if (cwTestDic["xfactor"] == null)
			Debug.Log("CWDictionary | cwTestDic[\"xfactor\"] is null!");
		

		CWDictionary<int, string> cwTestDic2 = new CWDictionary<int, string>();
		cwTestDic2[0] = "000";

		cwTestDic2.Add(1, "111");
		cwTestDic2.Add(2, "222");
		// Removes present key 1, then absent key 3, then adds 2 again while it already holds a
		// value. The logs show what each read returns afterwards.
		cwTestDic2.Remove(1);
		cwTestDic2.Remove(3);
		cwTestDic2.Add(2, "add-222");
		Debug.Log("CWDictionary | cwTestDic2[0]: " + cwTestDic2[0]);
		Debug.Log("CWDictionary | cwTestDic2[1]: " + cwTestDic2[1]);
		Debug.Log("CWDictionary | cwTestDic2[2]: " + cwTestDic2[2]);

		CWDictionary<int, List<int>> cwTestDic3 = new CWDictionary<int, List<int>>();
		// Reads key 0 from empty dictionaries with list, int, string and nested dictionary values;
		// none of these results are logged.
		List<int> list = cwTestDic3[0];

		CWDictionary<int, int> cwTestGetInt = new CWDictionary<int, int>();
		int value = Convert.ToInt32( cwTestGetInt[0] );

		CWDictionary<int, string> cwTestGetString = new CWDictionary<int, string>();
		string strValue = cwTestGetString[0];

		CWDictionary<int, Dictionary<int, int>> cwTestGetDic = new CWDictionary<int, Dictionary<int, int>>();
		Dictionary<int, int> map = cwTestGetDic[0];
	}
}
