using UnityEngine;
using System.Collections;

/// <summary>
/// One tutorial step: its text, what the finger points at, and what ends it.
/// </summary>
[System.Serializable]
public class TutorialStep
{
	public string m_text = string.Empty;
	public GameObject m_pointAt;
	public TutorialInGame.Goal m_goal = TutorialInGame.Goal.TRACK_LENGTH;
}

/// <summary>
/// The builder's first-run tutorial: shows each step's text on m_label, points GameController's
/// finger at the step's control, waits for the step's goal, then completes through
/// GameController.CompleteTutorial. Without steps set, it teaches laying track and adding a
/// vehicle.
/// </summary>
public class TutorialInGame : MonoBehaviour
{
	public enum Goal
	{
		TRACK_LENGTH,
		VEHICLE_SELECTED
	}

	public UILabel m_label;
	public TutorialStep[] m_steps;

	public static TutorialInGame Instance { get; set; }

	void Awake()
	{
		if (Instance != null && Instance != this)
		{
			Destroy(gameObject);
			return;
		}

		Instance = this;
	}

	public void StartTutorial()
	{
		Kill();

		if (m_steps == null || m_steps.Length == 0)
		{
			m_steps = DefaultSteps();
		}

		StartCoroutine(ProcessTutorial());
	}

	/// <summary>
	/// Ends the tutorial where it is, without completing it.
	/// </summary>
	public void Kill()
	{
		StopAllCoroutines();
		PointAt(null);
	}

	private IEnumerator ProcessTutorial()
	{
		for (int i = 0; i < m_steps.Length; i++)
		{
			if (m_label)
			{
				m_label.text = m_steps[i].m_text;
			}

			PointAt(m_steps[i].m_pointAt);

			while (!GoalReached(m_steps[i].m_goal))
			{
				yield return null;
			}
		}

		PointAt(null);

		if (GameController.Instance)
		{
			GameController.Instance.CompleteTutorial();
		}
	}

	private bool GoalReached(Goal a_goal)
	{
		GameController gc = GameController.Instance;

		if (!gc)
		{
			return false;
		}

		switch (a_goal)
		{
			case Goal.TRACK_LENGTH:
				return gc.mSpline && gc.mSpline.Length >= gc.m_minimumTrackLength;
			case Goal.VEHICLE_SELECTED:
				return gc.GetSelectedVehicle() != null;
		}

		return false;
	}

	private void PointAt(GameObject a_obj)
	{
		if (!GameController.Instance || !GameController.Instance.m_fingerPointer)
		{
			return;
		}

		GameObject finger = GameController.Instance.m_fingerPointer.gameObject;
		finger.SetActive(a_obj != null);

		if (a_obj)
		{
			finger.transform.position = a_obj.transform.position;
		}
	}

	private TutorialStep[] DefaultSteps()
	{
		TutorialStep track = new TutorialStep();
		track.m_text = "Tap the ground to lay track. Lay at least " + (GameController.Instance ? GameController.Instance.m_minimumTrackLength : 30) + " meters.";
		track.m_goal = Goal.TRACK_LENGTH;

		TutorialStep vehicle = new TutorialStep();
		vehicle.m_text = "Now open Vehicles and pick one to put it on your track.";
		vehicle.m_goal = Goal.VEHICLE_SELECTED;

		if (GameController.Instance && GameController.Instance.m_btnHeaderVehicles)
		{
			vehicle.m_pointAt = GameController.Instance.m_btnHeaderVehicles.gameObject;
		}

		return new TutorialStep[] { track, vehicle };
	}
}
