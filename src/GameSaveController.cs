/*
 * Saves the game when the application is paused, unless a loading or empty scene, a running
 * sequence, or the auto-save rule blocks it. Resuming saves nothing.
 */
using UnityEngine;
using Assets.Script.UI;
using Assets.Script.Manager;
using Assets.Script.SaveLoad;
using Assets.Script.Manager.General;

public class GameSaveController : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {

	}

	void OnApplicationPause(bool pauseStatus)
	{
		if (SceneManager.Instance.GetCurrentSceneType == ESceneType.LOADING || SceneManager.Instance.GetCurrentSceneType == ESceneType.NONE)
			return;

		// Skips only when no auto-save is needed and the game is in progress. In the NONE or
		// GAME_END state it goes on regardless of the flag.
		if (!TimeManager.Instance.isNeedAutoSave && TimeManager.Instance.GetGameState()!= TimeManager.EGameState.NONE && TimeManager.Instance.GetGameState() != TimeManager.EGameState.GAME_END)
			return;
		
		if (WorldManager.Instance.IsSequenceStart)
			return;

		if (pauseStatus)
		{
			// After the game has ended, the save is forced with Save(true), as EndGame does.
			if(TimeManager.Instance.GetGameState()!= TimeManager.EGameState.GAME_END)
				SaveLoadManager.Instance.Save();
			else
				SaveLoadManager.Instance.Save(true);
		}
	}

	void OnApplicationQuit()
	{
	}

}
