/*
 * Loads a 7 by 7 table of cultural weights between regions 1 to 6 from static data and indexes its
 * positive entries as directed links. Load fills culture by reflection and, for each positive
 * weight, records the link in a forward dictionary (source to targets) and a reverse one (target
 * to sources). The getters return those same dictionary objects, and Unload empties them.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Utilities;
using UnityEngine;

namespace Assets.Script.Data
{
	public static class RegionLinkStatic
	{
		/// <summary>
		/// Region ids run from 1 to this value, so the arrays are sized one larger and index 0 of
		/// each dimension goes unused.
		/// </summary>
		public const int MAX_REGION_ID = 6;

		/// <summary>
		/// culture[i, j] is the weight from region i to region j; after Load, row 0 and column 0
		/// hold -1.
		/// </summary>
		public static readonly float[,] culture = new float[7, 7]; 
		public static readonly float[,] economic = new float[7, 7];

		private static Dictionary<int, List<int>> _regionCulturalLinkDic = new Dictionary<int, List<int>>();
		private static Dictionary<int, List<int>> _regionCulturalRevLinkDic = new Dictionary<int, List<int>>();

		public static Dictionary<int, List<int>> GetRegionCulturalLinkDic()
		{	return _regionCulturalLinkDic;	}
		
		public static Dictionary<int, List<int>> GetRegionCulturalRevLinkDic()
		{	return _regionCulturalRevLinkDic;	}

		/// <summary>
		/// Both dictionaries are updated in the same call, so the reverse map always mirrors the
		/// forward map. A list is created the first time a key is seen.
		/// </summary>
		private static void _SetCulturalRegionLinkDic(int srcRegionId, int dstRegionId)
		{
			if (_regionCulturalLinkDic.ContainsKey(srcRegionId))
			{
				if (_regionCulturalLinkDic[srcRegionId].Contains(dstRegionId))
				{
				}
				_regionCulturalLinkDic[srcRegionId].Add(dstRegionId);
			}
			else
			{
				_regionCulturalLinkDic.Add(srcRegionId, new List<int>());
				_regionCulturalLinkDic[srcRegionId].Add(dstRegionId);
			}

			if (_regionCulturalRevLinkDic.ContainsKey(dstRegionId))
			{
				if (_regionCulturalRevLinkDic[dstRegionId].Contains(srcRegionId))
				{
				}
				_regionCulturalRevLinkDic[dstRegionId].Add(srcRegionId);
			}
			else
			{
				_regionCulturalRevLinkDic.Add(dstRegionId, new List<int>());
				_regionCulturalRevLinkDic[dstRegionId].Add(srcRegionId);
			}
		}

		public static void Load()
		{
			RegionCultureLinkTableStatic rcltStatic = null;
			Type type = typeof(RegionCultureLinkTableStatic);

			for (int i = 0; i < culture.GetLength(0); ++i)
			{
				for (int j = 0; j < culture.GetLength(1); ++j)
				{
					if (i < 1 ||i > MAX_REGION_ID || j < 1 || j > MAX_REGION_ID)
					{
						culture[i, j] = -1;
					}
					else
					{
						rcltStatic = Singleton<StaticDataManager>.Instance.Get<RegionCultureLinkTableStatic>(i);
						// The property name is built from j, zero padded to two digits; for
						// example, j = 4 gives "RegionId004". The value must box a float for the
						// cast below.
						PropertyInfo property = type.GetProperty(string.Format("RegionId0{0:D2}", j));
						culture[i, j] = (float)property.GetValue(rcltStatic, null);
						// Only strictly positive weights become links. For example, culture[2, 5]
						// = 0.4 puts 5 in the forward list of 2 and 2 in the reverse list of 5.
						if (culture[i,j] > 0)
						{
							_SetCulturalRegionLinkDic(i,j);
						}
					}
				}
			}
		}

		/// <summary>
		/// Load appends to the existing lists, so call this before loading again.
		/// </summary>
		public static void Unload()
		{
			_regionCulturalLinkDic.Clear();
			_regionCulturalRevLinkDic.Clear();
		}
	}
}
