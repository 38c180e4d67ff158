/*
 * Holds the objective chain and tracks which objective is current. Initialize reads table rows
 * with ids 1, 2, 3 in turn until one has NextObj -1, and hooks each objective's OnFinished to
 * advance the chain. Advancing logs the finished objective, updates the HUD, and queues the next
 * objective's popup and, where needed, a camera animation on the display queue. Only the current
 * id is saved, and Deserialize resolves the current objective from it.
 */
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.Utilities;
using System.Collections.Generic;
using UnityEngine;
using Assets.Script.SaveLoad;
using Assets.Script.UI;
using Assets.Script.Utilities;
using System;

public class ObjectiveManager : MonoBehaviour
{
    enum SaveLoadItem
    {
        CURRENTOBJID,
    }

    private static ObjectiveManager _instance;
    /// <summary>
    /// The current objective id: set to 1 by Initialize, and -1 once every objective is done, which
    /// IsAllObjectiveFinished checks.
    /// </summary>
    private int m_nCurrentObjId = 0;
    private int defaultFirstObjId = 1;
    private List<ObjectiveBase> m_Objectivelist;

    public delegate void UpdateObjectiveDelegate();
    public UpdateObjectiveDelegate OnUpdateObjective;
    
    public static ObjectiveManager Instance { get { return _instance; } }

    void Awake() 
    {
        // Keeps the first instance; a later one destroys its own component, and OnDestroy clears
        // the static reference only for the instance it holds.
        if (_instance != null && _instance != this) {
            Destroy(this);
        } else {
            _instance = this;
        }
    }

    void OnDestroy()
    {
        if (_instance == this)
            _instance = null;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    ObjectiveBase m_currentObjective;
    

    public void Initialize()
    {
        m_nCurrentObjId = defaultFirstObjId;

        m_Objectivelist = new List<ObjectiveBase>();

        // Row ids are read sequentially from 1, independent of NextObj; the loop ends after adding
        // the row whose NextObj is -1.
        int id = 1;
        while (true)
        {
            var attr = StaticDataManager.Instance.Get<ObjectiveTableStatic>(id++);
            var objectiveBase = CreateObjective((EObjectiveType)attr.ObjType);
            objectiveBase.ObjId = attr.Id;
            objectiveBase.IsMainObj = (attr.IsMainObj == 1);
            objectiveBase.TimeExp = attr.TimeExp;
            objectiveBase.ObjType = (EObjectiveType)attr.ObjType;
            objectiveBase.ObjValue = attr.ObjValue;
            objectiveBase.NextObj = attr.NextObj;
            objectiveBase.PicName = attr.PicName;
            objectiveBase.LocObj = attr.LocObj;
            objectiveBase.LocDetail = attr.LocObjDetail;
            objectiveBase.LocDetailTitle = attr.LocObjDetailTitle;
            // Every objective subscribes, but ObjectiveArrivedBlock fires only while it is the
            // current objective.
            objectiveBase.OnFinished += OnObjectiveFinshed;

            objectiveBase.Init();

            m_Objectivelist.Add(objectiveBase);

            if (attr.NextObj == -1)
                break;
        }

        m_currentObjective = GetCurrentObjective();
    }

    /// <summary>
    /// Queues the objective popup and, unless the current block is already linked to the target
    /// block, a camera pan to the target and back. Ordering by DisplayType in the queue decides
    /// which plays first.
    /// </summary>
    public void OnObjectiveStarted()
    {
        var objectiveReach = new ObjectiveDisplay_Reach();
        objectiveReach.LocDetailTitle = m_currentObjective.LocDetailTitle;
        objectiveReach.LocDetail = m_currentObjective.LocDetail;
        objectiveReach.PicName = m_currentObjective.PicName;
        objectiveReach.OnFinished = OnCloseObjectivePopup;

        Singleton<LastSurvivorDisplayQueue>.Instance.AddUnit(objectiveReach);

        var locationAttr = StaticDataManager.Instance.Get<LastSurvivorBlockAttr>(TravelManager.Instance.CurrentBlock.blockId);
        if (locationAttr != null)
        {
            // Pans when no linked block is set (0) or when the linked block differs from the
            // objective's target block.
            if (locationAttr.LinkedBlockId == 0 || m_currentObjective.ObjValue != locationAttr.LinkedBlockId)
            {
                var cameraMove = new TravelDisplay_ObjectiveCameraAnimation();
                cameraMove.CurrentBlockId = TravelManager.Instance.CurrentBlock.blockId;
                cameraMove.NextBlockId = m_currentObjective.ObjValue;
                Singleton<LastSurvivorDisplayQueue>.Instance.AddUnit(cameraMove);
            }
        }
    }
    
    private void OnCloseObjectivePopup()
    {
        OnUpdateObjective();
    }

    private void OnObjectiveFinshed()
    {
        // Captured before advancing, so the HUD checks off the finished objective's text and not
        // the next one's.
        var strTempData = (GetCurrentObjective().LocObj);
        var dict = new Dictionary<DataTrack.EDataTrackType, object>();
        dict.Add(DataTrack.EDataTrackType.Objective_Title, m_currentObjective.LocObj);
        DataTrack.DataTrackManager.Instance.SetEventLog(DataTrack.EDataTrackType.Objective, dict);

        // Moves to NextObj; at -1, GetCurrentObjective returns null, and the chain stops after the
        // HUD update.
        m_nCurrentObjId = GetCurrentObjective().NextObj;
        m_currentObjective = GetCurrentObjective();

        var panel = UIManager.Instance.GetPanel(UIPanelType.Hud_Scenario6) as Panel_Hud_Scenario6;
        panel.CheckObjective(strTempData);

        if (m_currentObjective == null)
            return;

        OnObjectiveStarted();
    }

    public bool IsAllObjectiveFinished()
    {
        return m_nCurrentObjId == -1;
    }
    public bool IsInitialState()
    {
        return m_nCurrentObjId == defaultFirstObjId;
    }

    public ObjectiveBase CreateObjective(EObjectiveType eObjectiveType)
    {
        switch (eObjectiveType)
        {
            case EObjectiveType.eArrivedBlock:
                return new ObjectiveArrivedBlock();
        }
        return null;
    }

    public ObjectiveBase GetCurrentObjective()
    {
        // Ids of 0 or below mean there is no current objective; otherwise the list is searched
        // linearly by ObjId.
        if (m_nCurrentObjId <= 0)
        {
            return null;
        }

        foreach (var objBase in m_Objectivelist)
        {
            if (objBase.ObjId == m_nCurrentObjId)
            {
                return objBase;
            }
        }

        return null;
    }

    private string T(SaveLoadItem item)
    {
        return ((int) item).ToString();
    }

    public Dictionary<string, object> Serialize(SerializationContext context)
    {
        Dictionary<string, object> serializeData = new Dictionary<string, object>();
        // Only the id is saved; the objectives are rebuilt by Initialize.
        serializeData[T(SaveLoadItem.CURRENTOBJID)] = m_nCurrentObjId;
        return serializeData;
    }

    /// <summary>
    /// Needs Initialize first, because resolving the current objective searches the list that
    /// Initialize builds.
    /// </summary>
    public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
    {
        m_nCurrentObjId = Convert.ToInt32(data[T(SaveLoadItem.CURRENTOBJID)]);
        m_currentObjective = GetCurrentObjective();
    }
}
