/*
 * Drives an in-game content update. At construction it loads the bundled app version and a
 * persisted version file. BeginUpdate then shows an update panel and starts coroutines on
 * ApplicationMgr. The check step downloads metaInfo.txt, compares versions and asks the user,
 * through the panel, whether to download data or open the store page; the answer returns through
 * OnCallBack, which runs whatever was stored in m_WaitAction. The update step downloads an LZMA
 * package, decodes it into config.ab behind a backup, verifies its MD5 and persists the new
 * version. Runs that finish or are declined close through End, which hides the panel and fires the
 * caller's callback.
 */
using System;
using System.IO;
using System.Collections;
using System.Security.Cryptography;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Assets.Script.Plugin.Utilities;
using Assets.Script.UI;
using Assets.Script.Manager.General;
using SevenZip.Compression.LZMA;
using Decoder = SevenZip.Compression.LZMA.Decoder;
using System.Text;
using Assets.Script.Localization;

public class DynamicUpdater : Singleton<DynamicUpdater>
{
	public static string	s_platform	= "android";
	public static string	s_versionType	= "live";

	// the update server: a setting (CW_UPDATE_ADDRESS) whose default is the live address
	private string	m_updateAddress	= Environment.GetEnvironmentVariable("CW_UPDATE_ADDRESS") ?? string.Format("https://updates.example/{0}/{1}", s_versionType, s_platform);


	public AppDescription	AppDesc;
	public Version	AppVersion;
	public Version	PersistentVersion;

	/// <summary>
	/// Reports the progress of whichever request is current, the check or the package download, and
	/// gives 0 before any request exists.
	/// </summary>
	public float	DownloadProgress { get { return (m_downloadHelper == null)? 0f : m_downloadHelper.downloadProgress; } }

	private UnityWebRequest	m_downloadHelper;

	private UpdateMetaInfo	m_metaInfo;

	/// <summary>
	/// False for the first check, so a failure there ends quietly. Action_Retry sets it, so later
	/// check failures offer another retry.
	/// </summary>
	private bool	m_bIsRetrying = false;

	private Assets.Script.UI.Panel_DynamicUpdate	m_dynamicUpdatePanel;
	/// <summary>
	/// Each prompt sets this before it is shown, so OnCallBack knows what accepting that prompt
	/// should run.
	/// </summary>
	private Action	m_WaitAction;
	private Action	m_OnUpdateOver;



	/**
	 * Construct
	 */
	public DynamicUpdater()
	{
		// On first run there is no version.txt in persistent data, so the bundled app version is
		// written as the persisted one.
		AppDesc = new AppDescription();
		TextAsset	asset	= Resources.Load<TextAsset>("appDesc");
		string	text	= asset.text;
		AppDesc.FromJson(Json.Deserialize(text) as IDictionary);
		AppVersion = new Version(AppDesc.AppVersion);

		string	strFile	= Application.persistentDataPath + "/version.txt";
		if(File.Exists(strFile))
		{
			PersistentVersion = new Version(File.ReadAllText(strFile).Trim());
		}
		else
		{
			PersistentVersion = AppVersion;
			WritePersistentVersion();
		}
	}


	public bool IsJustPassAppUpdate()
	{
		if(AppVersion.Major > PersistentVersion.Major)
		{
			PersistentVersion = AppVersion;
			WritePersistentVersion();
			return true;
		}
		else
		{
			return false;
		}
	}


	public void BeginUpdate(Action onUpdateOver)
	{
		// A null callback makes the call do nothing: no panel is shown and no check starts.
		if(onUpdateOver == null)
		{
			return;
		}

		LocalizationManager.Instance.LoadData((Resources.Load("DynamicUpdateLocalization") as TextAsset).text);

		m_bIsRetrying	= false;
		m_OnUpdateOver	= onUpdateOver;

		m_dynamicUpdatePanel = UIGeneralManager.Instance.ShowPanel(UIPanelType.Dynamic_Update, true) as Panel_DynamicUpdate;
		Action_CheckUpdate();
	}


	/**
	 * End this update, no matter it finished normally or aborted
	 */
	private void End()
	{
		m_dynamicUpdatePanel.End();
		ApplicationMgr.Instance.StartCoroutine(Coroutine_End());
	}


