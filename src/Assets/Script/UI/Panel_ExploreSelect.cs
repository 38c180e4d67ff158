/*
 * Lets the player pick an area to explore in the current travel block. On show it reads the
 * block's static entry and fills one option slot per area id. It also advances an open tutorial
 * hint. Game time stays stopped while the panel is shown. Closing goes back through UIManager.
 */
using Assets.Script.Manager;
using Assets.Script.Plugin;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Assets.Script.Plugin.StaticSync;

namespace Assets.Script.UI
{
    public class Panel_ExploreSelect : UIPanelBase
    {
        public ExploreSelectOption[] Option_Arr;

        public override UIPanelType GetPanelType()
        {
            return UIPanelType.ExploreSelect;
        }

        public override UITimeType GetTimeType()
        {
            return UITimeType.StopGame;
        }


        public override void OnShowPanel()
        {
            // The block comes from TravelManager, and its static row gives the area ids, one per
            // slot. Option_Arr needs at least AreaArr.Length entries, and slots past that length
            // are left as they were.
            int curBlockId = TravelManager.Instance.CurrentBlock.blockId;
            LastSurvivorBlockAttr ls = Singleton<StaticDataManager>.Instance.Get<LastSurvivorBlockAttr>(curBlockId);

            for (int index = 0; index < ls.AreaArr.Length; index++)
            {
                int areaId = ls.AreaArr[index];
                // An area id of 0 marks an empty slot, so that option is hidden and not
                // initialised.
                if(areaId == 0)
                {
                    Option_Arr[index].gameObject.SetActive(false);
                    continue;
                }
                else
                {
                    Option_Arr[index].gameObject.SetActive(true);
                    Option_Arr[index].Init(index, areaId);
                }
            }


            Panel_TutorialHint panel = UIManager.Instance.GetPanel(UIPanelType.InGame_TutorialHint) as Panel_TutorialHint;
            // The hint is advanced only while it is present and its hide animation has not run. If
            // UnlockNext is set, it raises the tutorial layout limit once before the click is
            // passed on.
            if (panel != null && !panel.isHideAnimPlayed)
            {
                if (panel.UnlockNext)
                {
                    WorldManager.Instance.maxTutorialLayout++;
                    panel.UnlockNext = false;
                }
                panel.OnClick();
            }
        }

        public override void OnHidePanel()
        {
        }

        public void OnClickClose()
        {
            SoundManager.PlaySFX("ui_close");
            UIManager.Instance.ShowPanel(UIPanelType.ExploreSelect, false);
        }
    }
}
