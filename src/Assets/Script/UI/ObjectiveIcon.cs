/*
 * Shows a marker over the current objective's block on the globe. When that block is behind the
 * planet or its marker falls off screen, it shows a hint at the planet's visible edge pointing
 * toward the block instead. Each frame Update scales the icon from the camera's field of view,
 * then _RealizeIconPosition decides whether the icon is visible and positions it, and its result
 * chooses whether to hide or show the hint. ShowObjectiveHint uses the currentObjBlock set earlier
 * in the same frame and gets the edge point from GetHintWorldPos.
 */
using UnityEngine;
using Assets.Script.Cameras;
using Assets.Script.Manager;
using Assets.Script.UI;

public class ObjectiveIcon : MonoBehaviour
{
    public GameObject hintContainer;
    public GameObject objectiveIcon;

    private Vector3 objectiveIconPoint;
    private Vector3 vectorEarthToCamera;
    private Vector3 vectorEarthToBlock;
    Assets.Script.Data.Block currentObjBlock;
    /// <summary>
    /// Set when the objective manager reports no current objective; nothing here clears it, so the
    /// icon and hint stay hidden after that.
    /// </summary>
    private bool isAllObjDone = false;
    private float IconAlpha = 1.0f;





    #region "UNity methods"
    void Update()
    {
        if( !WorldManager.Instance.StartRegionChoosed )
        {
            HideObjectiveHint();
            return;
        }
        if( isAllObjDone )
        {
            HideObjectiveHint();
            return;
        }
        RealizeIconSize();
        // True means the icon is on the camera-facing side and on screen, so the hint is not
        // needed; false brings the hint up instead.
        if (_RealizeIconPosition())
        {
            HideObjectiveHint();
        }
        else
        {
            ShowObjectiveHint();
        }
    }
    bool _RealizeIconPosition()
    {
        if (ObjectiveManager.Instance.GetCurrentObjective() == null) {
            isAllObjDone = true;
            objectiveIcon.SetActive( false );
            hintContainer.SetActive( false );
            return false;
        }
        currentObjBlock = WorldManager.Instance.GetBlockDictionary()[ObjectiveManager.Instance.GetCurrentObjective().ObjValue];
        vectorEarthToBlock = currentObjBlock.transform.position - CameraControl.Instance.EarthCenterPosition;

        objectiveIconPoint = currentObjBlock.transform.position;
        vectorEarthToCamera = CameraControl.Instance.vectorEarthToCamera;
        // The angle is 0 when the block faces the camera head-on and 180 when it sits directly
        // behind the planet.
        float visablAngle = Vector3.Angle(vectorEarthToCamera, vectorEarthToBlock);
        // The visibility limit is 82 degrees at MinSize field of view and falls to 67 at MaxSize,
        // so a wider view hides rim blocks sooner.
        float visableMark = 82 - (CameraControl.Instance.targetCamera.fieldOfView - CameraControl.Instance.MinSize) / (CameraControl.Instance.MaxSize - CameraControl.Instance.MinSize) * 15;
        if (visablAngle > visableMark || !WorldManager.Instance.StartRegionChoosed)
        {
            IconAlpha = 0;
            objectiveIcon.GetComponent<CanvasGroup>().alpha = IconAlpha;
            return false;
        }

        Vector2 iconScreenPoint = (Vector2)CameraControl.Instance.targetCamera.WorldToScreenPoint(objectiveIconPoint);
        float Buffer = 10;
        // Margins of 40 pixels on each side and 60 below let the icon sit partly off screen before
        // it counts as hidden; the top edge is not tested.
        if (iconScreenPoint.x > Screen.width + 40 || iconScreenPoint.x < -40 || iconScreenPoint.y < -60)
        {
            IconAlpha = 0;
            objectiveIcon.GetComponent<CanvasGroup>().alpha = IconAlpha;
            return false;
        }
        // Within 10 degrees of the limit the icon fades linearly, e.g. a limit of 82 and an angle
        // of 77 give an alpha of 0.5.
        if (visablAngle > visableMark - Buffer)
        {
            IconAlpha = (visableMark - visablAngle) / Buffer;
            objectiveIcon.GetComponent<CanvasGroup>().alpha = IconAlpha;
        }
        else
        {
            IconAlpha = 1.0f;
            objectiveIcon.GetComponent<CanvasGroup>().alpha = IconAlpha;
        }
        Vector3 pos;
        pos = new Vector3();
        RectTransformUtility.ScreenPointToWorldPointInRectangle(GetComponent<RectTransform>(), iconScreenPoint, UIManager.Instance.UICamera, out pos);
        transform.position = pos;
        return true;

    }

