/*
 * Tracks one source's pollution each period and drives a pooled CO2 bubble attached to that
 * source's city or harbor billboard icon. OnUpdatePerPeriod first shows or hides the idle bubble
 * and its button, creating the bubble on the first positive input. It then runs the cloud step,
 * which works only once the disaster button is shown and the world is hot enough: it adds the
 * period's points to a running total whose scaled value raises a cloud at the Lv1 threshold.
 * Clicking the bubble reaches OnClickCO2VFX through the VFX's event, pays the scaled total into
 * the disaster point manager and clears the totals. Reset or Deserialize must run before the cloud
 * step, because both load the global table row that holds its thresholds.
 */
using System.Collections.Generic;

using UnityEngine;

using Assets.Script.Cameras;
using Assets.Script.Data;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Utilities;
using Assets.Script.SaveLoad;
using Assets.Script.UI;
using Assets.Script.UI.VFX;
using Assets.Script.Utilities;

namespace Assets.Script.GamePlay.Visual
{
    public class CO2EffectBehaviour : MonoBehaviour
    {

        /// <summary>
        /// Raw sum of the points received by the cloud step. It is never capped; only its scaled
        /// copy is.
        /// </summary>
        private float _onCollectPollutionPointsFloat = 0;
        /// <summary>
        /// Raw sum times _PollutionModifier, capped at Lv3PollutionBubble. This is the amount paid
        /// out on collection, and it is also saved.
        /// </summary>
        private float _onCollectPollutionPoints = 0;
        /// <summary>
        /// Scale from raw points to bubble points. With 0.01, a raw total of 250 gives 2.5.
        /// </summary>
        [HideInInspector] public float _PollutionModifier = 0.01f;
        /// <summary>
        /// Counts cloud-step periods since the last collection or Reset. It only grows while it is
        /// zero or more.
        /// </summary>
        private int _CO2ShowTimeCount = 0;

        /// <summary>
        /// Spawned from the pool on the first period with positive points, then kept and reused in
        /// later periods.
        /// </summary>
        private SourceCO2VFX _co2VFX = null;
            
        private int _iconId;
        /// <summary>
        /// Chooses which billboard dictionary _iconId indexes. While it is NONE, the spawn step
        /// logs an error and creates no bubble.
        /// </summary>
        private EIconType _iconType = EIconType.NONE;

        private GlobalTableStatic global;

        public enum EIconType {
            NONE = -1,
            CITY_ICON = 0,
            HARBON_ICON = 1,
            SUM,
        }

        public float OnCollectPollutionPoints
        {
            get { return _onCollectPollutionPoints; }
            set { _onCollectPollutionPoints = value; }
        }

        public SourceCO2VFX CO2VFX
        {
            get { return _co2VFX; }
        }

        /// <summary>
        /// Must run before the first OnUpdatePerPeriod, because the spawn step looks up the icon
        /// and the world object from these two values.
        /// </summary>
        public void Initialize(int iconId, EIconType iconType) {
            _iconId = iconId;
            _iconType = iconType;
        }

        /// <summary>
        /// Clears the period counter but leaves both pollution totals as they are, and reloads the
        /// global row that holds the thresholds.
        /// </summary>
        public void Reset() {
            _CO2ShowTimeCount = 0;
            global = Singleton<StaticDataManager>.Instance.Get<GlobalTableStatic>(WorldManager.Instance.GlobalTableReadLine);
        }

        /// <summary>
        /// Order matters: the idle step creates _co2VFX, and the cloud step acts on it only when it
        /// is non-null.
        /// </summary>
        public void OnUpdatePerPeriod(int pollutionPoints) {
            _OnUpdateBubbleIdle(pollutionPoints);
            OnUpdateBubbleCloud(pollutionPoints);
        }

