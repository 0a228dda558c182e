using UnityEngine;
using System.Collections;

/// <summary>
/// The builder's first-run tutorial: shows each step's text on m_label and points GameController's
/// finger at the step's control until its goal is met (track of the minimum length, then a
/// vehicle chosen), then completes through GameController.CompleteTutorial.
/// </summary>
public class TutorialInGame : MonoBehaviour
{
	public UILabel m_label;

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
		GameController gc = GameController.Instance;

		if (!gc)
		{
			yield break;
		}

		SetText("Tap the ground to lay track. Lay at least " + gc.m_minimumTrackLength + " meters.");

		while (!gc.mSpline || gc.mSpline.Length < gc.m_minimumTrackLength)
		{
			yield return null;
		}

		SetText("Now open Vehicles and pick one to put it on your track.");
		PointAt(gc.m_btnHeaderVehicles ? gc.m_btnHeaderVehicles.gameObject : null);

		while (gc.GetSelectedVehicle() == null)
		{
			yield return null;
		}

		PointAt(null);
		gc.CompleteTutorial();
	}

	private void SetText(string a_text)
	{
		if (m_label)
		{
			m_label.text = a_text;
		}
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
}
