/*
 * Carries the id of the block just traveled to, for listeners of OnTraveledBlockCallBack.
 */
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Models;
using Assets.Script.Localization;
using Assets.Script.Plugin.Utilities;

public class TraveledCallBackArg
{
    public int BlockId;

    public TraveledCallBackArg(int nBlockId)
    {
        BlockId = nBlockId;
    }
}
