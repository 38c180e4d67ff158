/*
 * Ice-melt disaster: on start it hands itself to the affected block's ice-melting component to set
 * up the melt state. If that component is missing, it logs an error instead. Update plays the zoom
 * animations unless the game is paused.
 */
namespace Assets.Script.Skill
{
    using Assets.Script.Manager;
    using UnityEngine;

    public class DisasterIcemelt : DisasterBase
    {
        public override void OnStart()
        {
            base.OnStart();
            // The InitMeltState call depends on base.OnStart having run first, and affectBlock
            // must already be set.
            if (affectBlock.IceMeltingComponent)
                affectBlock.IceMeltingComponent.InitMeltState(this);
            else
                Debug.LogErrorFormat("Why block {0} has not component IceMelt", affectBlock.IceMeltingComponent);
        }

        public void Update()
        {
            if (TimeManager.Instance.GetGameState() == TimeManager.EGameState.GAME_PAUSE)
            {
                return;
            }

            if (_isZoomIn)
            {
                OnZoomIn();
            }
            else if (_isZoomOut)
            {
                OnZoomOut();
            }
        }
    }
}
