// A headline of WorldManager's top-news list (shown by Panel_Subinfo_1): where and what happened, and when.
using System;
using System.Collections.Generic;
using Assets.Script.SaveLoad;
using Assets.Script.UI;
using Assets.Script.Utilities;

namespace Assets.Script.Data
{
	/// <summary>
	/// A plain record of one headline: the seven values are set once, through the full constructor
	/// or through Deserialize, and are then only read back through the getters, since no member
	/// changes them afterwards.
	/// </summary>
	public class TopNews : ISerializableData
	{
		private int _regionId;
		private List<string> _locName;
		private ENewsType _newsType;
		private ENamePosition _namePos;
		private ELocType _locType;
		private ENewsArea _newsArea;
		private DateTime _date;

		/// <summary>
		/// Leaves every field at its default (a null name list, zero region id and enum values,
		/// DateTime.MinValue) until Deserialize fills it.
		/// </summary>
		public TopNews()
		{
		}

		public TopNews(int regionId, List<string> locName, ENewsType newsType, ENamePosition namePos, ELocType locType, ENewsArea newsArea, DateTime date)
		{
			_regionId = regionId;
			// The caller's list is kept by reference, so later changes to that list show in this
			// headline.
			_locName = locName;
			_newsType = newsType;
			_namePos = namePos;
			_locType = locType;
			_newsArea = newsArea;
			_date = date;
		}

		public int GetRegionId() { return _regionId; }
		public List<string> GetLocName() { return _locName; }
		public ENewsType GetNewsType() { return _newsType; }
		public ENamePosition GetNamePos() { return _namePos; }
		public ELocType GetLocType() { return _locType; }
		public ENewsArea GetNewsArea() { return _newsArea; }
		public DateTime GetDateTime() { return _date; }

		#region Save&Load
		/// <summary>
		/// Each entry's number is its save key, so reordering or inserting entries would make older
		/// saves load into the wrong fields.
		/// </summary>
		private enum SaveLoadItem
		{
			REGIONID,
			LOCNAME,
			NEWSTYPE,
			NAMEPOS,
			LOCTYPE,
			NEWSAREA,
			DATE
		}

		/// <summary>
		/// For example, T(SaveLoadItem.DATE) gives "6".
		/// </summary>
		private string T(SaveLoadItem item) { return ((int)item).ToString(); }

		public Dictionary<string, object> Serialize(SerializationContext context)
		{
			var data = new Dictionary<string, object>();
			data[T(SaveLoadItem.REGIONID)] = _regionId;
			data[T(SaveLoadItem.LOCNAME)] = _locName;
			// Enums are stored as their int values and cast back in Deserialize, so renumbering
			// one of these enums changes what saved headlines read as.
			data[T(SaveLoadItem.NEWSTYPE)] = (int)_newsType;
			data[T(SaveLoadItem.NAMEPOS)] = (int)_namePos;
			data[T(SaveLoadItem.LOCTYPE)] = (int)_locType;
			data[T(SaveLoadItem.NEWSAREA)] = (int)_newsArea;
			// ToBinary packs the ticks and the DateTimeKind into one long, which FromBinary
			// unpacks in Deserialize.
			data[T(SaveLoadItem.DATE)] = _date.ToBinary();
			return data;
		}

		public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
		{
			// Convert.ToInt32 accepts whatever numeric type the loaded value holds, such as a
			// boxed long, where a plain unboxing cast to int would throw.
			_regionId = Convert.ToInt32(data[T(SaveLoadItem.REGIONID)]);
			// The code expects a List<object> here and converts each element with
			// Convert.ToString; any other value, null included, leaves _locName null.
			var names = data[T(SaveLoadItem.LOCNAME)] as List<object>;
			_locName = names == null ? null : names.ConvertAll(Convert.ToString);
			_newsType = (ENewsType)Convert.ToInt32(data[T(SaveLoadItem.NEWSTYPE)]);
			_namePos = (ENamePosition)Convert.ToInt32(data[T(SaveLoadItem.NAMEPOS)]);
			_locType = (ELocType)Convert.ToInt32(data[T(SaveLoadItem.LOCTYPE)]);
			_newsArea = (ENewsArea)Convert.ToInt32(data[T(SaveLoadItem.NEWSAREA)]);
			_date = DateTime.FromBinary(Convert.ToInt64(data[T(SaveLoadItem.DATE)]));
		}
		#endregion
	}
}
