/*
 * Draws line graphs of the per-month statistic history, for one region or for the whole world,
 * into a 512×512 texture shown by an Image. Init creates the texture and must run before
 * Initialize. Initialize restores the tick-box choices kept in UIManager, labels the panels, sets
 * the x-axis scale and draws every selected series. Each click handler flips one series, redraws
 * and saves the choices back. Drawing works on a CPU copy of the pixels (tdPixels): segments are
 * blended into it, then it is pushed to the texture.
 */
using UnityEngine;
using Assets.Script.Data;
using UnityEngine.UI;
using System.Collections.Generic;
using Assets.Script.Localization;
using Assets.Script.Manager;
using Assets.Script.Manager.General;

namespace Assets.Script.UI
{
    /// <summary>
    /// Sub-panel of Panel_Info. It takes isWorld and currentRegion from that parent.
    /// </summary>
    public class Panel_SubInfo2 : MonoBehaviour
    {
        /// <summary>
        /// Size of the drawing texture in pixels. DrawLine and DrawLineHelper also use the literal
        /// 512, so these must stay in step with it.
        /// </summary>
        private const int textureWidth = 512;
        private const int textureHeight = 512;

        #region Inspector variables
        public Panel_Info parentPanel;

        public GameObject typeLocal;
        public GameObject typeWorld;

        private GameObject currentType;
        private GameObject panelCity;
        private GameObject panelCCP;
        private GameObject panelTemperature;
        private GameObject panelProfit;

        /// <summary>
        /// Default selections: city numbers, CCP progress and temperature increase start ticked.
        /// LoadClickedItems overrides them once UIManager holds saved choices.
        /// </summary>
        private bool isCityNumberSelected = true;
        private bool isPopulationsSelected = false;

        private bool isCcpSelected = true;
        private bool isAwarenessSelected = false;
        private bool isResearchSelected = false;

        private bool isTempIncreaseSelected = true;
        private bool isCarbonEmissionSelected = false;

        private bool isCurrencySelected = false;

        public GameObject limit;
        public Image img;
        /// <summary>
        /// Used as the pen radius in pixels. The city-numbers curve is drawn one pixel wider.
        /// </summary>
        public int lineWidth;

        public GameObject axis;
        /// <summary>
        /// Indexed by the graph type's enum value minus one.
        /// </summary>
        public Color[] graphColor;

        public GameObject prefabScale;
        public Image img_scale;
        #endregion

        /// <summary>
        /// Created in Init. It is null until then, so no drawing method works before Init.
        /// </summary>
        private Texture2D texture;

        /// <summary>
        /// X-axis label step, recomputed by SetAxis before each full draw.
        /// </summary>
        private int diff = 2;

        /// <summary>
        /// Passed to Texture2D.Apply in ClearLine, where it controls whether mipmaps are
        /// recalculated.
        /// </summary>
        public bool isApplyToAll = true;

        /// <summary>
        /// Set only for the local view; Draw reads it only when isWorld is false.
        /// </summary>
        private Region currentRegion;
        private bool isWorld = false;
        /// <summary>
        /// CPU copy of the texture's pixels, indexed y * 512 + x. Every draw reads and writes this
        /// array before calling SetPixels.
        /// </summary>
        private Color[] tdPixels = new Color[textureWidth * textureHeight];

        void Awake()
        {

        }

        void Update()
        {
        }

        #region Functions
        /// <summary>
        /// Allocates the texture and wraps it in a sprite with its pivot at the bottom-left. Later
        /// draws only change the texture's pixels, so the sprite stays valid.
        /// </summary>
        public void Init()
        {
            texture = new Texture2D(textureWidth, textureHeight);
            Sprite s = Sprite.Create(texture, new Rect(0, 0, textureWidth, textureHeight), Vector2.zero);
            img.sprite = s;
        }

