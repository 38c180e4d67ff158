/*
 * A Scenario 6 variant of GameManager that adds nothing and inherits all its behavior.
 */
using UnityEngine;
using Assets.Script.Cameras;
using Assets.Script.UI;
using Assets.Script.SaveLoad;
using Assets.Script.Manager.General;
using Assets.Script.TestScripts;


namespace Assets.Script.Manager
{
    public class GameManager_Scenario6 : GameManager
    {

    }
}