	private IEnumerator Coroutine_End()
	{
		UIGeneralManager.Instance.ShowPanel(UIPanelType.Dynamic_Update, false);

		m_OnUpdateOver();
		m_OnUpdateOver	= null;	// clear this action
		yield break;
	}


	private void Action_CheckUpdate()
	{
		ApplicationMgr.Instance.StartCoroutine(Coroutine_CheckUpdate());
	}


	private void Action_DoUpdate()
	{
		ApplicationMgr.Instance.StartCoroutine(Coroutine_DoUpdate());
	}

	/**
	 * open the store page to get the new app version
	 */
	private void Action_DoAppUpdate()
	{
		Application.OpenURL("http://play.google.com/store/apps/details?id=" + ApplicationMgr.Instance.PACKAGE_NAME);
		End();
	}


	private void Action_Retry()
	{
		m_bIsRetrying = true;
		ApplicationMgr.Instance.StartCoroutine(Coroutine_CheckUpdate());
	}


	/// <summary>
	/// Receives the panel's answer. True runs the stored m_WaitAction; false closes the run through
	/// End.
	/// </summary>
	private void OnCallBack(bool bArg)
	{
		if(bArg)
		{
			m_WaitAction.Invoke();
		}
		else
		{
			End();
		}
	}


	/**
	 * Step 1
	 */
	private IEnumerator Coroutine_CheckUpdate()
	{
		m_dynamicUpdatePanel.ShowCheckingUpdate();

		string url = m_updateAddress + "/metaInfo.txt";

		float	fStartTime	= Time.time;
		m_downloadHelper = UnityWebRequest.Get(url);
		m_downloadHelper.Send();


		// Polls once per frame until the request completes, reports an error, or 5 seconds of
		// Time.time pass. A timeout leaves isDone false, and the check below treats it like an
		// error.
		while(true)
		{
			float	fNowTime = Time.time;
			if(fNowTime - fStartTime >= 5f)
			{
				break;
			}

			if(m_downloadHelper.isDone || !string.IsNullOrEmpty(m_downloadHelper.error))
			{
				break;
			}

			yield return null;
		}

		if(!m_downloadHelper.isDone || !string.IsNullOrEmpty(m_downloadHelper.error))
		{
			m_downloadHelper.Dispose();

			if(m_bIsRetrying)
			{
				m_WaitAction = Action_Retry;
				m_dynamicUpdatePanel.ShowAskRetry(OnCallBack);
			}
			else
			{
				End();
			}
			
			yield break;
		}


		string	content = m_downloadHelper.downloadHandler.text;
		m_downloadHelper.Dispose();


		Dictionary<string, object>	metaInfoDic = Json.Deserialize(content) as Dictionary<string, object>;
		if(metaInfoDic == null)
		{
			End();	// parse failed
			yield break;
		}


		m_metaInfo = new UpdateMetaInfo();
		m_metaInfo.FromJson(metaInfoDic);


		Version	localVersion	= (AppVersion >= PersistentVersion)? AppVersion : PersistentVersion;
		if(localVersion >= m_metaInfo.Version)
		{
			// there's no any new version, just do nothing
			End();
			yield break;
		}


		if(localVersion.Major == m_metaInfo.Version.Major && localVersion.Minor == m_metaInfo.Version.Minor && localVersion.Build == m_metaInfo.Version.Build)
		{
			// data update only
			m_WaitAction = Action_DoUpdate;
			m_dynamicUpdatePanel.ShowAskUpdate(m_metaInfo.PkgSize, OnCallBack);
		}
		else
		{
			// show app update message
			m_WaitAction = Action_DoAppUpdate;
			m_dynamicUpdatePanel.ShowAskAppUpdate(OnCallBack);
		}
	}


