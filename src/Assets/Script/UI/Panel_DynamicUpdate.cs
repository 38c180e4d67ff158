/*
 * Shows each step of an update flow: checking, asking to download a patch, asking for an app
 * update, downloading with progress, or asking to retry. Every Show method calls Reset first so
 * only its own parts stay visible. The asking states store a callback that OnClickConfirm or
 * OnClickCancel invokes with true or false after hiding everything. Hiding the panel destroys it
 * through UIGeneralManager.
 */
using UnityEngine;
using Assets.Script.Plugin.Utilities;
using UnityEngine.UI;
using Assets.Script.Localization;

namespace Assets.Script.UI
{
public class Panel_DynamicUpdate : UIPanelBase
{
    public GameObject CheckingUpdate;
    public GameObject AskUpdate;
    public Text FileSize;
    public GameObject AskAppUpdate;
    public GameObject Updating;
    public Text UpdatingProgress;
    public Image UpdatingAmount;
    public GameObject AskRetry;
    public GameObject Box;
    public Button CancelButton;
    public Button ConfirmButton;

    /// <summary>
    /// Set by the asking states and invoked with true on confirm or false on cancel.
    /// </summary>
    private System.Action<bool> m_clickCallBack;


    public override UIPanelType GetPanelType()
    {
        return UIPanelType.Dynamic_Update;
    }

    public override UITimeType GetTimeType()
    {
        return UITimeType.StopGame;
    }

    public override void OnShowPanel()
    {
        Reset();
    }

    public override void OnHidePanel()
    {
        // The panel isn't kept between showings; the manager destroys it when hidden.
        UIGeneralManager.Instance.DestroyPanel(GetPanelType());
    }

    /// <summary>
    /// Hides every state object, the progress text and both buttons. Box is hidden too, so
    /// ShowCheckingUpdate shows no box.
    /// </summary>
    public void Reset()
    {
        CheckingUpdate.SetActive(false);
        AskUpdate.SetActive(false);
        AskAppUpdate.SetActive(false);
        Updating.SetActive(false);
        UpdatingProgress.gameObject.SetActive(false);
        AskRetry.SetActive(false);
        CancelButton.gameObject.SetActive(false);
        ConfirmButton.gameObject.SetActive(false);
        Box.SetActive(false);
    }

    public void End()
    {
        Reset();
    }

    void Update()
    {
        // Progress is read only while the Updating state is shown. A value of 0.456 shows 45%,
        // because the cast truncates, and fills the bar to 0.456.
        if (Updating.activeSelf)
        {
            float progress = DynamicUpdater.Instance.DownloadProgress;
            UpdatingProgress.text = string.Format("{0}%", (int)(progress * 100));
            UpdatingAmount.fillAmount = progress;
        }
    }

    // 显示正在检查更新
    public void ShowCheckingUpdate()
    {
        Reset();
        CheckingUpdate.SetActive(true);
    }

    // 显示询问更新，请求确认
    public void ShowAskUpdate(string fileSize, System.Action<bool> callBack)
    {
        Reset();
        AskUpdate.SetActive(true);
        Box.SetActive(true);
        // The given file size string is placed into the localized patch size template.
        FileSize.text = string.Format(LocalizationManager.Instance.GetText("LOC_Update_Patch_Size"), fileSize);
        CancelButton.gameObject.SetActive(true);
        ConfirmButton.gameObject.SetActive(true);
        m_clickCallBack = callBack;
    }

    public void ShowAskAppUpdate( System.Action<bool> callBack)
    {
        Reset();
        Box.SetActive(true);
        AskAppUpdate.SetActive(true);

        Text desc = AskAppUpdate.GetComponent<Text>();
        string template = LocalizationManager.Instance.GetText("LOC_Update_BigPatch_Description");
        string updateChannel = LocalizationManager.Instance.GetText("LOC_Update_BigPatch_GooglePlay");
        // The description template is filled with the localized update channel name.
        desc.text = string.Format(template, updateChannel);
        CancelButton.gameObject.SetActive(true);
        ConfirmButton.gameObject.SetActive(true);
        m_clickCallBack = callBack;
    }

    // 显示正在下载更新
    public void ShowUpdating()
    {
        Reset();
        Box.SetActive(true);
        Updating.SetActive(true);
        UpdatingProgress.gameObject.SetActive(true);
    }

    // 询问是否继续更新（通常是因为有下载错误）
    public void ShowAskRetry(System.Action<bool> callBack)
    {
        Reset();
        Box.SetActive(true);
        AskRetry.SetActive(true);
        CancelButton.gameObject.SetActive(true);
        ConfirmButton.gameObject.SetActive(true);
        m_clickCallBack = callBack;
    }

    public void OnClickConfirm()
    {
        // Reset runs before the callback, so a callback that shows another state isn't hidden
        // again afterwards.
        Reset();
        if (m_clickCallBack != null)
        {
            m_clickCallBack(true);
        }
    }

    public void OnClickCancel()
    {
        Reset();
        if (m_clickCallBack != null)
        {
            m_clickCallBack(false);
        }
    }
}
}
