/*
 * Keeps one registered camera component and tracks a target position for smooth movement. Awake
 * registers the first instance and destroys later duplicate components. Start records the starting
 * field of view and position. MoveTo stores a target and sets a flag, and Update then interpolates
 * m_position toward that target each frame.
 */
using UnityEngine;

public class WorldCamera : MonoBehaviour
{
    public bool m_moveActive;

    private float m_FOVOnStart;
    public float m_moveSpeed = 1.0f;
    public float m_moveThreshold = 0.5f;

    private Vector3 m_movePos = Vector3.zero;
    private Vector3 m_position = Vector3.zero;  


    public static WorldCamera Instance { get; set; }
    
    public float GetFieldOfViewOnStart()
    {
        return m_FOVOnStart;
    }

    void Awake()
    {
        if (Instance != null)
        {
            Destroy(this);
            return;
        }

        Instance = this;
    }

    void Start()
    {
        if (Instance != this) return;
        m_FOVOnStart = camera.fieldOfView;
        m_position = transform.position;
    }

    public void MoveTo(Vector3 a_pos, bool a_updatePosY = false)
    {
        if (Instance != this) return;

        if (a_updatePosY == false)
        {
            // By default the current height is kept, so the move stays horizontal.
            a_pos.y = transform.position.y;
        }

        m_movePos = a_pos;
        m_moveActive = true;
    }

    void Update()
    {
        if (Instance != this) return;

        if (m_moveActive)
        {
            // The factor is deltaTime times speed, for example 0.016 × 1 = 0.016. That covers 1.6%
            // of the remaining gap per frame, so the approach slows near the target.
            m_position = Vector3.Lerp(transform.position, m_movePos, Time.deltaTime * m_moveSpeed);
        }
    }

    void LateUpdate()
    {
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }
}