        /// <summary>
        /// Rebuilds the panel each time it opens. The saved selections are loaded first, so the
        /// ticks and curves below reflect them.
        /// </summary>
        public void Initialize()
        {
            LoadClickedItems();

            // The world and local views use different sets of child objects. Only one of them is
            // active at a time.
            isWorld = parentPanel.isWorld;
            if (!isWorld)
            {
                currentType = typeLocal;
                currentRegion = parentPanel.currentRegion;
            }
            else
            {
                currentType = typeWorld;
            }

            typeLocal.gameObject.SetActive (!isWorld);
            typeWorld.gameObject.SetActive (isWorld);

            // processing the left items in scenario5
            ConfigLeftItemPosition(currentType);

            panelCity = currentType.transform.FindChild("panelCity").gameObject;
            panelCCP = currentType.transform.FindChild("panelCCP").gameObject;
            panelTemperature = currentType.transform.FindChild("panelTemperature").gameObject;
            panelProfit = currentType.transform.FindChild("panelProfit").gameObject;

            // The tick icons mirror the selection flags; the click handlers keep them in step
            // afterwards.
            panelCity.transform.FindChild("City Numbers").transform.FindChild("ico_tick").gameObject.SetActive(isCityNumberSelected);
            panelCity.transform.FindChild("Populations").transform.FindChild("ico_tick").gameObject.SetActive(isPopulationsSelected);
            panelCCP.transform.FindChild("CCP Progress").transform.FindChild("ico_tick").gameObject.SetActive(isCcpSelected);
            panelCCP.transform.FindChild("Awareness").transform.FindChild("ico_tick").gameObject.SetActive(isAwarenessSelected);
            panelCCP.transform.FindChild("Research").transform.FindChild("ico_tick").gameObject.SetActive(isResearchSelected);
            panelTemperature.transform.FindChild("Temperature Increase").transform.FindChild("ico_tick").gameObject.SetActive(isTempIncreaseSelected);
            panelTemperature.transform.FindChild("Carbon Emission").transform.FindChild("ico_tick").gameObject.SetActive(isCarbonEmissionSelected);
            panelProfit.transform.FindChild("Coin").transform.FindChild("ico_tick").gameObject.SetActive(isCurrencySelected);

            // Must run before any Draw, because Draw's x range depends on diff.
            SetAxis();

            // Drawing NONE only clears the texture, so the curves below start on a blank canvas.
            Draw(EGraphType.NONE, false, lineWidth);

            if (isCityNumberSelected)
                Draw(EGraphType.CITY_NUMBERS, isCityNumberSelected, lineWidth + 1);
            if (isPopulationsSelected)
                Draw(EGraphType.POPULATIONS, isPopulationsSelected, lineWidth);
            if (isCcpSelected)
                Draw(EGraphType.CCP_PROGRESS, isCcpSelected, lineWidth);
            if (isAwarenessSelected)
                Draw(EGraphType.AWARENESS, isAwarenessSelected, lineWidth);
            if (isResearchSelected)
                Draw(EGraphType.RESEARCH, isResearchSelected, lineWidth);
            if (isTempIncreaseSelected)
                Draw(EGraphType.TEMPERATUE_INCREASE, isTempIncreaseSelected, lineWidth);
            if (isCarbonEmissionSelected)
                Draw(EGraphType.CARBON_EMISSION, isCarbonEmissionSelected, lineWidth);
            if (isCurrencySelected)
                Draw(EGraphType.CURRENCY, isCurrencySelected, lineWidth);

            panelCity.transform.FindChild("Text").GetComponent<Text>().text = LocalizationManager.Instance.GetText("LOC_Disaster_BlockType_City");
            panelCCP.transform.FindChild("Text").GetComponent<Text>().text = LocalizationManager.Instance.GetText("LOC_Stat_UI_CCP");
            panelTemperature.transform.FindChild("Text").GetComponent<Text>().text = LocalizationManager.Instance.GetText("LOC_Stat_UI_Temperature");

            panelCity.transform.FindChild("City Numbers").transform.FindChild("Selected").transform.FindChild("text_selected").GetComponent<Text>().text = LocalizationManager.Instance.GetText("LOC_Stat_UI_Data_CityNumbers");
            panelCity.transform.FindChild("Populations").transform.FindChild("Selected").transform.FindChild("text_selected").GetComponent<Text>().text = LocalizationManager.Instance.GetText("LOC_Stat_UI_Data_Populations");
            panelCCP.transform.FindChild("CCP Progress").transform.FindChild("Selected").transform.FindChild("text_selected").GetComponent<Text>().text = LocalizationManager.Instance.GetText("LOC_Stat_UI_Data_CCP_Progress");
            panelTemperature.transform.FindChild("Temperature Increase").transform.FindChild("Selected").transform.FindChild("text_selected").GetComponent<Text>().text = LocalizationManager.Instance.GetText("LOC_Stat_UI_Data_TemperatureIncrease");
            // The awareness, research and carbon-emission labels are format strings. Their
            // placeholder takes either the local or the world word, depending on the view.
            string key1 = "LOC_Stat_UI_Data_Local";
            string key2 = "LOC_World";
            if (!isWorld)
            {
                panelCCP.transform.FindChild("Awareness").transform.FindChild("Selected").transform.FindChild("text_selected").GetComponent<Text>().text = string.Format(LocalizationManager.Instance.GetText("LOC_Stat_UI_Data_Awareness"), LocalizationManager.Instance.GetText(key1));
                panelCCP.transform.FindChild("Research").transform.FindChild("Selected").transform.FindChild("text_selected").GetComponent<Text>().text = string.Format(LocalizationManager.Instance.GetText("LOC_Stat_UI_Data_Research"), LocalizationManager.Instance.GetText(key1));
                panelTemperature.transform.FindChild("Carbon Emission").transform.FindChild("Selected").transform.FindChild("text_selected").GetComponent<Text>().text = string.Format(LocalizationManager.Instance.GetText("LOC_Stat_UI_Data_CarbonEmission"), LocalizationManager.Instance.GetText(key1));
            }
            else
            {
                panelCCP.transform.FindChild("Awareness").transform.FindChild("Selected").transform.FindChild("text_selected").GetComponent<Text>().text = string.Format(LocalizationManager.Instance.GetText("LOC_Stat_UI_Data_Awareness"), LocalizationManager.Instance.GetText(key2));
                panelCCP.transform.FindChild("Research").transform.FindChild("Selected").transform.FindChild("text_selected").GetComponent<Text>().text = string.Format(LocalizationManager.Instance.GetText("LOC_Stat_UI_Data_Research"), LocalizationManager.Instance.GetText(key2));
                panelTemperature.transform.FindChild("Carbon Emission").transform.FindChild("Selected").transform.FindChild("text_selected").GetComponent<Text>().text = string.Format(LocalizationManager.Instance.GetText("LOC_Stat_UI_Data_CarbonEmission"), LocalizationManager.Instance.GetText(key2));
            }
        }

