using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Data;
using Assets.Script.Manager;
using Assets.Script.Localization;

namespace Assets.Script.UI {
    public class Panel_SubInfo1 : MonoBehaviour {

        /// <summary>
        /// y of the first card. Each further card sits newsHeight lower.
        /// </summary>
        private const float firstY = -45f;
        // circle radius of help-lines
        private const float radius = 370f;
        // help-lines's height
        private const float newsHeight = 89f;

        public LocTypeStruct[] localIdList;
        public ColorTypeStruct[] colorTypeList;

        public Dictionary<ELocType, string> locDic = new Dictionary<ELocType, string>();
        public Dictionary<ENewsType, string> colorDic = new Dictionary<ENewsType, string>();

        private Color redBg = new Color(80.0f / 255.0f, 0.0f / 255.0f, 0.0f / 255.0f, 1.0f);
        private Color redTxt = new Color(255.0f / 255.0f, 98.0f / 255.0f, 98.0f / 255.0f, 1.0f);
        private Color blueBg = new Color(0.0f / 255.0f, 63.0f / 255.0f, 80.0f / 255.0f, 1.0f);
        private Color blueTxt = new Color(36.0f / 255.0f, 203.0f / 255.0f, 244.0f / 255.0f, 1.0f);

        public GameObject worldInfo;
        public GameObject localInfo;
        public Text newsTitle;

        public GameObject localRed;
        public GameObject localBlue;

        public GameObject worldRed;
        public GameObject worldBlue;

        public GameObject regionBar_ems;
        public GameObject regionBar_aws;
        public GameObject regionBar_lab;

        public GameObject regionTempSpeed;
        public GameObject worldTempSpeed;

        public GameObject regionAwsSpeed;
        public GameObject regionLabSpeed;
        public GameObject worldAwsSpeed;

        // Only used for world level
        private Dictionary<int, float> maxEmsForRegion;
        /// <summary>
        /// Never reset, so across repeated Initialize calls it keeps the largest sum seen.
        /// </summary>
        private float maxmaxEms = 0.0f;

        // Get current game mode from parentPanel, if variable is changed, CHANGE IN PANEL_INFO ALSO
        public Panel_Info parentPanel;
        private Region currentRegion;
        private float worldRsch;
        private bool isWorld;

        /* used to handle scroll view */
        bool isStartDrag = false;
        // GameObject that handles help-lines and text

        public GameObject newsListObj;
        // RectTransform of newsListObj
        public RectTransform newsListTran;
        // Value of y when scroll view's 'y' hits bottom or top, used to detect when to adjust
        public float eqY;
        // The x value scroll view's content eventually settle down on
        public float eqX;
        // Difference between current and previous y value of the content
        private float diffY;
        // y coordinate of content at the previous iteration
        private float prevY;
        // Speed threshold when to adjust scroll view's 'y'
        public float speedThreshold;
        // Threshold of difference between current and target y value
        public float diffThreshold;
        // adjustSpeed controls how fast scroll view adjusts its 'y' when it gives up
        public float adjustSpeed;
        // Speed of the scroll view
        private float curSpeed;
        // Current 'y' value of the content
        private float curPos;
        // Previous 'y' value of the content
        private float prevPos;
        // If 'y' is more than contentPosBottom, list of news hits bottom
        private float contentPosBottom;

        public GameObject scrollView;

        // Target 'y' value the content settles on
        private float targetPos;

        // newsList contains information that the newsCount needs to correctly update its info
        private List<TopNews> newsList = new List<TopNews>();

        // Scroll view always make gameobjects inside it aligned, this list helps detect and store actual y value of each gameobject to adjust their x value based on y
        private List<float> prevYList = new List<float>();

        private bool objSettled = true;
        // newsCount denotes when a number of news is added at the end, after update update local newsCount
        private int newsCount = 1;
        // This index always increments when the content is moving down by one card
        private int newNewsIndex = 7;
        // This index always decrements when the content is moving up by one card
        private int oldNewsIndex = -1;
        // Pred-declared index denotes which card is on the top
        private int topShowIndex;
        // Pred-declared index denotes which card is on the bottom, all in-between cards will show on the screen
        private int botShowIndex = 4;
        
        // newsCards stores all 7 news cards in scroll view
        public List<GameObject> newsCards = new List<GameObject>();


        void Start() {

        }

        void Awake() {


        }

