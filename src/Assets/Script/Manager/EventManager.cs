/*
 * A central event hub: one MonoBehaviour holds a typed C# event for each kind of game message.
 * Callers raise a message through the DispatchEvent overload that takes its argument type.
 * Subscribers attach through the static Instance, which Awake sets for the first component and
 * OnDestroy clears again. A later duplicate removes itself in Awake. Every dispatch passes this
 * manager as sender and calls handlers synchronously, so all listeners have run by the time
 * DispatchEvent returns. Adding a new kind of message needs both an event and a matching overload.
 */
using System;
using UnityEngine;
using Assets.Script.Utilities;
using DataTrack;

namespace Assets.Script.Manager
{
	public class EventManager : MonoBehaviour
	{
		/// <summary>
		/// The first EventManager whose Awake ran; null before that and again after that component
		/// is destroyed.
		/// </summary>
		private static EventManager _instance = null;
		/// <summary>
		/// Returns null until the owning component's Awake has run, so code that subscribes from
		/// another Awake can see null, depending on script execution order.
		/// </summary>
		public static EventManager Instance
		{
			get
			{
				return _instance;
			}
		}

		#region event define
		// define a event here.
		// note: raise an event through "DispatchEvent(args)"; the sender is always this EventManager.
		// ---------------------------------------------------------------------

		// input event structure. message will processed on this option
		public event EventHandler<ClickOnWorldEventArgs> OnClickWorld;		

		// game phase control(each phase, dark force, disaster, ...) event
		public event EventHandler<GamePhaseChangeEventArgs> OnGamePhaseChange;

		// game ability(shield, trans, ...) event
		public event EventHandler<EarthClickEventArgs> OnClickEarth;
		public event EventHandler<EarthDownEventArgs> OnDownEarth;		// input
		public event EventHandler<EarthUpEventArgs> OnUpEarth;			// input
		public event EventHandler<AbilityGenerateEventArgs> OnAbilityGenerated;
		public event EventHandler<AbilityDegenerateEventArgs> OnAbilityDegenerated;

		// map and region data event
		public event EventHandler<OnRegionKillArgs> OnRegionKill;
		public event EventHandler<OnRegionAffectedArgs> OnRegionAffected;

		// char event
		public event EventHandler<LeoAppearEventArgs> OnLeoAppear;
		public event EventHandler<LeoTravelEventArgs> OnLeoTravel;
		public event EventHandler<LeoWeakEventArgs> OnLeoWeak;

		// disaster event
		public event EventHandler<DisasterBeginEventArgs> OnDisasterBegin;
		public event EventHandler<DisasterEndEventArgs> OnDisasterEnd;
		public event EventHandler<DisasterDamageEventArgs> OnDisasterDamage;
		public event EventHandler<DisasterSequenceEndEventArgs> OnDisasterSequenceEnd;
		public event EventHandler<DisasterSelectedEventArgs> OnDisasterSeleced;
		public event EventHandler<DisasterMakeDamageEventArgs> OnDisasterMakeDamage;

		// darkforce event
		public event EventHandler<DarkForcePointIncreasedEventArgs> OnDarkForcePointIncreased;
		public event EventHandler<DisasterPointIncreasedEventArgs> OnDisasterPointIncreased;
		public event EventHandler<DarkForcePointVFXArriveDestEventArgs> OnDarkForceArriveDest;
		public event EventHandler<DisasterPointVFXArriveDestEventArgs> OnDisasterPointArriveDest;

		// carbon event
		public event EventHandler<CarbonBarbleGenerateEventArgs> OnCarbonBarbleGenerate;

		// game state event
		public event EventHandler<GameStateChangeEventArgs> OnGameStateChange;
		public event EventHandler<GameSpeedChangeEventArgs> OnGameSpeedChange;

		// ui event (highfrequent)
		public event EventHandler<UIClickEventArgs> OnClickUI;
		public event EventHandler<ScreenClickEventArgs> OnClickScreen;

