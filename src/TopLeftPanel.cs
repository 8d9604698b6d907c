using UnityEngine;

/// <summary>
/// The top left panel of a running game, which holds its pause button.
/// </summary>
public class TopLeftPanel : MonoBehaviour
{
	public UIPanel panel;
}