        // Initialize all values required to create panel, and create panel
        public void Initialize() {
            // Mode and region are read only here, so Initialize must be called again after the
            // parent panel changes them.
            isWorld = parentPanel.isWorld;
            currentRegion = parentPanel.currentRegion;
            // Fill in news localization feed and colors for each news type
            for(int i = 0; i < localIdList.Length; i++) {
                // Entries persist across calls and the first entry per type wins. Later duplicates
                // in the inspector lists are ignored.
                if (!locDic.ContainsKey(localIdList[i].type)) {
                    locDic.Add(localIdList[i].type, localIdList[i].locId);
                }
            }
            for (int i = 0; i < colorTypeList.Length; i++) {
                if (!colorDic.ContainsKey(colorTypeList[i].type)) {
                    colorDic.Add(colorTypeList[i].type, colorTypeList[i].color);
                }
            }
            // Must run before the fill methods, which divide by maxmaxEms and maxEmsForRegion.
            GetMaxEms();
            worldInfo.gameObject.SetActive(isWorld);
            localInfo.gameObject.SetActive(!isWorld);
            if (!isWorld) {
                InitializeRegionData();
            } else {
                InitializeWorldData();
            }
            localRed.transform.FindChild("Text").GetComponent<Text>().text =
                        string.Format(LocalizationManager.Instance.GetText("LOC_Stat_UI_Local_Content"),
                        LocalizationManager.Instance.GetText("LOC_UI_Ability_Attri_1"));
            localBlue.transform.FindChild("RegionBar_aws").transform.FindChild("Text").GetComponent<Text>().text =
                        string.Format(LocalizationManager.Instance.GetText("LOC_Stat_UI_Local_Content"),
                        LocalizationManager.Instance.GetText("LOC_UI_Ability_Attri_2"));
            worldRed.transform.FindChild("Text").GetComponent<Text>().text =
                        string.Format(LocalizationManager.Instance.GetText("LOC_Stat_UI_World_Content"),
                        LocalizationManager.Instance.GetText("LOC_UI_Ability_Attri_1"));
            worldBlue.transform.FindChild("Text").GetComponent<Text>().text =
                        string.Format(LocalizationManager.Instance.GetText("LOC_Stat_UI_World_Content"),
                        LocalizationManager.Instance.GetText("LOC_UI_Ability_Attri_2"));

            if (isWorld) {
                newsTitle.text = string.Format(
                    LocalizationManager.Instance.GetText("LOC_Stat_UI_World_Content"),
                    LocalizationManager.Instance.GetText("LOC_Stat_UI_TopNews"));
            } else {
                newsTitle.text = string.Format(
                    LocalizationManager.Instance.GetText("LOC_Stat_UI_Local_Content"),
                    LocalizationManager.Instance.GetText("LOC_Stat_UI_TopNews"));
            }

            // Children 3 to 8 of the world bars are the six region rows, matching the i + 3 used
            // in FillWorldEms and FillWorldAws. Their labels use abbreviation keys 1 to 6.
            for (int i = 1; i < 7; i++) {
                worldRed.transform.GetChild(i+2).transform.FindChild("Text").GetComponent<Text>().text =
                    LocalizationManager.Instance.GetText("LOC_UI_Ability_Tab_Abbr_" + i.ToString());
                worldBlue.transform.GetChild(i + 2).transform.FindChild("Text").GetComponent<Text>().text =
                    LocalizationManager.Instance.GetText("LOC_UI_Ability_Tab_Abbr_" + i.ToString());
            }
        }

        // Get max Ems for each region and for whole world
        private void GetMaxEms() {
            maxEmsForRegion = new Dictionary<int, float>();
            float sum = 0.0f;
            int index = 1;
            // Cities are expected sorted by BelongRegion, with regions numbered from 1 and
            // appearing consecutively. Every change of BelongRegion is taken as the next region,
            // whatever its number.
            List<RegionCityStatic> tempList = StaticDataManager.Instance.Filter<RegionCityStatic>(obj => true);
            foreach (var tempCity in tempList) {
                if (tempCity.BelongRegion == index) {
                    sum += tempCity.FinalPollution;
                }
                else {
                    ++index;
                    // maxmaxEms is the largest per-region sum and sets the reference length for
                    // every pollution bar.
                    if (maxmaxEms < sum) {
                        maxmaxEms = sum;
                    }
                    // Keys are the region id minus one. The sum for region 1 is stored under key 0
                    // when the first region-2 city is reached, and FillWorldEms reads keys 0 to 5.
                    maxEmsForRegion.Add(index - 2, sum);
                    // Stops at the first city of region 7, whose pollution is not added.
                    if (index == 7) {
                        // Got all the pollutions of cities that belong to each region, escape the loop
                        break;
                    }
                    sum = tempCity.FinalPollution;
                }
            }
            // Stores the sum still held after the loop under the next key.
            ++index;
            maxEmsForRegion.Add(index - 2, sum);
        }

        // Initialize values required to create region data
        private void InitializeRegionData() {
            FillRegionEms();
            FillRegionAws();
            FillRegionTemp();
            FillRegionResch();
            FillScrollNews();
        }

        // Initialize values required to create world data
        private void InitializeWorldData() {
            FillWorldEms();
            FillWorldAws();
            FillWorldTemp();
            FillWorldResch();
            FillScrollNews();
        }

