/*
 * Each public UpdatePageWith method writes its page's texts into that page's SpriteText fields and
 * then hands the page to RenderPage. The texts come from Localization keys, the given Game's
 * properties or the current sleep setting. RenderPage shows that one layout alone, points the
 * shared render camera at the chosen slot texture, draws a single frame and hides the layout
 * again. The texts must be set before RenderPage is called, because the frame is drawn at once and
 * the slot keeps it until the next render into that slot.
 */
using UnityEngine;

/// <summary>
/// Draws the book's pages into three slots, one render texture each. Every page has its own
/// layout; the layout is shown alone, filled, and rendered by the render camera into the slot. A
/// left page is the back of a leaf, so the camera is rolled half a turn to draw it.
/// </summary>
public class BookMenuRenderer : MonoBehaviour
{
	public Camera renderCamera;
	public RenderTexture[] slotTextures;
	public GameObject mainMenuPage;
	public GameObject gameLeftPage;
	public GameObject gameRightPage;
	public GameObject settingsLeftPage;
	public GameObject settingsRightPage;
	public GameObject creditsLeftPage;
	public GameObject creditsRightPage;
	public SpriteText mainMenuTitleText;
	public SpriteText mainMenuSubtitleText;
	public SpriteText gameTitleText;
	public SpriteText gameDescriptionText;
	public Renderer gameIllustrationRenderer;
	public Texture2D[] gameIllustrations;
	public SpriteText statATitleText;
	public SpriteText statAValueText;
	public SpriteText statBTitleText;
	public SpriteText statBValueText;
	public SpriteText statCTitleText;
	public SpriteText statCValueText;
	public SpriteText settingsTitleText;
	public SpriteText settingsDescriptionText;
	public SpriteText settingsSleepTitleText;
	public SpriteText settingsSleepValueText;
	public SpriteText creditsTitleText;
	public SpriteText creditsLeftText;
	public SpriteText creditsRightText;

	public void UpdatePageWithMainMenuPage(int slot, bool isLeftPage)
	{
		this.mainMenuTitleText.Text = Localization.Localize("MAINMENU_TITLE");
		this.mainMenuSubtitleText.Text = Localization.Localize("MAINMENU_SUBTITLE");
		this.RenderPage(this.mainMenuPage, slot, isLeftPage);
	}

	/// <summary>
	/// Needs a non-null game whose illustrationIndex lies within gameIllustrations; with 5
	/// illustrations, an index of 5 throws IndexOutOfRangeException before the page is rendered.
	/// </summary>
	public void UpdatePageWithGameLeftPage(int slot, bool isLeftPage, Game game)
	{
		this.gameTitleText.Text = game.title;
		this.gameDescriptionText.Text = game.description;
		// sharedMaterial changes the material asset itself, so every renderer using that material
		// shows this illustration until the next game page replaces it.
		this.gameIllustrationRenderer.sharedMaterial.mainTexture = this.gameIllustrations[game.illustrationIndex];
		this.RenderPage(this.gameLeftPage, slot, isLeftPage);
	}

	public void UpdatePageWithGameRightPage(int slot, bool isLeftPage, Game game)
	{
		this.statATitleText.Text = game.statATitle;
		this.statAValueText.Text = game.statAValue;
		this.statBTitleText.Text = game.statBTitle;
		this.statBValueText.Text = game.statBValue;
		this.statCTitleText.Text = game.statCTitle;
		this.statCValueText.Text = game.statCValue;
		this.RenderPage(this.gameRightPage, slot, isLeftPage);
	}

	public void UpdatePageWithSettingsLeftPage(int slot, bool isLeftPage)
	{
		this.settingsTitleText.Text = Localization.Localize("SETTINGS_TITLE");
		this.settingsDescriptionText.Text = Localization.Localize("SETTINGS_DESCRIPTION");
		this.RenderPage(this.settingsLeftPage, slot, isLeftPage);
	}

	public void UpdatePageWithSettingsRightPage(int slot, bool isLeftPage)
	{
		this.settingsSleepTitleText.Text = Localization.Localize("SETTINGS_SLEEP");
		// Only NeverSleep gives the never label; SystemSetting or any other timeout value gives
		// the system label.
		bool neverSleeps = SettingsManager.instance.sleepTimeout == SleepTimeout.NeverSleep;
		this.settingsSleepValueText.Text = Localization.Localize(neverSleeps ? "SETTINGS_SLEEP_NEVER" : "SETTINGS_SLEEP_SYSTEM");
		this.RenderPage(this.settingsRightPage, slot, isLeftPage);
	}

	public void UpdatePageWithCreditsLeftPage(int slot, bool isLeftPage)
	{
		this.creditsTitleText.Text = Localization.Localize("CREDITS_TITLE");
		this.creditsLeftText.Text = Localization.Localize("CREDITS_LEFT");
		this.RenderPage(this.creditsLeftPage, slot, isLeftPage);
	}

	public void UpdatePageWithCreditsRightPage(int slot, bool isLeftPage)
	{
		this.creditsRightText.Text = Localization.Localize("CREDITS_RIGHT");
		this.RenderPage(this.creditsRightPage, slot, isLeftPage);
	}

	private void RenderPage(GameObject page, int slot, bool isLeftPage)
	{
		GameObject[] pages = { this.mainMenuPage, this.gameLeftPage, this.gameRightPage, this.settingsLeftPage, this.settingsRightPage, this.creditsLeftPage, this.creditsRightPage };
		// Every layout but the requested one is switched off, so the camera sees a single page
		// whatever layout was left active before.
		foreach (GameObject layout in pages)
		{
			layout.SetActive(layout == page);
		}
		// The roll is set on every call because it persists on the camera: slot 1 with isLeftPage
		// true gives 180 degrees about Z, and a following right page sets it back to 0.
		this.renderCamera.transform.localRotation = Quaternion.Euler(0f, 0f, isLeftPage ? 180f : 0f);
		this.renderCamera.targetTexture = this.slotTextures[slot];
		this.renderCamera.Render();
		// Render draws one frame at once; clearing the target afterwards leaves the slot holding
		// that frame and stops any later render by this camera from drawing into it.
		this.renderCamera.targetTexture = null;
		// The layout is hidden again, so after each call all seven layouts are inactive.
		page.SetActive(false);
	}
}
