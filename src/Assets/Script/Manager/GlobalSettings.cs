/*
 * Keeps two global settings in a singleton: a high-quality flag and a long value named
 * CancelTuneQualityDate. Serialize and Deserialize convert them to and from a dictionary whose
 * keys are the enum members' integer values written as strings.
 */
using Assets.Script.Plugin.Utilities;
using Assets.Script.SaveLoad;
using Assets.Script.Utilities;
using System.Collections.Generic;

namespace Assets.Script.Manager
{
	/// <summary>
	/// 全局设定
	/// </summary>
	public class GlobalSettings : Singleton<GlobalSettings>, ISerializableData
	{
        private bool _IsUseHighQuality;
        public bool IsUseHighQuality
        {
            get { return _IsUseHighQuality; }
            set { _IsUseHighQuality = value; }
        }

        private long _CancelTuneQualityDate;
        public long CancelTuneQualityDate
        {
            get { return _CancelTuneQualityDate; }
            set { _CancelTuneQualityDate = value; }
        }

		/// <summary>
		/// Turns an item into its ordinal as text, so ISUSEHIGHQUALITY gives "0" and
		/// CANCELQUALITYTUNEDATE gives "1". Reordering or inserting enum members changes the saved
		/// keys.
		/// </summary>
		private string T(SaveLoadItem item)
		{
			return ((int)item).ToString();
		}

        #region 网络
        enum SaveLoadItem
        {
            ISUSEHIGHQUALITY,
            CANCELQUALITYTUNEDATE,
        }

        public Dictionary<string, object> Serialize(SerializationContext context)
        {
            var data = new Dictionary<string, object>();
            data[T(SaveLoadItem.ISUSEHIGHQUALITY)] = _IsUseHighQuality;
            data[T(SaveLoadItem.CANCELQUALITYTUNEDATE)] = _CancelTuneQualityDate;
            return data;
        }

        public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
        {
            // Convert accepts boxed values of other types, so a stored integer 1 still reads back
            // as true.
            _IsUseHighQuality = System.Convert.ToBoolean(data[T(SaveLoadItem.ISUSEHIGHQUALITY)]);
            _CancelTuneQualityDate = System.Convert.ToInt64(data[T(SaveLoadItem.CANCELQUALITYTUNEDATE)]);
        }

        #endregion
    }
}
