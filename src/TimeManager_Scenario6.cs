/*
 * Advances the calendar by one day per period instead of one month.
 */
using UnityEngine;
using Assets.Script.Manager;
using Assets.Script.Manager.General;

public class TimeManager_Scenario6 : TimeManager {
	protected override void AddTime()
	{
		GameTime = GameTime.AddDays(1);
	}
}
