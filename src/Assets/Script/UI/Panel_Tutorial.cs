/*
 * A tutorial panel with six alternative layouts: SetLayout hides them all, shows the one requested
 * and writes the text into that layout's TextContent. The properties look up child components by
 * name on every access and cache nothing. The panel reports type InGame_Tutorial and time type
 * Keep, and its show and hide hooks switch on that time type to decide whether to change the game
 * state.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Script.Utilities;
using Assets.Script.Manager;
using System.Collections.Generic;

namespace Assets.Script.UI
{
    public class Panel_Tutorial : UIPanelBase
    {
        public List<Sprite> hintSprites;
        public GameObject Layout1;
        public GameObject Layout2;
        public GameObject Layout3;
        public GameObject Layout4;
        public GameObject Layout5;
        public GameObject Layout6;

		/// <summary>
		/// Each access calls GetComponent again.
		/// </summary>
		public RectTransform layout1 { get { return Layout1.GetComponent<RectTransform>(); } }
		public RectTransform layout2 { get { return Layout2.GetComponent<RectTransform>(); } }
		public RectTransform layout3 { get { return Layout3.GetComponent<RectTransform>(); } }
		public RectTransform layout4 { get { return Layout4.GetComponent<RectTransform>(); } }
        public RectTransform layout5 { get { return Layout5.GetComponent<RectTransform>(); } }
        public RectTransform layout6 { get { return Layout6.GetComponent<RectTransform>(); } }
        
		/// <summary>
		/// Each layout needs a direct child named ButtonOK; otherwise Find returns null and
		/// GetComponent on it throws.
		/// </summary>
		public Button btnOK1 { get { return ((RectTransform)layout1.Find("ButtonOK")).GetComponent <Button>(); } }
		public Button btnOK2 { get { return ((RectTransform)layout2.Find("ButtonOK")).GetComponent <Button>(); } }
		public Button btnOK3 { get { return ((RectTransform)layout3.Find("ButtonOK")).GetComponent <Button>(); } }
		public Button btnOK4 { get { return ((RectTransform)layout4.Find("ButtonOK")).GetComponent <Button>(); } }
        public Button btnOK5 { get { return ((RectTransform)layout5.Find("ButtonOK")).GetComponent <Button>(); } }
        public Button btnOK6 { get { return ((RectTransform)layout6.Find("ButtonOK")).GetComponent <Button>(); } }

        /// <summary>
        /// Only layouts 4 to 6 expose a HintImage.
        /// </summary>
        public Image Image4 { get { return ((RectTransform)layout4.Find("HintImage")).GetComponent <Image>(); } }
        public Image Image5 { get { return ((RectTransform)layout5.Find("HintImage")).GetComponent <Image>(); } }
        public Image Image6 { get { return ((RectTransform)layout6.Find("HintImage")).GetComponent <Image>(); } }


        public Text txtContent1 { get { return ((RectTransform)layout1.Find("TextContent")).GetComponent<Text>(); } }
        public Text txtContent2 { get { return ((RectTransform)layout2.Find("TextContent")).GetComponent<Text>(); } }
        public Text txtContent3 { get { return ((RectTransform)layout3.Find("TextContent")).GetComponent<Text>(); } }
        public Text txtContent4 { get { return ((RectTransform)layout4.Find("TextContent")).GetComponent<Text>(); } }
        public Text txtContent5 { get { return ((RectTransform)layout5.Find("TextContent")).GetComponent<Text>(); } }
        public Text txtContent6 { get { return ((RectTransform)layout6.Find("TextContent")).GetComponent<Text>(); } }

        /// <summary>
        /// TextTitle and NewsText are looked up only in layout 6.
        /// </summary>
        public Text txtTitle6 { get { return ((RectTransform)layout6.Find("TextTitle")).GetComponent<Text>(); } }
        public Text txtHead6 { get { return ((RectTransform)layout6.Find("NewsText")).GetComponent<Text>(); } }


        /// <summary>
        /// The path reaches the Text nested under ButtonOK.
        /// </summary>
        public Text txtButtonOK1 { get { return ((RectTransform)layout1.Find("ButtonOK/Text")).GetComponent <Text>(); } }


        /// <summary>
        /// backImage is a direct child of the panel itself, not of a layout.
        /// </summary>
        public Image imgBackground { get { return ((RectTransform)transform.Find("backImage")).GetComponent<Image>(); } }

        public InputListener listenerBack { get { return InputListener.Get(transform.Find("backImage").gameObject); } }

        public Canvas canvas { get { return gameObject.GetComponent<Canvas>(); } }

        public override UIPanelType GetPanelType()
        {
            return UIPanelType.InGame_Tutorial;
        }

        /// <summary>
        /// Keep matches no case in OnShowPanel and is not StopGame in OnHidePanel, so this panel
        /// leaves the game state alone.
        /// </summary>
        public override UITimeType GetTimeType()
        {
            return UITimeType.Keep;
        }

        /// <summary>
        /// Maps the time type to a game state when the panel appears: StopGame pauses, StartGame
        /// starts and EndGame ends the game.
        /// </summary>
        public override void OnShowPanel()
        {
            switch (GetTimeType())
            {
                case UITimeType.StopGame:
                    TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_PAUSE);
                    break;
                case UITimeType.StartGame:
                    TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_START);
                    break;
                case UITimeType.EndGame:
                    TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_END);
                    break;
            }
        }

        /// <summary>
        /// Only StopGame panels resume to GAME_ON, undoing the pause set in OnShowPanel.
        /// </summary>
        public override void OnHidePanel()
        {
            if (GetTimeType() == UITimeType.StopGame)
            {
                TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);
            }
        }

        /// <summary>
        /// Turns every layout off first, so for types 1 to 6 exactly one is visible. Any other
        /// value leaves all six hidden but still writes into Layout1's text. Example: SetLayout(7,
        /// "x") shows nothing, yet Layout1's TextContent becomes "x".
        /// </summary>
        public void SetLayout(int layoutType, string content) {


            Layout1.SetActive(false);
            Layout2.SetActive(false);
            Layout3.SetActive(false);
            Layout4.SetActive(false);
            Layout5.SetActive(false);
            Layout6.SetActive(false);
            
            Text txt;
            switch (layoutType)
            {
                case 1:
                    Layout1.SetActive(true);
                    // Uses FindChild on the GameObject's transform, reaching the same TextContent
                    // child as the txtContent properties.
                    txt = Layout1.transform.FindChild("TextContent").GetComponent<Text> ();
                    break;
                case 2:
                    Layout2.SetActive(true);
                    txt = Layout2.transform.FindChild("TextContent").GetComponent<Text> ();
                    break;
                case 3:
                    Layout3.SetActive(true);
                    txt = Layout3.transform.FindChild("TextContent").GetComponent<Text> ();
                    break;
                case 4:
                    Layout4.SetActive(true);
                    txt = Layout4.transform.FindChild("TextContent").GetComponent<Text> ();
                    break;
                case 5:
                    Layout5.SetActive(true);
                    txt = Layout5.transform.FindChild("TextContent").GetComponent<Text>();
                    break;
                case 6:
                    Layout6.SetActive(true);
                    txt = Layout6.transform.FindChild("TextContent").GetComponent<Text> ();
                    break;
                default:
                    txt = Layout1.transform.FindChild("TextContent").GetComponent<Text> ();
                    break;
            }
            // txt is assigned in every branch, including default, so this write always has a
            // target.
            txt.text = content;
        }

        public void OnClickOk()
        {
        }

        public void OnClickMask()
        {
        }
    }
}
