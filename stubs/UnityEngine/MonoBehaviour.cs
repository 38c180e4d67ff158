// Stand-in for UnityEngine's MonoBehaviour, coroutines and yield instructions: run by EngineLoop's frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Lacks Unity's Invoke, InvokeRepeating and CancelInvoke. Only print and the coroutine calls
	/// are here.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool m_awoken;
		[NonSerialized] internal bool m_started;
		[NonSerialized] internal bool m_live;

		public static void print(object message) { Debug.Log(message); }

		public Coroutine StartCoroutine(IEnumerator routine) { return EngineLoop.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = EngineLoop.FindMethod(GetType(), methodName, value == null ? -1 : 1);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
			return EngineLoop.StartCoroutine(this, (IEnumerator)EngineLoop.Call(m, this, args), methodName);
		}

		public void StopCoroutine(IEnumerator routine) { EngineLoop.StopCoroutines(this, c => ReferenceEquals(c.m_routine, routine)); }
		public void StopCoroutine(Coroutine routine) { EngineLoop.StopCoroutines(this, c => ReferenceEquals(c, routine)); }
		public void StopCoroutine(string methodName) { EngineLoop.StopCoroutines(this, c => c.m_method == methodName); }
		public void StopAllCoroutines() { EngineLoop.StopCoroutines(this, c => true); }
	}

	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal string m_method;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal object m_wait;
		internal bool m_endOfFrame;
		internal int m_readyFrame;
		internal double m_resumeAt;
		internal bool m_done;

		internal Coroutine()
		{
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	/// <summary>
	/// Lacks the priority property and completed event of Unity's AsyncOperation.
	/// </summary>
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_done;
		internal float m_progress;
		internal string m_scene;

		public bool isDone { get { return m_done; } }
		public float progress { get { return m_progress; } }
		public bool allowSceneActivation { get; set; } = true;
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public sealed class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float m_seconds;
		double m_end = -1.0;

		public WaitForSecondsRealtime(float time)
		{
			m_seconds = time;
		}

		public override bool keepWaiting
		{
			get
			{
				if (m_end < 0.0)
				{
					m_end = EngineLoop.s_unscaled + m_seconds;
				}
				return EngineLoop.s_unscaled < m_end - 1e-9;
			}
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_predicate;

		public WaitUntil(Func<bool> predicate)
		{
			m_predicate = predicate;
		}

		public override bool keepWaiting { get { return !m_predicate(); } }
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> m_predicate;

		public WaitWhile(Func<bool> predicate)
		{
			m_predicate = predicate;
		}

		public override bool keepWaiting { get { return m_predicate(); } }
	}
}
