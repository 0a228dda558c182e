using UnityEngine;

/// <summary>
/// The build camera's drag (edited for the builder): while GameController is in CAMERA_MOVE, a
/// drag that began inside the input area pans this camera over the ground, keeping the ground
/// point first pressed under the pointer. The height is kept.
/// </summary>
public class TBDragViewEdit : MonoBehaviour
{
	private bool m_dragging = false;
	private Vector3 m_grabPoint = Vector3.zero;

	void Update()
	{
		GameController gc = GameController.Instance;

		if (!gc || !camera)
		{
			return;
		}

		if (Input.GetMouseButtonDown(0))
		{
			m_dragging = !gc.IsInputOutOfBounds(Input.mousePosition) && GroundPoint(out m_grabPoint);
			return;
		}

		if (!Input.GetMouseButton(0))
		{
			m_dragging = false;
			return;
		}

		Vector3 point;

		if (m_dragging && gc.GetCurrentInputStatus() == GameController.InputStatus.CAMERA_MOVE && GroundPoint(out point))
		{
			Vector3 move = m_grabPoint - point;
			move.y = 0;
			transform.position = transform.position + move;
		}
	}

	/// <summary>
	/// The ground point under the pointer (GameController's camera-move layers).
	/// </summary>
	private bool GroundPoint(out Vector3 a_point)
	{
		RaycastHit hit;

		if (Physics.Raycast(camera.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, GameController.Instance.m_moveCameraLayerMask))
		{
			a_point = hit.point;
			return true;
		}

		a_point = Vector3.zero;
		return false;
	}
}
