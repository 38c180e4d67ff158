/*
 * Shows or hides this arrow depending on ability progress. RefreshDisplay activates it when any ID
 * in UnlockIds is learnt or unlocked in AbilityManager, and deactivates it otherwise, including
 * when the list is empty.
 */
using UnityEngine;
using Assets.Script.Manager;
using System.Collections.Generic;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Plugin.StaticSync;

namespace Assets.Script.UI
{
    public class AbilityArrow : MonoBehaviour
    {
		public List<int> UnlockIds;

        public void RefreshDisplay()
        {
            bool isShow = false;
            for (int i = 0; i < UnlockIds.Count; i++)
            {
				if(AbilityManager.Instance.LearntAbilities.Contains(UnlockIds[i]))
				{
					isShow = true;
					break;
				}

				if (AbilityManager.Instance.UnlockedAbilities.Contains(UnlockIds[i]))
				{
					isShow = true;
					break;
				}
			}

            gameObject.SetActive(isShow);
        }

    }
}
