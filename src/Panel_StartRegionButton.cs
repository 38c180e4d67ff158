/*
 * Puts a clickable button over a world point on the globe and keeps it there each frame.
 * SetPosition creates a marker object at the point and places the button once; Update then calls
 * _UpdatePosition to move it and to fade or hide it as the point turns away from the camera or
 * leaves the screen. Hiding the panel destroys the marker, which stops the tracking. OnClickOK
 * makes the current selected region the start region.
 */
using UnityEngine;
using UnityEngine.UI;
using LumenWorks.Framework.IO.Csv;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Assets.Script.Cameras;
using Assets.Script.Data;
using Assets.Script.Manager;
using Assets.Script.UI;

public class Panel_StartRegionButton : UIPanelBase
{
    /// <summary>
    /// Marker created by SetPosition and destroyed in OnHidePanel; tracking only runs while it
    /// exists.
    /// </summary>
    private GameObject _onCreateFlagObj;

    /// <summary>
    /// Screen position from the last frame, used to skip updates while the view has not moved.
    /// </summary>
    private Vector2 _lastLayoutPanelPoint;
    private float _panelWidth;
    private float _panelHeight;

    //-- UI
    [SerializeField] private GameObject _buttonObj;
    public GameObject ButtonObj
    {
        get { return _buttonObj; }
    }

    //------------------------------------------------------------
    void Update()
    {
        _UpdatePosition();
    }

    public override UIPanelType GetPanelType()
    {
        return UIPanelType.Start_Region;
    }

    public override UITimeType GetTimeType()
    {
        return UITimeType.Normal;
    }

    public override void OnShowPanel()
    {
        // GetTimeType returns Normal here, so none of these cases match and the game state is left
        // unchanged.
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
            default:
                break;
        }
    }

    public override void OnHidePanel()
    {
        if (GetTimeType() == UITimeType.StopGame)
            TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);

        // After this, _UpdatePosition sees the marker as null and stops moving the button.
        Destroy(_onCreateFlagObj);
    }

    public void SetPosition(Vector3 worldPos)
    {
        // Each call creates a new marker object; nothing is tracked until this has run.
        _onCreateFlagObj = new GameObject();
        _onCreateFlagObj.transform.position = worldPos;
        
        Vector3 viewpoint = CameraControl.Instance.targetCamera.WorldToViewportPoint(_onCreateFlagObj.transform.position);
        _panelWidth = GetComponent<RectTransform>().rect.width;
        _panelHeight = GetComponent<RectTransform>().rect.height;

        // Viewport coordinates run from 0 to 1, so subtracting 0.5 gives an offset from the
        // panel's center; for example, viewport x 0.75 on an 800-wide panel gives 200.
        _buttonObj.GetComponent<RectTransform>().anchoredPosition = new Vector3((viewpoint.x - 0.5f) * _panelWidth, (viewpoint.y - 0.5f) * _panelHeight, 0);
    }

    public void OnClickOK()
    {
        SoundManager.PlaySFX("ui_ingame_start");
        
        int currentRegionID = WorldManager.Instance.GetCurrentSelectRegion();

        // The dictionary indexer throws KeyNotFoundException if the selected ID is not a key.
        Region BaseRegion = WorldManager.Instance.GetRegionDictionary()[currentRegionID];
        WorldManager.Instance.SetStartRegion(BaseRegion);
        
        UIManager.Instance.ShowPanel(GetPanelType());
        
    }


    //------------------------------------------------------------
    private bool _UpdatePosition()
    {
        if (_onCreateFlagObj == null) return false;

        Vector2 screenPoint = CameraControl.Instance.targetCamera.WorldToScreenPoint(_onCreateFlagObj.transform.position);
        // Vector2 equality is approximate, so very small camera moves count as no change.
        if (_lastLayoutPanelPoint == screenPoint)
            return false;

        _lastLayoutPanelPoint = screenPoint;

        //카메라 일정량 이하로는 사라지게 땜빵

        Vector3 v1 = _onCreateFlagObj.transform.position - CameraControl.Instance.EarthCenterPosition;
        Vector3 v2 = CameraControl.Instance.cameraContainer.transform.position - CameraControl.Instance.EarthCenterPosition;
        float fAngle = Vector3.Angle(v2, v1);

        // The limit falls linearly from 82 degrees at MinSize field of view to 67 at MaxSize; a
        // field of view halfway between gives 74.5.
        float fAngleLimit = 82.0f - (CameraControl.Instance.targetCamera.fieldOfView - CameraControl.Instance.MinSize) / (CameraControl.Instance.MaxSize - CameraControl.Instance.MinSize) * 15;

        float DELETE_RATE = 10;
        bool isDelete = false;
        // Allows 40 pixels of margin left and right and 60 below the screen; there is no check for
        // the top edge.
        if (fAngle > fAngleLimit || screenPoint.x > Screen.width + 40 || screenPoint.x < -40 || screenPoint.y < -60)
        {            
            isDelete = true;          
        }


        //땜빵
        if ( isDelete )
        {
            if (_buttonObj.gameObject != null)
            {
                _buttonObj.GetComponent<CanvasGroup>().alpha = 0f;
                _buttonObj.GetComponent<CanvasGroup>().blocksRaycasts = false;
            }
            // The button keeps its last position while hidden.
            return false;
        }
        else
        {
            // Inside the 10-degree band below the limit, alpha falls linearly; with a limit of 80
            // and an angle of 75, alpha is 0.5.
            if (fAngle > fAngleLimit - DELETE_RATE)
            {
                if (_buttonObj.gameObject != null)
                {
                    _buttonObj.GetComponent<CanvasGroup>().alpha = (fAngleLimit - fAngle) / DELETE_RATE;
                    _buttonObj.GetComponent<CanvasGroup>().blocksRaycasts = true;
                }
            }

            else
            {
                if (_buttonObj.gameObject != null)
                {
                    _buttonObj.GetComponent<CanvasGroup>().alpha = 1;
                    _buttonObj.GetComponent<CanvasGroup>().blocksRaycasts = true;
                }

            }
        }


        // Uses the panel size cached in SetPosition, so a later resize of the panel is not picked
        // up.
        Vector3 viewpoint = CameraControl.Instance.targetCamera.WorldToViewportPoint(_onCreateFlagObj.transform.position);
        _buttonObj.GetComponent<RectTransform>().anchoredPosition = new Vector3((viewpoint.x - 0.5f) * _panelWidth, (viewpoint.y - 0.5f) * _panelHeight, 0);

        return true;
    }

}