        // Fill values into world bars
        private void FillWorldEms() {
            for (int i = 0; i < 6; i++) {
                Image ems = worldRed.transform.GetChild(i + 3).transform.FindChild("Value").GetComponent<Image>();
                Image barBg = worldRed.transform.GetChild(i + 3).transform.FindChild("bg_prgsbar").GetComponent<Image>();
                Region tempRegion = null;
                // Region ids 1 to 6 must be present. A missing one leaves tempRegion null, and the
                // next line throws.
                WorldManager.Instance.GetRegionDictionary().TryGetValue(i + 1, out tempRegion);
                float tempPP = tempRegion.GetRegionPollutionPoints();
                if (tempRegion.GetRegionDestroyed() == true) {
                    tempPP = 0;
                }
                // Let all region-bar-bgs to have length according to their max pp value
                // 85f is the minimum size, 367 is the range allowed if max pp is equal to the overall max pp per region
                Vector2 barBgSize = barBg.GetComponent<RectTransform>().sizeDelta;
                // For example, a region max of 500 against an overall max of 1000 gives 0.5 * 367
                // + 85 = 268.5.
                barBgSize.x = Mathf.Clamp01(maxEmsForRegion[i] / maxmaxEms) * 367f + 85f;
                barBg.GetComponent<RectTransform>().sizeDelta = barBgSize;
                // Since length from 0 to the min length of the bar is fixed to 85f, subtract 85 and multiply 0.55
                float tempAmount = Mathf.Clamp01(tempPP / maxEmsForRegion[i]);
                Vector2 tempDelta = ems.GetComponent<RectTransform>().sizeDelta;
                // Continuing that example, a full bar is (268.5 - 85) * 0.55, about 100.9 wide.
                // The fill share is current pollution over this region's own max.
                tempDelta.x = (barBgSize.x - 85.0f) * 0.55f * tempAmount;
                ems.GetComponent<RectTransform>().sizeDelta = tempDelta;
            }
        }

        // Fill values into region bars
        private void FillRegionEms() {
            Image ems = regionBar_ems.transform.FindChild("Value").GetComponent<Image>();
            Image barBg = regionBar_ems.transform.FindChild("bg_prgsbar").GetComponent<Image>();
            float tempPP = currentRegion.GetRegionPollutionPoints();
            float totalPP = currentRegion.GetRegionTotalPollutionPoints();
            if (currentRegion.GetRegionDestroyed() == true) {
                tempPP = 0;
            }
            // Let barBg to have length according to its max pp value
            barBg.fillAmount = Mathf.Clamp01(totalPP / maxmaxEms);
            Vector2 barBgSize = barBg.GetComponent<RectTransform>().sizeDelta;
            // For example, a total of 300 against an overall max of 1200 gives 0.25 * 367 + 85 =
            // 176.75.
            barBgSize.x = Mathf.Clamp01(totalPP / maxmaxEms) * 367.0f + 85.0f;
            barBg.GetComponent<RectTransform>().sizeDelta = barBgSize;
            // Fill in ems's rect size to represent by width
            float tempAmount = Mathf.Clamp01(tempPP / totalPP);
            Vector2 tempDelta = ems.GetComponent<RectTransform>().sizeDelta;
            // The region view scales by 0.63 where the world view uses 0.55. With the example
            // above, a full bar is 91.75 * 0.63, about 57.8.
            tempDelta.x = (barBgSize.x - 85.0f) * 0.63f * tempAmount;
            ems.GetComponent<RectTransform>().sizeDelta = tempDelta;
        }

        // Fill in awareness value into region data
        private void FillRegionAws() {
            Image tempBar = regionBar_aws.transform.FindChild("Value").GetComponent<Image>();
            float tempAwareness = currentRegion.GetAwarenessStatsForHUD();

            // HUD CCS
            tempBar.fillAmount = Mathf.Clamp01(tempAwareness);

            // lab CCS
            int leolabCnt = currentRegion.GetLeoLabCount();

            // Keys 0, 1, 2 and so on follow the enumeration order of sourceNodeDictionary,
            // counting only sources on the leolab list.
            Dictionary<int, SourceNode> leolabDic = new Dictionary<int, SourceNode>();
            int i = 0;
            foreach (SourceNode source in currentRegion.sourceNodeDictionary.Values) {
                if (WorldManager.Instance.PM_GetLeoLabList().Contains(source.m_sourceId)) {
                    leolabDic.Add(i++, source);
                }
            }

            for (int j = 0; j < 3; j++) // max 3 leolabs
            {
                // Children 2 to 4 of regionBar_lab hold the three name labels.
                Text leolabText = regionBar_lab.transform.GetChild(j + 2).GetComponent<Text>();

                // Assumes GetLeoLabCount does not exceed the number of sources found above, or
                // leolabDic[j] throws.
                if (j < leolabCnt) {
                    leolabText.text = LocalizationManager.Instance.GetText("LOC_City_" + leolabDic[j].m_sourceId).ToString();
                    leolabText.gameObject.SetActive(true);
                }
                else {
                    leolabText.gameObject.SetActive(false);
                }
            }

            if (leolabCnt == 0)
                regionBar_lab.gameObject.SetActive(false);
            else
                regionBar_lab.gameObject.SetActive(true);

        }

