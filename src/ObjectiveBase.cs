/*
 * Data holder for one objective row, filled in by ObjectiveManager, with Init and Update hooks for
 * subclasses.
 */
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.Utilities;
using System;
using UnityEngine;

public class ObjectiveBase
{
    public int ObjId { get; set; }

    public bool IsMainObj { get; set; }

    public int TimeExp { get; set; }

    public EObjectiveType ObjType { get; set; }

    public int ObjValue { get; set; }
    /// <summary>
    /// A NextObj of -1 marks the last objective; ObjectiveManager stops loading and advancing
    /// there.
    /// </summary>
    public int NextObj { get; set; }

    public string PicName { get; set; }

    public string LocObj { get; set; }

    public string LocDetail { get; set; }

    public string LocDetailTitle { get; set; }

    public EObjectiveType ObjectiveType;
    /// <summary>
    /// Invoked by the subclass on completion.
    /// </summary>
    public Action OnFinished;

    public virtual void Init()
    {
        
    }
    public virtual void Update()
    {

    }
}
