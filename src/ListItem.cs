/*
 * Base list entry holding buttons, labels and spare int, float, bool and string slots that
 * subclasses fill.
 */
using UnityEngine;

public class ListItem : MonoBehaviour
{
	public UIButton m_btn;
	public UIButton m_btn2;
	public UILabel  m_label;
	public UISprite m_sprite;
	public int		m_intValue;
	public float	m_floatValue;
	public bool		m_boolValue;
	public string	m_stringValue = string.Empty;
	public GameObject m_VCContainer;
	public UILabel  m_labelVC;

}