        private void _OnUpdateBubbleIdle(int pollutionPoints) {
            if (pollutionPoints > 0) {
                
                if (_co2VFX == null) {
                    GameObject Bubble = SimpleObjectPool.Instance.SpawnObject(EPoolObjectType.CO2_BUBBLE);
                    Bubble.transform.position = Vector3.zero;
                    WorldManager.Instance.InitializeObjectPlaySpeed(Bubble);

                    var sourceBillboard = UIManager.Instance.GetPanel(UIPanelType.InGame_SourceBillboard) as Panel_SourceBillboard;
                    if (_iconType == EIconType.CITY_ICON) {
                        SourceIcon sourceIcon = sourceBillboard.GetSourceIconDic[_iconId];
                        // Reparenting with worldPositionStays false keeps the bubble's local
                        // transform, so it follows the icon on screen.
                        Bubble.transform.SetParent(sourceIcon.icon.transform, false);
                        _co2VFX = Bubble.GetComponent<SourceCO2VFX>();
                        _co2VFX.Initialize(WorldManager.Instance.GetSourceNode(_iconId).gameObject, this, _iconType, _iconId);
                        // The handler is subscribed only when the bubble is created, so each click
                        // raises OnClickCO2VFX once.
                        _co2VFX.onClickCO2Vfx += OnClickCO2VFX;
                    }
                    else if (_iconType == EIconType.HARBON_ICON) {
                        HarborIcon harborIcon = sourceBillboard.GetHarborIconDictionary()[_iconId];
                        Bubble.transform.SetParent(harborIcon.icon.transform, false);
                        _co2VFX = Bubble.GetComponent<SourceCO2VFX>();
                        _co2VFX.Initialize(WorldManager.Instance.harborDatas[_iconId].HarborObj, this, _iconType, _iconId);
                        _co2VFX.onClickCO2Vfx += OnClickCO2VFX;
                    }
                    else {
                        // Returning leaves _co2VFX null, so the next positive period tries the
                        // spawn again and logs again.
                        Debug.LogErrorFormat("Unexpected icon type '{0}' in CO2EffectBehaviour", _iconType.ToString());
                        return;
                    }
                }
                // The flag stops the animator bool from being set again on every period.
                if (_co2VFX != null && _co2VFX.IsBubbleIdleOn == false) {
                    _co2VFX.bubbleIdleAnimator.SetBool("IsBubbleIdle", true);
                    _co2VFX.IsBubbleIdleOn = true;
                }

                _co2VFX.TrunOnOffCO2Button(true);
            }
            else {
                // Hiding happens only when the idle state was on. A bubble that was never shown
                // keeps its button state.
                if (_co2VFX != null && _co2VFX.IsBubbleIdleOn) {
                    _co2VFX.bubbleIdleAnimator.SetBool("IsBubbleIdle", false);
                    _co2VFX.IsBubbleIdleOn = false;

                    _co2VFX.TrunOnOffCO2Button(false);
                }
            }
        }

        public void OnUpdateBubbleCloud(int pollutionPoints)
        {
            // Points from periods that fail this check are not added to either total.
            if (!SequenceManager.Instance.IsDisasterButtonShow || WorldManager.Instance.WorldTemperature < WorldManager.Instance.DisasterBarShowTemperature)
                return;

            if (_CO2ShowTimeCount >= 0)
                _CO2ShowTimeCount += 1;
            _onCollectPollutionPointsFloat += pollutionPoints;
            // For example, a raw sum of 300 with modifier 0.01 gives 3, which the next line then
            // caps at Lv3PollutionBubble.
            _onCollectPollutionPoints = _onCollectPollutionPointsFloat * _PollutionModifier;

            _onCollectPollutionPoints = _onCollectPollutionPoints > global.Lv3PollutionBubble ? global.Lv3PollutionBubble : _onCollectPollutionPoints;

            if (_onCollectPollutionPoints >= global.Lv1PollutionBubble)
            {
                // Runs once per cloud: it plays the sound, starts the animator, takes the icon's
                // alpha and announces the bubble with _iconId.
                if (_co2VFX != null && _co2VFX.IsBubbleCloudOn == false)
                {
                    SoundManager.PlayCoinFireSFX(ESFXType.CARBON);

                    _co2VFX.bubbleCloudAnimator.SetBool("IsBubbleCloud", true);
                    _co2VFX.UpdateCloudVFXAlpha(_co2VFX.GetBelongIconAlpha());
                    _co2VFX.IsBubbleCloudOn = true;
                    EventManager.Instance.DispatchEvent(new CarbonBarbleGenerateEventArgs(_iconId));
                }

                if (_co2VFX != null)
                {
                    // -1 means no wait has started yet, so the first period at or above Lv1 stamps
                    // the current game time.
                    if (_co2VFX.StartCanCollectGameTime == -1)
                    {
                        _co2VFX.StartCanCollectGameTime = TimeManager.Instance.gameTime;
                    }
                    // For example, stamped at 100 with a collect time of 30, this fires on the
                    // first period whose game time is above 130.
                    if (_co2VFX.StartCanCollectGameTime != -1 && (TimeManager.Instance.gameTime - _co2VFX.StartCanCollectGameTime) > WorldManager.Instance.co2BubbleCollectTime)
                    {
                        _co2VFX.OnClickVFX();
                    }
                }
            }
            else {
                if (_co2VFX != null && _co2VFX.IsBubbleCloudOn)
                {
                    _co2VFX.bubbleCloudAnimator.SetBool("IsBubbleCloud", false);
                    _co2VFX.IsBubbleCloudOn = false;
                }
            }
        }

