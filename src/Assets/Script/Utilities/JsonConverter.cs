// Vector3 <-> JSON object {"x","y","z"} for save data; reads the numbers back whatever their JSON type (double, long).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Script.Utilities
{
	public static class JsonConverter
	{
		public static Dictionary<string, object> ToJsonObj(this Vector3 v)
		{
			return new Dictionary<string, object> { { "x", v.x }, { "y", v.y }, { "z", v.z } };
		}

		public static Vector3 ToVector3(this Dictionary<string, object> obj)
		{
			return new Vector3(Convert.ToSingle(obj["x"]), Convert.ToSingle(obj["y"]), Convert.ToSingle(obj["z"]));
		}
	}
}