        /// <summary>
        /// In SCENARIO5, the profit panel is shown and the left column is placed lower, at y −321,
        /// to make room for it. Otherwise the panel is hidden and the column sits at y −277. The x
        /// position is kept in both cases.
        /// </summary>
        private void ConfigLeftItemPosition(GameObject obj)
        {
            if (Manager.General.ScenarioManager.Instance.CurrentScenarioType == Manager.General.EScenarioType.SCENARIO5)
            {
                obj.transform.FindChild("panelProfit").gameObject.SetActive(true);
                obj.GetComponent<RectTransform>().anchoredPosition = new Vector2(obj.GetComponent<RectTransform>().anchoredPosition.x, -321f);
            }
            else
            {
                obj.transform.FindChild("panelProfit").gameObject.SetActive(false);
                obj.GetComponent<RectTransform>().anchoredPosition = new Vector2(obj.GetComponent<RectTransform>().anchoredPosition.x, -277f);
            }
                

        }

        /// <summary>
        /// Sets the step for the twelve x-axis labels (0, diff, …, 11·diff). Draw then spans
        /// 11·diff·12 on x.
        /// </summary>
        private void SetAxis()
        {
            // Up to this month count, the step is fixed at 3, so the axis ends at 33 and covers
            // 396 = 33·12.
            int temp = 396;

            // Example: month 600 gives 600/12 = 50, 50/11 = 4, plus 1 = 5. The labels run 0 to 55
            // and the x range is 660. The integer divisions keep the step whole.
            diff = (WorldManager.Instance.GetMonth / 12) / 11 + 1;
            if (WorldManager.Instance.GetMonth <= temp)
                diff = 3;
            for (int i = 0; i < 12; i++)
            {
                // The axis object must have at least twelve children, each holding a Text.
                axis.transform.GetChild(i).GetComponent<Text>().text = (diff * i).ToString();
            }
        }

