// Stand-in for NGUI (not rebuilt): the widgets, events, grid, scroll views and alpha tween that src/ uses; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);

	[System.NonSerialized] public VoidDelegate onClick;
	[System.NonSerialized] public BoolDelegate onPress;
	bool m_pressed;

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		return listener != null ? listener : go.AddComponent<UIEventListener>();
	}

	// An inactive object or a disabled UIButton takes no input.
	public bool TakesInput
	{
		get
		{
			if (!gameObject.activeInHierarchy) return false;
			UIButton button = GetComponent<UIButton>();
			return button == null || button.isEnabled;
		}
	}

	public void Click()
	{
		if (TakesInput && onClick != null) onClick(gameObject);
	}

	// Release reaches the object only after a press it took.
	public void Press(bool a_pressed)
	{
		if (a_pressed ? !TakesInput : !m_pressed) return;
		m_pressed = a_pressed;
		if (onPress != null) onPress(gameObject, a_pressed);
	}
}

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
	public Color color = Color.white;
	public override float alpha { get { return color.a; } set { color.a = Mathf.Clamp01(value); } }
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISprite : UIWidget
{
	public string spriteName;
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
}

public class UIPanel : UIRect
{
	[SerializeField] float m_alpha = 1f;
	public override float alpha { get { return m_alpha; } set { m_alpha = Mathf.Clamp01(value); } }
}

public class UIButton : MonoBehaviour
{
	public bool isEnabled = true;
	public Color defaultColor = Color.white;
	public Color hover = Color.white;
	public Color pressed = Color.gray;
	public Color disabledColor = Color.gray;
}

// The label shows the value, or defaultText (the label's first text) while the value is empty.
public class UIInput : MonoBehaviour
{
	public string defaultText;
	UILabel m_label;
	string m_value = "";

	public UILabel label
	{
		get
		{
			if (m_label == null)
			{
				UILabel[] found = GetComponentsInChildren<UILabel>(true);
				m_label = found.Length > 0 ? found[0] : gameObject.AddComponent<UILabel>();
				if (defaultText == null) defaultText = m_label.text;
			}
			return m_label;
		}
	}

	public string value
	{
		get { return m_value; }
		set
		{
			m_value = value ?? "";
			UILabel l = label;
			l.text = m_value.Length > 0 ? m_value : defaultText ?? "";
		}
	}

	public void RemoveFocus()
	{
		value = m_value;
	}
}

public class UISlider : MonoBehaviour
{
	[SerializeField] float m_value = 1f;
	public float value { get { return m_value; } set { m_value = Mathf.Clamp01(value); } }
}

public class UIScrollBar : MonoBehaviour
{
	[SerializeField] float m_value;
	public float value { get { return m_value; } set { m_value = Mathf.Clamp01(value); } }

	// Nothing is drawn, so there is no thumb to refresh.
	public void ForceUpdate() { }
}

public class UIScrollView : MonoBehaviour
{
	public UIScrollBar horizontalScrollBar;

	// Back to the start of the content.
	public void ResetPosition()
	{
		if (horizontalScrollBar) horizontalScrollBar.value = 0f;
	}

	// The content is not drawn or clipped, so its offset needs no update.
	public void UpdatePosition() { }
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }
	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;
	public bool repositionNow;

	// Lays the (active) children out in child order, cell by cell along the arrangement, wrapping after maxPerLine.
	public void Reposition()
	{
		repositionNow = false;
		int i = 0;
		for (int c = 0; c < transform.childCount; c++)
		{
			Transform child = transform.GetChild(c);
			if (hideInactive && !child.gameObject.activeSelf) continue;
			int along = maxPerLine > 0 ? i % maxPerLine : i;
			int line = maxPerLine > 0 ? i / maxPerLine : 0;
			float z = child.localPosition.z;
			child.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * along, 0f - cellHeight * line, z)
				: new Vector3(cellWidth * line, 0f - cellHeight * along, z);
			i++;
		}
	}

	void Update()
	{
		if (repositionNow) Reposition();
	}
}

public class UIPopupList : MonoBehaviour
{
	public List<string> items = new List<string>();
	string m_selection;

	// With nothing chosen yet, the first item is the selection.
	public string selection
	{
		get { return m_selection ?? (items.Count > 0 ? items[0] : null); }
		set { m_selection = value; }
	}
}

// Changes the alpha of the UIPanel or widget on its object from the current value to the target over the duration (ignoring time scale, as NGUI tweens do).
public class TweenAlpha : MonoBehaviour
{
	public float from;
	public float to = 1f;
	public float duration = 1f;
	float m_elapsed;

	public float value
	{
		get { UIRect r = GetComponent<UIRect>(); return r != null ? r.alpha : m_value; }
		set { m_value = value; UIRect r = GetComponent<UIRect>(); if (r != null) r.alpha = value; }
	}
	float m_value = 1f;

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha tween = go.GetComponent<TweenAlpha>();
		if (tween == null) tween = go.AddComponent<TweenAlpha>();
		tween.from = tween.value;
		tween.to = alpha;
		tween.duration = duration;
		tween.m_elapsed = 0f;
		tween.enabled = true;
		if (duration <= 0f)
		{
			tween.value = alpha;
			tween.enabled = false;
		}
		return tween;
	}

	void Update()
	{
		m_elapsed += Time.unscaledDeltaTime;
		float t = duration > 0f ? Mathf.Clamp01(m_elapsed / duration) : 1f;
		value = Mathf.Lerp(from, to, t);
		if (t >= 1f) enabled = false;
	}
}
