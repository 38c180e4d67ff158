/*
 * Payload classes for the game's events. Each derives from EventArgs and carries only public
 * fields, which its constructor sets. DisasterSequenceManager handles DisasterEndEventArgs,
 * reading the ended disaster's SequenceId, and raises DisasterSequenceEndEventArgs through
 * EventManager. The fields stay writable after construction.
 */
using UnityEngine;
using System;
using Assets.Script.Data;
using Assets.Script.Skill;
using UnityEngine.EventSystems;
using Assets.Script.SaveLoad;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.StaticSync;

namespace Assets.Script.Manager
{
	/// <summary>
	/// The parameterless constructor leaves regionId at -1; the other one stores whatever id it is
	/// given.
	/// </summary>
	public class ClickOnWorldEventArgs : EventArgs
	{
		public int regionId = -1;
	    public ClickOnWorldEventArgs()
	    {
			this.regionId = -1;
	    }
	    public ClickOnWorldEventArgs(int regionId)
	    {
	        this.regionId = regionId;
	    }
	}

	/// <summary>
	/// The constructor takes current before previous, the reverse of GameStateChangeEventArgs. The
	/// parameterless constructor leaves both at Phase1.
	/// </summary>
	public class GamePhaseChangeEventArgs : EventArgs
	{
	    public GamePhase current = GamePhase.Phase1;
	    public GamePhase previous = GamePhase.Phase1;

	    public GamePhaseChangeEventArgs() { }

	    public GamePhaseChangeEventArgs(GamePhase current, GamePhase previous)
	    {
	        this.previous = previous;
	        this.current = current;
	    }
	}

	/// <summary>
	/// Carries the hit region and block together with the raw pointer data from the event system.
	/// </summary>
	public class EarthClickEventArgs : EventArgs
	{
		public Region region;
		public Block block;
		public PointerEventData pointerData;

		public EarthClickEventArgs(Region region, Block block, PointerEventData pointerData)
	    {
			this.region = region;
			this.block = block;
			this.pointerData = pointerData;
	    }
	}

	public class EarthDownEventArgs : EventArgs
	{
		public Region region;
		public PointerEventData pointerData;

		public EarthDownEventArgs(Region region, PointerEventData pointerData)
	    {
			this.region = region;
			this.pointerData = pointerData;
	    }
	}

	public class EarthUpEventArgs : EventArgs
	{
		public Region region;
		public PointerEventData pointerData;
		
		public EarthUpEventArgs(Region region, PointerEventData pointerData)
		{
			this.region = region;
			this.pointerData = pointerData;
		}
	}

	/// <summary>
	/// The constructor order is id, type, comboSkillId, which is not the field order.
	/// </summary>
	public class AbilityGenerateEventArgs:EventArgs
	{
		public int id;
		public int comboSkillId;
		public SkillType type;
		
		public AbilityGenerateEventArgs(int id ,SkillType type, int comboSkillId)
		{
			this.id = id;
			this.type = type;
			this.comboSkillId = comboSkillId;
		}
	}

	public class AbilityDegenerateEventArgs:EventArgs
	{
		public int id;
		public SkillType type;
		
		public AbilityDegenerateEventArgs(int id , SkillType type)
		{
			this.id = id;
			this.type = type;
		}
	}

	public class OnProfitCoinGenerateEventArgs:EventArgs
	{
		public int regionId;
		
		public OnProfitCoinGenerateEventArgs(int regionId)
		{
			this.regionId = regionId;
		}
	}

	/// <summary>
	/// Carries no data; only the event's type matters.
	/// </summary>
	public class OnDisasterButtonFullArgs : EventArgs
	{
		public OnDisasterButtonFullArgs()
		{
		}
	}

	/// <summary>
	/// killRate is stored exactly as given; nothing here enforces a range.
	/// </summary>
	public class OnRegionKillArgs : EventArgs
	{
		public int regionId;
		public float killRate;
		
		public OnRegionKillArgs(int regionId ,float killRate)
		{
			this.regionId = regionId;
			this.killRate = killRate;
		}
	}

	public class OnRegionAffectedArgs : EventArgs
	{
		public int regionId;
		public OnRegionAffectedArgs(int regionId)
		{
			this.regionId = regionId;
		}
	}

	/// <summary>
	/// cityId defaults to -1, but the only constructor always overwrites it.
	/// </summary>
	public class LeoAppearEventArgs : EventArgs
	{
		public int cityId = -1;
		public LeoAppearEventArgs(int cityId)
		{
			this.cityId = cityId;
		}
	}
	public class LeoTravelEventArgs : EventArgs
	{
		public int cityId = -1;
		public LeoTravelEventArgs(int cityId)
		{
			this.cityId = cityId;
		}
	}

	public class DisasterBeginEventArgs : EventArgs
	{ // Disaster behaviour begin
		public DisasterBase disaster;
			
		public DisasterBeginEventArgs(DisasterBase disaster)
		{
			this.disaster = disaster;
		}
	}

	public class DisasterSelectedEventArgs : EventArgs
	{
		public DisasterBase disaster;

		public DisasterSelectedEventArgs(DisasterBase disaster)
		{
			this.disaster = disaster;
		}
	}

	/// <summary>
	/// Constructor parameters come as type, sourceId, healthPoint, regionId, which differs from the
	/// field order. Mixing up the three ints still compiles.
	/// </summary>
	public class DisasterDamageEventArgs : EventArgs {
		public EDisasterType disasterType;
		public int regionId;
		public int sourceId;
		public int healthPoint;
		
