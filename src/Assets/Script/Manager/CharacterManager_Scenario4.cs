/*
 * Builds this scenario's news history by first adding a Leo app item at the top, then one Leo
 * action item chosen from the action mode stored on the world manager.
 */
using UnityEngine;
using UnityEngine.Events;
using Assets.Script.Data;
using Assets.Script.UI;

namespace Assets.Script.Manager
{
    public class CharacterManager_Scenario4 : CharacterManager
    {
        protected override void AddNewsToHistory()
        {
            AddLeoAppToTopNews();
            // The mode is stored as an int, so each case casts its enum value; a mode that matches
            // no case adds no action item and leaves only the app item.
            switch (WorldManager.Instance.PM_LeoActionMode)
            {
                case (int)LeoCharacterSlot.LeoActionMode.Mode_TreePlant:
                    AddLeoActionToTopNews(ELocType.LEO_CLEANING_CARBON);
                    break;
                case (int)LeoCharacterSlot.LeoActionMode.Mode_AwareConvince:
                    AddLeoActionToTopNews(ELocType.LEO_RISING_AWARENESS);
                    break;
                case (int)LeoCharacterSlot.LeoActionMode.Mode_LabConstruct:
                    AddLeoActionToTopNews(ELocType.LEO_BUILDING_LAB);
                    break;
                case (int)LeoCharacterSlot.LeoActionMode.Mode_DarkForceKill:
                    AddLeoActionToTopNews(ELocType.LEO_BUILDING_LAB);
                    break;
            }
            return;
        }
    }
}
