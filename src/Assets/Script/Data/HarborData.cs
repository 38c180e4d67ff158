using System.Collections.Generic;

using UnityEngine;

using Assets.Script.Skill;
using Assets.Script.SaveLoad;
using Assets.Script.Plugin.Models;
using Assets.Script.Manager;
using Assets.Script.Utilities;
using Assets.Script.Plugin.Utilities;
using Assets.Script.GamePlay.Visual;

namespace Assets.Script.Data
{
	/// <summary>
	/// State for one harbor. Initialize must run first, because Reset, Serialize and Deserialize
	/// all use the CO2 behaviour that Initialize adds.
	/// </summary>
	public class HarborData
	{
		/// <summary>
		/// For Save and Load
		/// </summary>
		private enum SaveLoadItem
		{
			/// <summary>
			/// Save keys are these integer values written as strings. Renumbering or reordering the
			/// entries breaks existing saves.
			/// </summary>
			POLLUTIONPOINT = 0,
			ISACTIVE,
			CO2EFFECTBEHAVIOUR,
			COINCOUNT,
			CURRENCYNOTCOLLECT,
		}
		
		/// <summary>
		/// Gets the ID.
		/// </summary>
		/// <value>
		/// The ID.
		/// </value>
		public int Id
		{
			get
			{
				return _id;
			}
		}
		
		/// <summary>
		/// Gets or sets the pollution point.
		/// Use property for interface for future extendibility.
		/// </summary>
		/// <value>
		/// The current point.
		/// </value>
		public float PollutionPoint
		{
			get
			{
				return _pollutionPoint;
			}
			set
			{
				_pollutionPoint = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the harbor object.
		/// </summary>
		/// <value>
		/// The harbor object.
		/// </value>
		public GameObject HarborObj
		{
			get
			{
				return _HarborObj;
			}
			set
			{
				_HarborObj = value;
			}
		}
		
		/// <summary>
		/// Gets or sets a value indicating whether this instance is active.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is active; otherwise, <c>false</c>.
		/// </value>
		public bool IsActive
		{
			get
			{
				return _isActive;
			}
			set
			{
				_isActive = value;
			}
		}
		
		private int _id;
		
		private float _pollutionPoint;
		
		private GameObject _HarborObj;
		
		private bool _isActive;
		
		private CO2EffectBehaviour _co2EffectBehaviour;
		
		/// <summary>
		/// The coin count.
		/// </summary>
		public int coinCount;
		/// <summary>
		/// 记录下not collect的coin
		/// </summary>
		public float currencyNotCollect;
		
		/// <summary>
		/// Initializes the specified harbor id.
		/// </summary>
		/// <param name='id'>
		/// Harbor identifier.
		/// </param>
		/// <param name='harborObject'>
		/// Harbor object.
		/// </param>
		public void Initialize(int id, GameObject harborObject)
		{
			// Each call adds a new CO2EffectBehaviour to the harbor object, so call this once per
			// harbor. Reset runs last because it uses that component.
			_id = id;
			_HarborObj = harborObject;
			_co2EffectBehaviour = _HarborObj.AddComponent<CO2EffectBehaviour>();
			_co2EffectBehaviour.Initialize(Id, CO2EffectBehaviour.EIconType.HARBON_ICON);
			Reset();
		}
		
		/// <summary>
		/// Reset this instance.
		/// </summary>
		public void Reset()
		{
			_pollutionPoint = 0.0f;
			_isActive = false;
			_co2EffectBehaviour.Reset();
			coinCount = 0;
			currencyNotCollect = 0;
		}
		
		/// <summary>
		/// Called when [update harbor data].
		/// </summary>
		public void OnUpdateHarborData(LearntAbility ability, RegionLinkLine linkLine)
		{
			// Activity always follows the link line's on/off state.
			IsActive = linkLine.IsTurnedOn;
			if (!IsActive)
			{
				PollutionPoint = 0.0f;
			}
			else
			{
				PollutionPoint = 0;
			}
		}
		
		/// <summary>
		/// Turns a key into its number as text, e.g. COINCOUNT gives "3".
		/// </summary>
		private string T(SaveLoadItem item)
		{
			return ((int)item).ToString();
		}
		
		public Dictionary<string, object> Serialize(SerializationContext context)
		{
			// Coin count and uncollected currency are saved as well, so coins that were not yet
			// picked up can be rebuilt on load.
			Dictionary<string, object> harborData = new Dictionary<string, object>();
			harborData[T(SaveLoadItem.POLLUTIONPOINT)] = _pollutionPoint;
			harborData[T(SaveLoadItem.ISACTIVE)] = _isActive;
			harborData[T(SaveLoadItem.CO2EFFECTBEHAVIOUR)] = _co2EffectBehaviour.Serialize(context);
			harborData[T(SaveLoadItem.COINCOUNT)] = coinCount;
			harborData[T(SaveLoadItem.CURRENCYNOTCOLLECT)] = currencyNotCollect;

			return harborData;
		}
		
		public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
		{
			// Every key must be present. Convert.To* throws if a value can't be converted.
			_pollutionPoint = System.Convert.ToSingle(data[T(SaveLoadItem.POLLUTIONPOINT)]);
			_isActive = System.Convert.ToBoolean(data[T(SaveLoadItem.ISACTIVE)]);
			// The CO2 entry must be a Dictionary<string, object>. It is wrapped because the
			// behaviour's Deserialize takes a CWDictionary.
			var co2EffectBehaviourData = new CWDictionary<string, object>(data[T(SaveLoadItem.CO2EFFECTBEHAVIOUR)] as Dictionary<string, object>);
			_co2EffectBehaviour.Deserialize(context, co2EffectBehaviourData);
			currencyNotCollect = System.Convert.ToSingle(data[T(SaveLoadItem.CURRENCYNOTCOLLECT)]);
			coinCount = System.Convert.ToInt32(data[T(SaveLoadItem.COINCOUNT)]);
		}
	}
}
