/*
 * A panel that only exposes a label; all other behavior comes from PanelBase.
 */
using UnityEngine;

public class PanelSaving : PanelBase
{
	public UILabel m_label;
}
