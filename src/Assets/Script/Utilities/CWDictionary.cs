// Dictionary for save data: reading a key it does not hold answers the default value, Add replaces, a null source makes it empty.
using System.Collections.Generic;

namespace Assets.Script.Utilities
{
	public class CWDictionary<TKey, TValue> : Dictionary<TKey, TValue>
	{
		public CWDictionary()
		{
		}

		public CWDictionary(IDictionary<TKey, TValue> dictionary) : base(dictionary ?? new Dictionary<TKey, TValue>())
		{
		}

		public new TValue this[TKey key]
		{
			get
			{
				TValue value;
				TryGetValue(key, out value);
				return value;
			}
			set
			{
				base[key] = value;
			}
		}

		public new void Add(TKey key, TValue value)
		{
			base[key] = value;
		}
	}
}