        // Fill in temperature data of region
        private void FillRegionTemp() {
            Text tempText = regionTempSpeed.transform.FindChild("Text").GetComponent<Text>();
            // Only the first GlobalTableStatic row is read, so the table must hold at least one
            // row.
            List<GlobalTableStatic> staticList = StaticDataManager.Instance.Filter<GlobalTableStatic>(obj => true);
            // Calculate the value using the calculation in worldManager
            float regionPP = currentRegion.GetRegionPollutionPoints();
            float totalPP = WorldManager.Instance.PollutionAmount;
            float maxCarbonAmount = staticList[0].MaxCarbonAmount;
            float maxTempC = staticList[0].MaxTempature - staticList[0].InitialTempature;
            float currentStoredCarbon = WorldManager.Instance.GetStoredCarbonThisTurn;
            float speed = 0f;
            // With no total pollution the speed stays 0 instead of dividing by zero.
            if (totalPP != 0) {
                // The region's share of total pollution scales the world rate. For example, 200 of
                // 1000, stored carbon 50 of max 500 and a range of 4 give 12 * 0.2 * 0.1 * 4 =
                // 0.96.
                speed = 12f * (regionPP / totalPP) * currentStoredCarbon / maxCarbonAmount * maxTempC;
            }
            tempText.text = "+" + speed.ToString("F2");
            bool isEmptyText = false;
            // Anything that rounds to 0.00 shows the TextNA object instead of the number and unit.
            if (speed.ToString("F2") == "0.00") {
                isEmptyText = true;
            }
            regionTempSpeed.transform.FindChild("TextUnit").gameObject.SetActive(!isEmptyText);
            regionTempSpeed.transform.FindChild("Text").gameObject.SetActive(!isEmptyText);
            regionTempSpeed.transform.FindChild("TextNA").gameObject.SetActive(isEmptyText);
        }

        // Fill in research data of region
        private void FillRegionResch() {
            Text awsText = regionBar_aws.transform.FindChild("AwsSpeed").transform.FindChild("Text").GetComponent<Text>();
            Text lebText = regionBar_lab.transform.FindChild("AwsSpeed").transform.FindChild("Text").GetComponent<Text>();
            List<GlobalTableStatic> staticList = StaticDataManager.Instance.Filter<GlobalTableStatic>(obj => true);
            // Calculate the value using the calculation in worldManager
            float costPerSource = staticList[0].PerBudgetResearchAwareness;
            float modifiedInitialBudget = 0;
            switch (WorldManager.Instance.CurrentGamePhase) {
                case GamePhase.Phase1:
                    modifiedInitialBudget = staticList[0].P1PerBudgetModify;
                    break;
                case GamePhase.Phase2:
                    modifiedInitialBudget = staticList[0].P2PerBudgetModify;
                    break;
                case GamePhase.Phase3:
                case GamePhase.Phase4:
                case GamePhase.NONE:
                    modifiedInitialBudget = staticList[0].P3PerBudgetModify;
                    break;
            }
            float bioccsFullBudget = staticList[0].BioccsFullBudget;
            float currentAwareness = currentRegion.GetAwarenessStatsForHUD();
            float maxAwareness = currentRegion.MaxAwareness;
            // The ratio is multiplied by 100 and clamped, so each speed ranges from 0 to 12. For
            // example, ccsFromHud 0.5 with a full budget of 100 gives 12 * 0.5 = 6.00.
            float hudSpeed = 12f * Mathf.Clamp01((currentRegion.ccsFromHud) / bioccsFullBudget * 100f);
            float labSpeed = 12f * Mathf.Clamp01((currentRegion.ccsFromLab) / bioccsFullBudget * 100f);
            // A destroyed region has no research speed
            if(currentRegion.GetRegionDestroyed() == true) {
                hudSpeed = 0;
                labSpeed = 0;
            }
            awsText.text = "+" + hudSpeed.ToString("F2");
            bool isEmptyText = false;
            if (hudSpeed.ToString("F2") == "0.00") {
                isEmptyText = true;
            }
            regionAwsSpeed.transform.FindChild("Text").gameObject.SetActive(!isEmptyText);
            regionAwsSpeed.transform.FindChild("TextUnit").gameObject.SetActive(!isEmptyText);
            regionAwsSpeed.transform.FindChild("TextNA").gameObject.SetActive(isEmptyText);
            isEmptyText = false;
            if (labSpeed.ToString("F2") == "0.00") {
                isEmptyText = true;
            }
            lebText.text = "+" + labSpeed.ToString("F2");
            regionBar_lab.transform.FindChild("AwsSpeed").transform.FindChild("Text").gameObject.SetActive(!isEmptyText);
            regionBar_lab.transform.FindChild("AwsSpeed").transform.FindChild("TextUnit").gameObject.SetActive(!isEmptyText);
            regionBar_lab.transform.FindChild("AwsSpeed").transform.FindChild("TextNA").gameObject.SetActive(isEmptyText);

            // Speeds are filled every time but shown only once CCP has started.
            if (WorldManager.Instance.IsCCPStart == true) {
                regionBar_lab.transform.FindChild("AwsSpeed").gameObject.SetActive(true);
                regionBar_aws.transform.FindChild("AwsSpeed").gameObject.SetActive(true);
            } else {
                regionBar_lab.transform.FindChild("AwsSpeed").gameObject.SetActive(false);
                regionBar_aws.transform.FindChild("AwsSpeed").gameObject.SetActive(false);
            }
        }

