/*
 * Loads event-group rows from CSV and indexes them by group ID in a shared singleton.
 * LastSurviviorEventGroupStatic.Read fills one row's group ID, event ID, chance and text key, then
 * adds itself to LastSurviviorEventGroupStaticMgr. The manager keeps rows with the same
 * EventGroupID in one list, in load order. GetList returns that list, or null for a group that was
 * never loaded. Clear empties the index; reading the table again without calling it first adds
 * every row a second time.
 */
using Assets.Script.Plugin.Utilities;
using System.Collections.Generic;

namespace Assets.Script.Plugin.Models
{
    public class LastSurviviorEventGroupStaticMgr : Singleton<LastSurviviorEventGroupStaticMgr>
    {
        private Dictionary<int, List<LastSurviviorEventGroupStatic>> m_AllData = new Dictionary<int, List<LastSurviviorEventGroupStatic>>();

        public void AddItem(LastSurviviorEventGroupStatic item)
        {
            if (!m_AllData.ContainsKey(item.EventGroupID))
            {
                List<LastSurviviorEventGroupStatic> tmpList = new List<LastSurviviorEventGroupStatic>();
                tmpList.Add(item);
                m_AllData.Add(item.EventGroupID, tmpList);
            }
            else
            {
                m_AllData[item.EventGroupID].Add(item);
            }
        }

		public List<LastSurviviorEventGroupStatic> GetList(int nEventID)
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

	public class LastSurviviorEventGroupStatic : FEBaseStaticModel, IConfigItem
	{
		#region 属性
		public int EventGroupID { get; private set; }
		public int EventID { get; private set; }

		public float EventChance { get; private set; }
        public string EventLOC { get; private set; }
        #endregion


        public void Read(CsvReaderAdapter csvReader, int nLineNumber)
		{
			EventGroupID = csvReader.GetInt("EventGroup_ID", nLineNumber);
			EventID = csvReader.GetInt("Event_ID", nLineNumber);
            // The chance is stored per row exactly as read. Nothing here checks how the chances
            // within a group add up.
            EventChance = csvReader.GetFloat("Chance", nLineNumber);
            EventLOC = csvReader.GetString("LOC", nLineNumber);

            LastSurviviorEventGroupStaticMgr.Instance.AddItem(this);
		}
    }
}
