/*
 * Runs an ability page that lays out one icon and one connector line per ability and lets the
 * player learn the selected one. On the first show, `_initialize` builds the icons and lines from
 * `AbilityManager` data and places each at the `IconTrans` slot named by its static `UiPosition`.
 * Opening and closing are staged across frames. `OnShowPanel` fades the HUD out and sets
 * `WaitToShow`, and `Update` plays this panel's fade-in once the HUD animation ends.
 * `OnClickClose` reverses the panel's animations and sets `WaitToHide`, and `Update` restores the
 * HUD and hides the panel once they stop. Selecting an icon fills the title and description texts.
 * The active button then calls `AbilityManager`, and `_RefreshAllDisplay` redraws every icon, line
 * and the point total.
 */
using System;
using System.Collections.Generic;
using Assets.Script.Cameras;
using Assets.Script.Data;
using Assets.Script.Localization;
using Assets.Script.Manager;
using Assets.Script.Plugin.Models;
using UnityEngine;
using UnityEngine.UI;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Plugin.StaticSync;
using Text = UnityEngine.UI.Text;

namespace Assets.Script.UI
{
    public class Panel_Leo : UIPanelBase
    {
        /// <summary>
        /// Both prefabs are instantiated once per displayed ability in `_initialize`, and the
        /// clones are re-parented under `BehaviourPanel`.
        /// </summary>
        public AbilityIcon PrefabIcon;
        public AbilityLine PrefabLine;

        /// <summary>
        /// Indexed by each ability's `UiPosition`, which supplies the icon's world position and
        /// local scale. A `UiPosition` at or beyond the list's `Count` throws during `_initialize`.
        /// </summary>
        public List<Transform> IconTrans;
        /// <summary>
        /// Played forwards to fade in and backwards to fade out. Their `isPlaying` state gates both
        /// closing clicks and the deferred hide in `Update`.
        /// </summary>
        public List<Animation> FadeInAnimations;
        public List<Image> hotColdImgs;
        public List<Text> hotColdTexts;

        public Material GreyMaterial;
        public Button ActiveButton;
        public Button CloseButton;
        
        public GameObject BehaviourPanel;
        
        public Text TitleText;
        public Text DescriptionText;
        public Text DescriptionText2;
        public Text DFPText;
        
        [SerializeField]
        public Color deselectColor;
        [SerializeField]
        public Color normalColor;
        
        public GameObject DFPIcon;
        public Text PageNameText;

        /// <summary>
        /// Null means nothing is selected, and `_UpddateActiveButton` then hides the active button.
        /// </summary>
        private AbilityIcon _selectedIcon;
        private bool WaitToShow;
        private bool WaitToHide;
        /// <summary>
        /// Keyed by ability ID. An empty dictionary is what `OnShowPanel` treats as "icons not yet
        /// built".
        /// </summary>
        private Dictionary<int, AbilityIcon> _behaviourViewDic = new Dictionary<int, AbilityIcon>();
        private Dictionary<int, AbilityLine> _behaviourLineDic = new Dictionary<int, AbilityLine>();
        public int defaultAbilityId = 107;
        
        public Dictionary<int, AbilityIcon> behaviourAbilityButtons
        {
            get { return _behaviourViewDic; }
        }

        public bool waitToShow
        {
            get { return WaitToShow; }
        }

        public bool waitToHide
        {
            get { return WaitToHide; }
        }
        
        public override UIPanelType GetPanelType()
        {
            return UIPanelType.InGame_Leo;
        }

        public override UITimeType GetTimeType()
        {
            return UITimeType.StopGame;
        }
        
