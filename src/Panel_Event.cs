/*
 * A pop-up for random events, with three layouts that share one panel. Callers fill it through
 * ShowLayout1, ShowLayout2 or ShowLayout3. Each of these turns on one root in layoutGroup, fills
 * that layout's texts and stores the callback. The button handlers hide the panel first and then
 * call the stored OnClose or OnChoose. Showing the panel pauses game time. Hiding it resumes time
 * only when no other shown panel still needs time stopped.
 */
using Assets.Script.UI;
using Assets.Script.Localization;
using Assets.Script.Manager;
using System;
using UnityEngine.UI;
using UnityEngine;
using Assets.Script.Plugin;

/// <summary>
/// The input for the two-choice layout. The arrays give per-resource amounts, matched by index to
/// the children of each option's cost row. OnChoose receives true for option 1 and false for option
/// 2.
/// </summary>
public class Layout2Arg
{
	public string picPath;
	public string titleLoc;
	public string opt1ContentLoc;
	public int[] opt1ResChange;
	public string opt2ContentLoc;
	public int[] opt2ResChange;
	public Action<bool> OnChoose;

}

public class Panel_Event : UIPanelBase
{

	/// <summary>
	/// 布局1显示的图片
	/// </summary>
	public Image img_layout1;

	/// <summary>
	/// 布局2显示的图片
	/// </summary>
	public Image img_layout2;

	/// <summary>
	/// 一共只有3种布局，各个布局的Root节点
	/// </summary>
	public GameObject[] layoutGroup;

	/// <summary>
	/// 布局1标题
	/// </summary>
	public Text txt_title1;

	/// <summary>
	/// 布局1具体内容
	/// </summary>
	public Text txt_content1;

	/// <summary>
	/// 布局2标题
	/// </summary>
	public Text txt_title2;

	/// <summary>
	/// 布局2选项1具体内容
	/// </summary>
	public Text txt_content_option1;

	/// <summary>
	/// 布局2选项2具体内容
	/// </summary>
	public Text txt_content_option2;

	/// <summary>
	/// 布局3的标题
	/// </summary>
	public Text txt_title3;

	/// <summary>
	/// 布局3具体内容
	/// </summary>
	public Text txt_content3;

	/// <summary>
	/// 布局2选项1对应的资源变化信息
	/// </summary>
	public GameObject opt1Cost;

	/// <summary>
	/// 布局2选项2对应的资源变化信息
	/// </summary>
	public GameObject opt2Cost;


	public Action OnClose;
	public Action<bool> OnChoose;

	/// <summary>
	/// The width given to each visible resource entry. A cost row is resized to this times the
	/// number of non-zero changes.
	/// </summary>
	float singleResGoWidth = 126;
	public override UIPanelType GetPanelType()
	{
		return UIPanelType.Event;
	}

	public override UITimeType GetTimeType()
	{
		return UITimeType.StopGame;
	}

	public override void OnShowPanel()
	{
		SoundManager.PlaySFX("hud_randomevent_popup");

		// GetTimeType returns StopGame here, so only the pause branch runs. The other cases take
		// effect only if that return value changes.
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
		// Another panel, in this scene or a general one, may still need the pause, so time resumes
		// only when none does.
		if (GetTimeType() == UITimeType.StopGame && !UIManager.Instance.NeedStopTime())
		{
			TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);
		}
	}

	public void ShowLayout1(Layout1Arg arg)
	{
		layoutGroup[0].SetActive(true);
		layoutGroup[1].SetActive(false);
		layoutGroup[2].SetActive(false);

		img_layout1.sprite = Resources.Load<Sprite>(arg.picPath);

		txt_title1.text = LocalizationManager.Instance.GetText(arg.titleLoc);
		txt_content1.text = LocalizationManager.Instance.GetText(arg.contentLoc);

		OnClose = arg.onClose;
	}

	public void ShowLayout2(Layout2Arg arg)
	{
		layoutGroup[1].SetActive(true);
		layoutGroup[0].SetActive(false);
		layoutGroup[2].SetActive(false);

		img_layout2.sprite = Resources.Load<Sprite>(arg.picPath);

		txt_title2.text = LocalizationManager.Instance.GetText(arg.titleLoc);
		txt_content_option1.text = LocalizationManager.Instance.GetText(arg.opt1ContentLoc);
		txt_content_option2.text = LocalizationManager.Instance.GetText(arg.opt2ContentLoc);

		DisplayResourceChanges(opt1Cost, arg.opt1ResChange);
		DisplayResourceChanges(opt2Cost, arg.opt2ResChange);

		OnChoose = arg.OnChoose;
	}

	public void ShowLayout3(Layout1Arg arg)
	{
		layoutGroup[2].SetActive(true);
		layoutGroup[0].SetActive(false);
		layoutGroup[1].SetActive(false);

		// Unlike layouts 1 and 2, these strings are shown as given and are not looked up in
		// LocalizationManager.
		txt_title3.text = arg.titleLoc;
		txt_content3.text = arg.contentLoc;

		OnClose = arg.onClose;
	}

	/// <summary>
	/// Child i of the cost row shows resChange[i], so the row needs at least resChange.Length
	/// children. A zero change hides its child and does not count toward the width. For example,
	/// [0, -5, 3] hides child 0 and leaves a count of 2, so the width becomes 252.
	/// </summary>
	private void DisplayResourceChanges(GameObject cost, int[] resChange)
	{
		int displayCount = resChange.Length;
		for (int i = 0; i < resChange.Length; i++)
		{
			if (resChange[i] == 0)
			{
				displayCount--;
				cost.transform.GetChild(i).gameObject.SetActive(false);
			}
			else
			{
				cost.transform.GetChild(i).gameObject.SetActive(true);
			}
		}

		var sizeD = cost.GetComponent<RectTransform>().sizeDelta;
		cost.GetComponent<RectTransform>().sizeDelta = new Vector2(singleResGoWidth * displayCount, sizeD.y);
	}

	public void OnClickClose()
	{
		// The panel is hidden before the callback runs, so a callback that opens another panel
		// does so after this one is gone.
		UIManager.Instance.ShowPanel(GetPanelType(), false);
		SoundManager.PlaySFX("ui_close");

		if (OnClose != null)
		{
			OnClose.Invoke();
		}
	}

	public void OnClickOption1()
	{
		UIManager.Instance.ShowPanel(GetPanelType(), false);
		SoundManager.PlaySFX("ui_general_click");

		if (OnChoose != null)
		{
			OnChoose(true);
		}
	}

	public void OnClickOption2()
	{
		UIManager.Instance.ShowPanel(GetPanelType(), false);
		SoundManager.PlaySFX("ui_general_click");

		if (OnChoose != null)
		{
			OnChoose(false);
		}
	}

}