        // Reset varaibles required to create news
        private void ResetNewsVar() {
            prevYList.Clear();
            curSpeed = 0;
            curPos = 0;
            prevPos = 0;
            contentPosBottom = 0;
            targetPos = 0;
            newsCount = 1;
            newNewsIndex = 7;
            oldNewsIndex = -1;
            topShowIndex = 0;
            botShowIndex = 4;

            for (int i = 0; i < 7; ++i) {
                // Restores sibling order so child i is card i again, laid out from firstY in
                // 89-unit steps: -45, -134, -223 and so on.
                newsCards[i].transform.SetSiblingIndex(i);
                // The 89 here and in Update must stay equal to newsHeight.
                newsCards[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(newsCards[i].GetComponent<RectTransform>().anchoredPosition.x, firstY - (i * 89));
            }

            newsList.Clear();
            for (int i = 0; i < 7; i++) {
                // All cards start hidden. FillNews activates only those that get news, so with
                // fewer than seven news the rest stay hidden.
                newsListObj.transform.GetChild(i).gameObject.SetActive(false);
            }
            for (int i = 0; i < WorldManager.Instance.topNewsList.Count; i++) {
                TopNews temp = WorldManager.Instance.topNewsList[i];
                // The region view takes non-world news for the current region. News of type
                // COP_SCENARIO2_WORLD is taken in either view.
                if ((!isWorld && temp.GetNewsArea() != ENewsArea.WORLD && temp.GetRegionId() == currentRegion.regionId) || temp.GetLocType() == ELocType.COP_SCENARIO2_WORLD) {
                    newsList.Add(temp);
                }
                // If it's a world news or a COP news, we put it into the newsList if it's a world view
                else if (isWorld && temp.GetNewsArea() != ENewsArea.REGION) {
                    newsList.Add(temp);
                }
            }
            newsCount = newsList.Count;
            if (newsCount > 5) {
                // Five cards fit in the view, so the content can scroll by the overflow. For
                // example, 8 news gives 3 * 89 = 267.
                contentPosBottom = (newsCount - 5) * newsHeight;
            } else {
                contentPosBottom = 0;
            }
            Vector2 tempVec = newsListObj.GetComponent<RectTransform>().sizeDelta;
            // Content height is one card height per news, so the ScrollRect's range matches the
            // whole list even though only seven cards exist.
            tempVec.y = newsCount * 89;
            newsListObj.GetComponent<RectTransform>().sizeDelta = tempVec;
            newsListTran.anchoredPosition = new Vector2(newsListTran.anchoredPosition.x, 0);
            // The snapshot is taken after the content is moved back to 0, so DealWithNews starts
            // from the reset positions.
            for (int i = 0; i < 7; i++) {
                prevYList.Add(newsListObj.transform.GetChild(i).transform.localPosition.y);
            }
            prevY = newsListTran.anchoredPosition.y;
        }

        // Fill in news data if region or world has news
        private void FillScrollNews() {
            ResetNewsVar();
            for (int i = 0; i < newsList.Count; i++) {
                // Only seven cards exist. Later entries are loaded by Update as cards are
                // recycled, starting at newNewsIndex 7.
                if (i == 7) {
                    break;
                }
                TopNews news = newsList[i];
                GameObject newsCard = newsListObj.transform.GetChild(i).gameObject;
                FillNews(newsCard, news);
            }

        }

        // Actually fill in news data in each news card: set text and date, call function that decides which color to use
        private void FillNews(GameObject newsCard, TopNews news) {
            newsCard.gameObject.SetActive(true);

            ENewsType newsType = news.GetNewsType();
            ELocType locType = news.GetLocType();
            ENamePosition namePos = news.GetNamePos();
            DateTime date = news.GetDateTime();
            // Month names come from localization keys numbered by month, 1 to 12.
            string month = LocalizationManager.Instance.GetText("LOC_MONTH_" + date.Month);
            string year = String.Format("{0:yyyy}", date);
            string firstName = string.Empty, secondName = string.Empty;
            // Names are localized here. Only one or two names are used, and any other count leaves
            // both empty.
            if (news.GetLocName() != null && news.GetLocName().Count != 0) {
                if (news.GetLocName().Count == 1) {
                    firstName = news.GetLocName()[0];
                    firstName = LocalizationManager.Instance.GetText(firstName);
                } else if (news.GetLocName().Count == 2) {
                    firstName = news.GetLocName()[0];
                    firstName = LocalizationManager.Instance.GetText(firstName);
                    secondName = news.GetLocName()[1];
                    secondName = LocalizationManager.Instance.GetText(secondName);
                }
            }
            
            string newsText = string.Empty;
            if (namePos == ENamePosition.NONE) {
                firstName = string.Empty;
                secondName = string.Empty;
            }
            // Phase change news uses its first name unlocalized and needs at least one name.
            if (locType == ELocType.PHASE_CHANGE) {
                firstName = news.GetLocName()[0];
                secondName = string.Empty;
            }
            // The number of format arguments follows which names are non-empty. locDic needs an
            // entry for every loc type that can appear, or the lookup throws.
            if (secondName != string.Empty) {
                newsText = string.Format(LocalizationManager.Instance.GetText(locDic[locType]), firstName, secondName); ;
            }
            else if (firstName != string.Empty) {
                newsText = string.Format(LocalizationManager.Instance.GetText(locDic[locType]), firstName);
            }
            else {
                newsText = string.Format(LocalizationManager.Instance.GetText(locDic[locType]));
            }

            // Types A and B show the blue text, C and D the red. Any other type leaves both texts
            // as they were on the recycled card.
            switch (newsType) {
                case ENewsType.A:
                case ENewsType.B:
                    SetNewsColor(newsCard, colorDic[newsType]);
                    newsCard.transform.FindChild("Text_blue").GetComponent<Text>().text = newsText;
                    newsCard.transform.FindChild("Text_blue").gameObject.SetActive(true);
                    newsCard.transform.FindChild("Text_red").gameObject.SetActive(false);
                    break;
                case ENewsType.C:
                case ENewsType.D:
                    SetNewsColor(newsCard, colorDic[newsType]);
                    newsCard.transform.FindChild("Text_red").GetComponent<Text>().text = newsText;
                    newsCard.transform.FindChild("Text_red").gameObject.SetActive(true);
                    newsCard.transform.FindChild("Text_blue").gameObject.SetActive(false);
                    break;
            }
            newsCard.transform.FindChild("Date").transform.FindChild("Text").GetComponent<Text>().text = month + " " + year;
        }

        // Set news's color type
        private void SetNewsColor(GameObject newsCard, string name) {
            GameObject child = null;
            // The first two children of a card are the color variants. The one whose name equals
            // the color string is shown.
            for (int i = 0; i < 2; i++) {
                child = newsCard.transform.GetChild(i).gameObject;
                if (child.name == name) {
                    child.gameObject.SetActive(true);
                } else {
                    child.gameObject.SetActive(false);
                }
            }

            child = newsCard.transform.FindChild("Date").gameObject;
            // Only the exact string "red" gives red date colors, and any other value gives blue.
            if (name == "red") {
                child.transform.FindChild("Image").GetComponent<Image>().color = redBg;
                child.transform.FindChild("Text").GetComponent<Text>().color = redTxt;
            } else {
                child.transform.FindChild("Image").GetComponent<Image>().color = blueBg;
                child.transform.FindChild("Text").GetComponent<Text>().color = blueTxt;
            }
        }

        // Fill in world data
        private void FillWorldAws() {
            // Reset first because it is summed over regions below and then read by FillWorldResch,
            // which must run after this method.
            worldRsch = 0f;
            List<GlobalTableStatic> staticList = StaticDataManager.Instance.Filter<GlobalTableStatic>(obj => true);
            // Calculate the value using the calculation in worldManager
            float costPerSource = staticList[0].PerBudgetResearchAwareness;
            float modifiedInitialBudget = 0;
            switch (WorldManager.Instance.CurrentGamePhase) {
                case GamePhase.NONE:
                case GamePhase.Phase1:
                    modifiedInitialBudget = staticList[0].P1PerBudgetModify;
                    break;
                case GamePhase.Phase2:
                    modifiedInitialBudget = staticList[0].P2PerBudgetModify;
                    break;
                case GamePhase.Phase3:
                case GamePhase.Phase4:
                    modifiedInitialBudget = staticList[0].P3PerBudgetModify;
                    break;
            }
            float bioccsFullBudget = staticList[0].BioccsFullBudget;
            for (int i = 0; i < 6; i++) {
                Image rschs = worldBlue.transform.GetChild(i + 3).transform.FindChild("Value").GetComponent<Image>();
                Region tempRegion = null;
                WorldManager.Instance.GetRegionDictionary().TryGetValue(i + 1, out tempRegion);
                float awarenessAmount = tempRegion.GetAwarenessStatsForHUD();
                int leolabCnt = tempRegion.GetLeoLabCount();
                float maxAwareness = tempRegion.MaxAwareness;
                if (tempRegion.GetRegionDestroyed() == false) {
                    // Each live region adds up to 12, so the world total ranges from 0 to 72.
                    // Destroyed regions add nothing, though their awareness bar is still filled.
                    worldRsch += (12f * Mathf.Clamp01((tempRegion.ccsFromHud + tempRegion.ccsFromLab) / bioccsFullBudget * 100f));
                }
                rschs.fillAmount = Mathf.Clamp01(awarenessAmount);
            }
        }

        // Fill in world temperature data
        private void FillWorldTemp() {
            Text tempText = worldTempSpeed.transform.FindChild("Text").GetComponent<Text>();
            List<GlobalTableStatic> staticList = StaticDataManager.Instance.Filter<GlobalTableStatic>(obj => true);
            // Calculate the value using the calculation in worldManager
            float maxCarbonAmount = staticList[0].MaxCarbonAmount;
            float maxTempC = staticList[0].MaxTempature - staticList[0].InitialTempature;
            float currentStoredCarbon = WorldManager.Instance.GetStoredCarbonThisTurn;
            // Unlike the region value there is no share factor. For example, stored carbon 50 of
            // max 500 and a range of 4 give 12 * 0.1 * 4 = 4.80.
            float speed = 12f * currentStoredCarbon/ maxCarbonAmount* maxTempC;
            tempText.text = "+" + speed.ToString("F2");
            bool isEmptyText = false;
            if (speed.ToString("F2") == "0.00") {
                isEmptyText = true;
            }
            worldTempSpeed.transform.FindChild("Text").gameObject.SetActive(!isEmptyText);
            worldTempSpeed.transform.FindChild("TextUnit").gameObject.SetActive(!isEmptyText);
            worldTempSpeed.transform.FindChild("TextNA").gameObject.SetActive(isEmptyText);
        }

        // Fill in world research data
        private void FillWorldResch() {
            Text tempText = worldAwsSpeed.transform.FindChild("Text").GetComponent<Text>();
            tempText.text = "+" + worldRsch.ToString("F2");
            bool isEmptyText = false;
            if (worldRsch.ToString("F2") == "0.00") {
                isEmptyText = true;
            }
            worldAwsSpeed.transform.FindChild("TextUnit").gameObject.SetActive(!isEmptyText);
            worldAwsSpeed.transform.FindChild("Text").gameObject.SetActive(!isEmptyText);
            worldAwsSpeed.transform.FindChild("TextNA").gameObject.SetActive(isEmptyText);
            if (WorldManager.Instance.IsCCPStart == true) {
                worldAwsSpeed.gameObject.SetActive(true);
            } else {
                worldAwsSpeed.gameObject.SetActive(false);
            }
        }

        // Update which cards are showing on the screen (from top to bottom)
        private void UpdateShowingIndex() {
            // Gives the top card's index in the seven-card ring. For example, y 400 gives
            // floor(4.49) = 4, and y 700 gives 7 % 7 = 0. Negative y from over-scrolling above the
            // top becomes 0.
            topShowIndex = Mathf.FloorToInt(newsListTran.anchoredPosition.y / newsHeight) % 7;
            if (topShowIndex < 0) {
                topShowIndex = 0;
            }
            // Five cards are visible, so the bottom one is four slots after the top in the ring.
            botShowIndex = (topShowIndex + 4) % 7;
            // Past the last full page, the bottom card is the last news. For example, 10 news
            // gives 10 % 7 - 1 = 2.
            if (newsListTran.anchoredPosition.y > newsHeight * (newsCount - 5)) {
                botShowIndex = newsCount % 7 - 1;
            }
        }

        // This function extracts int value of the fifth character of gameobject's names
        private int ExtractIntFromString(string str) {
            // Convert.ToInt16 on a char yields its UTF-16 code, so subtracting '0' turns a digit
            // into its value. Card names need a single digit 0 to 6 as their fifth character, and
            // a name shorter than five characters throws.
            return Convert.ToInt16(str[4]) - Convert.ToInt16('0');
        }

        // Update is called once per frame
        void Update() {
            // Update 
            UpdateShowingIndex();
            curPos = newsListTran.anchoredPosition.y;
            // Scrolling up or down and the content width is larger than scroll view
            if (newsCount > 7) {
                // Cards are recycled only when there is more news than the seven pooled cards.
                GameObject first = newsListObj.transform.GetChild(0).gameObject;
                GameObject last = newsListObj.transform.GetChild(6).gameObject;
                int firstVal = ExtractIntFromString(first.name);
                int lastVal = ExtractIntFromString(last.name);
                // Scrolling up
                if (((topShowIndex + 7 - firstVal) % 7 > 1) && (curSpeed > 0)) {
                    // The enclosing check means the content is moving up and the top card's ring
                    // index lags the top visible slot by two or more, so child 0 is off screen
                    // above and can be recycled to the bottom.
                    GameObject tempNewsObj = newsListObj.transform.GetChild(0).gameObject;
                    Vector2 nextPosY = newsListObj.transform.GetChild(6).GetComponent<RectTransform>().anchoredPosition;
                    // Recycle only while a slot remains below the last card. With 10 news the
                    // bound is -890.5, so a card may land at slot 9 (y -846) but never at slot 10
                    // (y -935).
                    if (nextPosY.y - newsHeight > -newsCount * 89 + 44 - 44.5f) {
                        tempNewsObj.transform.SetAsLastSibling();
                        // After SetAsLastSibling the previous last card is child 5, so the moved
                        // card goes one card height below it.
                        tempNewsObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(newsListObj.transform.GetChild(5).GetComponent<RectTransform>().anchoredPosition.x, newsListObj.transform.GetChild(5).GetComponent<RectTransform>().anchoredPosition.y - newsHeight);
                        oldNewsIndex = oldNewsIndex + 1;
                        // newNewsIndex and oldNewsIndex move in step and stay 8 apart, so the
                        // seven cards always show list entries oldNewsIndex+1 through
                        // newNewsIndex-1.
                        FillNews(tempNewsObj, newsList[newNewsIndex++]);
                        // prevYList is shifted the same way as the siblings so that entry i keeps
                        // tracking child i.
                        for (int i = 0; i < 6; i++) {
                            prevYList[i] = prevYList[i + 1];
                        }
                        prevYList[6] = prevYList[5] - newsHeight;
                    }
                }
                // Scrolling down
                else if (((lastVal + 7 - botShowIndex) % 7 > 1) && (curSpeed < 0)) {
                    // Mirror of the case above: the content is moving down and the bottom card has
                    // fallen two or more slots behind, so child 6 is moved to the top.
                    GameObject tempNewsObj = newsListObj.transform.GetChild(6).gameObject;
                    // Recycle only while child 0 sits below the top slot. The first slot's y is
                    // -45, and -45 + 89 is positive, so this stops once the first news is at the
                    // top.
                    if (newsListObj.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition.y + newsHeight < 0) {
                        tempNewsObj.transform.SetAsFirstSibling();
                        // After SetAsFirstSibling the previous first card is child 1, so the moved
                        // card goes one card height above it.
                        tempNewsObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(newsListObj.transform.GetChild(1).GetComponent<RectTransform>().anchoredPosition.x, newsListObj.transform.GetChild(1).GetComponent<RectTransform>().anchoredPosition.y + newsHeight);
                        newNewsIndex = newNewsIndex - 1;
                        FillNews(tempNewsObj, newsList[oldNewsIndex--]);
                        for (int i = 6; i > 0; i--) {
                            prevYList[i] = prevYList[i - 1];
                        }
                        prevYList[0] = prevYList[1] + newsHeight;
                    }
                }
            }
            // When we don't know how scroll view was 'inertia'ed, we rely on calculation
            // to stop content in the middle
            if (Mathf.Abs(curPos - targetPos) > diffThreshold && Mathf.Abs(curSpeed) < speedThreshold && !isStartDrag) {
                // Snapping runs only when the user is not dragging, the content is slower than
                // speedThreshold and it is farther than diffThreshold from the target, so it does
                // not fight a drag. Each frame moves at most adjustSpeed units per second and is
                // clamped so it never passes the target.
                float diff = Time.deltaTime * adjustSpeed;
                // When curPos is on top of the content
                if (curPos < 0) {
                    targetPos = 0;
                    curPos += diff;
                    if (curPos > targetPos) {
                        curPos = targetPos;
                    }
                }
                // When curPos is on the bottom of the content
                else if (curPos > contentPosBottom) {
                    targetPos = 0;
                    curPos -= diff;
                    if (curPos < targetPos) {
                        curPos = targetPos;
                    }
                }
                // Otherwise
                else {
                    // Snaps to the nearest multiple of the card height. At 200 the remainder 22 is
                    // at most 44.5, so the target is 178. At 230 the remainder 52 gives 267.
                    if (curPos % newsHeight > (newsHeight / 2f)) {
                        targetPos = curPos - curPos % newsHeight + newsHeight;
                        curPos += diff;
                        if (curPos > targetPos) {
                            curPos = targetPos;
                        }
                    }
                    else if (curPos % newsHeight <= (newsHeight / 2f)) {
                        targetPos = curPos - curPos % newsHeight;
                        curPos -= diff;
                        if (curPos < targetPos) {
                            curPos = targetPos;
                        }
                    }
                    else {
                        Debug.LogWarning("curPos = " + curPos);
                    }
                }
                newsListTran.anchoredPosition = new Vector2(newsListTran.anchoredPosition.x, curPos);
                // Since curPos sometimes stacks at decimal values (.0001, .9999 less than whole numbers), it needs to be rounded.
                if (curPos == targetPos) {
                    // Inertia stays off after snapping so the ScrollRect does not move the content
                    // away again. OnBeginDrag turns it back on.
                    scrollView.GetComponent<ScrollRect>().inertia = false;
                    newsListTran.anchoredPosition = new Vector2(newsListTran.anchoredPosition.x, Mathf.RoundToInt(newsListTran.anchoredPosition.y));
                }
            }
            // Update curPos, curSpeed
            float tempPos = newsListTran.anchoredPosition.y;
            // Positive when the content moves up. It is read on the next frame to choose the
            // recycling direction and to decide when to snap.
            curSpeed = (tempPos - prevPos) / Time.deltaTime;
            prevPos = tempPos;
            // Update diffY -> Difference between newPos.y - oldPos.y
            float tempY = newsListTran.anchoredPosition.y;
            // diffY is added to every tracked card y in DealWithNews, so it is taken after this
            // frame's snapping move.
            diffY = tempY - prevY;
            prevY = tempY;
            // Actually deal with each news
            for (int i = 0; i < 7; i++) {
                GameObject tempNewsObj = newsListObj.transform.GetChild(i).gameObject;
                DealWithNews(tempNewsObj, i);
            }
        }

        // Deal with news, move its x value so that it follows circle's arc
        private void DealWithNews(GameObject tempNewsObj, int index) {
            float prevY = prevYList[index];
            float newY = prevY + diffY;
            // Beyond 320 from eqY the card keeps its last x. Since 320 is below the radius, the
            // square root never gets a negative argument.
            if (Mathf.Abs(newY - eqY) > 320f) {
                // The tracked y advances even for cards off the arc, so they take the right x when
                // they come back.
                prevYList[index] = newY;
            } else {
                // Places the card on a circle of radius 370 centred at (eqX + radius, eqY). At eqY
                // the card sits at eqX, and 222 away it shifts right by 370 - 296 = 74.
                float diffX = Mathf.Sqrt(Mathf.Pow(radius, 2) - Mathf.Pow(newY - eqY, 2));
                Vector2 tempPos = tempNewsObj.transform.localPosition;
                tempPos.x = eqX + radius - diffX;
                prevYList[index] = newY;
                tempNewsObj.transform.localPosition = tempPos;
            }
        }

        // Set scrollView to be inertia(default value) when dragging begins
        public void OnBeginDrag() {
            // Dragging turns inertia back on after snapping turned it off, and blocks snapping
            // until the drag ends.
            isStartDrag = true;
            scrollView.GetComponent<ScrollRect>().inertia = true;
        }

        // Control scroll view's inertia value and set objSettled variable to false so that it takes time to be in the middle (ADJUST)
        public void onEndDrag() {
            // Clearing isStartDrag lets Update snap the content once its speed falls below
            // speedThreshold.
            objSettled = false;
            isStartDrag = false;
        }
    }
}