        /// <summary>
        /// The click handlers share one pattern. Each flips its flag, shows or hides the tick,
        /// redraws through CleanDraw and saves all flags to UIManager so the next Initialize
        /// restores them.
        /// </summary>
        public void OnClickCityNumbers() {
            SoundManager.PlaySFX("ui_general_click", false);
            GameObject isSelectedObj = panelCity.transform.FindChild("City Numbers").transform.FindChild("ico_tick").gameObject;
            isCityNumberSelected = !isCityNumberSelected;
            isSelectedObj.gameObject.SetActive(isCityNumberSelected);
            CleanDraw(EGraphType.CITY_NUMBERS, isCityNumberSelected);
            SaveClickedItems();
        }

        public void OnClickPopulations() {
            SoundManager.PlaySFX("ui_general_click", false);
            GameObject isSelectedObj = panelCity.transform.FindChild("Populations").transform.FindChild("ico_tick").gameObject;
            isPopulationsSelected = !isPopulationsSelected;
            isSelectedObj.gameObject.SetActive(isPopulationsSelected);
            CleanDraw(EGraphType.POPULATIONS, isPopulationsSelected);
            SaveClickedItems();
        }

        public void OnClickCCP()
        {
            SoundManager.PlaySFX("ui_general_click", false);
            GameObject isSelectedObj = panelCCP.transform.FindChild("CCP Progress").transform.FindChild("ico_tick").gameObject;
            isCcpSelected = !isCcpSelected;
            isSelectedObj.gameObject.SetActive(isCcpSelected);
            CleanDraw(EGraphType.CCP_PROGRESS, isCcpSelected);
            SaveClickedItems();
        }

        public void OnClickAwareness()
        {
            SoundManager.PlaySFX("ui_general_click", false);
            GameObject isSelectedObj = panelCCP.transform.FindChild("Awareness").transform.FindChild("ico_tick").gameObject;
            isAwarenessSelected = !isAwarenessSelected;
            isSelectedObj.gameObject.SetActive(isAwarenessSelected);
            CleanDraw(EGraphType.AWARENESS, isAwarenessSelected);
            SaveClickedItems();
        }

        public void OnClickResearch()
        {
            SoundManager.PlaySFX("ui_general_click", false);
            GameObject isSelectedObj = panelCCP.transform.FindChild("Research").transform.FindChild("ico_tick").gameObject;
            isResearchSelected = !isResearchSelected;
            isSelectedObj.gameObject.SetActive(isResearchSelected);
            CleanDraw(EGraphType.RESEARCH, isResearchSelected);
            SaveClickedItems();
        }

        public void OnClickTemperatureIncrease()
        {
            SoundManager.PlaySFX("ui_general_click", false);
            GameObject isSelectedObj = panelTemperature.transform.FindChild("Temperature Increase").transform.FindChild("ico_tick").gameObject;
            isTempIncreaseSelected = !isTempIncreaseSelected;
            isSelectedObj.gameObject.SetActive(isTempIncreaseSelected);
            CleanDraw(EGraphType.TEMPERATUE_INCREASE, isTempIncreaseSelected);
            SaveClickedItems();
        }

        public void OnClickCarbonEmission()
        {
            SoundManager.PlaySFX("ui_general_click", false);
            GameObject isSelectedObj = panelTemperature.transform.FindChild("Carbon Emission").transform.FindChild("ico_tick").gameObject;
            isCarbonEmissionSelected = !isCarbonEmissionSelected;
            isSelectedObj.gameObject.SetActive(isCarbonEmissionSelected);
            CleanDraw(EGraphType.CARBON_EMISSION, isCarbonEmissionSelected);
            SaveClickedItems();
        }

        public void OnClickCurrency()
        {
            SoundManager.PlaySFX("ui_general_click", false);
            GameObject isSelectedObj = panelProfit.transform.FindChild("Coin").transform.FindChild("ico_tick").gameObject;
            isCurrencySelected = !isCurrencySelected;
            isSelectedObj.gameObject.SetActive(isCurrencySelected);
            CleanDraw(EGraphType.CURRENCY, isCurrencySelected);
            SaveClickedItems();
        }

