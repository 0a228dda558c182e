// Stand-in for the Unity engine (not rebuilt): coroutines (yield null, WaitForSeconds, WWW, nested) run once per frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class WaitForSeconds
	{
		internal readonly float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	public sealed class Coroutine
	{
		internal static readonly List<Coroutine> s_all = new List<Coroutine>();
		readonly MonoBehaviour m_owner;
		readonly IEnumerator m_routine;
		internal bool m_done;
		int m_frame;
		float m_until;
		WWW m_www;
		Coroutine m_inner;

		Coroutine(MonoBehaviour owner, IEnumerator routine) { m_owner = owner; m_routine = routine; }

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine(owner, routine);
			s_all.Add(c);
			c.Advance();
			return c;
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine c in s_all) if (c.m_owner == (object)owner) c.m_done = true;
		}

		internal static void StopAll(GameObject go)
		{
			foreach (Coroutine c in s_all) if (c.m_owner.m_gameObject == go) c.m_done = true;
		}

		bool Ready()
		{
			if (m_inner != null) return m_inner.m_done;
			if (m_www != null) return m_www.isDone;
			return Time.frameCount > m_frame && Time.time >= m_until;
		}

		void Advance()
		{
			m_inner = null; m_www = null; m_until = 0f;
			m_frame = Time.frameCount;
			bool more;
			try { more = m_routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (!more) { m_done = true; return; }
			object y = m_routine.Current;
			if (y is WaitForSeconds w) m_until = Time.time + w.m_seconds;
			else if (y is WWW www) m_www = www;
			else if (y is Coroutine co) m_inner = co;
			else if (y is IEnumerator e) m_inner = m_owner.StartCoroutine(e);
		}

		internal static void RunFrame()
		{
			foreach (Coroutine c in s_all.ToArray())
			{
				if (c.m_done) continue;
				if (c.m_owner.m_destroyed || !c.m_owner.gameObject.activeInHierarchy) { c.m_done = true; continue; }
				if (c.Ready()) c.Advance();
			}
			s_all.RemoveAll(c => c.m_done);
		}
	}
}
