/*
 * Riot disaster that relies on DisasterBase for its tick and start. When stopped, it clears the
 * RiotGenerated flag on the city of its affected block, if that block has a city, before the base
 * stop logic runs. Update plays the zoom animations unless the game is paused.
 */
namespace Assets.Script.Skill
{
    using Assets.Script.Data;
    using Assets.Script.GamePlay.Visual;
    using Assets.Script.Manager;
    using UnityEngine;

    public class DisasterRiot : DisasterBase
    {
        public override void OnUpdate()
        {
            base.OnUpdate();
        }

        public override void OnStart()
        {
            base.OnStart();
        }

        public override void OnStop()
        {
            if (affectBlock.IsThereCityOnBlock())
            {
                var cityId = affectBlock.GetCityIdOnBlock();
                var cityNode = WorldManager.Instance.GetSourceNode(cityId);
                // The flag is reset before base.OnStop, while affectBlock is still read here to
                // find the city.
                cityNode.RiotGenerated = false;
            }
                
            
            base.OnStop();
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
