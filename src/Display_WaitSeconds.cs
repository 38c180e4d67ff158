/*
 * Queue unit that finishes after Seconds of scaled game time. Start runs a coroutine on the
 * ApplicationMgr instance that waits, then sets IsFinished.
 */
using Assets.Script.Manager.General;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Models;
using Assets.Script.Localization;
using System.Collections;
using UnityEngine;

public class Display_WaitSeconds : DisplayBase
{
    public float Seconds;

    public Display_WaitSeconds()
    {
        DisplayType = DisplayType.eWaitSecond;
    }

    public override void Start()
    {
        base.Start();
        ApplicationMgr.Instance.StartCoroutine(Wait());
    }

    private IEnumerator Wait()
    {
        yield return new WaitForSeconds(Seconds);
        IsFinished = true;
    }
}