        /// <summary>
        /// Turning a series on just paints it over the current image. Turning one off cannot remove
        /// its pixels, because curves are blended together. So the texture is cleared and every
        /// series still selected is drawn again.
        /// </summary>
        private void CleanDraw(EGraphType type, bool show)
        {
            if (show)
                Draw(type, show, lineWidth);
            else
            {
                ClearLine(img);
                if (isCityNumberSelected)
                    Draw(EGraphType.CITY_NUMBERS, isCityNumberSelected, lineWidth + 1);
                if (isPopulationsSelected)
                    Draw(EGraphType.POPULATIONS, isPopulationsSelected, lineWidth);
                if (isCcpSelected)
                    Draw(EGraphType.CCP_PROGRESS, isCcpSelected, lineWidth);
                if (isAwarenessSelected)
                    Draw(EGraphType.AWARENESS, isAwarenessSelected, lineWidth);
                if (isResearchSelected)
                    Draw(EGraphType.RESEARCH, isResearchSelected, lineWidth);
                if (isTempIncreaseSelected)
                    Draw(EGraphType.TEMPERATUE_INCREASE, isTempIncreaseSelected, lineWidth);
                if (isCarbonEmissionSelected)
                    Draw(EGraphType.CARBON_EMISSION, isCarbonEmissionSelected, lineWidth);
                if (isCurrencySelected)
                    Draw(EGraphType.CURRENCY, isCurrencySelected, lineWidth);
            }
        }

        /// <summary>
        /// Builds one point per history entry: x is the month key, y is the chosen field. It then
        /// hands the points to DrawLineHelper in x order, because SortedDictionary enumerates its
        /// keys sorted.
        /// </summary>
        private void Draw(EGraphType type, bool show, int radius)
        {
            // NONE draws nothing and only clears the texture.
            if (type == EGraphType.NONE)
            {
                ClearLine(img);
                return;
            }
            // The Image's on-screen size is passed along, but DrawLineHelper's scaling cancels it
            // out.
            Vector2 axisSize = new Vector2(img.rectTransform.rect.width, img.rectTransform.rect.height);
            List<Vector2> points = new List<Vector2>();

            SortedDictionary<int, DataCollection> dataDic;
            if (!isWorld)
                dataDic = currentRegion.RegionDataDic;
            else
                dataDic = WorldManager.Instance.WorldDataDic;
            
            // Points are joined in key order, so gaps in the keys become straight segments.
            foreach (int key in dataDic.Keys) {
                Vector2 p = new Vector2(key, 0);
                switch (type) {
                case EGraphType.CITY_NUMBERS:
                    p.y = dataDic [key].cityNumbers;
                    break;
                case EGraphType.POPULATIONS:
                    p.y = dataDic [key].populations;
                    break;
                case EGraphType.CCP_PROGRESS:
                    p.y = dataDic [key].ccpProgress;
                    break;
                case EGraphType.AWARENESS:
                    p.y = dataDic [key].awareness;
                    break;
                case EGraphType.RESEARCH:
                    p.y = dataDic [key].research;
                    break;
                case EGraphType.TEMPERATUE_INCREASE:
                    p.y = dataDic [key].tempIncrease;
                    break;
                case EGraphType.CARBON_EMISSION:
                    p.y = dataDic [key].carbonEmission;
                    break;
                case EGraphType.CURRENCY:
                    p.y = dataDic[key].currency;
                    break;
                }

                //for preventing lines from overlapping
                p.y += 0.015f;
                if (p.y < 0)
                    p.y = 0;
                if (p.y > 0.99f)
                    p.y = 0.99f;

                points.Add(p);
            }

            // The x range is 11·diff·12 and the y range is 1. With diff 3, the key 198 maps to
            // 198·512/396 = 256 px, the middle of the texture.
            DrawLineHelper(points,
                new Vector2(11 * diff * 12, 1),
                axisSize, graphColor[System.Convert.ToInt16(type) - 1], show, radius);
        }

        /// <summary>
        /// Fills the pixel buffer with fully transparent pixels and uploads it, wiping every curve.
        /// The image parameter is not read.
        /// </summary>
        public void ClearLine(Image img)
        {
            Color col = Color.clear;
            for (int x = 0; x < textureWidth; x++)
            {
                for (int y = 0; y < textureHeight; y++)
                {
                    tdPixels[y * textureWidth + x] = col;
                }
            }
            texture.SetPixels(0, 0, textureWidth, textureHeight, tdPixels);
            texture.Apply(isApplyToAll);
        }