		// resource
		public event EventHandler<OnProfitCoinGenerateEventArgs> OnProfitCoinGenerate;

		//disaster UI
		public event EventHandler<OnDisasterButtonFullArgs> OnDisasterButtonFull;

		public event EventHandler<IconArivedHarborEventArgs> OnIconArrivedHarbor;

		#endregion

		#region singleton member funcs
		private void Awake()
		{
			// Destroy(this) removes only this component, not its GameObject, so other components
			// on a duplicate object stay alive.
			if (_instance)
			{
				Destroy(this);
				return;
			}
			_instance = this;
		}

		private void OnDestroy()
		{
			// The identity check keeps a destroyed duplicate from clearing the reference that the
			// live instance holds, if OnDestroy runs on that duplicate.
			if (_instance == this)
				_instance = null;
		}
		#endregion

		#region event broadcast interface
		public void Initialize()
		{
		}

		public void Reset()
		{
		}

		///////////////////////////////////////////////////////////////////////

		public void DispatchEvent(ClickOnWorldEventArgs args)
		{
			// An event with no subscribers is null, so dispatching without listeners does nothing.
			// With listeners, handlers run in the order they subscribed, and an exception from one
			// skips the rest and propagates to the caller of DispatchEvent.
			if (OnClickWorld != null)
				OnClickWorld(this, args);
		}

		/// <summary>
		/// The event that fires is chosen by overload resolution on the compile-time type of args.
		/// A bare DispatchEvent(null) is ambiguous and does not compile, so a null has to be cast
		/// to one argument type.
		/// </summary>
		public void DispatchEvent(GamePhaseChangeEventArgs args)
		{
			if (OnGamePhaseChange != null)
				OnGamePhaseChange(this, args);
		}
		public void DispatchEvent(EarthClickEventArgs args)
		{
			if (OnClickEarth != null)
				OnClickEarth(this, args);
		}
		public void DispatchEvent(EarthDownEventArgs args)
		{
			if (OnDownEarth != null)
				OnDownEarth(this, args);
		}
		public void DispatchEvent(EarthUpEventArgs args)
		{
			if (OnUpEarth != null)
				OnUpEarth(this, args);
		}
		/// <summary>
		/// Ability generation and degeneration are separate events with their own overloads, so a
		/// listener that tracks both has to subscribe to each.
		/// </summary>
		public void DispatchEvent(AbilityGenerateEventArgs args)
		{
			if (OnAbilityGenerated != null)
				OnAbilityGenerated(this, args);
		}
		public void DispatchEvent(AbilityDegenerateEventArgs args)
		{
			if (OnAbilityDegenerated != null)
				OnAbilityDegenerated(this, args);
		}
		public void DispatchEvent(OnRegionKillArgs args)
		{
			if (OnRegionKill != null)
				OnRegionKill(this, args);
		}
		public void DispatchEvent(OnRegionAffectedArgs args)
		{
			if (OnRegionAffected != null)
				OnRegionAffected(this, args);
		}
		public void DispatchEvent(LeoAppearEventArgs args)
		{
			if (OnLeoAppear != null)
				OnLeoAppear(this, args);
		}
		public void DispatchEvent(LeoTravelEventArgs args)
		{
			if (OnLeoTravel != null)
				OnLeoTravel(this, args);
		}
		public void DispatchEvent(DisasterBeginEventArgs args)
		{
			if (OnDisasterBegin != null)
				OnDisasterBegin(this, args);
		}
		public void DispatchEvent(DisasterEndEventArgs args)
		{
			if (OnDisasterEnd != null)
				OnDisasterEnd(this, args);
		}
		public void DispatchEvent(DisasterDamageEventArgs args)
		{
			if (OnDisasterDamage != null)
				OnDisasterDamage(this, args);
		}
		public void DispatchEvent(DisasterSequenceEndEventArgs args)
		{
			if (OnDisasterSequenceEnd != null)
				OnDisasterSequenceEnd(this, args);
		}
		public void DispatchEvent(DisasterSelectedEventArgs args)
		{
			// Listeners attach to the event under the name OnDisasterSeleced as declared above;
			// only this overload raises it.
			if (OnDisasterSeleced != null)
				OnDisasterSeleced(this, args);
		}
		public void DispatchEvent(DisasterMakeDamageEventArgs args)
		{
			if (OnDisasterMakeDamage != null)
				OnDisasterMakeDamage(this, args);
		}