        /// <summary>
        /// Completes the two deferred transitions. Each flag keeps returning early until the
        /// relevant animation has stopped, so the work runs exactly once, on a later frame.
        /// </summary>
        void Update()
        {
            if (WaitToShow)
            {
                Panel_InGameHUD _hud = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
                if (_hud.IsFadeInOutAnimPlaying())
                {
                    return;
                }
                PlayFadeIn();
                WaitToShow = false;
            }

            if (WaitToHide)
            {
                if (IsFadeInOutAnimPlaying())
                {
                    return;
                }
                Panel_InGameHUD _hud = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
                _hud.PlayFadeIn();
                WaitToHide = false;
                // The panel is hidden only after its own fade-out has finished, so the reversed
                // animation is never cut off mid-play.
                UIManager.Instance.ShowPanel(GetPanelType(), false, false);
            }
        }
        public override void OnShowPanel()
        {
            // Builds icons and lines only on the first show. Later shows reuse them, because a
            // second `_initialize` would throw on the duplicate dictionary keys.
            if (_behaviourViewDic.Count == 0)
            {
                _initialize();
            }

            // The animated objects stay inactive until `PlayFadeIn` reactivates them, which
            // happens after the HUD has faded out.
            foreach (var VARIABLE in FadeInAnimations)
            {
                VARIABLE.gameObject.SetActive(false);
            }

            Panel_InGameHUD _hud = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
            _hud.PlayFadeOut();
            WaitToShow = true;
            CameraControl.Instance.ShowAbilityPage();
            _RefreshAllDisplay();

            // Runs after the refresh, so the page opens with nothing selected and the intro texts
            // showing.
            OnIntro();
            _UpddateActiveButton();

            // `GetTimeType` returns `StopGame` here, so only the pause branch runs.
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
        public override void OnHidePanel()
        {
            if (GetTimeType() == UITimeType.StopGame)
            {
                TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);
            }

            // A single-bit mask for the `PollutionFog` layer; for example, layer index 9 gives 1
            // << 9 = 512.
            int PollutionMask = 1 << LayerMask.NameToLayer("PollutionFog");
            CameraControl.Instance.UpdateCameraCullingMask(PollutionMask, CameraControl.ECameraType.EarthCamera, false);
        }
        /// <summary>
        /// Abilities whose static `LabelId` is 0 get no icon or line. `Dictionary.Add` throws if
        /// two abilities report the same ID.
        /// </summary>
        private void _initialize()
        {
            foreach (var _behaviour in AbilityManager.Instance.AbilityDictionary.Values)
            {
                if (StaticDataManager.GetInstance().Get<AbilityUIStatic>(_behaviour.ID).LabelId == 0)
                {
                    continue;
                }
                
                int ifind = 0;
                
                ifind = StaticDataManager.GetInstance().Get<AbilityUIStatic>(_behaviour.ID).UiPosition;
                
                AbilityIcon _icon = Instantiate(PrefabIcon);
                _icon.ID = _behaviour.ID;
                _icon.ParentLeo = this;
                _icon.transform.position = IconTrans[ifind].position;

                AbilityLine _line = Instantiate(PrefabLine);
                _line.ID = _behaviour.ID;
                _line.ParentLeo = this;
                _line.transform.position = IconTrans[ifind].position;

                _behaviourViewDic.Add(_icon.ID, _icon);
                // `worldPositionStays` true keeps the world position copied from the slot while
                // the icon moves under `BehaviourPanel`.
                _icon.transform.SetParent(BehaviourPanel.transform, true);
                _icon.transform.localScale = IconTrans[ifind].localScale;
                _behaviourLineDic.Add(_line.ID, _line);
                _line.transform.SetParent(BehaviourPanel.transform, true);
                // Moving the line to the first child position makes it render before, and
                // therefore beneath, the icons that share the parent.
                _line.transform.SetSiblingIndex(0);
                _line.transform.localScale = Vector3.one;
                _line.Initialize();
            }
        }
        /// <summary>
        /// Clicks are ignored while any fade is playing, which prevents a second close from
        /// restarting the reversed animation.
        /// </summary>
        public void OnClickClose()
        {
            if (IsFadeInOutAnimPlaying())
            {
                return;
            }
            
            PlayFadeOut();
            CameraControl.Instance.HideAbilityPage();
            WaitToHide = true;
        }
        /// <summary>
        /// Resets the page to its unselected state: selection is cleared, the type-level texts are
        /// shown, and the hot and cold images and texts are restored to their normal material and
        /// colour.
        /// </summary>
        public void OnIntro()
        {
            _DeselectAllAbilities();
            BehaviourPanel.SetActive(true);
            TitleText.text = LocalizationManager.Instance.GetText("LOC_Ability_Behaviour_Type_Name");
            DescriptionText.text = LocalizationManager.Instance.GetText("LOC_Ability_Behaviour_Type_Description");
            DescriptionText2.text = string.Empty;
            PageNameText.text = LocalizationManager.Instance.GetText("LOC_UI_Ability_Tab_2");
            
            foreach (var image in hotColdImgs)
            {
                image.material = null;
            }

            foreach (var _text in hotColdTexts)
            {
                _text.color = normalColor;
            }
        }
        /// <summary>
        /// Requires a non-null `_selectedIcon`. It toggles the ability between learnt and not
        /// learnt, then plays the icon's learn animation and redraws the icons, lines, point total
        /// and button.
        /// </summary>
        public void OnClickActiveButton()
        {
            if (!_HasLearnt(_selectedIcon.ID))
            {
                AbilityManager.Instance.GenerateAbility(_selectedIcon.ID, true);
            }
            else
            {
                AbilityManager.Instance.DegenerateAbility(_selectedIcon.ID);
            }

            if(_behaviourViewDic.ContainsKey(_selectedIcon.ID))
                _behaviourViewDic[_selectedIcon.ID].PlayAbilityLearnAnim();

            _RefreshAllDisplay();
            _UpddateActiveButton();
        }
        public void OnSelectAbility(AbilityIcon AbilityIcon)
        {
            // Deselecting first clears the flash and marker on every icon, so only one icon shows
            // `SelectedImg` at a time.
            _DeselectAllAbilities();
            AbilityIcon.SelectedImg.gameObject.SetActive(true);
            _selectedIcon = AbilityIcon;
            _UpddateActiveButton();

            // The static row for the ability provides three localisation keys, which fill the
            // title, the description and the second description.
            TitleText.text = LocalizationManager.Instance.GetText(StaticDataManager.GetInstance().Get<AbilityUIStatic>(_selectedIcon.ID).LocName);
            DescriptionText.text = LocalizationManager.Instance.GetText(StaticDataManager.GetInstance().Get<AbilityUIStatic>(_selectedIcon.ID).LocDescription);
            DescriptionText2.text = LocalizationManager.Instance.GetText(StaticDataManager.GetInstance().Get<AbilityUIStatic>(_selectedIcon.ID).LocExplain);
        }
        /// <summary>
        /// Returns true as soon as any clip in `FadeInAnimations` is playing, and false for an
        /// empty list.
        /// </summary>
        public bool IsFadeInOutAnimPlaying()
        {
            foreach (Animation anim in FadeInAnimations)
            {
                if (anim.isPlaying)
                {
                    return true;
                }
            }
            return false;
        }
        public void PlayFadeIn()
        {
            foreach (Animation anim in FadeInAnimations)
            {
                anim.gameObject.SetActive(true);
                anim.Play();

                foreach (AnimationState state in anim)
                {
                    state.speed =  1;
                }
            }
        }
        /// <summary>
        /// Plays the same clips as `PlayFadeIn` but backwards: each state starts at its end (`time
        /// = length`) with speed -1.
        /// </summary>
        public void PlayFadeOut()
        {
            foreach (Animation anim in FadeInAnimations)
            {
                anim.gameObject.SetActive(true);
                anim.Play();

                foreach (AnimationState state in anim)
                {
                    state.speed = -1;
                    state.time = state.length;
                }
            }
        }
        /// <summary>
        /// Only the `BEHAVIOUR` type is checked, and it returns true when any icon shows its
        /// selected marker. Every other type returns false.
        /// </summary>
        public bool IsThereActiveButtonInAbilityTag(AbilityType type)
        {
            if (type == AbilityType.BEHAVIOUR)
            {
                foreach (AbilityIcon buttons in _behaviourViewDic.Values)
                {
                    if (buttons.SelectedImg.gameObject.activeSelf)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        private bool _HasLearnt(int abilityId)
        {
            return AbilityManager.Instance.LearntAbilities.Contains(abilityId);
        }
        /// <summary>
        /// Sets the button's interactability, tint, label and cost from the selected ability.
        /// Children are located by name, so renaming `CostText`, `Cost`, `Text` or `DarkForceIcon`
        /// breaks the lookup.
        /// </summary>
        private void _UpddateActiveButton()
        {
            if (_selectedIcon == null)
            {
                ActiveButton.gameObject.SetActive(false);
                return;
            }

            // An ability that is not yet learnt is checked with `CanGenerate`, and a learnt one
            // with `CanDegenerate`.
            bool canLearnt = false;
            if (!_HasLearnt(_selectedIcon.ID))
            {
                canLearnt = AbilityManager.Instance.CanGenerate(_selectedIcon.ID);
            }
            else
            {
                canLearnt = AbilityManager.Instance.CanDegenerate(_selectedIcon.ID);
            }

            ActiveButton.interactable = canLearnt;

            if (canLearnt)
            {
                ActiveButton.transform.FindChild("CostText").GetComponent<Text>().color = Color.white;
                ActiveButton.transform.FindChild("Cost").GetComponent<Text>().color = Color.white;
                ActiveButton.transform.FindChild("Text").GetComponent<Text>().color = Color.white;
                ActiveButton.transform.FindChild("DarkForceIcon").GetComponent<Image>().color = Color.white;
            }
            else
            {
                ActiveButton.transform.FindChild("CostText").GetComponent<Text>().color = new Color(256, 0, 0, 0.5f);
                ActiveButton.transform.FindChild("Text").GetComponent<Text>().color = Color.grey;
                ActiveButton.transform.FindChild("Cost").GetComponent<Text>().color = Color.grey;
                ActiveButton.transform.FindChild("DarkForceIcon").GetComponent<Image>().color = Color.grey;
            }

            if (!_HasLearnt(_selectedIcon.ID))
            {
                ActiveButton.transform.FindChild("Text").GetComponent<Text>().text =
                    LocalizationManager.Instance.GetText("LOC_UI_Ability_Btn_Learn");
            }
            else
            {
                ActiveButton.transform.FindChild("Text").GetComponent<Text>().text =
                    LocalizationManager.Instance.GetText("LOC_UI_Ability_Btn_Degenerate");
            }

            // The sign is dropped for display, so a cost of -3 shows as "3".
            int Cost = AbilityManager.Instance.GetCost(_selectedIcon.ID);
            ActiveButton.transform.FindChild("CostText").GetComponent<Text>().text = Mathf.Abs(Cost).ToString();
            
            // The button is first made visible and then hidden again for learnt abilities, so it
            // ends up shown only when an unlearnt ability is selected.
            ActiveButton.gameObject.SetActive(true);
            if (_HasLearnt(_selectedIcon.ID))
            {
                ActiveButton.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// Also nulls the selection and refreshes the button, which hides it.
        /// </summary>
        private void _DeselectAllAbilities()
        {
            foreach (AbilityIcon _icon in _behaviourViewDic.Values)
            {
                _icon.SetFlashAbilityIcon(0.0f);
                _icon.SelectedImg.gameObject.SetActive(false);
            }
            _selectedIcon = null;
            _UpddateActiveButton();
        }
        private void _RefreshAllDisplay()
        {
            foreach (AbilityIcon _icon in _behaviourViewDic.Values)
            {
                _icon.RefreshDisplay();
            }

            _RefreshLineDisplay();

            DFPText.text = LocalizationManager.Instance.GetText("LOC_UI_Ability_Total")+" " + DarkForceManager.Instance.LeoForcePoints.ToString();
            Vector3 position = DFPIcon.transform.localPosition;
            // Places `DFPIcon` 25 units past the end of the text. For example, text at x = 100
            // with a preferred width of 80 puts the icon at x = 205.
            position.x = DFPText.transform.localPosition.x + DFPText.preferredWidth + 25;
            DFPIcon.transform.localPosition = position;
        }
        private void _RefreshLineDisplay()
        {
            foreach (AbilityLine _line in _behaviourLineDic.Values)
            {
                _line.RefreshDisplay();
            }
        }
    }
}
