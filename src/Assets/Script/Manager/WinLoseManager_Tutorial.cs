/*
 * Tutorial rules: the player wins as soon as any region listed in unlockRegions is destroyed. An
 * empty list never wins. The loss condition is inherited from WinLoseManager.
 */
using Assets.Script.Manager;
using Assets.Script.Manager.General;

namespace Assets.Script.Manager
{
    public class WinLoseManager_Tutorial : WinLoseManager
    {
        protected override bool _CheckWin()
        {
            bool isWin = false;
            for (int i = 0; i < WorldManager.Instance.unlockRegions.Count; i++)
            {
                int regionID = WorldManager.Instance.unlockRegions[i];
                Data.Region region = WorldManager.Instance.GetRegionDictionary()[regionID];
                if (region.GetRegionDestroyed())
                {
                    isWin = true;
                    break;
                }
            }
            return isWin;
        }
    }
}
