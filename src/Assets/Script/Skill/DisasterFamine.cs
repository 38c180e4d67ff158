/*
 * Disaster type that only runs DisasterBase's start logic and has no Update of its own.
 */
using UnityEngine;

namespace Assets.Script.Skill
{
    public class DisasterFamine : DisasterBase
    {
        public override void OnStart()
        {
            base.OnStart();
        }
    }
}
