using UnityEngine;

/// <summary>
/// The user's settings from the book's settings page. sleepTimeout is what the games give back to
/// the screen when play stops (victory, abandon, pause).
/// </summary>
public class SettingsManager : MonoBehaviour
{
	public static SettingsManager instance;
	public BookMenu bookMenu;
	[HideInInspector]
	public int sleepTimeout = SleepTimeout.SystemSetting;

	private void Awake()
	{
		SettingsManager.instance = this;
	}

	public void SettingsSleepButtonTap()
	{
		this.sleepTimeout = (this.sleepTimeout == SleepTimeout.NeverSleep) ? SleepTimeout.SystemSetting : SleepTimeout.NeverSleep;
		Screen.sleepTimeout = this.sleepTimeout;
		this.bookMenu.Refresh();
	}
}
