/*
 * Manages the Leo character for the scene and decides where Leo appears and travels on the planet.
 * Awake registers the single instance, and Initialize spawns Leo from the prefab under the planet
 * transform. OnUpdate passes frame updates to Leo while it is shown, and OnUpdatePerPeriod counts
 * down its rebirth timer while it is hidden. ShowLeo and the goto methods project a city node onto
 * Leo's orbit radius, move Leo there, spend its move allowance, and record the travel time, city
 * events and news. World temperature sets Leo's phase, which selects the learn and travel
 * intervals. Serialize and Deserialize save and restore the Leo list, traveled regions and hints.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Script.UI;
using DataTrack;
using UnityEngine;
using Assets.Script.Data;
using Assets.Script.Cameras;
using Assets.Script.Manager.General;
using Assets.Script.SaveLoad;
using Assets.Script.Utilities;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Plugin.StaticSync;

namespace Assets.Script.Manager
{
    /// <summary>
    /// Leo & Player
    /// </summary>
    public class CharacterManager : MonoBehaviour
    {
        /// <summary>
        /// Region ids. Reset replaces this with a new empty list, and Deserialize refills it
        /// through Convert.ToInt32.
        /// </summary>
        public List<int> PlayerTraveledRegion = new List<int>();
        public List<string> LeoHintList = new List<string>();

        public float characterMoveSpeed = 90.0f;
        /// <summary>
        /// ShowLeo compares Leo.MovingTimeLeft with this value and takes one move away when they
        /// are equal.
        /// </summary>
        public int LeoMovingLimit = 3;
        public int evilMovingLimit = 3;

        public int LeoTravelMeetPlayerInterval = 5;

        /// <summary>
        /// Indexed by phase through LeoLearningInterval: phase1 uses the first value, phase2 the
        /// second and phase3 the third.
        /// </summary>
        public float LeoLearnInterval1 = 40;
        public float LeoLearnInterval2 = 20;
        public float LeoLearnInterval3 = 10;

        /// <summary>
        /// Read through LeoTravelInterval in the same way as the learn intervals. With the default
        /// 9999, Leo effectively never travels on a timer in phase1.
        /// </summary>
        public float LeoTravelInterval1 = 9999;
        public float LeoTravelInterval2 = 20;
        public float LeoTravelInterval3 = 10;

        /// <summary>
        /// Temperature thresholds for LeoCurrentPhase. A phase is reached only when the temperature
        /// is strictly above its value.
        /// </summary>
        public float LeoPhase1Temp = 16f;
        public float LeoPhase2Temp = 17;
        public float LeoPhase3Temp = 19;

        [HideInInspector]
        public List<CharacterLeo> LeoList = new List<CharacterLeo>();
        [HideInInspector]
        public CharacterLeo Leo;
        [HideInInspector]
        public int LeoTravelTime = -1;
        [HideInInspector]
        public CharacterPlayer Player;
        public CharacterLeo LeoPrefab;
        public CharacterPlayer PlayerPrefab;
        /// <summary>
        /// Set from outside, then read and cleared by SelectCharacterGoto(int).
        /// </summary>
        private BaseCharacter _SelectedCharacter;

        public BaseCharacter SelectedCharacter
        {
            get { return _SelectedCharacter; }
            set { _SelectedCharacter = value; }
        }

        static CharacterManager _instance;
        public static CharacterManager Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Counts calls to HideLeo() with no arguments. It is not part of the saved data.
        /// </summary>
        int _leoKillTime;
        public int LeoKillTime
        {
            get { return _leoKillTime; }
        }

        /// <summary>
        /// Counts Leo moves made by SelectLeoGoto while lab-construction mode is on. It is not
        /// saved.
        /// </summary>
        int _labBuildTime;
        public int LabBuildTime
        {
            get { return _labBuildTime; }
        }

        /// <summary>
        /// Singleton registration. A later duplicate destroys only this component, not its
        /// GameObject, and returns before it can replace the instance.
        /// </summary>
        void Awake()
        {
            if (_instance != null)
            {
                Destroy(this);
                return;
            }
            _instance = this;
        }

        /// <summary>
        /// Clears the static reference only when the registered instance is the one being
        /// destroyed, so a destroyed duplicate cannot clear the live manager.
        /// </summary>
        void OnDestroy()
        {
            if (_instance == this)
                _instance = null;
        }

        /// <summary>
        /// Only Leo is created here. Reset, OnUpdate and Deserialize all dereference Leo, so this
        /// must run before any of them.
        /// </summary>
        public void Initialize()
        {
            _InitilizeLeo();
        }

        /// <summary>
        /// Keeps the main Leo object and resets it in place, removes extra Leos, and starts fresh
        /// region and hint lists.
        /// </summary>
        public void Reset()
        {
            _ResetLeo();
            this.PlayerTraveledRegion = new List<int>();
            this.LeoHintList = new List<string>();
        }

        public void OnUpdatePerPeriod()
        {
            _UpdateLeo();
        }

        /// <summary>
        /// Leo is treated as shown when ActiveState is above 0. ShowLeo sets it to 2 and HideLeo
        /// sets it to 0.
        /// </summary>
        public void OnUpdate(float deltaTime)
        {
            if (Leo.ActiveState > 0)
            {
                Leo.OnUpdate(deltaTime);
            }
        }

        private void _InitilizeLeo()
        {
            LeoList.Clear();
            if (Leo != null)
            {
                Destroy(Leo);
            }
            // Parented to the planet transform, so Leo moves with the planet.
            Leo = Instantiate(LeoPrefab);
            Leo.transform.SetParent(WorldManager.Instance.m_planetEarth);
            Leo.Initialize();
            LeoList.Add(Leo);
        }

        private void _InitilizePlayer()
        {
            if (Player != null)
            {
                Destroy(Player);
            }
            Player = Instantiate(PlayerPrefab);
            Player.transform.SetParent(WorldManager.Instance.m_planetEarth);
            Player.Initialize();
        }

        /// <summary>
        /// The main Leo survives the reset. Every other entry has its GameObject destroyed, and the
        /// list is rebuilt with Leo alone.
        /// </summary>
        private void _ResetLeo()
        {
            Leo.Reset();
            foreach (var leo in LeoList)
            {
                if (leo != Leo)
                    Destroy(leo.gameObject);
            }
            LeoList.Clear();
            LeoList.Add(Leo);
        }

        private void _ResetPlayer()
        {
            Player.Reset();
        }

        /// <summary>
        /// While Leo is hidden, each period lowers ReBirthTimeCount by one until it reaches 0. It
        /// never goes below 0.
        /// </summary>
        private void _UpdateLeo()
        {
            if (Leo.ActiveState == 0)
            {
                if (Leo.ReBirthTimeCount > 0)
                    Leo.ReBirthTimeCount--;
                return;
            }
        }

        private void _UpdatePlayer()
        {
            if (Player.ActiveState == 0)
                return;
        }

        /// <summary>
        /// Whether Leo should be active (any phase above phase 0)
        /// </summary>
        public bool LeoShouldActive
        {
            get
            {
                return !(this.LeoCurrentPhase == LeoPhase.phase0);
            }
        }

        /// <summary>
        /// The thresholds are checked from highest to lowest. With the defaults, 18° is above 17
        /// but not above 19, so the result is phase2. Exactly 17° is not above 17, so it gives
        /// phase1. Anything at or below 16° gives phase0.
        /// </summary>
        public LeoPhase LeoCurrentPhase
        {
            get
            {
                if (WorldManager.Instance.WorldTemperature > LeoPhase3Temp)
                    return LeoPhase.phase3;
                else if (WorldManager.Instance.WorldTemperature > LeoPhase2Temp)
                    return LeoPhase.phase2;
                else if (WorldManager.Instance.WorldTemperature > LeoPhase1Temp)
                    return LeoPhase.phase1;
                else
                    return LeoPhase.phase0;
            }
        }

        /// <summary>
        /// In phase0 no case matches, so the property returns 1.
        /// </summary>
        public float LeoTravelInterval
        {
            get
            {
                float x = 1;
                switch (LeoCurrentPhase)
                {
                    case LeoPhase.phase1: x = this.LeoTravelInterval1; break;
                    case LeoPhase.phase2: x = this.LeoTravelInterval2; break;
                    case LeoPhase.phase3: x = this.LeoTravelInterval3; break;
                }
                return x;
            }
        }

        /// <summary>
        /// As with the travel interval, phase0 returns 1.
        /// </summary>
        public float LeoLearningInterval
        {
            get
            {
                float x = 1;
                switch (LeoCurrentPhase)
                {
                    case LeoPhase.phase1: x = this.LeoLearnInterval1; break;
                    case LeoPhase.phase2: x = this.LeoLearnInterval2; break;
                    case LeoPhase.phase3: x = this.LeoLearnInterval3; break;
                }
                return x;
            }
        }

        /// <summary>
        /// Plays the destroy sound unless the game has ended. In lab mode, the lab event is removed
        /// at Leo's current city before StaySourceId is reset to -1. The removal needs that id, so
        /// it must happen first.
        /// </summary>
        public void HideLeo()
        {
            if (TimeManager.Instance.GetGameState() != TimeManager.EGameState.GAME_END)
            {
                SoundManager.PlaySFXOnCap("item_leo_destroy", "Disasters", float.MaxValue, float.MaxValue, new Vector3());
            }

            if (WorldManager.Instance.PM_LeoActionMode == (int)LeoCharacterSlot.LeoActionMode.Mode_LabConstruct)
                WorldManager.Instance.RemoveFromCityEvents(CityEventType.LAB, Leo.StaySourceId);

            _leoKillTime++;
            Leo.ActiveState = 0;
            Leo.StaySourceId = -1;
            Leo.Hide();
        }

        /// <summary>
        /// An index past the end of the list is ignored. Unlike HideLeo(), this version plays no
        /// sound, changes no city events and does not raise LeoKillTime.
        /// </summary>
        public void HideLeo(int index)
        {
            if (LeoList.Count <= index)
                return;
            CharacterLeo leo = LeoList[index];

            leo.ActiveState = 0;
            leo.StaySourceId = -1;
            leo.Hide(); // hide leo
        }

        /// <summary>
        /// Adds the city's static row to regionCityTableDic on first use. It then looks up the
        /// city's region and that region's source node to get a world position.
        /// </summary>
        public void ShowLeo(int sourceId)
        {
            Vector3 newPosition = Vector3.zero;

            if (!WorldManager.Instance.regionCityTableDic.ContainsKey(sourceId))
            {
                WorldManager.Instance.regionCityTableDic.Add(sourceId, StaticDataManager.GetInstance().Get<RegionCityStatic>(sourceId));
            }

            int newRegion = WorldManager.Instance.regionCityTableDic[sourceId].BelongRegion;

            SourceNode source = WorldManager.Instance.GetRegionDictionary()[newRegion].sourceNodeDictionary[sourceId];
            newPosition = source.transform.position;
            // Moves the point along the same line from the earth center so that it sits at Leo's
            // DistanceFromEarthCenter. For example, a node 100 units from the center with a radius
            // of 110 is moved to the point 110 units out on the same line.
            if ((CameraControl.Instance.EarthCenterPosition - newPosition).magnitude != Leo.DistanceFromEarthCenter)
            {
                newPosition = CameraControl.Instance.EarthCenterPosition - (CameraControl.Instance.EarthCenterPosition - newPosition).normalized * Leo.DistanceFromEarthCenter;
            }
            Leo.transform.position = newPosition;
            Leo.Reset();
            Leo.TargetPosition = newPosition;
            Leo.RealizePosition();
            // ActiveState 2 makes OnUpdate start passing frame updates to Leo.
            Leo.ActiveState = 2;
            Leo.SetPreStayId(source.m_sourceId);

            LeoTravelTime = TimeManager.Instance.gameTime;
            Leo.currentState = LeoState.NOT_WORK;
            Leo.Show();

            EventManager.Instance.DispatchEvent(new LeoAppearEventArgs(source.m_sourceId));
            // An appearance counts as one move only while the allowance is still full. With the
            // default limit of 3, the allowance drops to 2. If it is already lower, it is left
            // unchanged.
            if (Leo.MovingTimeLeft == LeoMovingLimit)
            {
                Leo.MovingTimeLeft--;
            }

            // The news and the LEO city event are added after Leo has been placed and shown.
            AddNewsToHistory();
            WorldManager.Instance.AddtoCityEvents(CityEventType.LEO, sourceId);
            NewsList.Instance.AddNewsListItem(NewsListType.LEO, sourceId);
        }

        /// <summary>
        /// Adds the appearance headline, then one action headline chosen by PM_LeoActionMode.
        /// AwareConvince and DarkForceKill share the awareness headline. Any other mode adds no
        /// action headline.
        /// </summary>
        protected virtual void AddNewsToHistory()
        {
            AddLeoAppToTopNews();
            switch (WorldManager.Instance.PM_LeoActionMode)
            {
                case (int)LeoCharacterSlot.LeoActionMode.Mode_TreePlant:
                    AddLeoActionToTopNews(ELocType.LEO_CLEANING_CARBON);
                    break;
                case (int)LeoCharacterSlot.LeoActionMode.Mode_AwareConvince:
                case (int)LeoCharacterSlot.LeoActionMode.Mode_DarkForceKill:
                    AddLeoActionToTopNews(ELocType.LEO_RISING_AWARENESS);
                    break;
                case (int)LeoCharacterSlot.LeoActionMode.Mode_LabConstruct:
                    AddLeoActionToTopNews(ELocType.LEO_BUILDING_LAB);
                    break;
            }
        }

        /// <summary>
        /// Each headline method builds a one-item city list keyed "LOC_City_" plus Leo's
        /// StaySourceId. The disappear headline uses news type D at world scope.
        /// </summary>
        protected virtual void AddLeoDisapToTopNews()
        {
            int regionId = Leo.GetStayRegionId();
            string cityId = "LOC_City_" + Leo.StaySourceId.ToString();
            List<string> cityIdList = new List<string>();
            cityIdList.Add(cityId);
            WorldManager.Instance.AddToTopNewsList(regionId, cityIdList, ENewsType.D, ENamePosition.NONE, ELocType.FOUNDATION_DISAPPEAR, ENewsArea.WORLD, TimeManager.Instance.GameTime);
        }

        /// <summary>
        /// Uses news type B at world scope, with no name position.
        /// </summary>
        protected virtual void AddLeoAppToTopNews()
        {
            int regionId = Leo.GetStayRegionId();
            string cityId = "LOC_City_" + Leo.StaySourceId.ToString();
            List<string> cityIdList = new List<string>();
            cityIdList.Add(cityId);
            WorldManager.Instance.AddToTopNewsList(regionId, cityIdList, ENewsType.B, ENamePosition.NONE, ELocType.FOUNDATION_APPEAR, ENewsArea.WORLD, TimeManager.Instance.GameTime);
        }

        /// <summary>
        /// Uses news type B at region scope, with the name placed BEHIND.
        /// </summary>
        protected virtual void AddLeoActionToTopNews(ELocType type)
        {
            int regionId = Leo.GetStayRegionId();
            string cityId = "LOC_City_" + Leo.StaySourceId.ToString();
            List<string> cityIdList = new List<string>();
            cityIdList.Add(cityId);
            WorldManager.Instance.AddToTopNewsList(regionId, cityIdList, ENewsType.B, ENamePosition.BEHIND, type, ENewsArea.REGION, TimeManager.Instance.GameTime);
        }

        public void ShowPlayer(int sourceId)
        {
            Vector3 newPosition = Vector3.zero;

            if (!WorldManager.Instance.regionCityTableDic.ContainsKey(sourceId))
            {
                WorldManager.Instance.regionCityTableDic.Add(sourceId, StaticDataManager.GetInstance().Get<RegionCityStatic>(sourceId));
            }

            int newRegion = WorldManager.Instance.regionCityTableDic[sourceId].BelongRegion;

            Region region = WorldManager.Instance.GetRegionDictionary()[newRegion];
            newPosition = region.linkPointObject.transform.position;
            if ((CameraControl.Instance.EarthCenterPosition - newPosition).magnitude != Player.DistanceFromEarthCenter)
            {
                newPosition = CameraControl.Instance.EarthCenterPosition - (CameraControl.Instance.EarthCenterPosition - newPosition).normalized * Player.DistanceFromEarthCenter;
            }
        }

        /// <summary>
        /// Moves the selected character to a region's link point. It uses the first source node
        /// that the dictionary enumerates as the city id. If the character has no moves left or the
        /// region has no nodes, it returns early and the selection stays set. Otherwise the
        /// selection is always cleared at the end.
        /// </summary>
        public void SelectCharacterGoto(int regionId)
        {
            if (this.SelectedCharacter.MovingTimeLeft <= 0)
                return;
            int cityId = -1;
            Vector3 newPosition = Vector3.zero;
            Region region = WorldManager.Instance.GetRegionDictionary()[regionId];
            foreach (var source in region.sourceNodeDictionary.Values)
            {
                cityId = source.m_sourceId;
                newPosition = region.linkPointObject.transform.position;
                if ((CameraControl.Instance.EarthCenterPosition - newPosition).magnitude != SelectedCharacter.DistanceFromEarthCenter)
                {
                    newPosition = CameraControl.Instance.EarthCenterPosition - (CameraControl.Instance.EarthCenterPosition - newPosition).normalized * SelectedCharacter.DistanceFromEarthCenter;
                }
                break;
            }
            if (cityId == -1) return; // Does not exist
            // If the character is already at that city, no move is spent and nothing moves, but
            // the selection is still cleared.
            if (SelectedCharacter.StaySourceId != cityId)
            {
                SelectedCharacter.SetPreStayId(cityId);
                SelectedCharacter.TargetPosition = newPosition;
                SelectedCharacter.RealizePosition();
                SelectedCharacter.MovingTimeLeft--;
                if (SelectedCharacter == Leo)
                {
                    LeoTravelTime = TimeManager.Instance.gameTime;
                }
            }
            SelectedCharacter = null;
        }

        /// <summary>
        /// Removes the LEO event from the city Leo is leaving first, while StaySourceId still
        /// points there. The news, the LAB and LEO events and the lab counter below are added for
        /// cityId even if SelectCharacterGoto returns early because Leo has no moves left.
        /// </summary>
        public void SelectLeoGoto(int cityId)
        {
            WorldManager.Instance.RemoveFromCityEvents(CityEventType.LEO, Leo.StaySourceId);

            SelectCharacterGoto(Leo, cityId);

            switch (WorldManager.Instance.PM_LeoActionMode)
            {
                case (int)LeoCharacterSlot.LeoActionMode.Mode_TreePlant:
                    AddLeoActionToTopNews(ELocType.LEO_CLEANING_CARBON);
                    break;
                case (int)LeoCharacterSlot.LeoActionMode.Mode_AwareConvince:
                case (int)LeoCharacterSlot.LeoActionMode.Mode_DarkForceKill:
                    AddLeoActionToTopNews(ELocType.LEO_RISING_AWARENESS);
                    break;
                case (int)LeoCharacterSlot.LeoActionMode.Mode_LabConstruct:
                    AddLeoActionToTopNews(ELocType.LEO_BUILDING_LAB);
                    break;
            }

            if (WorldManager.Instance.PM_LeoActionMode == (int)LeoCharacterSlot.LeoActionMode.Mode_LabConstruct)
            {
                WorldManager.Instance.AddtoCityEvents(CityEventType.LAB, cityId);
                _labBuildTime++;
            }
            WorldManager.Instance.AddtoCityEvents(CityEventType.LEO, cityId);
        }

        /// <summary>
        /// Moves the character to the projected position of the city's own source node. A move
        /// spends one unit of MovingTimeLeft and happens only when moves remain and the target is a
        /// different city. For Leo, it also stamps LeoTravelTime and dispatches LeoTravelEventArgs.
        /// </summary>
        public void SelectCharacterGoto(BaseCharacter character, int cityId)
        {
            if (character.MovingTimeLeft <= 0)
                return;
            if (cityId == -1) return; // Does not exist
            Vector3 newPosition = Vector3.zero;
            SourceNode source = WorldManager.Instance.GetSourceNode(cityId);
            newPosition = source.transform.position;
            if ((CameraControl.Instance.EarthCenterPosition - newPosition).magnitude != character.DistanceFromEarthCenter)
            {
                newPosition = CameraControl.Instance.EarthCenterPosition - (CameraControl.Instance.EarthCenterPosition - newPosition).normalized * character.DistanceFromEarthCenter;
            }
            if (character.StaySourceId != cityId)
            {
                character.SetPreStayId(cityId);
                character.TargetPosition = newPosition;
                character.RealizePosition();
                character.MovingTimeLeft--;
                if (character == Leo)
                {
                    LeoTravelTime = TimeManager.Instance.gameTime;
                    EventManager.Instance.DispatchEvent(new LeoTravelEventArgs(cityId));
                }
            }
        }

        #region Save/ Load System
        /// <summary>
        /// The save keys are the members' ordinal values turned into text, so reordering or
        /// inserting members changes the keys already stored in saves.
        /// </summary>
        private enum SaveLoadItem
        {
            LEOLIST,
            PLAYERTRAVELEDREGION,
            LEOHINTLIST,
            LEO
        }

        /// <summary>
        /// For example, LEO becomes "3".
        /// </summary>
        private string T(SaveLoadItem item)
        {
            return ((int)item).ToString();
        }

        /// <summary>
        /// The main Leo is written twice: as LeoList entry 0 and under the LEO key.
        /// </summary>
        public Dictionary<string, object> Serialize(SerializationContext context)
        {
            Dictionary<string, object> responseData = new Dictionary<string, object>();
            List<object> LeoListData = new List<object>();
            for (int i = 0; i < LeoList.Count; i++)
            {
                LeoListData.Add(LeoList[i].Serialize(context));
            }
            responseData[T(SaveLoadItem.LEOLIST)] = LeoListData;
            responseData[T(SaveLoadItem.PLAYERTRAVELEDREGION)] = this.PlayerTraveledRegion;
            responseData[T(SaveLoadItem.LEOHINTLIST)] = this.LeoHintList;
            responseData[T(SaveLoadItem.LEO)] = Leo.Serialize(context);
            return responseData;
        }

        /// <summary>
        /// Needs Leo to exist already. If a list entry is missing or is not a List&lt;object&gt;,
        /// the matching collection is left empty.
        /// </summary>
        public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
        {
            this.PlayerTraveledRegion.Clear();
            List<object> PlayerTraveledRegionData = data[T(SaveLoadItem.PLAYERTRAVELEDREGION)] as List<object>;
            for (int i = 0; PlayerTraveledRegionData != null && i < PlayerTraveledRegionData.Count; i++)
            {
                this.PlayerTraveledRegion.Add(Convert.ToInt32(PlayerTraveledRegionData[i]));
            }

            this.LeoHintList.Clear();
            List<object> LeoHintListData = data[T(SaveLoadItem.LEOHINTLIST)] as List<object>;
            for (int i = 0; LeoHintListData != null && i < LeoHintListData.Count; i++)
            {
                this.LeoHintList.Add(Convert.ToString(LeoHintListData[i]));
            }

            List<object> LeoListData = data[T(SaveLoadItem.LEOLIST)] as List<object>;
            LeoList.Clear();
            LeoList.Add(Leo);
            // Starts at 1 because entry 0 is the main Leo, which is restored separately from the
            // LEO key. Each extra Leo is created, parented and initialized before its state is
            // applied.
            for (int i = 1; LeoListData != null && i < LeoListData.Count; i++)
            {
                CharacterLeo leo = Instantiate(LeoPrefab);
                leo.transform.SetParent(WorldManager.Instance.m_planetEarth);
                leo.Initialize();
                CWDictionary<string, object> state = new CWDictionary<string, object>(LeoListData[i] as Dictionary<string, object>);
                leo.Deserialize(context, state);
                LeoList.Add(leo);
            }
            CWDictionary<string, object> LeoData = new CWDictionary<string, object>(data[T(SaveLoadItem.LEO)] as Dictionary<string, object>);
            Leo.Deserialize(context, LeoData);
        }
        #endregion
    }
}
