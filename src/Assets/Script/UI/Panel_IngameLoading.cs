/*
 * Shows a loading text that cycles through one to four dots, advancing every half second of real
 * time, and leaves the game's time state unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Script.UI
{
    public class Panel_IngameLoading : UIPanelBase
    {
        public Text text_progress;
        private float count = 0;
        private int index = 0;
        
        public override UIPanelType GetPanelType()
        {
            return UIPanelType.Ingame_loading;
        }

        public override UITimeType GetTimeType()
        {
            return UITimeType.Keep;
        }

        public override void OnShowPanel()
        {
        }

        private void Update()
        {
            // realtimeSinceStartup ignores the time scale, so the dots keep moving even when the
            // game is paused.
            if (Time.realtimeSinceStartup - count > 0.5f)
            {
                count = Time.realtimeSinceStartup;

                switch (index)
                {
                    case 0:
                        text_progress.text = ".";
                        break;
                    case 1:
                        text_progress.text = "..";
                        break;
                    case 2:
                        text_progress.text = "...";
                        break;
                    case 3:
                        text_progress.text = "....";
                        break;
                    default:
                        break;
                }
                // Pre-increment, then modulo, so index wraps from 3 back to 0.
                index = ++index % 4;
            }
        }
        public override void OnHidePanel()
        {
        }
    }
}
