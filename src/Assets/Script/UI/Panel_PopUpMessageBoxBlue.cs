/*
 * Blue two-button pop-up that reports StopGame as its time type. Show fills the title, description
 * and button labels, and picks each button's sprite by index from btnSprites. OnHidePanel removes
 * every listener on both buttons, so handlers added for one showing do not fire on the next.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Script.UI
{
    public class Panel_PopUpMessageBoxBlue : UIPanelBase
    {
        public Sprite[] btnSprites;

        public Image img_Left;
        public Image img_right;

        public Text Text_Title;
        public Text Text_Desc;
        public Button Button_Left;
        public Button Button_Right;
        public Text Text_Left;
        public Text Text_Right; 
    
        public override UIPanelType GetPanelType()
        {
            return UIPanelType.PopUp_MessageBoxBlue;
        }

        public override UITimeType GetTimeType()
        {
            return UITimeType.StopGame;
        }

        /// <summary>
        /// Both indices must be valid positions in btnSprites; the sprites go on img_Left and
        /// img_right rather than on the Button components.
        /// </summary>
        public void Show(string strTitle, string strDesc, string strLeft, string strRight, int nLeftBtnIndex, int nRightBtnIndex)
        {
            img_Left.sprite = btnSprites[nLeftBtnIndex];
            img_right.sprite = btnSprites[nRightBtnIndex];

            Text_Title.text = strTitle;
            Text_Desc.text = strDesc;
            Text_Left.text = strLeft;
            Text_Right.text = strRight;
        }

        override public void OnShowPanel()
        {
			SoundManager.PlaySFX("hud_randomevent_popup");
		}

		override public void OnHidePanel()
        {
            Button_Left.onClick.RemoveAllListeners();
            Button_Right.onClick.RemoveAllListeners();
        }
    }
}