        /// <summary>
        /// The payout is the capped scaled total plus the skill bonus, so raw points beyond the Lv3
        /// cap are dropped here.
        /// </summary>
        public void OnClickCO2VFX() {

            float CarbonBubbleIncrease = SkillMapManager.Instance.GetCarbonBubbleIncrease();
            DisasterManager.Instance.disasterPointManager.Increase(_onCollectPollutionPoints + CarbonBubbleIncrease);
            // Zeroing both totals and the counter restarts the accumulation from nothing.
            _onCollectPollutionPointsFloat = 0;
            _onCollectPollutionPoints = 0;
            _CO2ShowTimeCount = 0;

            _co2VFX.PlayBubbleExplosionVFX(true);
            _co2VFX.UpdateCloudVFXAlpha(0);

            _co2VFX.bubbleCloudAnimator.SetBool("IsBubbleCloud", false);
            _co2VFX.IsBubbleCloudOn = false;
        }

        #region Save&Load

        /// <summary>
        /// The key is the member's hash code as text. For this int-backed enum that follows the
        /// member's value, so reordering members changes the keys that older saves were written
        /// with.
        /// </summary>
        private string T(SaveLoadItem item) { return (item.GetHashCode()).ToString(); }
        private enum SaveLoadItem : int { CO2SHOWTIMECOUNT, ONCOLLECTPOLLUTIONPOINTS, ONCOLLECTPOLLUTIONPOINTSFLOAT }
        
        /// <summary>
        /// Serialize
        /// </summary>
        public Dictionary<string, object> Serialize(SerializationContext context)
        {
            // Only the counter and both totals are saved. The bubble, its flags and the icon
            // binding are rebuilt by later periods.
            Dictionary<string, object> data = new Dictionary<string, object>();
            data[T(SaveLoadItem.CO2SHOWTIMECOUNT)] = _CO2ShowTimeCount;
            data[T(SaveLoadItem.ONCOLLECTPOLLUTIONPOINTS)] = _onCollectPollutionPoints;
            data[T(SaveLoadItem.ONCOLLECTPOLLUTIONPOINTSFLOAT)] = _onCollectPollutionPointsFloat;
            return data;
        }

        public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
        {
            // The global row is reloaded here because a restored object may never have gone
            // through Reset. Convert accepts the stored values whatever numeric type they come
            // back as.
            global = Singleton<StaticDataManager>.Instance.Get<GlobalTableStatic>(WorldManager.Instance.GlobalTableReadLine);
            _CO2ShowTimeCount = System.Convert.ToInt32(data[T(SaveLoadItem.CO2SHOWTIMECOUNT)]);
            _onCollectPollutionPoints = System.Convert.ToSingle(data[T(SaveLoadItem.ONCOLLECTPOLLUTIONPOINTS)]);
            _onCollectPollutionPointsFloat = System.Convert.ToSingle(data[T(SaveLoadItem.ONCOLLECTPOLLUTIONPOINTSFLOAT)]);
        }

        #endregion
    }
}
