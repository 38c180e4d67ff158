/*
 * Queue unit that pans the camera to block BlockId at zoom Size. It forces the move time to 1 for
 * the pan, and when the camera reports arrival, it restores the previous move time and finishes.
 */
using Assets.Script.Manager.General;
using Assets.Script.Cameras;
using Assets.Script.Data;
using Assets.Script.Manager;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Models;
using Assets.Script.Localization;
using UnityEngine;
using System.Collections.Generic;

public class TravelDisplay_CameraMove : DisplayBase
{
    public int BlockId;
    public float Size;
    private float m_oldTutorialMoveTime;

    public TravelDisplay_CameraMove()
    {
        DisplayType = DisplayType.eWaitSecond;
    }

    public override void Start()
    {
        base.Start();

        m_oldTutorialMoveTime = CameraControl.Instance.tutorialMoveTime;
        CameraControl.Instance.tutorialMoveTime = 1f;

        Dictionary<int, Block> blocks = WorldManager.Instance.GetBlockDictionary();
        // BlockId must be a key in the world's block dictionary; the indexer throws otherwise.
        var block = blocks[BlockId];
        CameraControl.Instance.SetCameraLookAt(block.transform.position, Size, OnCameraMoveOver);
    }

    private void OnCameraMoveOver()
    {
        CameraControl.Instance.tutorialMoveTime = m_oldTutorialMoveTime;
        IsFinished = true;
    }
}
