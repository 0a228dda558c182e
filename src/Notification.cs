using UnityEngine;

/// <summary>
/// One message line shown on screen with the colour of its status for a time. A priority message
/// replaces any message; a normal one waits while a priority message is showing.
/// </summary>
public class Notification : MonoBehaviour
{
	public enum NotificationStatus
	{
		SUCCESS,
		WARNING,
		ERROR
	}

	public GameObject m_container;
	public UILabel m_label;
	public UISprite m_background;
	public float m_defaultTime = 3f;
	public Color m_colorSuccess = new Color(0.3f, 0.8f, 0.3f);
	public Color m_colorWarning = new Color(1f, 0.75f, 0.2f);
	public Color m_colorError = new Color(0.9f, 0.25f, 0.25f);
	public AudioClip m_sFXNotification;

	private bool m_showing;
	private bool m_showingPriority;
	private float m_hideAt;
	private string m_pendingMsg;
	private NotificationStatus m_pendingStatus;
	private float m_pendingTime;

	public static Notification Instance { get; set; }

	void Awake()
	{
		if(Instance != null)
		{
			Destroy(this);
			return;
		}

		Instance = this;
		SetVisible(false);
	}

	public bool IsShowing(){return m_showing;}

	/// <summary>
	/// a_time of zero or less uses m_defaultTime; a_stayUntilReplaced keeps the message until the
	/// next one; a_playSound plays m_sFXNotification; a_priority replaces a priority message too.
	/// </summary>
	public void Show(string a_msg, NotificationStatus a_status, float a_time = -1f, bool a_stayUntilReplaced = false, bool a_playSound = true, bool a_priority = false)
	{
		if(m_showing && m_showingPriority && !a_priority)
		{
			m_pendingMsg = a_msg;
			m_pendingStatus = a_status;
			m_pendingTime = a_time;
			return;
		}

		m_showing = true;
		m_showingPriority = a_priority;
		m_hideAt = a_stayUntilReplaced ? float.MaxValue : Time.realtimeSinceStartup + (a_time > 0f ? a_time : m_defaultTime);

		if(m_label)
		{
			m_label.text = a_msg;
		}
		Color color = a_status == NotificationStatus.SUCCESS ? m_colorSuccess : (a_status == NotificationStatus.WARNING ? m_colorWarning : m_colorError);
		if(m_background)
		{
			m_background.color = color;
		}
		else if(m_label)
		{
			m_label.color = color;
		}
		SetVisible(true);

		if(a_playSound && SoundManager.Instance && m_sFXNotification)
		{
			SoundManager.Instance.PlayClipAtPoint(m_sFXNotification, Vector3.zero);
		}
		if(ConstantObj.Instance)
		{
			ConstantObj.Instance.DebugPrint("Notification (" + a_status + "): " + a_msg);
		}
	}

	private void Hide()
	{
		m_showing = false;
		m_showingPriority = false;
		SetVisible(false);

		if(m_pendingMsg != null)
		{
			string msg = m_pendingMsg;
			m_pendingMsg = null;
			Show(msg, m_pendingStatus, m_pendingTime);
		}
	}

	private void SetVisible(bool a_visible)
	{
		if(m_container && m_container != gameObject)
		{
			m_container.SetActive(a_visible);
		}
	}

	/// <summary>
	/// Counted in real time, so a paused game still clears its messages.
	/// </summary>
	void Update()
	{
		if(!m_showing)
		{
			return;
		}
		if(Time.realtimeSinceStartup >= m_hideAt)
		{
			Hide();
		}
	}
}