    #endregion

    #region "Public Methods"
    public void RealizeIconSize()
    {
        // Maps field of view linearly from scale 1 at MinSize down to 0.5 at MaxSize; halfway
        // gives 0.75.
        float scale = -(CameraControl.Instance.targetCamera.fieldOfView - CameraControl.Instance.MinSize) / (CameraControl.Instance.MaxSize - CameraControl.Instance.MinSize) * 0.5f + 1;
        Vector3 newScale = new Vector3(scale, scale, 1);
        if (newScale != transform.localScale)
            transform.localScale = new Vector3(scale, scale, 1);
    }
    /// <summary>
    /// Shows the objective texts above disasters
    /// </summary>
    public void ShowObjectiveHint()
    {
        if (!WorldManager.Instance.StartRegionChoosed)
            return;
        Camera cameraA = CameraControl.Instance.targetCamera;
        Camera cameraB = UIManager.Instance.UICamera;
        Vector3 earthPos = WorldManager.Instance.m_planetEarth.position;
        Vector3 earthScreenPos = cameraA.WorldToScreenPoint(earthPos);
        earthScreenPos.z = 0;
        Vector3 earthPosInB = Vector3.zero;
        // The planet center and the hint point both pass through the main camera's screen space
        // and then into the parent rect's plane via the UI camera, so the direction between them
        // is measured in UI space.
        RectTransformUtility.ScreenPointToWorldPointInRectangle(transform.parent.GetComponent<RectTransform>(), earthScreenPos, cameraB, out earthPosInB);

        Vector3 disaterPos = currentObjBlock.transform.position;
        Vector3 hintWorldPos = GetHintWorldPos(earthPos, cameraA.transform.position, disaterPos);
        Vector3 hintScreenPos = cameraA.WorldToScreenPoint(hintWorldPos);
        Vector3 hintPosInB = Vector3.zero;
        RectTransformUtility.ScreenPointToWorldPointInRectangle(transform.parent.GetComponent<RectTransform>(), hintScreenPos, cameraB, out hintPosInB);
        Vector3 forward = (earthPosInB - hintPosInB).normalized;

        hintContainer.transform.position = hintPosInB;
        hintContainer.transform.right = forward;
        // Uses the reciprocal of the icon's scale, e.g. an icon scale of 0.5 gives the container a
        // scale of 2.
        hintContainer.transform.localScale = new Vector3(1 / transform.localScale.x, 1 / transform.localScale.y, 1 / transform.localScale.z);
        if (!hintContainer.activeSelf)
        {
            hintContainer.SetActive(true);
        }
    }

    void HideObjectiveHint()
    {
        if (hintContainer.activeSelf)
        {
            hintContainer.SetActive(false);
        }
    }

    private Vector3 GetHintWorldPos(Vector3 earthPos, Vector3 cameraPos, Vector3 disaterPos)
    {
        // ec runs from the camera to the planet center and ed from the center to the block.
        Vector3 ec = earthPos - cameraPos;
        Vector3 ed = disaterPos - earthPos;

        //求ec在edde方向的投影的长度c
        float dot = Vector3.Dot(ec, ed);
        float squaredLength = ec.sqrMagnitude;
        float c = dot / squaredLength;

        //求出垂足p与球心的向量
        Vector3 p = ec * c;

        //求eIm垂直于pi，并化为单位向量
        Vector3 eIm = ed - p;
        // If the block lies exactly on the line of sight, eIm is zero and the hint lands on the
        // planet center.
        Vector3 eIm_normalized = eIm.normalized;

        //求eI的长度
        float r = 63.71f; // 地球半径
        float r_square = r * r;      // 地球半径的平方
        float eC_squre = squaredLength; // 视点到地心的距离的平方
        // At camera distance d, the tangent from the camera meets the plane through the center
        // perpendicular to ec at r·d/√(d²−r²); d = 2r gives about 73.6. This requires d > r.
        float eI_square = r_square * eC_squre / (eC_squre - r_square);              // 视线到地球切线距离的平方
        float eI = Mathf.Sqrt(eI_square);       // 视线到地球切线的距离

        //求切点
        Vector3 hintPoint = eIm_normalized * eI + earthPos;

        return hintPoint;
    }

    #endregion

    #region "Event Call Backs"
    public void OnClickHint()
    {
        // Turns the camera toward the objective block while keeping the current field of view.
        CameraControl.Instance.SetCameraLookEarthPosition(currentObjBlock.gameObject.transform.position, CameraControl.Instance.targetCamera.fieldOfView);
    }
    #endregion

}