        /// <summary>
        /// Scales the points in place to texture pixels, draws them, then uploads the texture.
        /// </summary>
        public void DrawLineHelper(List<Vector2> points, Vector2 axisSize, Vector2 textureTSize, Color color, bool show, int radius)
        {
            // A hidden series is drawn in fully transparent black. Blending toward it fades the
            // pixels under its path toward clear.
            Color white = new Color(0f, 0f, 0f, 0f);
            if (!show)
                color = white;

            // These locals hold the Image's size and shadow the class constants within this
            // method.
            float textureWidth = textureTSize.x;
            float textureHeight = textureTSize.y;
            float axisSizeX = axisSize.x;
            float axisSizeY = axisSize.y;

            for (int i = 0; i < points.Count; i++)
            {
                Vector2 p = points[i];

                float tempX, tempY;
                // The two steps reduce to p.x · 512 / axisSize.x and p.y · 512 / axisSize.y,
                // because the Image size multiplies in and then divides out.
                tempX = (1f * (p.x) * textureWidth / axisSizeX);
                tempY = (1f * (p.y) * textureHeight / axisSizeY);
                tempX *= 512f / textureWidth;
                tempY *= 512f / textureHeight;
                points[i] = new Vector2(tempX, tempY);
            }

            DrawLine(points, radius, color);
            texture.Apply();
        }

        /// <summary>
        /// Draws each consecutive pair of points as a thick segment of the given radius. With fewer
        /// than two points nothing is drawn, but the buffer is still uploaded. The caller applies
        /// the texture afterwards.
        /// </summary>
        private void DrawLine(List<Vector2> points, int radius, Color col)
        {
            Vector2 tempLocalPos = new Vector2(0, 0);
            Vector2 ApproxPoint = new Vector2(0, 0);
            float dist = 0;

            for (int i = 0; i < points.Count - 1; i++)
            {
                Vector2 P1 = points[i];
                Vector2 P2 = points[i + 1];

                #region Check Box Size
                // The segment's bounding box, widened by the radius and clamped to the texture.
                // The box is read from tdPixels, so later segments build on earlier ones.
                int minY = (int)Mathf.Clamp(Mathf.Min(P1.y, P2.y) - radius, 0, 512);
                int minX = (int)Mathf.Clamp(Mathf.Min(P1.x, P2.x) - radius, 0, 512);
                int maxY = (int)Mathf.Clamp(Mathf.Max(P1.y, P2.y) + radius, 0, 512);
                int maxX = (int)Mathf.Clamp(Mathf.Max(P1.x, P2.x) + radius, 0, 512);
                int width = maxX - minX;
                int height = maxY - minY;
                int sqrRad = radius * radius;

                Color[] prev = new Color[width * height];

                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        // Copies the box out of the shared buffer so it can be blended and written
                        // back as a block.
                        prev[y * width + x] = tdPixels[(y + minY) * textureWidth + (x + minX)];
                    }
                }
                #endregion

                Vector2 fullDir = P2 - P1;
                Vector2 lineDir = fullDir.normalized;

                // Box-local pixel coordinates are offset by this corner to get texture
                // coordinates.
                tempLocalPos.Set(minX, minY);

                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        ApproxPoint.Set(x + tempLocalPos.x, y + tempLocalPos.y);

                        // Squared distance from the pixel to the closest point on the segment, not
                        // just to the infinite line. Because of this, the ends are rounded.
                        dist = (ApproxPoint - GetNearestPoint(P1, P2, ApproxPoint, fullDir, lineDir)).sqrMagnitude;

                        // Pixels farther than the radius are left unchanged.
                        if (dist > sqrRad)
                            continue;

                        // The weight used here is 360^−((squared distance / radius)^2.5). Example,
                        // radius 2: a pixel on the line gets weight 1, full colour. A pixel at
                        // squared distance 1 gets 0.5^2.5 ≈ 0.177, giving 360^−0.177 ≈ 0.35.
                        dist = Mathf.Clamp01(Mathf.Pow(360, -Mathf.Pow(dist / radius, 2.5f)));


                        Color lerpRes = prev[y * width + x];
                        // A zero weight leaves the pixel as it was; otherwise the old pixel is
                        // moved toward the line colour by the weight.
                        if (dist > 0)
                        {
                            lerpRes = Color.Lerp(prev[y * width + x], col, dist);
                        }
                        else
                            lerpRes = prev[y * width + x];
                        
