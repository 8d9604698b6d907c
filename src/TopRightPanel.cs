using UnityEngine;

/// <summary>
/// The top right panel of a running game, which holds its abandon button.
/// </summary>
public class TopRightPanel : MonoBehaviour
{
	public UIPanel panel;
}
