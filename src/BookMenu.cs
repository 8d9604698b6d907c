/*
 * Drives a page-turning book menu. FlipToPage advances book.page and book.turn toward a target
 * page a little each frame. As the visible spread changes, it asks bookRenderer to draw the pages
 * about to be seen and records in currentGame which game that spread shows. The GoTo methods only
 * start that coroutine with a fixed or relative target. PlayGame later reads currentGame to pick a
 * camera animation, then reports the start to gameManager. Main-camera UI is off during flips and
 * transitions, and page1–page3 are enabled only while a flip runs.
 */
using System.Collections;
using UnityEngine;
public class BookMenu : MonoBehaviour
{
	public MegaBook book;
	public BookMenuRenderer bookRenderer;
	public Collider fakeUIPage;
	public MegaModifyObject page1;
	public MegaModifyObject page2;
	public MegaModifyObject page3;
	public GameManager gameManager;
	public AudioClip pageFlipAudioClip;
	public Camera renderCamera;
	public float flipSpeed = 1f;
	[HideInInspector]
	public int desiredPage;
	/// <summary>
	/// Spread index derived from book.page and book.turn; comparing it with its previous value
	/// tells FlipToPage which way the spread changed and which pages to draw.
	/// </summary>
	private int currentRenderPage;
	/// <summary>
	/// Game index (0–4) of the spread last drawn; TransitionToGame uses it to choose the camera
	/// clip and the game to start.
	/// </summary>
	private int currentGame;
	private Camera mainCamera;
	/// <summary>
	/// Turns the page components off until a flip needs them. The main menu page is drawn only
	/// after one yielded frame, once the other scene objects have started.
	/// </summary>
	private IEnumerator Start()
	{
		this.mainCamera = Camera.main;
		this.page1.enabled = false;
		this.page2.enabled = false;
		this.page3.enabled = false;
		yield return null;
		this.bookRenderer.UpdatePageWithMainMenuPage(0, false);
	}
	/// <summary>
	/// Target p leaves spread p-1 showing: the GoTo targets 2–6 therefore show games 0–4. Buttons
	/// are reset to NORMAL so none stays highlighted while the book moves.
	/// </summary>
	public IEnumerator FlipToPage(int pageNumber)
	{
		this.page1.enabled = true;
		this.page2.enabled = true;
		this.page3.enabled = true;
		this.desiredPage = pageNumber;
		GUICameraManager.instance.DisableMainCameraUI();
		foreach (UIButton3D button in base.GetComponentsInChildren<UIButton3D>(true))
		{
			button.SetControlState(UIButton3D.CONTROL_STATE.NORMAL);
		}
		yield return null;
		// Draws the current spread and its neighbours before any movement, so the first page to
		// turn already has content.
		this.Refresh();
		// Ends only when the target page is reached with turn exactly 0, i.e. fully open.
		while (this.book.page != this.desiredPage || this.book.turn != 0f)
		{
			// Speed grows with the square root of the distance, never below 1x: 8 pages away gives
			// about 2.83x, 1 page or 0 gives 1x.
			float speedFactor = Mathf.Sqrt(Mathf.Max(1f, Mathf.Abs(this.desiredPage - this.book.page)));
			if (this.desiredPage > this.book.page)
			{
				this.book.turn += Time.deltaTime * this.flipSpeed * speedFactor;
				// A large step can cross several pages in one frame: page 3, turn 0.9, plus 1.3
				// gives turn 2.2, so page 4 with turn 1.2, then page 5 with turn 0.2. Reaching the
				// target snaps turn to 0 instead.
				while (this.book.turn >= 1f)
				{
					this.book.page++;
					if (this.book.page == this.desiredPage)
					{
						this.book.turn = 0f;
						break;
					}
					this.book.turn -= 1f;
				}
			}
			else
			{
				this.book.turn -= Time.deltaTime * this.flipSpeed * speedFactor;
				// Mirror of the forward case: each time turn falls to 0 or below, the book drops a
				// page and turn wraps up by 1, unless the target is already reached. The flip
				// sound for backward moves plays here; forward moves get theirs below from the
				// spread change.
				while (this.book.turn <= 0f)
				{
					if (this.book.page == this.desiredPage)
					{
						this.book.turn = 0f;
						break;
					}
					this.book.turn += 1f;
					this.book.page--;
					base.audio.PlayOneShot(this.pageFlipAudioClip);
				}
			}
			int previousRenderPage = this.currentRenderPage;
			// A page in mid-turn counts toward the next spread: page 2 with turn 0 gives 1, page 2
			// with turn 0.5 gives 2.
			this.currentRenderPage = this.book.page - 1 + ((this.book.turn == 0f) ? 0 : 1);
			if (previousRenderPage < this.currentRenderPage)
			{
				base.audio.PlayOneShot(this.pageFlipAudioClip);
			}
			if (previousRenderPage < this.currentRenderPage)
			{
				// Moving forward, draws the left and right pages of the spread now coming into
				// view. The first argument cycles through 0, 1 and 2 from one spread to the next.
				switch (this.currentRenderPage)
				{
				case 0:
					this.bookRenderer.UpdatePageWithMainMenuPage(0, false);
					break;
				case 1:
					this.bookRenderer.UpdatePageWithGameLeftPage(0, true, this.gameManager.gameArray[0]);
					this.bookRenderer.UpdatePageWithGameRightPage(1, false, this.gameManager.gameArray[0]);
					this.currentGame = 0;
					break;
				case 2:
					this.bookRenderer.UpdatePageWithGameLeftPage(1, true, this.gameManager.gameArray[1]);
					this.bookRenderer.UpdatePageWithGameRightPage(2, false, this.gameManager.gameArray[1]);
					this.currentGame = 1;
					break;
				case 3:
					this.bookRenderer.UpdatePageWithGameLeftPage(2, true, this.gameManager.gameArray[2]);
					this.bookRenderer.UpdatePageWithGameRightPage(0, false, this.gameManager.gameArray[2]);
					this.currentGame = 2;
					break;
				case 4:
					this.bookRenderer.UpdatePageWithGameLeftPage(0, true, this.gameManager.gameArray[3]);
					this.bookRenderer.UpdatePageWithGameRightPage(1, false, this.gameManager.gameArray[3]);
					this.currentGame = 3;
					break;
				case 5:
					this.bookRenderer.UpdatePageWithGameLeftPage(1, true, this.gameManager.gameArray[4]);
					this.bookRenderer.UpdatePageWithGameRightPage(2, false, this.gameManager.gameArray[4]);
					this.currentGame = 4;
					break;
				case 6:
					this.bookRenderer.UpdatePageWithSettingsLeftPage(2, true);
					this.bookRenderer.UpdatePageWithSettingsRightPage(0, false);
					break;
				case 7:
					this.bookRenderer.UpdatePageWithCreditsLeftPage(0, true);
					this.bookRenderer.UpdatePageWithCreditsRightPage(1, false);
					break;
				}
			}
			else if (previousRenderPage > this.currentRenderPage)
			{
				// Moving backward, redraws the spread now shown, plus the right page of the spread
				// just left behind. No case here covers spread 7.
				switch (this.currentRenderPage)
				{
				case 0:
					this.bookRenderer.UpdatePageWithMainMenuPage(0, false);
					break;
				case 1:
					this.bookRenderer.UpdatePageWithMainMenuPage(0, false);
					this.bookRenderer.UpdatePageWithGameRightPage(1, false, this.gameManager.gameArray[0]);
					this.currentGame = 0;
					break;
				case 2:
					this.bookRenderer.UpdatePageWithGameLeftPage(0, true, this.gameManager.gameArray[0]);
					this.bookRenderer.UpdatePageWithGameRightPage(1, false, this.gameManager.gameArray[0]);
					this.bookRenderer.UpdatePageWithGameRightPage(2, false, this.gameManager.gameArray[1]);
					this.currentGame = 1;
					break;
				case 3:
					this.bookRenderer.UpdatePageWithGameLeftPage(1, true, this.gameManager.gameArray[1]);
					this.bookRenderer.UpdatePageWithGameRightPage(2, false, this.gameManager.gameArray[1]);
					this.bookRenderer.UpdatePageWithGameRightPage(0, false, this.gameManager.gameArray[2]);
					this.currentGame = 2;
					break;
				case 4:
					this.bookRenderer.UpdatePageWithGameLeftPage(2, true, this.gameManager.gameArray[2]);
					this.bookRenderer.UpdatePageWithGameRightPage(0, false, this.gameManager.gameArray[2]);
					this.bookRenderer.UpdatePageWithGameRightPage(1, false, this.gameManager.gameArray[3]);
					this.currentGame = 3;
					break;
				case 5:
					this.bookRenderer.UpdatePageWithGameLeftPage(0, true, this.gameManager.gameArray[3]);
					this.bookRenderer.UpdatePageWithGameRightPage(1, false, this.gameManager.gameArray[3]);
					this.bookRenderer.UpdatePageWithGameRightPage(2, false, this.gameManager.gameArray[4]);
					this.currentGame = 4;
					break;
				case 6:
					this.bookRenderer.UpdatePageWithGameLeftPage(1, true, this.gameManager.gameArray[4]);
					this.bookRenderer.UpdatePageWithGameRightPage(2, false, this.gameManager.gameArray[4]);
					this.bookRenderer.UpdatePageWithSettingsRightPage(0, false);
					break;
				}
			}
			yield return null;
		}
		// Reached only when the loop exits normally. Page components are switched back off and the
		// main-camera UI returns.
		this.page1.enabled = false;
		this.page2.enabled = false;
		this.page3.enabled = false;
		GUICameraManager.instance.EnableMainCameraUI();
	}
	public void GoToGame0()
	{
		base.StartCoroutine(this.FlipToPage(2));
	}
	public void GoToGame1()
	{
		base.StartCoroutine(this.FlipToPage(3));
	}
	public void GoToGame2()
	{
		base.StartCoroutine(this.FlipToPage(4));
	}
	public void GoToGame3()
	{
		base.StartCoroutine(this.FlipToPage(5));
	}
	public void GoToGame4()
	{
		base.StartCoroutine(this.FlipToPage(6));
	}
	public void GoToSettings()
	{
		base.StartCoroutine(this.FlipToPage(7));
	}
	public void GoToCredits()
	{
		base.StartCoroutine(this.FlipToPage(8));
	}
	/// <summary>
	/// Relative to book.page at call time; during a flip that may differ from desiredPage. Targets
	/// are not bounded here.
	/// </summary>
	public void GoToPrevious()
	{
		base.StartCoroutine(this.FlipToPage(this.book.page - 1));
	}
	public void GoToMainMenu()
	{
		base.StartCoroutine(this.FlipToPage(1));
	}
	public void GoToNext()
	{
		base.StartCoroutine(this.FlipToPage(this.book.page + 1));
	}
	public void PlayGame()
	{
		base.StartCoroutine(this.TransitionToGame());
	}
	/// <summary>
	/// The render camera is turned off before the camera animation starts. Speed is set to 1 so the
	/// clip runs forward at normal rate. If currentGame matches no case, no clip plays, isPlaying
	/// is false, and the game starts at once.
	/// </summary>
	private IEnumerator TransitionToGame()
	{
		GUICameraManager.instance.DisableMainCameraUI();
		this.renderCamera.enabled = false;
		switch (this.currentGame)
		{
		case 0:
			this.mainCamera.animation["Camera From Main Menu To Memory"].speed = 1f;
			this.mainCamera.animation.Play("Camera From Main Menu To Memory");
			break;
		case 1:
			this.mainCamera.animation["Camera From Main Menu To Whiteboard"].speed = 1f;
			this.mainCamera.animation.Play("Camera From Main Menu To Whiteboard");
			break;
		case 2:
			this.mainCamera.animation["Camera From Main Menu To Tank"].speed = 1f;
			this.mainCamera.animation.Play("Camera From Main Menu To Tank");
			break;
		case 3:
			this.mainCamera.animation["Camera From Main Menu To Plane"].speed = 1f;
			this.mainCamera.animation.Play("Camera From Main Menu To Plane");
			break;
		case 4:
			this.mainCamera.animation["Camera From Main Menu To Labyrinth"].speed = 1f;
			this.mainCamera.animation.Play("Camera From Main Menu To Labyrinth");
			break;
		}
		// GameDidStart and the UI wait until the camera animation has finished.
		while (this.mainCamera.animation.isPlaying)
		{
			yield return null;
		}
		this.gameManager.GameDidStart(this.currentGame);
		GUICameraManager.instance.EnableMainCameraUI();
	}
	private void DidInvalidateRenderTextures()
	{
		this.Refresh();
	}
	/// <summary>
	/// Draws the spread at book.page together with the spreads on either side, using the same
	/// first-argument slots as FlipToPage. For example, page 2 draws the main menu, game 1 and game
	/// 0. Pages outside 0–8 match no case and draw nothing.
	/// </summary>
	public void Refresh()
	{
		switch (this.book.page)
		{
		case 0:
			this.bookRenderer.UpdatePageWithMainMenuPage(0, false);
			break;
		case 1:
			this.bookRenderer.UpdatePageWithGameLeftPage(0, true, this.gameManager.gameArray[0]);
			this.bookRenderer.UpdatePageWithGameRightPage(1, false, this.gameManager.gameArray[0]);
			this.bookRenderer.UpdatePageWithMainMenuPage(0, false);
			break;
		case 2:
			this.bookRenderer.UpdatePageWithMainMenuPage(0, false);
			this.bookRenderer.UpdatePageWithGameLeftPage(1, true, this.gameManager.gameArray[1]);
			this.bookRenderer.UpdatePageWithGameRightPage(2, false, this.gameManager.gameArray[1]);
			this.bookRenderer.UpdatePageWithGameLeftPage(0, true, this.gameManager.gameArray[0]);
			this.bookRenderer.UpdatePageWithGameRightPage(1, false, this.gameManager.gameArray[0]);
			break;
		case 3:
			this.bookRenderer.UpdatePageWithGameLeftPage(0, true, this.gameManager.gameArray[0]);
			this.bookRenderer.UpdatePageWithGameRightPage(1, false, this.gameManager.gameArray[0]);
			this.bookRenderer.UpdatePageWithGameLeftPage(2, true, this.gameManager.gameArray[2]);
			this.bookRenderer.UpdatePageWithGameRightPage(0, false, this.gameManager.gameArray[2]);
			this.bookRenderer.UpdatePageWithGameLeftPage(1, true, this.gameManager.gameArray[1]);
			this.bookRenderer.UpdatePageWithGameRightPage(2, false, this.gameManager.gameArray[1]);
			break;
		case 4:
			this.bookRenderer.UpdatePageWithGameLeftPage(1, true, this.gameManager.gameArray[1]);
			this.bookRenderer.UpdatePageWithGameRightPage(2, false, this.gameManager.gameArray[1]);
			this.bookRenderer.UpdatePageWithGameLeftPage(0, true, this.gameManager.gameArray[3]);
			this.bookRenderer.UpdatePageWithGameRightPage(1, false, this.gameManager.gameArray[3]);
			this.bookRenderer.UpdatePageWithGameLeftPage(2, true, this.gameManager.gameArray[2]);
			this.bookRenderer.UpdatePageWithGameRightPage(0, false, this.gameManager.gameArray[2]);
			break;
		case 5:
			this.bookRenderer.UpdatePageWithGameLeftPage(2, true, this.gameManager.gameArray[2]);
			this.bookRenderer.UpdatePageWithGameRightPage(0, false, this.gameManager.gameArray[2]);
			this.bookRenderer.UpdatePageWithGameLeftPage(1, true, this.gameManager.gameArray[4]);
			this.bookRenderer.UpdatePageWithGameRightPage(2, false, this.gameManager.gameArray[4]);
			this.bookRenderer.UpdatePageWithGameLeftPage(0, true, this.gameManager.gameArray[3]);
			this.bookRenderer.UpdatePageWithGameRightPage(1, false, this.gameManager.gameArray[3]);
			break;
		case 6:
			this.bookRenderer.UpdatePageWithGameLeftPage(0, true, this.gameManager.gameArray[3]);
			this.bookRenderer.UpdatePageWithGameRightPage(1, false, this.gameManager.gameArray[3]);
			this.bookRenderer.UpdatePageWithSettingsLeftPage(2, true);
			this.bookRenderer.UpdatePageWithSettingsRightPage(0, false);
			this.bookRenderer.UpdatePageWithGameLeftPage(1, true, this.gameManager.gameArray[4]);
			this.bookRenderer.UpdatePageWithGameRightPage(2, false, this.gameManager.gameArray[4]);
			break;
		case 7:
			this.bookRenderer.UpdatePageWithGameLeftPage(1, true, this.gameManager.gameArray[4]);
			this.bookRenderer.UpdatePageWithGameRightPage(2, false, this.gameManager.gameArray[4]);
			this.bookRenderer.UpdatePageWithCreditsLeftPage(0, true);
			this.bookRenderer.UpdatePageWithCreditsRightPage(1, false);
			this.bookRenderer.UpdatePageWithSettingsLeftPage(2, true);
			this.bookRenderer.UpdatePageWithSettingsRightPage(0, false);
			break;
		case 8:
			this.bookRenderer.UpdatePageWithSettingsLeftPage(2, true);
			this.bookRenderer.UpdatePageWithSettingsRightPage(0, false);
			this.bookRenderer.UpdatePageWithCreditsLeftPage(0, true);
			this.bookRenderer.UpdatePageWithCreditsRightPage(1, false);
			break;
		}
	}
}