                        prev[y * width + x] = lerpRes;
                    }
                }

                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        // Writes the blended box back. The next segment's box re-reads these
                        // pixels, so the overlap at shared points is blended twice.
                        tdPixels[(y + minY) * textureWidth + x + minX] = prev[y * width + x];
                    }
                }
            }

            // Only the texture's pixel data changes here; the GPU copy changes when DrawLineHelper
            // calls Apply.
            texture.SetPixels(0, 0, textureWidth, textureHeight, tdPixels);
        }

        /// <summary>
        /// Projects the point onto the segment and clamps the projection to [0, length], so points
        /// past either end snap to that end.
        /// </summary>
        private Vector2 GetNearestPoint(Vector2 lineStart, Vector2 lineEnd, Vector2 point, Vector2 fullDir, Vector2 lineDir)
        {
            // If both ends coincide, Unity's normalized gives a zero vector. t is then 0 and the
            // start point is returned.
            float t = Vector2.Dot(point - lineStart, lineDir);
            return lineStart + Mathf.Clamp(t, 0.0f, fullDir.magnitude) * lineDir;
        }


        private float Falloff(float distance, float inRadius)
        {
            return Mathf.Clamp01(Mathf.Pow(360, -Mathf.Pow(distance / inRadius, 2.5f)));
        }
        #endregion

        
        /// <summary>
        /// Mirrors the eight flags into UIManager, in the same 0 to 7 order as the DataCollection
        /// keys. The first call adds all eight keys, so LoadClickedItems can later read any of
        /// them.
        /// </summary>
        public void SaveClickedItems()
        {
            if(UIManager.Instance.clickedItemsDic.Count == 0) {
                UIManager.Instance.clickedItemsDic.Add(0, isCityNumberSelected);
                UIManager.Instance.clickedItemsDic.Add(1, isPopulationsSelected);
                UIManager.Instance.clickedItemsDic.Add(2, isCcpSelected);
                UIManager.Instance.clickedItemsDic.Add(3, isAwarenessSelected);
                UIManager.Instance.clickedItemsDic.Add(4, isResearchSelected);
                UIManager.Instance.clickedItemsDic.Add(5, isTempIncreaseSelected);
                UIManager.Instance.clickedItemsDic.Add(6, isCarbonEmissionSelected);
                UIManager.Instance.clickedItemsDic.Add(7, isCurrencySelected);
            }

            // The writes below overwrite the values, so on the first call they repeat the values
            // just added.
            UIManager.Instance.clickedItemsDic[0] = isCityNumberSelected;
            UIManager.Instance.clickedItemsDic[1] = isPopulationsSelected;
            UIManager.Instance.clickedItemsDic[2] = isCcpSelected;
            UIManager.Instance.clickedItemsDic[3] = isAwarenessSelected;
            UIManager.Instance.clickedItemsDic[4] = isResearchSelected;
            UIManager.Instance.clickedItemsDic[5] = isTempIncreaseSelected;
            UIManager.Instance.clickedItemsDic[6] = isCarbonEmissionSelected;
            UIManager.Instance.clickedItemsDic[7] = isCurrencySelected;
        }

        /// <summary>
        /// Restores the flags saved by SaveClickedItems. An empty dictionary means nothing was
        /// saved yet, so the field defaults stay.
        /// </summary>
        private void LoadClickedItems()
        {
            if (UIManager.Instance.clickedItemsDic.Count == 0)
                return;

            // Once the dictionary is non-empty, all eight keys are read, since SaveClickedItems
            // adds them together.
            isCityNumberSelected = UIManager.Instance.clickedItemsDic[0];
            isPopulationsSelected = UIManager.Instance.clickedItemsDic[1];
            isCcpSelected = UIManager.Instance.clickedItemsDic[2];
            isAwarenessSelected = UIManager.Instance.clickedItemsDic[3];
            isResearchSelected = UIManager.Instance.clickedItemsDic[4];
            isTempIncreaseSelected = UIManager.Instance.clickedItemsDic[5];
            isCarbonEmissionSelected = UIManager.Instance.clickedItemsDic[6];
            isCurrencySelected = UIManager.Instance.clickedItemsDic[7];

        }
    }
}