		public void DispatchEvent(DarkForcePointIncreasedEventArgs args)
		{
			if (OnDarkForcePointIncreased != null)
				OnDarkForcePointIncreased(this, args);
		}
		public void DispatchEvent(DisasterPointIncreasedEventArgs args)
		{
			if (OnDisasterPointIncreased != null)
				OnDisasterPointIncreased(this, args);
		}
		public void DispatchEvent(DarkForcePointVFXArriveDestEventArgs args)
		{
			if (OnDarkForceArriveDest != null)
				OnDarkForceArriveDest(this, args);
		}
		public void DispatchEvent(DisasterPointVFXArriveDestEventArgs args)
		{
			if (OnDisasterPointArriveDest != null)
				OnDisasterPointArriveDest(this, args);
		}
		public void DispatchEvent(CarbonBarbleGenerateEventArgs args)
		{
			if (OnCarbonBarbleGenerate != null)
				OnCarbonBarbleGenerate(this, args);
		}
		/// <summary>
		/// The overloads are not in the same order as the event declarations, so a new event's
		/// dispatcher can sit anywhere in this region.
		/// </summary>
		public void DispatchEvent(LeoWeakEventArgs args)
		{
			if (OnLeoWeak != null)
				OnLeoWeak(this, args);
		}
		public void DispatchEvent(GameStateChangeEventArgs args)
		{
			if (OnGameStateChange != null)
				OnGameStateChange(this, args);
		}
		public void DispatchEvent(GameSpeedChangeEventArgs args)
		{
			if (OnGameSpeedChange != null)
				OnGameSpeedChange(this, args);
		}

		public void DispatchEvent(OnDisasterButtonFullArgs args)
		{
			if (OnDisasterButtonFull != null)
				OnDisasterButtonFull(this, args);
		}

		public void DispatchEvent(OnProfitCoinGenerateEventArgs args)
		{
			if (OnProfitCoinGenerate != null)
				OnProfitCoinGenerate(this, args);
		}

		public void DispatchEvent(UIClickEventArgs args)
		{
			if (OnClickUI != null)
				OnClickUI(this, args);
		}
		public void DispatchEvent(ScreenClickEventArgs args)
		{
			if (OnClickScreen != null)
				OnClickScreen(this, args);
		}
		public void DispatchEvent(IconArivedHarborEventArgs args)
		{
			if(OnIconArrivedHarbor!=null)
				OnIconArrivedHarbor(this,args);
		}

		/// <summary>
		/// Declared beside its dispatcher rather than in the event region, but it is public and
		/// subscribed through Instance in the same way as the events above.
		/// </summary>
		public event EventHandler<AwarenessCountDownBeginEventArgs> OnAwarenessCountDownBegin;
		public void DispatchEvent(AwarenessCountDownBeginEventArgs args)
		{
			if (OnAwarenessCountDownBegin != null)
				OnAwarenessCountDownBegin(this, args);
		}

		public event EventHandler<AwarenessCountDownEndEventArgs> OnAwarenessCountDownEnd;
		public void DispatchEvent(AwarenessCountDownEndEventArgs args)
		{
			if (OnAwarenessCountDownEnd != null)
				OnAwarenessCountDownEnd(this, args);
		}
		#endregion
	}
}
