/*
 * Drives the scenario HUD: three resource bars, the travel date, the selected region's name, a
 * sliding objective list, a reward pop-up and the time-speed buttons. OnShowPanel calls
 * Initialize, which subscribes to resource and objective events, caches the reward Animator and
 * the objective slot positions, and draws the bars and date once. OnHidePanel removes those
 * subscriptions. Resource events lead to ManualUpdateResource, which maps eStart, Jeep and Health
 * onto the fuel, water and food widgets and animates each bar's width in ResourceChange
 * coroutines. Changes with the travelReward reason skip that refresh; the bars catch up when the
 * reward pop-up from DisplayResChangeEffect closes through CloseReward, which also resumes time.
 * Objective updates run MoveObj, which scrolls two text slots upward and then swaps their roles.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Script.Data;
using Assets.Script.Localization;
using Assets.Script.Manager;
using Assets.Script.Plugin;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Utilities;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Assets.Script.Plugin.Models;
using System;

namespace Assets.Script.UI
{
  public class Panel_Hud_Scenario6 : UIPanelBase
    {
        /// <summary>
        /// Selects which of the three time buttons _UpdateTimeButtonVisualState tints as active.
        /// </summary>
        enum ETimeButtonState
        {
           PAUSE,
           PLAY,
           ACCELERATE
        };

        /// <summary>
        /// Fill images whose width ResourceChange animates. Each resource has a blue copy and a red
        /// copy, and the blue and red group objects below decide which copy is visible.
        /// </summary>
        public Image img_fuel_blue;
        public Image img_water_blue;
        public Image img_food_blue;

        public Image img_fuel_red;
        public Image img_water_red;
        public Image img_food_red;

        public Text txt_fuel_blue;
        public Text txt_water_blue;
        public Text txt_food_blue;

        public Text txt_fuel_red;
        public Text txt_water_red;
        public Text txt_food_red;

        public Image img_fuel_bg_blue;
        public Image img_water_bg_blue;
        public Image img_food_bg_blue;

        public Image img_fuel_bg_red;
        public Image img_water_bg_red;
        public Image img_food_bg_red;

        /// <summary>
        /// ResourceChange toggles these groups. A resource's red group shows while its bar ratio is
        /// at or below resourceAlertThreshold, and its blue group shows otherwise.
        /// </summary>
        public GameObject blueWater;
        public GameObject blueFood;
        public GameObject blueFuel;

        public GameObject redWater;
        public GameObject redFood;
        public GameObject redFuel;

        public Text txt_year;
        public Text txt_month;
        public Text txt_day;

        public Text txt_regionName;
  
        public Text txt_obj;
        public Image img_checkBox;
        public Image img_check;

        public Text txt_Travel;

        public GameObject timeSpeed;
        public RectTransform timeArrow;

        public Image img_pause;
        public Image img_normal;
        public Image img_ff;

        public Text ChangeDesc;

        public GameObject RewardCover;
        public GameObject RewardWater;
        public GameObject RewardFood;
        public GameObject RewardFuel;

        public Text txt_rwd_water;
        public Text txt_rwd_food;
        public Text txt_rwd_fuel;

        private bool showRewardCover = false;
        private Animator animator;

        public GameObject go_reward;
        /// <summary>
        /// Set when a travelReward resource change arrives and cleared again in CloseReward.
        /// </summary>
        private bool needRewardDisplayOverCB = false;
        public Image BG;
        /// <summary>
        /// Handle of the running UpdateResourceLater, kept so OnClickBG can stop the timed close
        /// after it closes the pop-up itself.
        /// </summary>
        private Coroutine rewardCoroutine;

        //Explore
        public Image ExploreButtonBG;
        public Button ExploreButton;
        public Material MatGrey;

        //Resource update
        private bool isValueInc = false;
        /// <summary>
        /// Values cached by ManualUpdateResource. The R1 ratios divide current amounts by maxLimit,
        /// which is the largest of the three limits, so all bars share one scale.
        /// </summary>
        private float fuelAmount = 0f;
        private float waterAmount = 0f;
        private float foodAmount = 0f;
        private float fuelMax = 0f;
        private float waterMax = 0f;
        private float foodMax = 0f;
        private float fuelLimit = 0f;
        private float waterLimit = 0f;
        private float foodLimit = 0f;
        private float maxLimit = 0f;
        private float fuelR1 = 0f;
        private float fuelR2 = 0f;
        private float waterR1 = 0f;
        private float waterR2 = 0f;
        private float foodR1 = 0f;
        private float foodR2 = 0f;
        /// <summary>
        /// Bar ratio at or below which a resource shows red. At 0.3 the matching bar width is 33 +
        /// 72 × 0.3 = 54.6.
        /// </summary>
        public float resourceAlertThreshold = 0.3f;
        private bool fuelAlert = false;
        private bool waterAlert = false;
        private bool foodAlert = false;

        public Text txt_anim_fuel;
        public Text txt_anim_health;
        public Text txt_anim_jeep;
        public Animator anim_fuel;
        public Animator anim_health;
        public Animator anim_jeep;

        private int lastSelectRegion = -1;

        /// <summary>
        /// Extra seconds the reward pop-up stays open before fading out. The short delay applies
        /// with no description text and the long one applies with it.
        /// </summary>
        public float rewardShortDelay = 1.0f;
        public float rewardLongDelay = 3f;
        /// <summary>
        /// Colour for amounts that sit at their maximum. The same colour marks positive changes in
        /// the floating text.
        /// </summary>
        private Color fullColor = new Color(0, 194.0f/255.0f, 1f); //00c2ff
        private Color positiveColor = new Color(0, 194.0f / 255.0f, 1f); //00c2ff
        private Color negativeColor = new Color(1f, 114.0f / 255.0f, 114.0f / 255.0f);

        /// <summary>
        /// Seconds a bar takes to reach its new width. ResourceChange derives its per-second speed
        /// from this value.
        /// </summary>
        public float resourceChangeTime = 1f;
        public float fullLength = 105f;

        /// <summary>
        /// Suppresses the floating +/- text on the first ManualUpdateResource after the panel
        /// appears, when the labels still hold their starting text.
        /// </summary>
        private bool isFirstTimeEnter = true;
        /// <summary>
        /// Per-resource latches that let the low-resource sound play once on entering the alert
        /// range. A latch rearms when its bar ends above the threshold.
        /// </summary>
        private bool isFuelFirstTimeCross = true;
        private bool isFoodFirstTimeCross = true;
        private bool isWaterFirstTimeCross = true;
        /// <summary>
        /// Ratios from the previous ManualUpdateResource call. A bar is re-animated only when its
        /// ratio has changed. They start at 0, so a resource that starts at 0 starts no animation.
        /// </summary>
        private float prevFuelR1 = 0f;
        private float prevFoodR1 = 0f;
        private float prevWaterR1 = 0f;

        public GameObject go_obj;
        public GameObject go_obj1;
        public GameObject go_obj2;
        public RectTransform objList;
        /// <summary>
        /// MoveObj lifts both objective slots by moveHeight pixels over objTimer seconds. curTime
        /// tracks progress and UpdateObjective resets it.
        /// </summary>
        private float moveHeight = 70f;
        private float objTimer = 1f;
        private float curTime = 0f;
        /// <summary>
        /// Slot positions cached in Initialize. An interrupted slide puts whichever objects
        /// currently hold the go_obj1 and go_obj2 references back at these positions.
        /// </summary>
        private Vector2 obj1OriginalPos;
        private Vector2 obj2OriginalPos;
        private Coroutine moveObjCoroutine;
        private bool isLoot = false;

        public override UIPanelType GetPanelType()
        {
            return UIPanelType.Hud_Scenario6;
        }

        public override UITimeType GetTimeType()
        {
            return UITimeType.Normal;
        }

        public override void OnShowPanel()
        {
           Initialize();
        }

        /// <summary>
        /// Removes exactly the handlers Initialize added, so a hide and show cycle does not leave
        /// duplicate handlers that refresh twice per event.
        /// </summary>
        public override void OnHidePanel()
        { 
            LogicResManager.Instance.OnCurResourceChanged -= OnCurResChanged;
            LogicResManager.Instance.OnMaxResourceChanged -= OnMaxResChanged;
            ObjectiveManager.Instance.OnUpdateObjective -= UpdateObjective;
        }

        public void Initialize()
        {
        // ManualUpdateResource runs here while isFirstTimeEnter is still true, so bars animate to
        // their values but no floating change text appears.
        LogicResManager.Instance.OnCurResourceChanged += OnCurResChanged;
            LogicResManager.Instance.OnMaxResourceChanged += OnMaxResChanged;
            ObjectiveManager.Instance.OnUpdateObjective += UpdateObjective;
            // Cached here because DisplayResChangeEffect and UpdateResourceLater trigger
            // animations on it.
            animator = RewardCover.GetComponent<Animator>();
            ManualUpdateResource();
            obj1OriginalPos = go_obj1.transform.localPosition;
            obj2OriginalPos = go_obj2.transform.localPosition;
            UpdateTime();
        }

        private void OnCurResChanged(ResourceChangeArgs arg)
        {
            // Travel-reward changes are not drawn here. CloseReward calls ManualUpdateResource
            // after the reward pop-up, and the bars catch up then.
            if (arg.ResChangeReason != EResChangeReason.travelReward)
            {
                ManualUpdateResource();
            }
            else
            {
                needRewardDisplayOverCB = true;
            }
        }

        //#####REWARD#####
        public void DisplayResChangeEffect(Dictionary<ELogicResType, int> changedValues, string strChangeDesc)
        {
            // Pauses the game, fills the reward pop-up with one entry per resource in
            // changedValues, and schedules the close. With the default delays the pop-up closes 3
            // s later without a description (1 + 1 s, then a 1 s fade-out). With a description it
            // closes after 5 s.
            float delay = 0;
            TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_PAUSE);
            if (string.IsNullOrEmpty(strChangeDesc))
            {
                delay = rewardShortDelay;
                ChangeDesc.gameObject.SetActive(false);
            }
            else
            {
                delay = rewardLongDelay;
                ChangeDesc.gameObject.SetActive(true);
                ChangeDesc.text= strChangeDesc;
            }

            int waterChanged = 0;
            int foodChanged = 0;
            int fuelChanged = 0;
            // Jeep fills the Water entry, Health fills Food and eStart fills Fuel. Positive values
            // get an explicit "+", and negative values already carry "-" from ToString, so 5 reads
            // "+5" and -3 reads "-3".
            if (changedValues.ContainsKey(ELogicResType.Jeep))
            {
                go_reward.transform.FindChild("Water").gameObject.SetActive(true);
                waterChanged = changedValues[ELogicResType.Jeep];
                if (waterChanged > 0)
                    txt_rwd_water.text = "+";
                else
                    txt_rwd_water.text = string.Empty;
                txt_rwd_water.text += waterChanged.ToString();
                
                // Shows the amount in fullColor when that resource is at its maximum after the
                // change, and in white otherwise.
                if(LogicResManager.Instance.IsResourceFullByType(ELogicResType.Jeep))
                    txt_rwd_water.color = fullColor;
                else
                    txt_rwd_water.color = Color.white; 

            }
            else
            {
                // Entries for types missing from the dictionary are hidden, so values from an
                // earlier reward do not linger.
                go_reward.transform.FindChild("Water").gameObject.SetActive(false);
            }

            if (changedValues.ContainsKey(ELogicResType.Health))
            {
                go_reward.transform.FindChild("Food").gameObject.SetActive(true);
                foodChanged = changedValues[ELogicResType.Health];
                if (foodChanged > 0)
                    txt_rwd_food.text = "+";
                else
                    txt_rwd_food.text = string.Empty;
                txt_rwd_food.text += foodChanged.ToString();

                if (LogicResManager.Instance.IsResourceFullByType(ELogicResType.Health))
                    txt_rwd_food.color = fullColor;
                else
                    txt_rwd_food.color = Color.white;
            }
            else
            {
                go_reward.transform.FindChild("Food").gameObject.SetActive(false);
            }

            if (changedValues.ContainsKey(ELogicResType.eStart))
            {
                go_reward.transform.FindChild("Fuel").gameObject.SetActive(true);
                fuelChanged = changedValues[ELogicResType.eStart];
                if (fuelChanged>0)
                    txt_rwd_fuel.text = "+";
                else
                    txt_rwd_fuel.text = string.Empty;
                txt_rwd_fuel.text += fuelChanged.ToString();

                if (LogicResManager.Instance.IsResourceFullByType(ELogicResType.eStart))
                    txt_rwd_fuel.color = fullColor;
                else
                    txt_rwd_fuel.color = Color.white; 
            }
            else
            {
                go_reward.transform.FindChild("Fuel").gameObject.SetActive(false);
            }

            // The cover is activated before the Fadein trigger so the Animator on it is active
            // when the trigger is set.
            RewardCover.gameObject.SetActive(true);
            animator.SetTrigger("Fadein");
            rewardCoroutine = StartCoroutine(UpdateResourceLater(delay));
        }

        IEnumerator UpdateResourceLater(float fSec)
        {
            // Waits one fixed second plus the chosen delay and then triggers Fadeout. After one
            // more second, CloseReward hides the cover and refreshes the bars.
            yield return new WaitForSeconds(1f + fSec);
            animator.SetTrigger("Fadeout");
            yield return new WaitForSeconds(1f);
            CloseReward();
        }

        private void OnMaxResChanged(ResourceChangeArgs arg)
        {
            ManualUpdateResource();
        }

        void Update()
        {
            // Polled every frame, but UpdateRegionName returns at once unless the selected region
            // changed.
            UpdateRegionName();
        }
        private void ManualUpdateResource()
        {
            // Uses ELogicResType.eStart for fuel, Jeep for water and Health for food, the same
            // mapping as the reward pop-up.
            fuelAmount = LogicResManager.Instance.GetCurResourceValue(ELogicResType.eStart);
            waterAmount = LogicResManager.Instance.GetCurResourceValue(ELogicResType.Jeep);
            foodAmount = LogicResManager.Instance.GetCurResourceValue(ELogicResType.Health);
            fuelMax = LogicResManager.Instance.GetMaxResourceValue(ELogicResType.eStart);
            waterMax = LogicResManager.Instance.GetMaxResourceValue(ELogicResType.Jeep);
            foodMax = LogicResManager.Instance.GetMaxResourceValue(ELogicResType.Health);
            fuelLimit = LogicResManager.Instance.ResourceLimit[ELogicResType.eStart];
            waterLimit = LogicResManager.Instance.ResourceLimit[ELogicResType.Jeep];
            foodLimit = LogicResManager.Instance.ResourceLimit[ELogicResType.Health];
            // One shared divisor keeps bar lengths comparable. With limits 100, 60 and 80, a fuel
            // amount of 50 gives a ratio of 0.5, and every bar is measured against 100.
            maxLimit = Mathf.Max(fuelLimit, waterLimit, foodLimit);
            fuelR1 = fuelAmount / maxLimit;
            fuelR2 = fuelMax / maxLimit;
            waterR1 = waterAmount / maxLimit;
            waterR2 = waterMax / maxLimit;
            foodR1 = foodAmount / maxLimit;
            foodR2 = foodMax / maxLimit;

            float rectDelta = 0f;
            // Maps a ratio of 0..1 onto a width of 33..105 pixels, so an empty bar stays 33 wide.
            // A ratio of 0.5 gives 72 × 0.5 + 33 = 69.
            rectDelta = 72f * fuelR1 + 33f;

            if (prevFuelR1 != fuelR1)
            {
                // The blue and red images animate to the same width, so the bar has the right
                // length whichever colour group is visible.
                StartCoroutine(ResourceChange(img_fuel_blue.gameObject, rectDelta, ELogicResType.eStart, fuelR1));
                StartCoroutine(ResourceChange(img_fuel_red.gameObject, rectDelta, ELogicResType.eStart, fuelR1));
                // The old value is parsed back from the label before the label is overwritten, so
                // the floating text shows the difference. For example, 40 becoming 35 shows "-5".
                UpdateTextAnim(txt_anim_fuel, anim_fuel, GetIntFromStr(txt_fuel_blue.text), (int)fuelAmount);
                txt_fuel_blue.text = fuelAmount.ToString();
                txt_fuel_red.text = fuelAmount.ToString();
                // Only the blue label is recoloured. The comparison is exact float equality
                // between the current and maximum amounts.
                if (fuelAmount == fuelMax)
                    txt_fuel_blue.color = fullColor;
                else
                    txt_fuel_blue.color = Color.white;
            }
            rectDelta = 72f * waterR1 + 33f;
            if (prevWaterR1 != waterR1)
            {
                StartCoroutine(ResourceChange(img_water_blue.gameObject, rectDelta, ELogicResType.Jeep, waterR1));
                StartCoroutine(ResourceChange(img_water_red.gameObject, rectDelta, ELogicResType.Jeep, waterR1));
                UpdateTextAnim(txt_anim_jeep, anim_jeep, GetIntFromStr(txt_water_blue.text), (int)waterAmount);
                txt_water_blue.text = waterAmount.ToString();
                txt_water_red.text = waterAmount.ToString();
                if (waterAmount == waterMax)
                    txt_water_blue.color = fullColor;
                else
                    txt_water_blue.color = Color.white;
            }

            rectDelta = 72f * foodR1 + 33f;
            if (prevFoodR1 != foodR1)
            {
                StartCoroutine(ResourceChange(img_food_blue.gameObject, rectDelta, ELogicResType.Health, foodR1));
                StartCoroutine(ResourceChange(img_food_red.gameObject, rectDelta, ELogicResType.Health, foodR1));
                UpdateTextAnim(txt_anim_health, anim_health, GetIntFromStr(txt_food_blue.text), (int)foodAmount);
                txt_food_blue.text = foodAmount.ToString();
                txt_food_red.text = foodAmount.ToString();
                if (foodAmount == foodMax)
                    txt_food_blue.color = fullColor;
                else
                    txt_food_blue.color = Color.white;
            }
            // Cleared after the first pass so later changes show floating text. The previous
            // ratios are stored last, so the next call compares against what this call drew.
            isFirstTimeEnter = false;
            prevFoodR1 = foodR1;
            prevWaterR1 = waterR1;
            prevFuelR1 = fuelR1;
        }

        void UpdateTextAnim(Text txt,Animator anim, int oldValue, int newValue)
        {
            // Returns early when the value has not changed, and also on the first refresh after
            // Initialize.
            if (newValue == oldValue || isFirstTimeEnter)
                return;
            txt.text = string.Empty;
            if (newValue > oldValue)
                txt.text = "+";
            // A negative difference already includes its "-" sign, so only the positive case needs
            // the prefix added above.
            txt.text += (newValue - oldValue).ToString();
            txt.color = newValue > oldValue ? positiveColor : negativeColor;
            
            // The animator's Inc or Dec trigger matches the colour chosen just above.
            if (oldValue < newValue)
                anim.SetTrigger("Inc");
            else
                anim.SetTrigger("Dec");
        }

        /// <summary>
        /// Animates one bar image from its current width to targetValue over about
        /// resourceChangeTime seconds, updating the red or blue group on each frame. It then
        /// settles the final alert state from the target ratio and plays the low-resource sound
        /// when the alert range is entered.
        /// </summary>
        IEnumerator ResourceChange(GameObject go, float targetValue, ELogicResType resType,float rate)
        {
            float curValue = go.GetComponent<RectTransform>().sizeDelta.x;
            Vector2 vector = go.GetComponent<RectTransform>().sizeDelta;
            // The speed is signed. Growing from 60 to 90 with resourceChangeTime 1 moves 30 px per
            // second, and shrinking gives a negative speed, so both branches use the same formula.
            float speed = (targetValue - curValue) / resourceChangeTime; 
            bool alert = false;
            // If the width already equals the target, the else loop runs zero times and only the
            // final alert update below takes effect.
            if (go.GetComponent<RectTransform>().sizeDelta.x < targetValue)
            {
                while (go.GetComponent<RectTransform>().sizeDelta.x<targetValue)
                {
                    // Yields before each step, so the first change appears on the next frame. The
                    // loop stops on the first frame that reaches or passes the target, so the
                    // final width can pass it by up to one frame's movement.
                    yield return null;
                    vector.x = go.GetComponent<RectTransform>().sizeDelta.x + speed * Time.deltaTime;
                    
                    go.GetComponent<RectTransform>().sizeDelta = vector;

                    // Converts the animated width back to a ratio by undoing 72 × r + 33. The
                    // colour therefore switches as the bar crosses the threshold, not only once
                    // the animation ends.
                    alert = (vector.x - 33) / 72f <= resourceAlertThreshold;

                    switch (resType)
                    {
                        case ELogicResType.eStart:
                            redFuel.SetActive(alert);
                            blueFuel.SetActive(!alert);
                            break;
                        case ELogicResType.Health:
                            redFood.SetActive(alert);
                            blueFood.SetActive(!alert);
                            break;
                        case ELogicResType.Jeep:
                            redWater.SetActive(alert);
                            blueWater.SetActive(!alert);
                            break;
                    }
                }
            }
            else
            {
                while (go.GetComponent<RectTransform>().sizeDelta.x > targetValue)
                {
                    yield return null;
                    vector.x = go.GetComponent<RectTransform>().sizeDelta.x + speed * Time.deltaTime;
                    
                    go.GetComponent<RectTransform>().sizeDelta = vector;
                    // Same width-to-ratio conversion as in the growing branch, applied while the
                    // bar shrinks.
                    alert = (vector.x - 33) / 72f <= resourceAlertThreshold;
                    switch (resType)
                    {
                        case ELogicResType.eStart:
                            redFuel.SetActive(alert);
                            blueFuel.SetActive(!alert);
                            break;
                        case ELogicResType.Health:
                            redFood.SetActive(alert);
                            blueFood.SetActive(!alert);
                            break;
                        case ELogicResType.Jeep:
                            redWater.SetActive(alert);
                            blueWater.SetActive(!alert);
                            break;
                    }
                }
            }
            // The final state uses the target ratio itself. The blue and red coroutines both reach
            // this switch, and the shared first-cross latch lets only the first of them play the
            // sound.
            alert = rate <= resourceAlertThreshold;
           switch (resType)
            {
                case ELogicResType.eStart:
                    redFuel.SetActive(alert);
                    blueFuel.SetActive(!alert);
                    if (alert && isFuelFirstTimeCross)
                    {
                        isFuelFirstTimeCross = false;
                        SoundManager.PlaySFX("hud_low_resource");
                    }
                    // Rearms the sound once the resource settles above the threshold, so a later
                    // drop into the alert range plays it again.
                    if (!alert)
                    {
                        isFuelFirstTimeCross = true;
                    }
                    break;
                case ELogicResType.Health:
                    redFood.SetActive(alert);
                    blueFood.SetActive(!alert);
                    if (alert && isFoodFirstTimeCross)
                    {
                        isFoodFirstTimeCross = false;
                        SoundManager.PlaySFX("hud_low_resource");
                    }
                    if (!alert)
                    {
                        isFoodFirstTimeCross = true;
                    }
                    break;
                case ELogicResType.Jeep:
                    redWater.SetActive(alert);
                    blueWater.SetActive(!alert);
                    if (alert && isWaterFirstTimeCross)
                    {
                        isWaterFirstTimeCross = false;
                        SoundManager.PlaySFX("hud_low_resource");
                    }
                    if (!alert)
                    {
                        isWaterFirstTimeCross = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Builds the number digit by digit: "120" gives 1, then 12, then 120, and an empty string
        /// gives 0. Labels hold whole-number floats written by ToString, so only plain decimal
        /// digits are expected.
        /// </summary>
        private int GetIntFromStr(string a)
        {
            int res = 0;
            for (int i = 0; i < a.Length; i++)
            {
                res = res * 10 + a[i] - '0';
            }
            return res;
        } 

        public void UpdateTime()
        {
            // The month name comes from a localization key built from the month number, so month 3
            // reads "LOC_MONTH_3".
            txt_year.text = TravelManager.Instance.TravelDate.Year.ToString();
            txt_month.text = LocalizationManager.Instance.GetText("LOC_MONTH_" + TravelManager.Instance.TravelDate.Month);
            txt_day.text = TravelManager.Instance.TravelDate.Day.ToString();
        }

        void UpdateRegionName()
        {
            // lastSelectRegion starts at -1, so the first frame looks up the name unless the
            // current region is itself -1.
            int region = WorldManager.Instance.GetCurrentSelectRegion();
            if (region == lastSelectRegion)
                return;
            // Recorded before the lookup. A region missing from the dictionary leaves the previous
            // name on screen and is not looked up again until the selection changes.
            lastSelectRegion = region;

            Region regionData;
            bool exist = WorldManager.Instance.GetRegionDictionary().TryGetValue(region,out regionData);

            if (exist)
            {
                RegionTableStatic statdata =
                    Singleton<StaticDataManager>.Instance.Get<RegionTableStatic>(region);
                txt_regionName.text = LocalizationManager.Instance.GetText(statdata.LocName); 
            }
        }

        public void CheckObjective(string oldText)
        {
            // Stops any running slide and puts both slots back before their texts are rewritten.
            if (moveObjCoroutine != null)
            {
                StopCoroutine(moveObjCoroutine);
                go_obj1.transform.localPosition = obj1OriginalPos;
                go_obj2.transform.localPosition = obj2OriginalPos;
            }

            // The finished objective, localized from oldText, goes into the top slot with its
            // check mark shown. The current objective goes into the lower slot, which the next
            // slide lifts into view. With no current objective, the lower slot keeps its old text.
            go_obj1.transform.FindChild("Text").GetComponent<Text>().text = LocalizationManager.Instance.GetText(oldText);
            go_obj1.transform.FindChild("Check").gameObject.SetActive(true);

            ObjectiveBase curObj = ObjectiveManager.Instance.GetCurrentObjective();
            if (curObj == null)
                return;
            string nnext = LocalizationManager.Instance.GetText(curObj.LocObj);
            go_obj2.transform.FindChild("Text").GetComponent<Text>().text = nnext;
        }

        public void ShowObjective()
        {
            // curObj is read without a null check, so a current objective must exist when this is
            // called.
            ObjectiveBase curObj = ObjectiveManager.Instance.GetCurrentObjective();
            go_obj.SetActive(true);
            go_obj1.transform.FindChild("Text").GetComponent<Text>().text = LocalizationManager.Instance.GetText(curObj.LocObj);
        }

        void UpdateObjective()
        {
            ObjectiveBase curObj = ObjectiveManager.Instance.GetCurrentObjective();
            // In the initial objective state, the current objective is written straight into the
            // top slot with no slide.
            if (ObjectiveManager.Instance.IsInitialState())
            {
                go_obj.SetActive(true);
                go_obj1.transform.FindChild("Text").GetComponent<Text>().text = LocalizationManager.Instance.GetText(curObj.LocObj);
                return;
            }
            
            // A new update during a slide cancels it and resets both slots, so slides never stack.
            if (moveObjCoroutine != null)//interrupt
            {
                StopCoroutine(moveObjCoroutine);
                go_obj1.transform.localPosition = obj1OriginalPos;
                go_obj2.transform.localPosition = obj2OriginalPos;
            }
  
            // Reset before starting, because MoveObj counts up from curTime rather than from its
            // own local value.
            curTime = 0;
            moveObjCoroutine = StartCoroutine(MoveObj());
        }

        IEnumerator MoveObj()
        {
            // After a one-second pause, each frame adds deltaTime / objTimer of moveHeight to both
            // slots, which is about 70 px over 1 s with the defaults. curTime advances before the
            // yield, and the movement uses the next frame's deltaTime.
            yield return new WaitForSeconds(1.0f);
            
            while (curTime <= objTimer)
            {
                curTime += Time.deltaTime;

                yield return null;

                go_obj1.transform.localPosition = new Vector2(go_obj1.transform.localPosition.x, go_obj1.transform.localPosition.y + Time.deltaTime/objTimer * moveHeight);
                go_obj2.transform.localPosition = new Vector2(go_obj2.transform.localPosition.x, go_obj2.transform.localPosition.y + Time.deltaTime/objTimer * moveHeight);
            }

            // Snapping removes per-frame drift. Both positions derive from the lower slot's cached
            // position: the old top object ends 140 px above it and the old lower object ends 70
            // px above it.
            go_obj1.transform.localPosition = new Vector2(obj2OriginalPos.x, obj2OriginalPos.y + 2*moveHeight);
            go_obj2.transform.localPosition = new Vector2(obj2OriginalPos.x, obj2OriginalPos.y + moveHeight);
            // Swapping the references makes the object that now shows the current objective
            // go_obj1. The old top object loses its check mark and returns to the lower slot
            // position, ready for reuse.
            GameObject tempgo = go_obj1;
            go_obj1 = go_obj2;
            go_obj2 = tempgo;
            go_obj2.transform.FindChild("Check").gameObject.SetActive(false);
            go_obj2.transform.localPosition = obj2OriginalPos;
        }
        
        private void UpdateRewardCover()
        {
            // Activates the cover at most once for each time the flag is set, because the flag is
            // cleared before the cover is shown.
            if (!showRewardCover)
                return;

            showRewardCover = false;
            RewardCover.SetActive(true);
        }

        public void HideAll()
        {
            // Dims the screen with 60% black and lets BG catch pointer events. RevealAll undoes
            // both changes.
            BG.raycastTarget = true;
            BG.color = new Color(0f, 0f, 0f, 0.6f);

        }

        public void RevealAll()
        {
            BG.color=Color.clear;
            BG.raycastTarget = false;
        }

        public void OnClickSetting()
        {
            SoundManager.PlaySFX("ui_open_settings");
            UIGeneralManager.Instance.ShowPanel(UIPanelType.InGame_Settings);
        }

        public void OnClickTravel()
        {
            SoundManager.PlaySFX("ui_open_settings");
            TravelManager.Instance.OnClickTravelButton();
        }

        public void EnableExploreButton(bool bEnable)
        {
            // The disabled state greys both images with MatGrey, stops the background Animator and
            // blocks clicks. Enabling sets both materials back to null.
            ExploreButtonBG.material = bEnable ? null : MatGrey;
            ExploreButtonBG.GetComponent<Animator>().enabled = bEnable ;
            ExploreButton.interactable = bEnable;
            ExploreButton.image.material = bEnable? null : MatGrey;
        }
        
        public void OnClickExplore()
        {
            SoundManager.PlaySFX("ui_open_settings");
            Singleton<ExploreManager>.Instance.StartExplore();
        }

        public  void OnClickTimeBoard_Date()
        {
            SoundManager.PlaySFX("ui_general_click");

            // Each click toggles the speed buttons and rotates the arrow by 180°, so the arrow's
            // direction follows whether the panel is open.
            timeSpeed.SetActive(!timeSpeed.activeSelf);
            timeArrow.Rotate(new Vector3(0f,0f,180f), Space.World);
        }

        public void OnClickTimePause()
        {
            SoundManager.PlaySFX("ui_general_click");
            TimeManager.Instance.TimePause();
            // The button tint is set after TimeManager changes state, so the highlight matches the
            // requested mode.
            _UpdateTimeButtonVisualState(ETimeButtonState.PAUSE);
        }

        public void OnClickTimeNormal()
        {
            SoundManager.PlaySFX("ui_general_click");
            TimeManager.Instance.TimePlay();
            _UpdateTimeButtonVisualState(ETimeButtonState.PLAY);
        }

        public void OnClickTimeFF()
        {  
            SoundManager.PlaySFX("ui_general_click");
            TimeManager.Instance.TimeAccelerate();
            _UpdateTimeButtonVisualState(ETimeButtonState.ACCELERATE);
        }

        public  void OnClickBG() // Click anywhere to collapse 
        {
            // CloseReward runs first. Stopping the coroutine afterwards keeps its pending Fadeout
            // trigger and second CloseReward call from firing after this early close.
            CloseReward();
            StopCoroutine(rewardCoroutine);
        }

        public  void OnClickInventory()
        {
            SoundManager.PlaySFX("ui_open_settings");
            // The inventory panel is shown first and then fetched by type for layout setup, so it
            // must be a Panel_Inventory.
            UIManager.Instance.ShowPanel(UIPanelType.Inventory);
            Panel_Inventory invenPanel = UIManager.Instance.GetPanel(UIPanelType.Inventory) as Panel_Inventory;
            invenPanel.SetLayoutDrop(isLoot);
        }

        private void CloseReward()
        {
            // Hides the pop-up and refreshes the bars, which picks up any travel-reward change
            // that OnCurResChanged held back.
            RewardCover.SetActive(false);
            ManualUpdateResource();
            // Time resumes only when UIManager reports that no open UI needs it stopped, so
            // closing the pop-up does not cancel a pause another panel requires.
            if (! UIManager.Instance.NeedStopTime())
                TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);

            if (needRewardDisplayOverCB)
            {
                needRewardDisplayOverCB = false;
            }
        }

        void _UpdateTimeButtonVisualState(ETimeButtonState state)
        {
            // All three buttons are reset to white first, so only the selected one ends up tinted.
            img_ff.color = Color.white;
            img_pause.color = Color.white;
            img_normal.color = Color.white;

            switch (state)
            {
                case ETimeButtonState.PLAY:
                    img_normal.color = new Color(0.2f, 0.8f, 1f);          
                    break;
                case ETimeButtonState.PAUSE:
                     img_pause.color = new Color(0.2f, 0.8f, 1f);
                    break;
                case ETimeButtonState.ACCELERATE:
                     img_ff.color = new Color(0.2f, 0.8f, 1f);
                    break;
            }
        }



    }

    /// <summary>
    /// Inspector-serializable group of UI references for one region's bar: its name, bar images and
    /// count label. Range limits regionId to 1 through 6 in the inspector.
    /// </summary>
    [System.Serializable]
    public class DescriptionPanelCCP
    {
        [Range(1, 6)]
        public int regionId;
        public Text regionName;
        public Image barBackground;
        public Image barForeground;
        public Text labCount;
    }
}
