// Base of the HUD VFX managers: flies gained points from their place on the HUD VFX canvas to a HUD counter; keeps the points in flight (saved) until they arrive.
using System;
using System.Collections.Generic;
using Assets.Script.SaveLoad;
using Assets.Script.Utilities;
using UnityEngine;

namespace Assets.Script.UI
{
	public abstract class FlyPointVFXManager : MonoBehaviour
	{
		// seconds a point flies
		public float flyTime = 1f;

		/// <summary>
		/// One point in flight: the value handed to OnArrive, the seconds flown and its VFX.
		/// </summary>
		private class Flight
		{
			public float value;
			public float time;
			public GameObject vfx;
		}

		private readonly List<Flight> _flights = new List<Flight>();

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}

		// the HUD counter the points fly to (null while the HUD has not handed it)
		protected abstract RectTransform Target { get; }
		protected abstract GameObject SpawnVFX();

		protected virtual void RecycleVFX(GameObject vfx)
		{
			Destroy(vfx);
		}

		protected virtual void OnArrive(float value)
		{
		}

		public virtual void Initialize()
		{
			Reset();
		}

		public virtual void Reset()
		{
			foreach (Flight flight in _flights)
			{
				RecycleVFX(flight.vfx);
			}
			_flights.Clear();
		}

		/// <summary>
		/// A time above zero lets a restored flight resume part way; every flight starts at this
		/// manager's own position.
		/// </summary>
		protected void Fly(float value, float time = 0f)
		{
			GameObject vfx = SpawnVFX();
			vfx.transform.SetParent(transform, false);
			vfx.transform.position = transform.position;
			vfx.SetActive(true);
			_flights.Add(new Flight { value = value, time = time, vfx = vfx });
		}

		protected virtual void Update()
		{
			RectTransform target = Target;
			// Without a target no flight advances; the flights wait, with their times kept, until
			// the HUD hands one.
			if (target == null)
			{
				return;
			}
			for (int i = _flights.Count - 1; i >= 0; i--)
			{
				Flight flight = _flights[i];
				flight.time += Time.deltaTime;
				if (flight.time < flyTime)
				{
					// The path runs from this manager's current position, so with flyTime 1 a
					// flight at 0.25 s is a quarter of the way.
					flight.vfx.transform.position = Vector3.Lerp(transform.position, target.position, flight.time / flyTime);
					continue;
				}
				// The flight is removed before OnArrive runs, so a Reset triggered by the arrival
				// does not recycle this VFX a second time.
				_flights.RemoveAt(i);
				RecycleVFX(flight.vfx);
				OnArrive(flight.value);
			}
		}

		#region Save&Load
		private enum SaveLoadItem
		{
			FLIGHTVALUES,
			FLIGHTTIMES
		}

		/// <summary>
		/// Save keys are the item's number as text ("0", "1"), so reordering SaveLoadItem changes
		/// the keys of old saves.
		/// </summary>
		private string T(SaveLoadItem item) { return ((int)item).ToString(); }

		public Dictionary<string, object> Serialize(SerializationContext context)
		{
			var data = new Dictionary<string, object>();
			// Two parallel lists: the same index in both is one flight.
			data[T(SaveLoadItem.FLIGHTVALUES)] = _flights.ConvertAll(f => f.value);
			data[T(SaveLoadItem.FLIGHTTIMES)] = _flights.ConvertAll(f => f.time);
			return data;
		}

		public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
		{
			// Restored flights replace any still in flight.
			Reset();
			var values = data[T(SaveLoadItem.FLIGHTVALUES)] as List<object>;
			var times = data[T(SaveLoadItem.FLIGHTTIMES)] as List<object>;
			for (int i = 0; values != null && i < values.Count; i++)
			{
				// Saved numbers may come back as long or double, hence Convert.ToSingle; the times
				// list must be at least as long as the values list.
				Fly(Convert.ToSingle(values[i]), Convert.ToSingle(times[i]));
			}
		}
		#endregion
	}
}
