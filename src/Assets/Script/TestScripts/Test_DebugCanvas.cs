/*
 * Holds thirteen serialized GameObject prefab references set in the Inspector; the class declares
 * no methods, so it only stores these asset links.
 */
using UnityEngine;
using Assets.Script.Utilities;

namespace Assets.Script.TestScripts
{
	public class Test_DebugCanvas : MonoBehaviour
	{
		/// <summary>
		/// [SerializeField] lets Unity save these private fields and show them in the Inspector,
		/// while code outside the class still cannot reach them.
		/// </summary>
		[SerializeField]
		private GameObject _coldPrefab;
		[SerializeField]
		private GameObject _debrisFlowPrefab;
		[SerializeField]
		private GameObject _droughtPrefab;
		[SerializeField]
		private GameObject _faminePrefab;
		[SerializeField]
		private GameObject _floodPrefab;
		[SerializeField]
		private GameObject _hotPrefab;
		[SerializeField]
		private GameObject _pestilencePrefab;
		[SerializeField]
		private GameObject _riotPrefab;
		[SerializeField]
		private GameObject _sandStormPrefab;
		[SerializeField]
		private GameObject _typhoonPrefab;
		[SerializeField]
		private GameObject _warPrefab;
		[SerializeField]
		private GameObject _wildFirePrefab;

		[SerializeField]
		private GameObject _hotAirPrefab;
	}
}
