/*
 * Objective that completes when travel reaches the block whose id equals ObjValue, but only while
 * it is the current objective. It then fires OnFinished and stops listening.
 */
using UnityEngine;

public class ObjectiveArrivedBlock : ObjectiveBase
{
    public ObjectiveArrivedBlock()
    {
    }
    public override void Init()
    {
        base.Init();
        TravelManager.Instance.OnTraveledBlockCallBack += OnTraveledBlock;
    }
    private void OnTraveledBlock(TraveledCallBackArg arg)
    {
        if (arg.BlockId == ObjValue
            && ObjId == ObjectiveManager.Instance.GetCurrentObjective()?.ObjId)
        {
            OnFinished();
            TravelManager.Instance.OnTraveledBlockCallBack -= OnTraveledBlock;

            Debug.Log("You have reached block " + arg.BlockId + "!");
        }
    }
}
