/*
 * Tracks three linked numbers per resource type: a current value, a maximum that caps it, and a
 * limit that caps the maximum. Delta methods add to the stored values and hand absolute targets to
 * the Set methods, which clamp, store and report only real differences through the change
 * callbacks. Lowering a maximum then pulls any current value above it down. Initialize must create
 * the dictionaries before Reset fills them from the global table, and ResourceChangeArgs carries a
 * reason plus per-type deltas to listeners.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.Script.Utilities;
using Assets.Script.Plugin;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.SaveLoad;
using System;

public class ResourceChangeArgs
{
	public ResourceChangeArgs(EResChangeReason eResChangeReason)
	{
		ResChangeReason = eResChangeReason;
		ChangedValues = new Dictionary<ELogicResType, int>();
	}

	public EResChangeReason ResChangeReason { get; private set; }
	public Dictionary<ELogicResType, int> ChangedValues { get; private set; }

	/// <summary>
	/// Keeps the first delta given for a type and ignores later ones; the Set methods below write
	/// ChangedValues directly rather than through this method.
	/// </summary>
	public void Add(ELogicResType eResType, int nIncreaseVal)
	{
		if(!ChangedValues.ContainsKey(eResType))
			ChangedValues.Add(eResType, nIncreaseVal);
	}
}

public class LogicResManager : MonoBehaviour 
{
	protected static LogicResManager _instance;
	static public LogicResManager Instance
	{
		get { return _instance; }
	}

	/// <summary>
	/// Listeners receive the danger fraction, which SetCurResValue passes as 0.3.
	/// </summary>
	public delegate void OnResBelowThreshold (float threshold);

	public OnResBelowThreshold OnResBelowDanger { get; set; }

	public delegate void OnResChangedDelegate (ResourceChangeArgs args);

	public OnResChangedDelegate OnCurResourceChanged { get; set;}
	public OnResChangedDelegate OnMaxResourceChanged  { get; set;}

	public bool IsFirstTimeDanger { get; set; }

	/// <summary>
	/// A second instance removes only this component, leaving its GameObject in place.
	/// </summary>
	void Awake () {
		if(_instance != null) {
			Destroy(this);
		} else {
			_instance = this;
		}
	}

	void OnDestroy () { 
		if(_instance == this)
			_instance = null; 
	}

	private float tempWaterChange;

	//The Game data
#region Resource Variables 
	private Dictionary<ELogicResType, int> m_CurResourceValues;
 	/// <summary>
 	/// Caps the current value of each type and is itself capped by the limit values below.
 	/// </summary>
 	private Dictionary<ELogicResType, int> m_MaxResourceValues;
	private Dictionary<ELogicResType, int> m_LimitResourceValues;
#endregion

#region Resource Properties
	public Dictionary<ELogicResType, int> ResourceLimit {
		get { return m_LimitResourceValues; }
	}
#endregion

	/// <summary>
	/// Creates empty dictionaries only; Reset or Deserialize must fill them before any getter or
	/// change method runs.
	/// </summary>
	public void Initialize () {
		m_CurResourceValues = new Dictionary<ELogicResType, int>();
		m_MaxResourceValues = new Dictionary<ELogicResType, int>();
		m_LimitResourceValues = new Dictionary<ELogicResType, int>();
	}

	/// <summary>
	/// Uses Add, so it expects the dictionaries freshly created by Initialize; a second call throws
	/// ArgumentException on the duplicate keys.
	/// </summary>
	public void Reset () {
		IsFirstTimeDanger = true;
		GlobalTableStatic table = StaticDataManager.Instance.Get<GlobalTableStatic>(0);
		m_CurResourceValues.Add(ELogicResType.eStart, table.InitialFuel);
		m_CurResourceValues.Add(ELogicResType.Health, table.InitialHealth);
		m_CurResourceValues.Add(ELogicResType.Jeep, table.InitialJeep);

		m_MaxResourceValues.Add(ELogicResType.eStart, table.InitialMaxFuel);
		m_MaxResourceValues.Add(ELogicResType.Health, table.InitialMaxHealth);
		m_MaxResourceValues.Add (ELogicResType.Jeep, table.InitialMaxJeep);

		m_LimitResourceValues.Add (ELogicResType.eStart, table.LimitFuel);
		m_LimitResourceValues.Add (ELogicResType.Health, table.LimitHealth);
		m_LimitResourceValues.Add (ELogicResType.Jeep, table.LimitJeep);
	}

	public bool IsResourceFullByType(ELogicResType type) {
		// Compares stored values directly and throws KeyNotFoundException for a type that Reset or
		// Deserialize never added.
		return m_CurResourceValues [type] == m_MaxResourceValues [type];
	}

	public int GetCurResourceValue(ELogicResType eResType) 
	{
		// A type that was never stored reads as 0 here instead of throwing.
		return (m_CurResourceValues.ContainsKey(eResType)) ? m_CurResourceValues[eResType] : 0;
	}

	public void ChangeCurResValue(Dictionary<ELogicResType, int> dic, EResChangeReason eReason = EResChangeReason.none) 
	{
		if(null == dic || 0 == dic.Count)
			return;

		Dictionary<ELogicResType, int> modifiedDic = new Dictionary<ELogicResType, int>();
		foreach(KeyValuePair<ELogicResType, int> pair in dic)
		{
			ELogicResType eResType = pair.Key;
			int nIncreaseVal = pair.Value;

			// Turns each delta into an absolute target: current 40 with delta -15 gives 25.
			// Clamping happens in SetCurResValue, so a delta of -60 gives a target of -20 that
			// ends up as 0.
			modifiedDic.Add(eResType, m_CurResourceValues[eResType] + nIncreaseVal);
		}

		SetCurResValue(modifiedDic, eReason);
	}

	public void FillCurToFull(HashSet<ELogicResType> set, EResChangeReason eReason = EResChangeReason.none) {
		if (null == set || 0 == set.Count)
			return;

		Dictionary<ELogicResType, int> modifiedDic = new Dictionary<ELogicResType, int>();
		foreach (ELogicResType eResType in set) {
			// Targets each listed type at its current maximum, which SetCurResValue then stores
			// and reports.
			modifiedDic.Add (eResType, m_MaxResourceValues [eResType]);
		}

		SetCurResValue(modifiedDic, eReason);
	}

	public void SetCurResValue(Dictionary<ELogicResType, int> dic, EResChangeReason eReason = EResChangeReason.none) 
	{
		if(null == dic || 0 == dic.Count)
			return;

		ResourceChangeArgs resourceChangedArgs = new ResourceChangeArgs(eReason);

		foreach(KeyValuePair<ELogicResType,int> pair in dic)
		{
			ELogicResType eResType = pair.Key;
			int nNewVal = pair.Value;
			int nOriVal = m_CurResourceValues[eResType];

			// Keeps the value between 0 and the maximum: with a maximum of 100, a target of 120
			// stores 100 and a target of -5 stores 0.
			int nActualVal = Mathf.Clamp(nNewVal, 0, m_MaxResourceValues[eResType]);

			// Checked on the clamped value for every entry, even one that does not change, so the
			// danger callback can fire several times per call and always before the change
			// callback; 25 of 100 gives 0.25 and fires it.
			if((float)nActualVal / (float)m_MaxResourceValues[eResType] <= 0.3f)
			{
				if(null != OnResBelowDanger)
					OnResBelowDanger(0.3f);
			}

			// Only real differences are stored and reported, as new minus old, and
			// OnCurResourceChanged fires only when at least one entry changed.
			if(nOriVal != nActualVal)
			{
				m_CurResourceValues[eResType] = nActualVal;
				resourceChangedArgs.ChangedValues.Add(eResType, nActualVal - nOriVal);
			}

		}

		if(0 < resourceChangedArgs.ChangedValues.Count)
		{
			if(null != OnCurResourceChanged)
				OnCurResourceChanged(resourceChangedArgs);
		}
	}

	public int GetMaxResourceValue(ELogicResType eResType) 
	{
		return (m_MaxResourceValues.ContainsKey(eResType)) ? m_MaxResourceValues[eResType] : 0;
	}

	public void ChangeMaxResValue(Dictionary<ELogicResType, int> dic, EResChangeReason eReason = EResChangeReason.none) 
	{
		if(null == dic || 0 == dic.Count)
			return;

		Dictionary<ELogicResType, int> modifiedDic = new Dictionary<ELogicResType, int>();
		foreach(KeyValuePair<ELogicResType, int> pair in dic)
		{
			ELogicResType eResType = pair.Key;
			int nIncreaseVal = pair.Value;

			modifiedDic.Add(eResType, m_MaxResourceValues[eResType] + nIncreaseVal);
		}

		SetMaxResValue(modifiedDic, eReason);
	}

	public void SetMaxResValue(Dictionary<ELogicResType, int> dic, EResChangeReason eReason = EResChangeReason.none) 
	{
		if(null == dic || 0 == dic.Count)
			return;

		ResourceChangeArgs resourceChangedArgs = new ResourceChangeArgs(eReason);

		foreach(KeyValuePair<ELogicResType,int> pair in dic)
		{
			ELogicResType eResType = pair.Key;
			int nNewVal = pair.Value;
			int nOriVal = m_MaxResourceValues[eResType];

			// A maximum can range from 0 to the type's limit: with a limit of 150, a maximum of
			// 100 raised by 80 stores 150.
			int nActualVal = Mathf.Clamp(nNewVal, 0, m_LimitResourceValues[eResType]);

			if(nOriVal != nActualVal)
			{
				m_MaxResourceValues[eResType] = nActualVal;
				resourceChangedArgs.ChangedValues.Add(eResType, nActualVal - nOriVal);
			}
		}

		if(0 < resourceChangedArgs.ChangedValues.Count)
		{
			if(null != OnMaxResourceChanged)
				OnMaxResourceChanged(resourceChangedArgs);
		}

		// After maxima move, every current value above its maximum is collected for lowering:
		// maximum 80 with current 90 yields a target of 80, reported as -10 through
		// OnCurResourceChanged.
		Dictionary<ELogicResType, int> validateCurResDic = new Dictionary<ELogicResType, int>();
		foreach(KeyValuePair<ELogicResType, int> pair in m_MaxResourceValues)
		{
			ELogicResType eResType	= pair.Key;
			int nMaxRes				= pair.Value;
			int nCurRes 			= m_CurResourceValues[eResType];

			if(nMaxRes < nCurRes)
				validateCurResDic.Add(eResType, nMaxRes);
		}

		// When nothing exceeds its maximum the dictionary is empty and SetCurResValue returns at
		// once.
		SetCurResValue(validateCurResDic, eReason);
	}

	//Checking methods
	public bool IsResourceRunOut()
	{
		// Only the types whose enum values are 0, 1 and 2 are checked; any of them stored at 0 or
		// below counts as run out.
		for(int i = 0; i < 3; i++ )
		{
			if( m_CurResourceValues.ContainsKey(( ELogicResType )i) && 
				m_CurResourceValues[( ELogicResType )i] <= 0 )
				return true;
		}

		return false;
	}

	/// <summary>
	/// Save keys are these members' ordinals as strings, so reordering them changes which stored
	/// entry each one reads.
	/// </summary>
	private enum SaveLoadItem {
		CURRESVALUES,
		MAXRESVALUES,
		LIMITRESVALUES,
		FIRSTTIMEDANGER
	}

	private string T(SaveLoadItem item) {
		return ((int) item).ToString ();
	}

	/// <summary>
	/// Each dictionary is written as a list of small maps, with K as the enum value cast to int and
	/// V as the amount.
	/// </summary>
	public Dictionary<string, object> Serialize(SerializationContext context) {
		Dictionary<string, object> dict = new Dictionary<string, object>();

		List<object> curDict = new List<object> ();
		foreach (KeyValuePair<ELogicResType, int> pair in m_CurResourceValues) {
			Dictionary<string, object> temp = new Dictionary<string, object> ();
			temp ["K"] = (int)pair.Key;
			temp ["V"] = pair.Value;

			curDict.Add (temp);
		}
		dict [T(SaveLoadItem.CURRESVALUES)] = curDict;

		List<object> maxDict = new List<object> ();
		foreach (KeyValuePair<ELogicResType, int> pair in m_MaxResourceValues) {
			Dictionary<string, object> temp = new Dictionary<string, object>();
			temp ["K"] = (int)pair.Key;
			temp ["V"] = pair.Value;

			maxDict.Add (temp);
		}
		dict [T(SaveLoadItem.MAXRESVALUES)] = maxDict;

		List<object> limitDict = new List<object>();
		foreach (KeyValuePair<ELogicResType, int> pair in m_LimitResourceValues) {
			Dictionary<string, object> temp = new Dictionary<string, object>();
			temp ["K"] = (int)pair.Key;
			temp ["V"] = pair.Value;

			limitDict.Add (temp);
		}
		dict [T(SaveLoadItem.LIMITRESVALUES)] = limitDict;

		dict [T(SaveLoadItem.FIRSTTIMEDANGER)] = IsFirstTimeDanger;
		return dict;
	}

	/// <summary>
	/// Entries are written through the indexer, so types absent from the save keep whatever value
	/// they already had, and the dictionaries from Initialize must already exist.
	/// </summary>
	public void Deserialize(SerializationContext context, CWDictionary<string, object> data) {
		List <object> curList = data[T(SaveLoadItem.CURRESVALUES)] as List<object>;
		for (int i = 0; i < curList.Count; i++) {
			var dict = curList [i] as Dictionary<string, object>;
			ELogicResType key = (ELogicResType)Convert.ToInt32 (dict ["K"]);
			int value = Convert.ToInt32 (dict ["V"]);
			m_CurResourceValues [key] = value;
		}

		List <object> maxList = data [T (SaveLoadItem.MAXRESVALUES)] as List<object>;
		for (int i = 0; i < maxList.Count; i++) {
			var dict = maxList [i] as Dictionary<string, object>;
			ELogicResType key = (ELogicResType)Convert.ToInt32 (dict ["K"]);
			int value = Convert.ToInt32 (dict ["V"]);
			m_MaxResourceValues [key] = value;
		}

		List <object> limitList = data [T (SaveLoadItem.LIMITRESVALUES)] as List<object>;
		for (int i = 0; i < limitList.Count; i++) {
			var dict = limitList [i] as Dictionary<string, object>;
			ELogicResType key = (ELogicResType)Convert.ToInt32 (dict ["K"]);
			int value = Convert.ToInt32 (dict ["V"]);
			m_LimitResourceValues [key] = value;
		}

		IsFirstTimeDanger = Convert.ToBoolean (data [T (SaveLoadItem.FIRSTTIMEDANGER)]);
	}
}
