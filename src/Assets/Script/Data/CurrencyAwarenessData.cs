/*
 * Tracks a currency's awareness and profit changes that are applied a fixed step per turn until
 * each reaches its total, and saves or restores that progress. UpdateProfit and UpdateAwareness
 * each advance their own counter and return the amount applied this turn. IsFinishedChange reports
 * when both counters equal their totals. Serialize and Deserialize key fields by enum ordinals, so
 * both sides must agree.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Assets.Script.Utilities;

namespace Assets.Script.Data
{
	public class CurrencyAwarenessData : SaveLoad.ISerializableData
	{
		public int id;
		public float changedAwareness;
		public float changedProfit;
		public float awarenessOneTurn;
		public float awarenessTotal;
		public float profitOneTurn;
		public float profitTotal;

		public CurrencyAwarenessData ()
		{
		}

		public float GetProfitTotalLeft ()
		{
			return profitTotal - this.changedProfit;
		}

		public float UpdateProfit ()
		{
			// Adds a full step unless that passes the total, then returns only the remainder and
			// clamps; e.g. total 10, changed 8, step 3 returns 2.
			if (this.changedProfit + this.profitOneTurn <= this.profitTotal) {
				this.changedProfit += this.profitOneTurn;
				return this.profitOneTurn;
			} else {
				float realDecrease = this.profitTotal - this.changedProfit;
				this.changedProfit = this.profitTotal;
				return realDecrease;
			}
		}

		public float UpdateAwareness ()
		{
			// Compares magnitudes so negative totals with negative steps also work; the else
			// branch snaps to the total, which lets IsFinishedChange's exact equality succeed.
			if (Mathf.Abs (this.changedAwareness + this.awarenessOneTurn) <= 
				Mathf.Abs (this.awarenessTotal)) {
				this.changedAwareness += this.awarenessOneTurn;
				return this.awarenessOneTurn;
			} else {
				float realDecrease = this.awarenessTotal - this.changedAwareness;
				this.changedAwareness = this.awarenessTotal;
				return realDecrease;
			}
		}

		public bool IsFinishedChange ()
		{
			return this.changedAwareness == this.awarenessTotal && this.changedProfit == this.profitTotal;
		}

#region ISerializableData implementation

		/// <summary>
		/// Ordinals become the saved keys, so reordering or inserting members changes which value
		/// each saved key maps to.
		/// </summary>
		private enum SaveLoadItem
		{
			ID,
			AWARENESSONETURN,
			AWARENESSTOTAL,
			PROFITONETURN,
			PROFITTOTAL,
			CHANGEDAWARENESS,
			CHANGEDPROFIT
		}

		private string T (SaveLoadItem item)
		{
			return ((int)item).ToString();
		}

		public Dictionary<string, object> Serialize (SaveLoad.SerializationContext context)
		{
			
			var dict = new Dictionary<string, object> () {
				{ T(SaveLoadItem.ID), id },
				{ T(SaveLoadItem.AWARENESSONETURN), awarenessOneTurn },
				{ T(SaveLoadItem.AWARENESSTOTAL), awarenessTotal },
				{ T(SaveLoadItem.PROFITONETURN), profitOneTurn },
				{ T(SaveLoadItem.PROFITTOTAL), profitTotal },
				{ T(SaveLoadItem.CHANGEDAWARENESS), changedAwareness },
				{ T(SaveLoadItem.CHANGEDPROFIT), changedProfit },
			};

			return dict;
		}

		public void Deserialize (SaveLoad.SerializationContext context, CWDictionary<string, object> data)
		{
			// Convert accepts any convertible numeric type the stored object holds.
			id = Convert.ToInt32 (data [T(SaveLoadItem.ID)]);
			awarenessOneTurn = Convert.ToSingle (data [T(SaveLoadItem.AWARENESSONETURN)]);
			awarenessTotal = Convert.ToSingle (data [T(SaveLoadItem.AWARENESSTOTAL)]);
			profitOneTurn = Convert.ToSingle (data [T(SaveLoadItem.PROFITONETURN)]);
			profitTotal = Convert.ToSingle (data [T(SaveLoadItem.PROFITTOTAL)]);
			changedAwareness = Convert.ToSingle (data [T(SaveLoadItem.CHANGEDAWARENESS)]);
			changedProfit = Convert.ToSingle (data [T(SaveLoadItem.CHANGEDPROFIT)]);
		}

		#endregion
	}
}
