/*
 * Queue unit that pans the camera to the objective block, pauses, and pans back to the current
 * block at the recorded zoom. Touch events are blocked and the move time is forced to 1 for the
 * whole animation; both are restored, and the unit finishes, after the return pan. m_nMark tells
 * the shared arrival callback which leg just ended.
 */
using Assets.Script.Manager.General;
using Assets.Script.Cameras;
using Assets.Script.Data;
using Assets.Script.Manager;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Models;
using Assets.Script.Localization;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class TravelDisplay_ObjectiveCameraAnimation : DisplayBase
{
    public int CurrentBlockId, NextBlockId;
    private float m_oldTutorialMoveTime;
    /// <summary>
    /// 0 during the outward pan, 1 during the return pan.
    /// </summary>
    int m_nMark;

    public TravelDisplay_ObjectiveCameraAnimation()
    {
        DisplayType = DisplayType.eWaitSecond;
    }

    public override void Start()
    {
        base.Start();

        CWTouchInputModule touchInput = EventSystem.current.currentInputModule as CWTouchInputModule;
        touchInput.AvoidEvent = true;

        m_oldTutorialMoveTime = CameraControl.Instance.tutorialMoveTime;
        CameraControl.Instance.tutorialMoveTime = 1f;

        Dictionary<int, Block> blocks = WorldManager.Instance.GetBlockDictionary();
        var block = blocks[NextBlockId];
        CameraControl.Instance.SetCameraLookAt(block.transform.position, CameraControl.Instance.SizeRecord, OnCameraMoveOver);
        m_nMark = 0;
    }

    private void OnCameraMoveOver()
    {
        if (m_nMark == 0)
        {
            ApplicationMgr.Instance.StartCoroutine(MoveBackToCurrent());
        }
        else
        {
            CWTouchInputModule touchInput = EventSystem.current.currentInputModule as CWTouchInputModule;
            touchInput.AvoidEvent = false;

            CameraControl.Instance.tutorialMoveTime = m_oldTutorialMoveTime;
            IsFinished = true;
        }
    }

    private IEnumerator MoveBackToCurrent()
    {
        // Camera movement is frozen for the half-second pause at the target, then released before
        // the return pan.
        CameraControl.Instance.IsTutorialFreezeMove = true;
        yield return new WaitForSeconds(0.5f);

        CameraControl.Instance.IsTutorialFreezeMove = false;
        // Set before the return pan starts, so its arrival callback takes the finishing branch.
        m_nMark = 1;
        Dictionary<int, Block> blocks = WorldManager.Instance.GetBlockDictionary();
        var block = blocks[CurrentBlockId];
        CameraControl.Instance.SetCameraLookAt(block.transform.position, CameraControl.Instance.SizeRecord, OnCameraMoveOver);
    }
}
