/*
 * Fills one explore-option row from the BlockExploreArea row for an area and passes the player's
 * choice to ExploreManager. Init stores the index and area IDs and shows the localized name. It
 * also shows a visited marker that swaps the button label, a risk hint for danger levels above 1,
 * and the gain items. Fuel and health costs are coloured by whether current resources cover them.
 * OnClick closes the ExploreSelect panel and confirms the stored index and area.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Plugin.Models;
using Assets.Script.Localization;

namespace Assets.Script.UI
{
/// <summary>
/// 探索选项 对象 
/// 对应表：BlockExploreArea
/// </summary>
public class ExploreSelectOption : MonoBehaviour
{

    /// <summary>
    /// 资源不足的按钮 material
    /// </summary>
    public Material MatGrey;
    public int IndexId;
    public int AreaID;
    public Text Text_OptionName;
    public Text Text_Visited;
    public GameObject Go_RiskyHint;

    public Text[] Text_GainItemName_Arr;
    public Text Text_Cost_Fuel;
    public Text Text_Cost_Health;

    public Button Button_Explore;

    /// <summary>
    /// Cost text colours for affordable and unaffordable amounts, written as 0–255 channel values
    /// divided by 255.
    /// </summary>
    public static Color ResEnoughColor = new Color(166/255f, 210/255f, 243/255f, 255/255f);
    public static Color ResLackColor = new Color(189 / 255f, 37 / 255f, 37 / 255f, 255 / 255f);
    public void Init(int nIndexId, int nAreaId)
    {
        IndexId = nIndexId;
        AreaID = nAreaId;
        BlockExploreArea areaData = Singleton<StaticDataManager>.Instance.Get<BlockExploreArea>(nAreaId);
        // When the row is missing, IndexId and AreaID are already stored, so OnClick still
        // confirms them.
        if (areaData == null)
        {
            Debug.LogWarning("can not find areaId: " + nAreaId);
            return;
        }

        Text_OptionName.text = LocalizationManager.Instance.GetText(areaData.Loc_Name);

        bool bVisited = Singleton<ExploreManager>.Instance.IsVisited(IndexId);
        Text_Visited.gameObject.SetActive(bVisited);

        Button_Explore.GetComponentInChildren<Text>().text = LocalizationManager.Instance.GetText(
            bVisited ? "LOC_Scenario6_Exploration_ExploreAgain" : "LOC_UI_Explore_Btn");

        Go_RiskyHint.gameObject.SetActive(areaData.Danger_Level > 1);

        // Text_GainItemName_Arr needs at least as many entries as the table's item array. Blank or
        // "0" entries hide that slot's parent object.
        for (int i = 0; i < areaData.Gain_ItemArr.Length; i++)
        {
            string locText = areaData.Gain_ItemArr[i];
            if (string.IsNullOrEmpty(locText) || "0".Equals(locText))
            {
                Text_GainItemName_Arr[i].transform.parent.gameObject.SetActive(false);
            }
            else
            {
                Text_GainItemName_Arr[i].transform.parent.gameObject.SetActive(true);

                Text_GainItemName_Arr[i].text = LocalizationManager.Instance.GetText(locText);
            }
               
        }
        //Text Cost
        int needFuel = Mathf.FloorToInt(areaData.ResCost_Fuel * InventoryManager.Instance.ReduceModifier[ELogicResType.eStart]);
        int needHealth = Mathf.FloorToInt(areaData.ResCost_Health * InventoryManager.Instance.ReduceModifier[ELogicResType.Health]);
        Text_Cost_Fuel.text = "-" + needFuel;
        // Red only when the cost is strictly greater than the current amount; an equal amount
        // counts as enough.
        if(needFuel>LogicResManager.Instance.GetCurResourceValue(ELogicResType.eStart))
        {
            Text_Cost_Fuel.color = ResLackColor;
        }
        else
        {
            Text_Cost_Fuel.color = ResEnoughColor;
        }
        Text_Cost_Health.text = "-" + needHealth;
        if (needHealth > LogicResManager.Instance.GetCurResourceValue(ELogicResType.Health))
        {
            Text_Cost_Health.color = ResLackColor;
        }
        else
        {
            Text_Cost_Health.color = ResEnoughColor;
        }
    }

    /// <summary>
    /// 确认选项
    /// </summary>
    public void OnClick()
    {
        UIManager.Instance.ShowPanel(UIPanelType.ExploreSelect, false, false);
        Singleton<ExploreManager>.Instance.ConfirmExplore(IndexId, AreaID);
    }
}
}
