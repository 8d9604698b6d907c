using UnityEngine;

/// <summary>
/// The ribbon button of a running game (respawn or recenter) and its text.
/// </summary>
public class RibbonManager : MonoBehaviour
{
	public UIPanel panel;
	public SpriteText ribbonText;

	public void SetRibbonText(string text)
	{
		this.ribbonText.Text = text;
	}
}
