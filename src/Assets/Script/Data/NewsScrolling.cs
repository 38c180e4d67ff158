/*
 * A news type whose Initialize sets NeedShowPanel to false, so no panel is flagged.
 */
using UnityEngine;

namespace Assets.Script.Data
{
    public class NewsScrolling : BaseNews
    {
        public NewsScrolling()
        {

        }

        public override void Initialize()
        {
            NeedShowPanel = false;
        }
    }
}
