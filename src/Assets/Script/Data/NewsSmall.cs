/*
 * A news type whose Initialize clears NeedShowPanel, as the scrolling variant does.
 */
using UnityEngine;

namespace Assets.Script.Data
{
    public class NewsSmall : BaseNews
    {
        public NewsSmall()
        {

        }

        public override void Initialize()
        {
            NeedShowPanel = false;
        }
    }
}
