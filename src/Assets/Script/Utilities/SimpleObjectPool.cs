// Pool of the objects the game makes often (coins, disasters, VFX): one prefab per EPoolObjectType, recycled instances kept inactive under the pool.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Script.Utilities
{
	public class SimpleObjectPool : MonoBehaviour
	{
		[Serializable]
		public struct SPoolPrefab
		{
			public EPoolObjectType type;
			public GameObject prefab;
		}

		/// <summary>
		/// Set by the latest Awake; cleared on destroy only while it is still this pool.
		/// </summary>
		public static SimpleObjectPool Instance { get; private set; }

		// Set on the SimpleObjectPrefab: the prefab of each pooled type.
		public List<SPoolPrefab> prefabList;

		private Dictionary<EPoolObjectType, GameObject> m_prefabs = new Dictionary<EPoolObjectType, GameObject>();
		/// <summary>
		/// Inactive instances ready for reuse, per type; m_objectTypes knows every instance this
		/// pool has made, so RecycleObject can find its stack.
		/// </summary>
		private Dictionary<EPoolObjectType, Stack<GameObject>> m_freeObjects = new Dictionary<EPoolObjectType, Stack<GameObject>>();
		private Dictionary<GameObject, EPoolObjectType> m_objectTypes = new Dictionary<GameObject, EPoolObjectType>();

		private void Awake()
		{
			Instance = this;
		}

		private void OnDestroy()
		{
			if (Instance == this)
			{
				Instance = null;
			}
		}

		/// <summary>
		/// Must run before SpawnObject, or every type is unknown and SpawnObject answers null; a
		/// type listed twice keeps its last prefab.
		/// </summary>
		public void Initialize()
		{
			m_prefabs.Clear();
			m_freeObjects.Clear();
			foreach (SPoolPrefab each in prefabList)
			{
				m_prefabs[each.type] = each.prefab;
				m_freeObjects[each.type] = new Stack<GameObject>();
			}
		}

		public GameObject SpawnObject(EPoolObjectType type)
		{
			GameObject prefab;
			if (!m_prefabs.TryGetValue(type, out prefab))
			{
				Debug.LogError("SimpleObjectPool: no prefab for " + type);
				return null;
			}
			Stack<GameObject> free = m_freeObjects[type];
			GameObject obj;
			if (free.Count > 0)
			{
				obj = free.Pop();
			}
			else
			{
				obj = Instantiate(prefab, transform);
				// Only new instances are registered; a reused one keeps the entry it got when it
				// was made.
				m_objectTypes[obj] = type;
			}
			obj.SetActive(true);
			return obj;
		}

		public void RecycleObject(GameObject obj)
		{
			EPoolObjectType type;
			if (!m_objectTypes.TryGetValue(obj, out type))
			{
				// An object this pool did not make is destroyed instead of pooled.
				Destroy(obj);
				return;
			}
			Stack<GameObject> free = m_freeObjects[type];
			// Recycling an object twice would put it on the stack twice and hand it out to two
			// callers at once.
			if (free.Contains(obj))
			{
				return;
			}
			obj.SetActive(false);
			obj.transform.SetParent(transform, false);
			free.Push(obj);
		}
	}
}
