/*
 * Pestilence disaster that adds nothing to DisasterBase except a per-frame Update, which drives
 * the zoom-in or zoom-out animation and is skipped while the game is paused.
 */
namespace Assets.Script.Skill
{
    using Assets.Script.Manager;

    public class DisasterPestilence : DisasterBase
    {
        public override void OnStart()
        {
            base.OnStart();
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
