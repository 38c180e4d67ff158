/*
 * Declares an empty SimulationInvoker class in the Simulator namespace, with no fields or methods.
 */
using Assets.Script.Data;
using Assets.Script.GamePlay.Simulator;
using Assets.Script.Manager;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Utilities;
using Assets.Script.SaveLoad;
using Assets.Script.UI;
using UnityEngine;

namespace Assets.Script.GamePlay.Simulator
{
    public class SimulationInvoker
    {
    }
}
