// Stand-in for iTween (not rebuilt): Hash, ShakeRotation (a decaying random wobble of the local rotation, then back) and Stop.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	Vector3 m_base, m_amount;
	float m_time, m_delay, m_clock;
	bool m_loop, m_running;
	string m_onComplete;
	object m_onCompleteParams;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable hash = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) hash[args[i]] = args[i + 1];
		return hash;
	}

	public static void ShakeRotation(GameObject target, Vector3 amount, float time)
	{
		ShakeRotation(target, Hash("amount", amount, "time", time));
	}

	// One shake per object: a new one restarts it from the rotation it had before the running shake.
	public static void ShakeRotation(GameObject target, Hashtable args)
	{
		iTween shake = target.GetComponent<iTween>();
		if (shake == null) shake = target.AddComponent<iTween>();
		if (!shake.m_running) shake.m_base = target.transform.localEulerAngles;
		shake.m_amount = args["amount"] is Vector3 a ? a : Vector3.zero;
		shake.m_time = args["time"] != null ? Convert.ToSingle(args["time"]) : 1f;
		shake.m_delay = args["delay"] != null ? Convert.ToSingle(args["delay"]) : 0f;
		string loop = args["looptype"] != null ? args["looptype"].ToString().ToLower() : "none";
		shake.m_loop = loop == "loop" || loop == "pingpong";
		shake.m_onComplete = args["oncomplete"] as string;
		shake.m_onCompleteParams = args["oncompleteparams"];
		shake.m_clock = 0f;
		shake.m_running = true;
		shake.enabled = true;
	}

	public static void Stop(GameObject target)
	{
		iTween shake = target.GetComponent<iTween>();
		if (shake != null) shake.Halt();
	}

	void Halt()
	{
		if (m_running) transform.localEulerAngles = m_base;
		m_running = false;
		enabled = false;
	}

	// Waits the delay, wobbles for the time with a shrinking random offset, restores; a loop starts over (delay included).
	void Update()
	{
		if (!m_running) return;
		m_clock += Time.deltaTime;
		if (m_clock < m_delay) return;
		float t = m_time > 0f ? (m_clock - m_delay) / m_time : 1f;
		if (t < 1f)
		{
			float k = 1f - t;
			transform.localEulerAngles = m_base + new Vector3(UnityEngine.Random.Range(-m_amount.x, m_amount.x) * k,
				UnityEngine.Random.Range(-m_amount.y, m_amount.y) * k, UnityEngine.Random.Range(-m_amount.z, m_amount.z) * k);
			return;
		}
		transform.localEulerAngles = m_base;
		if (m_loop)
		{
			m_clock = 0f;
			return;
		}
		Halt();
		if (!string.IsNullOrEmpty(m_onComplete)) gameObject.SendMessage(m_onComplete, m_onCompleteParams, SendMessageOptions.DontRequireReceiver);
	}
}
