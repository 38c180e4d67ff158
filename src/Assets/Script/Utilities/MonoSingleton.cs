// Base of a scene component that is its type's only instance: Instance is the live component, set when it wakes.
using UnityEngine;

namespace Assets.Script.Utilities
{
	public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		public static T Instance { get; private set; }

		protected virtual void Awake()
		{
			Instance = this as T;
		}

		protected virtual void OnDestroy()
		{
			if (Instance == this)
			{
				Instance = null;
			}
		}
	}
}
