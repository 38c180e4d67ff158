/*
 * Holds inspector references for a media marker: a sprite list, icon and tower renderers, and a
 * shining object with its animator.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets.Script.Cameras;
using Assets.Script.Data;
using Assets.Script.Manager;
using Assets.Script.Localization;

namespace Assets.Script.UI
{
    public class MediaIcon : MonoBehaviour
    {
        public List<Sprite> sprites;
        public SpriteRenderer Icon;
		public SpriteRenderer Tower;
		public GameObject Shining;
		public Animator shiningAnim;
		
    }
}
