using UnityEngine;

/// <summary>
/// Blurs the scene behind the sticky note shown on victory.
/// </summary>
public class VictoryCameraManager : MonoBehaviour
{
	public BlurEffect blurEffect;

	public void EnableScreenBlurring()
	{
		this.blurEffect.enabled = true;
	}

	public void DisableScreenBlurring()
	{
		this.blurEffect.enabled = false;
	}
}
