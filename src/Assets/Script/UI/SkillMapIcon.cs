/*
 * Switches a skill-map icon among three Images, one for each ESkillIconStatus, and reports the
 * sprite of the image shown. SkillMapIconData is a plain property bag for one ability entry,
 * including three prerequisite ids and three icon paths.
 */
using Assets.Script.Localization;
using Assets.Script.Manager;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Script.UI
{
    [ExecuteInEditMode]
    public class SkillMapIcon : MonoBehaviour
    {
        public int ID; // Same as EmpowerAbility Id
        public Image normalImage;
        public Image availableImage;
        public Image disabledImage;
        Image activeImage;

        /// <summary>
        /// All three images are hidden first, so exactly one is visible for NORMAL, AVAILABLE or
        /// DISABLED. Any other value leaves all three hidden while activeImage keeps its previous
        /// image.
        /// </summary>
        public void SetSkillStatus(ESkillIconStatus iconStatus)
        {
            normalImage.gameObject.SetActive(false);            
            availableImage.gameObject.SetActive(false);            
            disabledImage.gameObject.SetActive(false);

            switch (iconStatus)
            {
                case ESkillIconStatus.NORMAL:
                    normalImage.gameObject.SetActive(true);
                    activeImage = normalImage;
                    break;
                case ESkillIconStatus.AVAILABLE:
                    availableImage.gameObject.SetActive(true);
                    activeImage = availableImage;
                    break;
                case ESkillIconStatus.DISABLED:
                    disabledImage.gameObject.SetActive(true);
                    activeImage = disabledImage;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns null until SetSkillStatus has selected an image.
        /// </summary>
        public Sprite GetActiveSprite()
        {
            if (activeImage != null)
                return activeImage.sprite;
            else
                return null;
        }
    }

    public class SkillMapIconData
    {
        public int EmpowerAbilityId { get; set; }
        public int ModifyDisasterType { get; set; }
        public int ModifyType { get; set; }
        public float ModifyValue { get; set; }
        public int Cost { get; set; }
        public string LocName { get; set; }
        public string LocExplain { get; set; }
        public int PreRequestAbilityId01 { get; set; }
        public int PreRequestAbilityId02 { get; set; }
        public int PreRequestAbilityId03 { get; set; }
        public string IconPathNormal { get; set; }
        public string IconPathAvailable { get; set; }
        public string IconPathDisabled { get; set; }
    }
}