	private IEnumerator Coroutine_DoUpdate()
	{
		m_dynamicUpdatePanel.ShowUpdating();

		if(m_metaInfo.FileList.Count <= 0)	// new version data is empty
		{
			m_WaitAction = Action_Retry;
			m_dynamicUpdatePanel.ShowAskRetry(OnCallBack);
			yield break;
		}


		// Only the first listed file is downloaded and verified.
		UpdateMetaInfo_File metaInfo_file = m_metaInfo.FileList[0];
		string	url = metaInfo_file.FileUrl;

		m_downloadHelper = UnityWebRequest.Get(url);
		m_downloadHelper.Send();

		float	fStartTime	= Time.time;
		while(true)
		{
			if(m_downloadHelper.isDone || !string.IsNullOrEmpty(m_downloadHelper.error))
			{
				break;
			}

			float	fNowTime = Time.time;
			if(fNowTime - fStartTime >= 10f)
			{
				break;
			}

			yield return null;
		}

		yield return null;

		if(!m_downloadHelper.isDone || !string.IsNullOrEmpty(m_downloadHelper.error))
		{
			m_downloadHelper.Dispose();
			m_WaitAction = Action_Retry;
			m_dynamicUpdatePanel.ShowAskRetry(OnCallBack);
			yield break;
		}


		string	strTargetFile	= Application.persistentDataPath + "/config.ab";
		string	strBackupFile	= strTargetFile + ".bak";


		// The current data file is moved aside so that a failed decode or hash check can restore
		// it.
		SafelyMoveFile(strTargetFile, strBackupFile);


		Decoder	coder = new Decoder();
		MemoryStream	input = new MemoryStream(m_downloadHelper.downloadHandler.data);
		FileStream	output = new FileStream(strTargetFile, FileMode.Create);
		try
		{
			// The package begins with 5 LZMA property bytes and an 8-byte uncompressed length read
			// with BitConverter. The compressed stream follows, and Code decodes it into
			// config.ab.
			byte[]	properties = new byte[5];
			input.Read(properties, 0, 5);

			byte[]	fileLengthBytes = new byte[8];
			input.Read(fileLengthBytes, 0, 8);
			long	fileLength = BitConverter.ToInt64(fileLengthBytes, 0);

			coder.SetDecoderProperties(properties);
			coder.Code(input, output, input.Length, fileLength, null);
			output.Flush();
			output.Close();
			input.Close();
			m_downloadHelper.Dispose();
		}
		catch
		{
			input.Close();
			output.Close();
			m_downloadHelper.Dispose();

			SafelyDeleteFile(strTargetFile);
			SafelyMoveFile(strBackupFile, strTargetFile);

			m_WaitAction = Action_Retry;
			m_dynamicUpdatePanel.ShowAskRetry(OnCallBack);
			yield break;
		}


		// The decoded file's lowercase hex MD5 must match FileMD5 exactly, because string Equals
		// is case-sensitive.
		string	hashCode	= GetFileHashCode(strTargetFile);
		if(!(hashCode.Equals(metaInfo_file.FileMD5)))
		{
			SafelyDeleteFile(strTargetFile);
			SafelyMoveFile(strBackupFile, strTargetFile);

			m_WaitAction = Action_Retry;
			m_dynamicUpdatePanel.ShowAskRetry(OnCallBack);
			yield break;
		}


		// The backup is dropped and version.txt advanced only after the data passes the hash
		// check.
		SafelyDeleteFile(strBackupFile);
		PersistentVersion	= m_metaInfo.Version;
		WritePersistentVersion();
		End();
	}


	private void WritePersistentVersion()
	{
		string	strVersionFile	= Application.persistentDataPath + "/version.txt";
		FileStream	outVersion	= new FileStream(strVersionFile, FileMode.Create);
		StreamWriter	swVersion	= new StreamWriter(outVersion);
		swVersion.Write(PersistentVersion.ToString());
		swVersion.Flush();
		swVersion.Close();
		outVersion.Close();
	}


	private static void SafelyDeleteFile(string path)
	{
		if(!File.Exists(path))
		{
			return;
		}

		File.Delete(path);
	}

	private static void SafelyMoveFile(string srcPath, string destPath)
	{
		if(!File.Exists(srcPath))
		{
			return;
		}

		// The destination is deleted first because File.Move fails when the destination exists. A
		// missing source makes the call do nothing.
		SafelyDeleteFile(destPath);

		File.Move(srcPath, destPath);
	}


	/// <summary>
	/// Returns the file's MD5 as 32 lowercase hex characters, two per byte through the x2 format.
	/// </summary>
	public static string GetFileHashCode(string filePath)
	{
		FileStream file = new FileStream(filePath, FileMode.Open);
		MD5 md5 = new MD5CryptoServiceProvider();
		byte[] retVal = md5.ComputeHash(file);
		file.Close();

		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < retVal.Length; i++)
		{
			sb.Append(retVal[i].ToString("x2"));
		}
		return sb.ToString();
	}
}
