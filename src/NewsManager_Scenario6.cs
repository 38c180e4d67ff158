/*
 * After Initialize subscribes to travel, inventory and resource events, each handler shows its
 * tutorial hint only while that manager's first-time flag is set, and clears the flag first. The
 * coroutine then waits for the UI before recording the layout with the world manager and opening
 * the hint panel.
 */
using UnityEngine;
using System.Collections.Generic;

using Assets.Script.Manager;
using Assets.Script.UI;

/// <summary>
///  情境式教學 - 新聞事件管理
/// </summary>
public class NewsManager_Scenario6 : MonoBehaviour {
	
	private static NewsManager_Scenario6 _instance;
	
	public NewsManager_Scenario6(){}
	
	public static NewsManager_Scenario6 Instance
	{ 
		get { return _instance; }
	}
	
	void Awake()
	{
		// A second instance removes only this component, so the first stays the shared Instance.
		if(_instance != null)
		{
			GameObject.Destroy(this);
		}
		else
		{
			_instance = this;
		}
	}

	void Destroy()
	{
		_instance = null;
	}

	public void Initialize()
	{
		// 探索節點
		TravelManager.Instance.OnTraveledBlockCallBack += OnTraveledBlock;
		
		// 背包有物件
		InventoryManager.Instance.OnInventoryNEmpty += OnInventoryNotEmpty;
		
		// 體力/食物/電量 < 危險值
		LogicResManager.Instance.OnResBelowDanger += OnResourceDanger;
	}
	
	/// <summary>
	/// 探索新的節點
	/// </summary>
	/// <param name="arg"></param>
	private void OnTraveledBlock(TraveledCallBackArg arg)
	{
		// 必須是首次探索
		if(!TravelManager.Instance.IsFirstTimeTravel)
		{
			return;
		}
		// Clearing the flag before starting the coroutine keeps repeated events from queuing the
		// same hint again.
		TravelManager.Instance.IsFirstTimeTravel = false;
		
		StartCoroutine(ShowTutorial(TutorialLayoutType.EXPLORE));
	}
	
	/// <summary>
	/// 背包內有物件
	/// </summary>
	private void OnInventoryNotEmpty()
	{
		if(!InventoryManager.Instance.IsFirstTimeNotEmpty)
		{
			return;
		}
		InventoryManager.Instance.IsFirstTimeNotEmpty = false;
		
		StartCoroutine(ShowTutorial(TutorialLayoutType.CONSUME_INVENTORY));
	}
	
	/// <summary>
	/// 體力/食物/電量低於危險值
	/// </summary>
	/// <param name="threshold"></param>
	private void OnResourceDanger(float threshold)
	{
		if(!LogicResManager.Instance.IsFirstTimeDanger)
		{
			return;
		}
		LogicResManager.Instance.IsFirstTimeDanger = false;
		
		StartCoroutine(ShowTutorial(TutorialLayoutType.LOSE_CONDITION));
	}
	
	System.Collections.IEnumerator ShowTutorial(TutorialLayoutType layoutType)
	{
		// Waits one second, then checks once per frame until NeedStopTime is false; only then is
		// the layout counted, its type appended and the hint panel opened.
		yield return new WaitForSeconds(1f);
		while(UIManager.Instance.NeedStopTime())
		{
			yield return null;
		}
		WorldManager.Instance.maxTutorialLayout++;
		WorldManager.Instance.tutorialLayoutOrder.Add((int)layoutType);
		Panel_TutorialHint hint = UIManager.Instance.ShowPanel(UIPanelType.InGame_TutorialHint, true, true) as Panel_TutorialHint;
	}
}
