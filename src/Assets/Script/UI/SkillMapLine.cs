/*
 * Inspector-set data for one skill-map line: its id, two icon ids and its Image, with no
 * behaviour.
 */
using Assets.Script.Localization;
using Assets.Script.Manager;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Script.UI
{
    [ExecuteInEditMode]
    public class SkillMapLine : MonoBehaviour
    {
        public int lineID;
        public int iconID_1;
        public int iconID_2;
        public Image image;
    }
}
