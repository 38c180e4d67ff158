// Stands in for iTween (the tweening library): moves and scales a transform over the frames, then calls oncomplete.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeInQuad,
		easeOutExpo,
		linear
	}

	public enum LoopType
	{
		none
	}

	private string m_Type;
	private Hashtable m_Args;
	private bool m_IsLocal;
	private float m_Time;
	private float m_Delay;
	private float m_Elapsed;
	private EaseType m_Ease;
	private bool m_Started;
	private bool m_Done;
	private Vector3 m_From;
	private Vector3 m_To;

	// Name/value pairs; names are matched without case, as iTween does.
	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			table[args[i].ToString().ToLower()] = args[i + 1];
		}
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, "move", args);
	}

	public static void ScaleTo(GameObject target, Vector3 scale, float time)
	{
		Launch(target, "scale", Hash("scale", scale, "time", time));
	}

	public static void ScaleAdd(GameObject target, Vector3 amount, float time)
	{
		Launch(target, "scale", Hash("amount", amount, "time", time));
	}

	private static void Launch(GameObject target, string type, Hashtable args)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.m_Type = type;
		tween.m_Args = args;
		tween.m_IsLocal = args.Contains("islocal") && (bool)args["islocal"];
		tween.m_Time = args.Contains("time") ? Convert.ToSingle(args["time"]) : 1f;
		tween.m_Delay = args.Contains("delay") ? Convert.ToSingle(args["delay"]) : 0f;
		tween.m_Ease = args.Contains("easetype") ? (EaseType)args["easetype"] : EaseType.easeOutExpo;
	}

	private Vector3 Current
	{
		get
		{
			if (m_Type == "scale")
			{
				return transform.localScale;
			}
			return m_IsLocal ? transform.localPosition : transform.position;
		}
		set
		{
			if (m_Type == "scale")
			{
				transform.localScale = value;
			}
			else if (m_IsLocal)
			{
				transform.localPosition = value;
			}
			else
			{
				transform.position = value;
			}
		}
	}

	// After the delay: a newer tween of the same type replaces an older one, and the targets are taken.
	private void Begin()
	{
		m_Started = true;
		foreach (iTween other in GetComponents<iTween>())
		{
			if (other != this && other.m_Started && other.m_Type == m_Type)
			{
				other.m_Done = true;
				Destroy(other);
			}
		}
		m_From = Current;
		if (m_Args.Contains("amount"))
		{
			m_To = m_From + (Vector3)m_Args["amount"];
		}
		else
		{
			// This stub reads only a Vector3 as the target, so a Transform given as position fails
			// the cast. It also ignores x, y, z, path and every callback key but oncomplete, all
			// of which iTween accepts.
			m_To = (Vector3)m_Args[m_Type == "scale" ? "scale" : "position"];
		}
		if (m_Args.Contains("speed"))
		{
			m_Time = Vector3.Distance(m_From, m_To) / Convert.ToSingle(m_Args["speed"]);
		}
	}

	private void Update()
	{
		if (m_Done)
		{
			return;
		}
		m_Elapsed += Time.deltaTime;
		if (m_Elapsed < m_Delay)
		{
			return;
		}
		if (!m_Started)
		{
			Begin();
		}
		float t = m_Time > 0f ? (m_Elapsed - m_Delay) / m_Time : 1f;
		if (t < 1f)
		{
			Current = Vector3.Lerp(m_From, m_To, Ease(t));
			return;
		}
		Current = m_To;
		m_Done = true;
		if (m_Args.Contains("oncomplete"))
		{
			GameObject receiver = m_Args["oncompletetarget"] as GameObject;
			if (receiver == null)
			{
				receiver = gameObject;
			}
			receiver.SendMessage((string)m_Args["oncomplete"], m_Args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
		}
		Destroy(this);
	}

	private float Ease(float t)
	{
		switch (m_Ease)
		{
			case EaseType.linear:
				return t;
			case EaseType.easeInQuad:
				return t * t;
			default:
				return 1f - Mathf.Pow(2f, -10f * t);
		}
	}
}
