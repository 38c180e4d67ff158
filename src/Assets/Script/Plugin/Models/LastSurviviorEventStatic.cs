/*
 * Loads event action rows from CSV and indexes them by EventID in a singleton manager, so one
 * event can hold several actions kept in load order. GetList returns the list for an event, or
 * null if no row for that event was loaded. Clear empties the index so a reload does not append
 * rows a second time.
 */
using Assets.Script.Plugin.Utilities;
using System.Collections.Generic;

namespace Assets.Script.Plugin.Models
{
    public class LastSurviviorEventStaticMgr : Singleton<LastSurviviorEventStaticMgr>
    {
        private Dictionary<int, List<LastSurviviorEventStatic>> m_AllData = new Dictionary<int, List<LastSurviviorEventStatic>>();

        public void AddItem(LastSurviviorEventStatic item)
        {
            if (!m_AllData.ContainsKey(item.EventID))
            {
                List<LastSurviviorEventStatic> tmpList = new List<LastSurviviorEventStatic>();
                tmpList.Add(item);
                m_AllData.Add(item.EventID, tmpList);
            }
            else
            {
                m_AllData[item.EventID].Add(item);
            }
        }

		public List<LastSurviviorEventStatic> GetList(int nEventID)
		{
			if (!m_AllData.ContainsKey(nEventID))
				return null;
			return m_AllData[nEventID];
		}

		public void Clear()
		{
			m_AllData.Clear();
		}
	}

	public class LastSurviviorEventStatic : FEBaseStaticModel, IConfigItem
	{
		#region 属性
		public int EventID { get; private set; }
        public int ActionType { get; private set; }
        //动作参数
        public string[] ActionArgArr { get; private set; }
        #endregion


        public void Read(CsvReaderAdapter csvReader, int nLineNumber)
		{
			EventID = csvReader.GetInt("Event_ID", nLineNumber);
            ActionType = csvReader.GetInt("Action_Type", nLineNumber);
            
            // Every row gets exactly seven parameter slots, read from the columns Para_01 to
            // Para_07. For example, at i = 0 the key is "Para_0" + 1, which gives Para_01. A tenth
            // slot would produce the key Para_010.
            ActionArgArr = new string[7];
            for (int i = 0; i < ActionArgArr.Length; ++i) {
                ActionArgArr[i] = csvReader.GetString("Para_0" + (i + 1), nLineNumber);
            }

            // Registration happens inside Read, so each call, including a repeated read of the
            // same row, appends one more entry to that event's list.
            LastSurviviorEventStaticMgr.Instance.AddItem(this);
		}
    }
}
