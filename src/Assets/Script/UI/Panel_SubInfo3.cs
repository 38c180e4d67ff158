/*
 * Fills an info panel that lists the cities of one region, or in world mode every region with its
 * small city plots, and lets the player pick a city and move the camera to it. Initialize copies
 * the mode and region from parentPanel, shows the alive-city count, then builds either the city
 * cards (HideCitys, then Fill per node) or the region blocks (HideRegions, then DealWithCities per
 * node). Both paths call _RealizeBackImage to choose the icon sprites and fill amount from the
 * city's initial and current health. The two click handlers store selectedCity and move the
 * "selected A" marker through preSelectedCity. OnClickFindCity relies on selectedCity having been
 * set by one of those handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Assets.Script.Data;
using Assets.Script.Localization;
using Assets.Script.Manager;
using Assets.Script.Cameras;
using System.Collections.Generic;

namespace Assets.Script.UI
{
    public class Panel_SubInfo3 : MonoBehaviour
    {
        public Text cityLeftToDestroy;
        public Text cityCount;
        public GameObject cityContainer;
        public GameObject regionContainer;
        public GameObject bottomContainer;

        /// <summary>
        /// Next unused card under cityContainer; HideCitys resets it to 0 and each Fill advances
        /// it, so cards follow the dictionary's enumeration order.
        /// </summary>
        int firstEmptyCardIndex = 0;
        public Panel_Info parentPanel;
        /// <summary>
        /// City picked by the last click; OnClickFindCity uses it as the camera target.
        /// </summary>
        private SourceNode selectedCity;
        private Region currentRegion;
        /// <summary>
        /// Card or plot whose "selected A" child is currently shown, kept so the next selection or
        /// Initialize can turn that marker off.
        /// </summary>
        private GameObject preSelectedCity;

        /// <summary>
        /// Read by _RealizeBackImage: entries 0, 3 and 6 are alive icons per size tier, 9 is the
        /// destroyed icon, and 10 to 12 are backs per tier, so the list needs at least 13 sprites.
        /// </summary>
        public List<Sprite> newSourceIconImg;
        /// <summary>
        /// Indexed by the numeric value of CityEventType.
        /// </summary>
        public List<Sprite> eventImg;
        public List<Sprite> followerImg;

        /// <summary>
        /// Cleared by Initialize once the game state is GAME_END.
        /// </summary>
        private bool isCanFind = true;

        /// <summary>
        /// Copied from parentPanel in Initialize; chooses region view over city view and makes
        /// _RealizeBackImage look up the City_lab child.
        /// </summary>
        private bool isWorld;

        void Start()
        {
        }

        void Update()
        {
        }

        /// <summary>
        /// In city mode parentPanel.currentRegion must be set before this call, because FillCities
        /// enumerates its nodes.
        /// </summary>
        public void Initialize()
        {
            isWorld = parentPanel.isWorld;
            if (!isWorld)
            {
                currentRegion = parentPanel.currentRegion;
                cityCount.text = currentRegion.GetAliveCityCount.ToString();
            }
            else 
            {
                cityCount.text = WorldManager.Instance.GetAliveCityCount().ToString();
            }
            // Hides the marker left from an earlier opening; preSelectedCity still points at that
            // object, so a later click just hides it again.
            if (preSelectedCity != null)
            {
                preSelectedCity.transform.FindChild("selected A").gameObject.SetActive(false);
            }

            if (!isWorld) 
            {
                regionContainer.gameObject.SetActive(false);
                cityContainer.gameObject.SetActive(true);
                FillCities();
            }
            else
            {
                cityContainer.gameObject.SetActive(false);
                regionContainer.gameObject.SetActive(true);
                FillRegions();
            }

            if (TimeManager.Instance.GetGameState() == TimeManager.EGameState.GAME_END)
            {
                isCanFind = false;
            }

            cityLeftToDestroy.text = LocalizationManager.Instance.GetText("LOC_Stat_UI_CityList_CityRemain"); // 城市剩余数量
            // Needs at least 8 children in cityContainer, each with a "Text" child; hidden cards
            // get the caption too.
            for (int i = 0; i < 8; i++) 
            {
                cityContainer.transform.GetChild(i).transform.FindChild("Text").GetComponent<Text>().text = LocalizationManager.Instance.GetText("LOC_UI_Population");
            }
            // Block i-1 gets the key suffix i, giving LOC_UI_Ability_Tab_Abbr_1 to _6 for the six
            // blocks. The name color set by FillRegions is kept.
            for (int i = 1; i < 7; i++)
            {
                regionContainer.transform.GetChild(i - 1).transform.FindChild("CityName").GetComponent<Text>().text = (LocalizationManager.Instance.GetText("LOC_UI_Ability_Tab_Abbr_" + i.ToString()));

            }
        }

        /// <summary>
        /// The region must hold at most eight nodes, the number of card slots, since each node
        /// takes the next card.
        /// </summary>
        private void FillCities() 
        {
            HideCitys();

            foreach (SourceNode source in currentRegion.sourceNodeDictionary.Values)
            {
                Fill(source);
            }
        }

        /// <summary>
        /// Resetting the index here makes the next Fill start again at card 0.
        /// </summary>
        private void HideCitys()
        {
            firstEmptyCardIndex = 0;
            GameObject currentGameObj = null;

            for (int i = 0; i < 8; i++)
            {
                currentGameObj = cityContainer.transform.GetChild(i).gameObject;
                currentGameObj.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Fills the card at firstEmptyCardIndex, then shows it and moves the index on, so call
        /// order decides card position.
        /// </summary>
        private void Fill(SourceNode city)
        {
            Button currentButton = cityContainer.transform.GetChild(firstEmptyCardIndex).GetComponent<Button>();

            // 城市名字
            currentButton.transform.FindChild("CityName").GetComponent<Text>().text = LocalizationManager.Instance.GetText("LOC_City_" + city.m_sourceId.ToString());
            currentButton.transform.FindChild("CityName").GetComponent<Text>().color = Color.white;

            // 情报（不管情报，先关闭）
            currentButton.transform.FindChild("BottomContainer").gameObject.SetActive(false);

            // 事件
            FillEvents(currentButton, city);

            _RealizeBackImage(city, currentButton.gameObject);

            //摧毁
            if (city.GetIsDestroyed())
            {
                currentButton.transform.FindChild("CityName").GetComponent<Text>().color = Color.red;

                Text destroyedBy = currentButton.transform.FindChild("DestroyedBy").GetComponent<Text>();
                destroyedBy.text = string.Format(LocalizationManager.Instance.GetText("LOC_Stat_UI_CityList_DestroyBy"), LocalizationManager.Instance.GetText("LOC_Disaster_" + Convert.ToInt16(city.FinalDisasterType).ToString())); // 被摧毁：
                destroyedBy.color = Color.red;
                destroyedBy.gameObject.SetActive(true);

            }
            else 
            {
                currentButton.transform.FindChild("DestroyedBy").gameObject.SetActive(false);
            }

            // 人口
            GameObject little_normal = null;
            GameObject little_destroyed = null;

            GameObject people_normal = currentButton.transform.FindChild("Population_normal").gameObject;
            GameObject people_destroyed = currentButton.transform.FindChild("Population_destroyed").gameObject;
            // Each population figure stands for 100 health, rounded up. Example: health 250 of an
            // initial 700 gives 3 and 7, so figures 0–2 show normal, 3–6 show destroyed and 7–15
            // are hidden. Only 16 figures exist, so initial health above 1600 still shows 16.
            int little_highlighted = Mathf.CeilToInt(city.CityHealthPoint / 100f);
            int little_input = Mathf.CeilToInt(city.CityInitHealthPoint / 100f);
            for (int i = 0; i < 16; i++)
            {
                little_normal = people_normal.transform.GetChild(i).gameObject;
                little_destroyed = people_destroyed.transform.GetChild(i).gameObject;

                if (little_input <= i) // 关闭没有用到的小人
                {
                    little_normal.gameObject.SetActive(false);
                    little_destroyed.gameObject.SetActive(false);
                    continue;
                }
                if (little_highlighted > i) // 正常
                {
                    little_normal.gameObject.SetActive(true);
                    little_destroyed.gameObject.SetActive(false);
                }
                else // 高亮
                {
                    little_destroyed.gameObject.SetActive(true);
                    little_normal.gameObject.SetActive(false);
                }
            }



            // The card is shown only once every part is set.
            currentButton.gameObject.SetActive(true);
            firstEmptyCardIndex++;
        }

        /// <summary>
        /// Hides all five event icons first, so a destroyed city shows none. An alive city shows
        /// one per event in list order, so its list must hold at most five.
        /// </summary>
        private void FillEvents(Button currentButton, SourceNode city) 
        {
            GameObject container = currentButton.transform.FindChild("EventContainer").gameObject;
            for (int i = 0; i < 5; i++)
            {
                container.transform.GetChild(i).gameObject.SetActive(false);
            }

            if (city.GetIsDestroyed())
            {
                return;
            }
            
            int index = 0;
            Image eventImage;
            foreach(CityEventType data in city.CityEventTypeList)
            {
                eventImage = container.transform.GetChild(index++).GetComponent<Image>();
                eventImage.gameObject.SetActive(true);

                eventImage.sprite = eventImg[Convert.ToInt16(data)];
            }
        }


        /// <summary>
        /// Regions are looked up by keys 1 to 6 and drawn into block i-1. CityCount holds the
        /// expected node count per region.
        /// </summary>
        private void FillRegions()
        {
            HideRegions();

            int[] CityCount = new int[] { 5, 5, 8, 5, 7, 3 };
            for (int i = 0; i < 6; i++)
            {
                int num = 0;
                Region region = WorldManager.Instance.GetRegionDictionary()[i+1];
                GameObject regionInfo = regionContainer.transform.GetChild(i).gameObject;
                regionInfo.gameObject.SetActive(true);

                regionInfo.transform.FindChild("CityName").GetComponent<Text>().color = Color.white;
                regionInfo.transform.FindChild("Text_selected").GetComponent<Text>().gameObject.SetActive(false);
                regionInfo.transform.FindChild("BottomContainer").gameObject.SetActive(false);


                int index = 0;
                foreach (SourceNode source in region.sourceNodeDictionary.Values)
                {
                    // City plots start at child index 4 of each block.
                    Button city = regionInfo.transform.GetChild(index + 4).GetComponent<Button>();
                    city.gameObject.SetActive(true);

                    // num counts the region's destroyed cities.
                    num += DealWithCities(source, city) ? 1 : 0;
                    index++;
                }

                // Only slots at or beyond the region's expected count are hidden. Lower slots keep
                // the state set in the loop above.
                index = 0;
                for(;index < 8; index++)
                {
                    if (index >= CityCount[i])
                    {
                        GameObject city = regionInfo.transform.GetChild(index + 4).gameObject;
                        city.gameObject.SetActive(false);
                    }
                }

                // The name turns red only when every expected city is destroyed. Example: region 3
                // with all 8 cities destroyed gives num 8, which equals CityCount[2].
                if (num == CityCount[i])
                {
                    Text City = regionInfo.transform.FindChild("CityName").GetComponent<Text>();
                    City.color = Color.red;
                }
            }
        }

        private void HideRegions()
        {
            GameObject currentGameObj = null;
            for (int i = 0; i < 6; i++)
            {
                currentGameObj = regionContainer.transform.GetChild(i).gameObject;
                currentGameObj.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Refreshes the plot icon and rebinds its click, then returns true for a destroyed city.
        /// FillRegions adds these results up.
        /// </summary>
        private bool DealWithCities(SourceNode city, Button plot)
        {
            // 心跳线
            _RealizeBackImage(city, plot.gameObject);
        
            // 事件
            plot.onClick.RemoveAllListeners();
            // RemoveAllListeners above keeps repeated fills from stacking handlers. The delegate
            // captures this plot, so each click passes its own object.
            plot.onClick.AddListener(delegate() { OnClickLittleCity(plot.gameObject); });


            if (city.GetIsDestroyed())
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private bool HasLab(SourceNode city)
        {
            if (WorldManager.Instance.PM_GetLeoLabList().Contains(city.m_sourceId)) // 卫星可达
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sorts the city into one of three size tiers by initial health, and the tier picks the
        /// sprites and the fill range. City_lab is only looked up in world mode, and every later
        /// use is also guarded by isWorld.
        /// </summary>
        private void _RealizeBackImage(SourceNode source, GameObject city) 
        {
            Image city_Lab = null;
            Image back = city.transform.FindChild("iconBack").GetComponent<Image>();
            Image icon = city.transform.FindChild("icon").GetComponent<Image>();

            if (isWorld) 
            {
                 city_Lab = city.transform.FindChild("City_lab").GetComponent<Image>();
            }
            int index = 0;
            float t = 0;
            float offset = 0;

            // Initial health at or below CityState1 gives tier 0, at or below CityState2 tier 1,
            // and anything above tier 2.
            if (source.CityInitHealthPoint <= WorldManager.Instance.CityState1)
            {
                index = 0;
                t = 0.44f;
                offset = 0.97f;
            }
            else if (source.CityInitHealthPoint <= WorldManager.Instance.CityState2)
            {
                index = 1;
                t = 0.38f;
                offset = 0.98f;
            }
            else
            {
                index = 2;
                t = 0.35f;
                offset = 0.98f;
            }

            if (!source.GetIsDestroyed())
            {
                if (isWorld)
                {
                    city_Lab.gameObject.SetActive(false);
                }

                // The icon and back are sized to the sprite's own pixel size.
                Sprite newSorce = newSourceIconImg[(0+index*3)];
                icon.sprite = newSorce;
                back.sprite = newSourceIconImg[(10+index)];
                icon.GetComponent<RectTransform>().sizeDelta = new Vector2(newSorce.rect.width,newSorce.rect.height);
                back.GetComponent<RectTransform>().sizeDelta = new Vector2(newSorce.rect.width, newSorce.rect.height);

                // The health ratio is rounded to two places, mapped linearly into [t, offset],
                // then rounded again. Example, tier 0 at 25 of 100: 0.25 maps to 0.44 + 0.53 ×
                // 0.25 = 0.5725, which becomes 0.57. Alive cities range from t at zero health to
                // offset at full health; destroyed cities get fill 1.
                float num = (Mathf.Round(((float)source.CityHealthPoint / (float)source.CityInitHealthPoint) * 100f))*0.01f;
                num = (Mathf.Round((t + (offset - t) * num) * 100f)) / 100f;
                if (num != icon.fillAmount)
                {
                    icon.fillAmount = num;
                }
                if (isWorld)
                {
                    if (WorldManager.Instance.PM_GetLeoLabList().Contains(source.m_sourceId)) // 卫星可达
                    {
                        city_Lab.gameObject.SetActive(true);
                    }
                    else 
                    {
                        city_Lab.gameObject.SetActive(false);
                    }
                }
            }
            else if(source.GetIsDestroyed()) 
            {
                Sprite destory = newSourceIconImg[9];
                icon.sprite = destory;
                back.sprite = destory;
                icon.GetComponent<RectTransform>().sizeDelta = new Vector2(destory.rect.width, destory.rect.height);
                back.GetComponent<RectTransform>().sizeDelta = new Vector2(destory.rect.width, destory.rect.height);
                if (icon.fillAmount != 1)
                {
                    icon.fillAmount = 1;
                }

                if (isWorld)
                {
                    city_Lab.gameObject.SetActive(false);
                }
            }

            // Both images are scaled to 70% after being sized to the sprite.
            icon.transform.localScale = new Vector3(0.7f, 0.7f, 1);
            back.transform.localScale = new Vector3(0.7f, 0.7f, 1);
        }

        /// <summary>
        /// index is the card position. The keys are enumerated in the same order FillCities used,
        /// so card n maps to the n-th node. An index with no match leaves selectedCity unchanged.
        /// </summary>
        public void OnClickCityCard(int index)
        {
            SoundManager.PlaySFX("ui_general_click");
            int currentIndex = 0;
            foreach (int cityName in currentRegion.sourceNodeDictionary.Keys)
            {
                if (currentIndex == index)
                {
                    selectedCity = currentRegion.sourceNodeDictionary[cityName];
                }
                currentIndex++;
            }

            if (preSelectedCity != null)
            {
                preSelectedCity.transform.FindChild("selected A").gameObject.SetActive(false);
            }

            GameObject currentGameObj = cityContainer.transform.GetChild(index).gameObject;
            currentGameObj.transform.FindChild("selected A").gameObject.SetActive(true);
            preSelectedCity = currentGameObj;

            // Every card's BottomContainer is closed before the selected card's one opens, so at
            // most one is open. At game end none opens.
            for (int i = 0; i < 8; i++)
            {
                GameObject tempGameObj = cityContainer.transform.GetChild(i).gameObject;
                tempGameObj.transform.FindChild("BottomContainer").gameObject.SetActive(false);
            }

            if (TimeManager.Instance.GetGameState() != TimeManager.EGameState.GAME_END) 
            {
                currentGameObj.transform.FindChild("BottomContainer").gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// The region comes from the digit 1–6 in the parent block's name; the last matching digit
        /// wins. The city comes from the first digit 1–8 in the button's name. The local
        /// currentRegion hides the field of the same name.
        /// </summary>
        private void OnClickLittleCity(GameObject btnObj) 
        {
            SoundManager.PlaySFX("ui_general_click");
            Region currentRegion = null;
            if (preSelectedCity != null)
            {
                preSelectedCity.transform.FindChild("selected A").gameObject.SetActive(false);
            }
            btnObj.transform.FindChild("selected A").gameObject.SetActive(true);
            preSelectedCity = btnObj;

            GameObject regionInfo = null;
            for (int i = 1; i < 7; i++) 
            {
                if (btnObj.transform.parent.name.Contains(i.ToString()))
                {
                    currentRegion = WorldManager.Instance.GetRegionDictionary()[i];
                }

                regionInfo = regionContainer.transform.GetChild(i - 1).gameObject;
                regionInfo.transform.FindChild("Text_selected").gameObject.SetActive(false);
                regionInfo.transform.FindChild("BottomContainer").gameObject.SetActive(false);
            }

            // Digit j selects the j-th key in enumeration order, so plot names must be numbered in
            // the same order FillRegions assigned nodes to slots.
            for (int j = 1; j < 9; j++)
            {
                if (btnObj.name.Contains(j.ToString()))
                {

                    int index = 0;
                    foreach(int cityName in currentRegion.sourceNodeDictionary.Keys)
                    {
                        index++;
                        if (index == j) 
                        {
                            selectedCity = currentRegion.sourceNodeDictionary[cityName]; 
                            Text cityName_bigBack = btnObj.transform.parent.FindChild("Text_selected").GetComponent<Text>();
                            cityName_bigBack.text = LocalizationManager.Instance.GetText("LOC_City_" + selectedCity.m_sourceId.ToString());
                            cityName_bigBack.gameObject.SetActive(true);
                            break;
                        }
                    }
                    break;
                }
            }

            // Opens the clicked region's BottomContainer; the loop above closed every block's
            // container.
            if (TimeManager.Instance.GetGameState() != TimeManager.EGameState.GAME_END)
            {
                btnObj.transform.parent.transform.FindChild("BottomContainer").gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// isFindCity is true only while OnClickClose runs, so the parent can tell this close from
        /// an ordinary one. The camera is then sent to selectedCity at MinSize.
        /// </summary>
        public void OnClickFindCity() 
        {
            if (TimeManager.Instance.GetGameState() == TimeManager.EGameState.GAME_END)
            {
                return;
            }

            SoundManager.PlaySFX("ui_general_click");
            parentPanel.isFindCity = true;
            parentPanel.OnClickClose();
            parentPanel.isFindCity = false;
            CameraControl.Instance.SetCameraLookAt(selectedCity.transform.position, CameraControl.Instance.MinSize, null);
        }
    }
}
