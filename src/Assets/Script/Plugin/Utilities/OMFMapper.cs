// A key -> value map whose lookup answers the default value for a key it does not hold.
using Assets.Script.Utilities;

namespace Assets.Script.Plugin.Utilities
{
	public class OMFMapper<TKey, TValue> : CWDictionary<TKey, TValue>
	{
		public TValue GetValue(TKey key)
		{
			return this[key];
		}
	}
}