		public DisasterDamageEventArgs(EDisasterType disasterType, int sourceId, int healthPoint, int regionId)
		{
			this.disasterType = disasterType;
			this.sourceId = sourceId;
			this.healthPoint = healthPoint;
			this.regionId = regionId;
		}
	}

	/// <summary>
	/// DisasterSequenceManager.OnDisasterEnd reads disaster.SequenceId from this, so disaster must
	/// not be null when the event is raised.
	/// </summary>
	public class DisasterEndEventArgs : EventArgs
	{
		public DisasterBase disaster;

		public DisasterEndEventArgs(DisasterBase disaster)
		{
			this.disaster = disaster;
		}
		
	}

	/// <summary>
	/// Raised once a sequence has no active disasters left. The manager drops its own reference to
	/// generalData right after dispatch, so a handler that needs it later must keep it.
	/// </summary>
	public class DisasterSequenceEndEventArgs : EventArgs
	{
		public DisasterSequenceGeneralData generalData;
		
		public DisasterSequenceEndEventArgs(DisasterSequenceGeneralData generalData)
		{
			this.generalData = generalData;
		}
	}

	/// <summary>
	/// totalKill is a long, not an int like the other counts in this file.
	/// </summary>
	public class DisasterMakeDamageEventArgs : EventArgs
	{
		public long totalKill;
		
		public DisasterMakeDamageEventArgs(long totalkill)
		{
			totalKill = totalkill;
		}
	}

	public class DarkForcePointIncreasedEventArgs:EventArgs
	{
		public float darkForcePoint;
		
		public DarkForcePointIncreasedEventArgs(float darkForcePoint)
		{
			this.darkForcePoint = darkForcePoint;
		}
	}

	public class DisasterPointIncreasedEventArgs:EventArgs
	{
		public float disasterPoint;
		
		public DisasterPointIncreasedEventArgs(float disasterPoint)
		{
			this.disasterPoint = disasterPoint;
		}
	}

	/// <summary>
	/// darkforce is an int, while the disaster-point version below carries a float.
	/// </summary>
	public class DarkForcePointVFXArriveDestEventArgs:EventArgs
	{
		public int sourceId = -1;
		public int darkforce;
		
		public DarkForcePointVFXArriveDestEventArgs(int sourceId, int darkforce)
		{
			this.sourceId = sourceId;
			this.darkforce = darkforce;
		}
	}

	public class DisasterPointVFXArriveDestEventArgs:EventArgs
	{
		public int sourceId = -1;
		public float disasterPoint;
		
		public DisasterPointVFXArriveDestEventArgs(int sourceId, float disasterPoint)
		{
			this.sourceId = sourceId;
			this.disasterPoint = disasterPoint;
		}
	}

	public class LeoWeakEventArgs:EventArgs
	{
		public int regionId;
		
		public LeoWeakEventArgs(int regionId)
		{
			this.regionId = regionId;
		}
	}

	public class CarbonBarbleGenerateEventArgs : EventArgs
	{
		public int cityId;
		
		public CarbonBarbleGenerateEventArgs(int cityId)
		{
			this.cityId = cityId;
		}
	}

	/// <summary>
	/// The constructor takes previous before current, the reverse of GamePhaseChangeEventArgs.
	/// </summary>
	public class GameStateChangeEventArgs:EventArgs
	{
		public TimeManager.EGameState previous;
		public TimeManager.EGameState current;


		public GameStateChangeEventArgs(TimeManager.EGameState previous , TimeManager.EGameState current)
		{
			this.previous = previous;
			this.current = current;
		}

	}

	/// <summary>
	/// Uses the same previous-then-current order as GameStateChangeEventArgs, here for the time
	/// factor.
	/// </summary>
	public class GameSpeedChangeEventArgs:EventArgs
	{
		public float previous_timeFactor;
		public float current_timeFactor;
		
		
		public GameSpeedChangeEventArgs(float previous , float current)
		{
			this.previous_timeFactor = previous;
			this.current_timeFactor = current;
		}
		
	}

	/// <summary>
	/// Carries the clicked GameObject. UI clicks and screen clicks are separate types, so handlers
	/// can subscribe to either one.
	/// </summary>
	public class UIClickEventArgs:EventArgs
	{
		public GameObject onClickGameObj;
		
		public UIClickEventArgs(GameObject onClickGameObj)
		{
			this.onClickGameObj = onClickGameObj;
		}
	}

	public class ScreenClickEventArgs:EventArgs
	{
		public GameObject onClickGameObj;
		
		public ScreenClickEventArgs(GameObject onClickGameObj)
		{
			this.onClickGameObj = onClickGameObj;
		}
	}

	/// <summary>
	/// The constructor order is regionId, then harborId.
	/// </summary>
	public class IconArivedHarborEventArgs:EventArgs
	{
		public int regionId;
		public int harborId;
		
		public IconArivedHarborEventArgs(int regionId ,int harborId)
		{
			this.regionId = regionId;
			this.harborId = harborId;
		}
	}
	/// <summary>
	/// The begin and end awareness events carry only the region id.
	/// </summary>
	public class AwarenessCountDownBeginEventArgs:EventArgs
	{
		public int regionId;
		
		public AwarenessCountDownBeginEventArgs(int regionId)
		{
			this.regionId = regionId;
		}
	}
	public class AwarenessCountDownEndEventArgs:EventArgs
	{
		public int regionId;
		
		public AwarenessCountDownEndEventArgs(int regionId)
		{
			this.regionId = regionId;
		}
	}
}
