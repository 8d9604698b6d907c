/*
 * Runs a memory game: pencils in a box are shown in random colors, the box closes, the pencils
 * turn grey, and the player drags ink from inkpots onto each pencil to restore its color. A play
 * tap calls StartGame, whose CommenceGame coroutine closes the box, colors the pencils, opens it
 * for a countdown, greys them, and only then sets gameIsActive. LateUpdate then runs the timer and
 * the drag, hover and drop handling, scoring each drop against the colors stored in
 * pencilGameMaterial. Solving every pencil either restarts at once (endless) or shows the victory
 * panel, and wins and abandons both add to the stored time, best score and color totals that the
 * stat properties read.
 */
using UnityEngine;
using System;
using System.Collections;

public class MemoryManager : Game {
	public GameObject pencilBox;
	public Material pencilGreyMaterial;
	public Material pencilOverMaterial;
	/// <summary>
	/// Alpha given to the hover overlay, which otherwise takes the ink's RGB.
	/// </summary>
	public float pencilOverAlpha;
	/// <summary>
	/// Indexed by the same ink index as inkMaterials, so the two arrays must list matching colors
	/// in the same order.
	/// </summary>
	public Material[] pencilMaterials;
	public Material[] inkMaterials;
	private GameObject pencilBoxTop;
	private Transform pencils;
	private Renderer[] pencilRenderers;
	public GameObject prefabInkdrop;
	private GameObject activeInkdrop;
	/// <summary>
	/// Index parsed from the held inkpot's name; used for both inkMaterials and pencilMaterials.
	/// </summary>
	private int activeInkcolor;
	/// <summary>
	/// The pencil now showing the hover overlay as a second material; null when none is
	/// highlighted.
	/// </summary>
	private GameObject overPencil;
	/// <summary>
	/// Layer index, turned into a mask with 1&lt;&lt;gameplayRaycastLayer for the raycasts.
	/// </summary>
	public int gameplayRaycastLayer;
	public GameObject fireworksCamera;
	public VictoryCameraManager victoryCameraManager;
	public UIPanel stickyNotePanel;
	public BottomPanel bottomPanel;
	public TopLeftPanel topLeftPanel;
	public TopRightPanel topRightPanel;
	public SpriteText settingsTitleText;
	public SpriteText settingsTitleShadow;
	public SpriteText settingsInstructionsText;
	public SpriteText settingsGameDifficultyText;
	public UIButtonRadio3D settingsEasyModeButton;
	public UIButtonRadio3D settingsNormalModeButton;
	public UIButtonRadio3D settingsHardModeButton;
	public UIButtonRadio3D settingsEndlessModeButton;
	public UIButton3D settingsPlayButton;
	public UIButton3D settingsReturnButton;
	public AudioSource soundEmitterAudioSource;
	public AudioClip inkGrabAudioClip;
	public AudioClip inkSplashAudioClip;
	public AudioClip inkValidAudioClip;
	public AudioClip inkInvalidAudioClip;
	public BookMenu bookMenu;
	private float gameTime;
	// The part of gameTime already added to the stored total by a win, so a round carried on
	// from it adds only its own time.
	private float gameSavedTime;
	private int gameScore;
	private int gameValidCount;
	private bool gameEndlessMode;
	/// <summary>
	/// The defaults match the easy mode settings.
	/// </summary>
	private int gamePencilCount=4;
	private int gameColorCount=4;
	private Quaternion pencilBoxTopInitialLocalRotation;
	/// <summary>
	/// The answer for the round: each pencil's color, kept because the renderers are set to grey
	/// before the player plays.
	/// </summary>
	private Material[] pencilGameMaterial;
	private Camera mainCamera;
	
	public override string title {
		get { return Localization.Localize("MEMORY_TITLE"); }
	}
	
	public override string description {
		get { return Localization.Localize("MEMORY_DESCRIPTION"); }
	}
	
	public override int illustrationIndex {
		get { return 0; }
	}
	
	public override string statATitle {
		get { return Localization.Localize("MEMORY_STAT_A"); }
	}
	
	public override string statBTitle {
		get { return Localization.Localize("MEMORY_STAT_B"); }
	}
	
	public override string statCTitle {
		get { return Localization.Localize("MEMORY_STAT_C"); }
	}
	
	/// <summary>
	/// Formats the stored total seconds as MM:SS, e.g. 125.7 gives 2 minutes and 5 seconds,
	/// "02:05"; past 99 minutes the minutes take three digits.
	/// </summary>
	public override string statAValue {
		get {
			float totalSeconds=JCloudData.GetFloat("Memory_Time");
			int minutes=Mathf.FloorToInt(totalSeconds/60);
			int seconds=Mathf.FloorToInt(totalSeconds-(minutes*60));
			return minutes.ToString("D2")+":"+seconds.ToString("D2");
		}
	}
	
	public override string statBValue {
		get { return JCloudData.GetInt("Memory_Score").ToString(); }
	}
	
	public override string statCValue {
		get { return JCloudData.GetInt("Memory_Colors").ToString(); }
	}
	
	void Awake() {
		pencilBoxTop=pencilBox.transform.FindChild("top").gameObject;
		pencils=pencilBox.transform.FindChild("pencils");
		pencilRenderers=pencils.GetComponentsInChildren<Renderer>();
		// Kept so StartGame and EndGame can put the lid back in its starting pose.
		pencilBoxTopInitialLocalRotation=pencilBoxTop.transform.localRotation;
	}
	
	void Start() {
		mainCamera=Camera.main;
		settingsTitleText.Text=Localization.Localize("MEMORY_TITLE");
		settingsTitleShadow.Text=Localization.Localize("MEMORY_TITLE");
		settingsInstructionsText.Text=Localization.Localize("MEMORY_INSTRUCTIONS_EASY");
		settingsGameDifficultyText.Text=Localization.Localize("COMMON_GAME_DIFFICULTY");
		settingsEasyModeButton.Text=Localization.Localize("COMMON_EASY");
		settingsNormalModeButton.Text=Localization.Localize("COMMON_NORMAL");
		settingsHardModeButton.Text=Localization.Localize("COMMON_HARD");
		settingsEndlessModeButton.Text=Localization.Localize("COMMON_ENDLESS");
		settingsPlayButton.Text=Localization.Localize("BUTTON_PLAY");
		settingsReturnButton.Text=Localization.Localize("BUTTON_RETURN");
	}
	
	/// <summary>
	/// Resets only the solved count; score and time carry over, so endless rounds and continued
	/// rounds add to them until EndGame clears them.
	/// </summary>
	public void StartGame() {
		pencilBoxTop.animation.Stop();
		pencilBoxTop.transform.localRotation=pencilBoxTopInitialLocalRotation;
		gameValidCount=0;
		// Keeps the screen awake during play; the user's setting is restored on victory, abandon
		// and pause.
		Screen.sleepTimeout=SleepTimeout.NeverSleep;
		StartCoroutine(CommenceGame());
	}
	
	private void EndGame() {
		gameTime=0;
		gameSavedTime=0;
		gameScore=0;
		pencilBoxTop.animation.Stop();
		pencilBoxTop.transform.localRotation=pencilBoxTopInitialLocalRotation;
		// Stops CommenceGame if it is still running, and any other coroutine on this object, which
		// is why SettingsReturnButtonTap starts its transition only after calling this.
		StopAllCoroutines();
		gameIsActive=false;
	}
	
	/// <summary>
	/// Input is ignored until the last line sets gameIsActive, so the player can't paint while the
	/// colors are on show.
	/// </summary>
	private IEnumerator CommenceGame() {
		bottomPanel.SetInstruction(Localization.Localize("MEMORY_INSTRUCTION_0"));
		pencilBoxTop.animation.Play("Pencil Box Close");
		while(pencilBoxTop.animation.isPlaying) {
			yield return null;
		}
		RandomizePencils(gamePencilCount,gameColorCount);
		yield return new WaitForSeconds(2);
		pencilBoxTop.animation.Play("Pencil Box Open");
		while(pencilBoxTop.animation.isPlaying) {
			yield return null;
		}
		// Counts down from 6 to 1, one second per step; the last step uses a different closing key
		// than the others.
		for(int i=6;i>0;i--) {
			if(i!=1) {
				bottomPanel.SetInstruction(Localization.Localize("MEMORY_INSTRUCTION_1_PART0")+i+Localization.Localize("MEMORY_INSTRUCTION_1_PART1"));
			} else {
				bottomPanel.SetInstruction(Localization.Localize("MEMORY_INSTRUCTION_1_PART0")+i+Localization.Localize("MEMORY_INSTRUCTION_1_PART2"));
			}
			yield return new WaitForSeconds(1);
		}
		bottomPanel.SetInstruction(Localization.Localize("MEMORY_INSTRUCTION_2"));
		pencilBoxTop.animation.Play("Pencil Box Close");
		while(pencilBoxTop.animation.isPlaying) {
			yield return null;
		}
		foreach(Renderer pRenderer in pencilRenderers) {
			pRenderer.sharedMaterial=pencilGreyMaterial;
		}
		yield return new WaitForSeconds(2);
		bottomPanel.SetInstruction(Localization.Localize("MEMORY_INSTRUCTION_3"));
		pencilBoxTop.animation.Play("Pencil Box Open");
		while(pencilBoxTop.animation.isPlaying) {
			yield return null;
		}
		gameIsActive=true;
	}
	
	void LateUpdate() {
		// A zero timeScale stops both the timer and input handling.
		if(gameIsActive && Time.timeScale>0) {
			gameTime+=Time.deltaTime;
			int minutes=Mathf.FloorToInt(gameTime/60);
			int seconds=Mathf.FloorToInt(gameTime-(minutes*60));
			bottomPanel.SetTime(minutes.ToString("D2")+":"+seconds.ToString("D2"));
			if(Input.GetMouseButton(0)) {
				if(!activeInkdrop) {
					Ray ray=mainCamera.ScreenPointToRay(Input.mousePosition);
					RaycastHit raycastHit;
					// Only a hit within 2 units on the gameplay layer whose parent is named as an
					// inkpot starts a drag.
					if(Physics.Raycast(ray,out raycastHit,2,1<<gameplayRaycastLayer) && raycastHit.collider.transform.parent.name.Contains("inkpot_")) {
						activeInkdrop=Instantiate(prefabInkdrop,raycastHit.collider.transform.position,Quaternion.identity) as GameObject;
						activeInkdrop.SetActive(true);
						activeInkdrop.transform.parent=raycastHit.collider.transform;
						// The color index is the text after the first underscore of the parent's
						// name, e.g. "inkpot_3" gives 3.
						activeInkcolor=int.Parse(raycastHit.collider.transform.parent.name.Split('_')[1]);
						// Setting color on sharedMaterial changes the material every drop instance
						// shares, not just this one.
						activeInkdrop.renderer.sharedMaterial.color=inkMaterials[activeInkcolor].color;
						activeInkdrop.GetComponentInChildren<ParticleSystem>().startColor=inkMaterials[activeInkcolor].color;
						soundEmitterAudioSource.PlayOneShot(inkGrabAudioClip);
					}
				} else {
					// The drop is parented to the inkpot collider and rises about one unit per
					// second until its local height reaches 0.025.
					if(activeInkdrop.transform.localPosition.y<.025f) {
						activeInkdrop.transform.Translate(activeInkdrop.transform.up*Time.deltaTime);
					}
					Ray ray=mainCamera.ScreenPointToRay(Input.mousePosition);
					RaycastHit raycastHit;
					// This raycast hits any layer, so the drop follows the pointer over any
					// surface while keeping its own height.
					if(Physics.Raycast(ray,out raycastHit,2)) {
						activeInkdrop.transform.position=new Vector3(raycastHit.point.x,activeInkdrop.transform.position.y,raycastHit.point.z);
						if(Physics.Raycast(ray,out raycastHit,2,1<<gameplayRaycastLayer)) {
							if(raycastHit.collider.name.Contains("pencil_")) {
								if(overPencil!=raycastHit.collider.gameObject) {
									if(overPencil) {
										overPencil.renderer.sharedMaterials=new Material[]{overPencil.renderer.sharedMaterial};
									}
									overPencil=raycastHit.collider.gameObject;
									// Only grey, still unsolved pencils are highlighted; hovering
									// a solved one leaves nothing highlighted.
									if(overPencil.renderer.sharedMaterial==pencilGreyMaterial) {
										// pencilOverMaterial is one shared material, recolored
										// each time to the held ink at pencilOverAlpha.
										pencilOverMaterial.color=new Color(inkMaterials[activeInkcolor].color.r,inkMaterials[activeInkcolor].color.g,inkMaterials[activeInkcolor].color.b,pencilOverAlpha);
										overPencil.renderer.sharedMaterials=new Material[]{overPencil.renderer.sharedMaterial,pencilOverMaterial};
									} else {
										overPencil=null;
									}
								}
							} else if(overPencil) {
								overPencil.renderer.sharedMaterials=new Material[]{overPencil.renderer.sharedMaterial};
								overPencil=null;
							}
						} else if(overPencil) {
							overPencil.renderer.sharedMaterials=new Material[]{overPencil.renderer.sharedMaterial};
							overPencil=null;
						}
					}
				}
			} else {
				// Releasing always clears the highlight by cutting the material list back to its
				// first entry.
				if(overPencil) {
					overPencil.renderer.sharedMaterials=new Material[]{overPencil.renderer.sharedMaterial};
					overPencil=null;
				}
				if(activeInkdrop) {
					// The splash sound plays on every release, whether or not the drop lands on a
					// pencil.
					soundEmitterAudioSource.PlayOneShot(inkSplashAudioClip);
					Ray ray=mainCamera.ScreenPointToRay(Input.mousePosition);
					RaycastHit raycastHit;
					if(Physics.Raycast(ray,out raycastHit,2,1<<gameplayRaycastLayer) && raycastHit.collider.name.Contains("pencil_") && raycastHit.collider.renderer.sharedMaterial==pencilGreyMaterial) {
						// Pencil index is parsed from the collider name, e.g. "pencil_2" gives 2,
						// and looks up that pencil's answer.
						int index=int.Parse(raycastHit.collider.name.Split('_')[1]);
						if(pencilMaterials[activeInkcolor]==pencilGameMaterial[index]) {
							raycastHit.collider.renderer.sharedMaterial=pencilMaterials[activeInkcolor];
							gameScore+=1000;
							// D4 pads to four digits, e.g. 3000 shows "3000" and 200 shows "0200".
							bottomPanel.SetScore(gameScore.ToString("D4"));
							soundEmitterAudioSource.PlayOneShot(inkValidAudioClip);
							gameValidCount++;
							// Every pencil has been solved once the count reaches gamePencilCount,
							// since only grey pencils can score.
							if(gameValidCount==gamePencilCount) {
								if(gameEndlessMode) {
									gameIsActive=false;
									bottomPanel.SetInstruction(Localization.Localize("MEMORY_INSTRUCTION_VICTORY"));
									// Score and time are not reset here, so the next round in
									// endless mode keeps adding to them.
									StartGame();
								} else {
									gameIsActive=false;
									fireworksCamera.SetActive(true);
									stickyNotePanel.BringIn();
									topLeftPanel.panel.Dismiss();
									topRightPanel.panel.Dismiss();
									victoryCameraManager.EnableScreenBlurring();
									bottomPanel.SetInstruction(Localization.Localize("MEMORY_INSTRUCTION_VICTORY"));
									Screen.sleepTimeout=SettingsManager.instance.sleepTimeout;
									AdManager.ShowAd(10f);
								}
								// Adds only the time since the last saved win, e.g. a first win at
								// 40s adds 40, a continued win at 95s adds 55.
								JCloudData.SetFloat("Memory_Time",JCloudData.GetFloat("Memory_Time")+gameTime-gameSavedTime);
								// The stored score is a best score, replaced only when beaten.
								if(gameScore>JCloudData.GetInt("Memory_Score")) {
									JCloudData.SetInt("Memory_Score",gameScore);
								}
								// Adds the number of pencils in the mode, not the number of
								// distinct colors.
								JCloudData.SetInt("Memory_Colors",JCloudData.GetInt("Memory_Colors")+gamePencilCount);
								JCloudData.Save();
								gameSavedTime=gameTime;
							} else {
								// Random.Range with ints excludes the upper bound, so one of three
								// message keys is picked.
								GUICameraManager.instance.InstantiateTextOverlay(raycastHit.point,Localization.Localize("MEMORY_RIGHT_"+UnityEngine.Random.Range(0,3).ToString()),1000);
							}
						} else {
							// Each wrong drop costs 100, clamped so the score stays at or above
							// zero.
							gameScore-=100;
							if(gameScore<0) {
								gameScore=0;
							}
							bottomPanel.SetScore(gameScore.ToString("D4"));
							soundEmitterAudioSource.PlayOneShot(inkInvalidAudioClip);
							GUICameraManager.instance.InstantiateTextOverlay(raycastHit.point,Localization.Localize("MEMORY_WRONG_"+UnityEngine.Random.Range(0,3).ToString()),-100);
						}
					}
					// The drop is destroyed whether it landed on a pencil or not, so a new one
					// must be grabbed.
					Destroy(activeInkdrop);
					activeInkdrop=null;
				}
			}
		}
	}
	
	private void RandomizePencils(int maxPencils,int maxColors) {
		int i=0;
		// Enables the first maxPencils children in transform order and disables the rest.
		foreach(Transform pencil in pencils) {
			if(i<maxPencils) {
				pencil.gameObject.SetActive(true);
				i++;
			} else {
				pencil.gameObject.SetActive(false);
			}
		}
		// With too few materials for maxColors the coloring is skipped and the pencils keep their
		// current materials.
		if(pencilMaterials==null || pencilMaterials.Length==0 || maxColors>pencilMaterials.Length) {
			return;
		}
		// The tick count is cast to int, so only its low bits reach the seed.
		UnityEngine.Random.seed=(int)DateTime.Now.Ticks;
		int[] indices=new int[maxColors];
		// Picks maxColors distinct material indices; on a clash the index steps forward, wrapping
		// to 0, e.g. with 5 materials and 2 and 4 taken, a pick of 4 moves to 5, wraps to 0, and
		// stays. The loop ends because maxColors is at most the material count.
		for(int colorIndex=0;colorIndex<maxColors;colorIndex++) {
			indices[colorIndex]=UnityEngine.Random.Range(0,pencilMaterials.Length);
			bool taken;
			do {
				taken=false;
				for(int otherIndex=0;otherIndex<colorIndex;otherIndex++) {
					if(indices[colorIndex]==indices[otherIndex]) {
						taken=true;
						break;
					}
				}
				if(taken) {
					indices[colorIndex]++;
					if(indices[colorIndex]>=pencilMaterials.Length) {
						indices[colorIndex]=0;
					}
				}
			} while(taken);
		}
		pencilGameMaterial=new Material[maxPencils];
		for(int pencilIndex=0;pencilIndex<maxPencils;pencilIndex++) {
			// Each pencil draws at random from the chosen colors, so colors can repeat and some
			// chosen colors may not appear.
			pencilRenderers[pencilIndex].sharedMaterial=pencilMaterials[indices[UnityEngine.Random.Range(0,maxColors)]];
			pencilGameMaterial[pencilIndex]=pencilRenderers[pencilIndex].sharedMaterial;
		}
		foreach(Transform pencil in pencils) {
			// Every child gets a random spin about its z axis, disabled ones included.
			pencil.localRotation=Quaternion.Euler(0,0,UnityEngine.Random.Range(0f,360f));
		}
	}
	
	public void SettingsPlayButtonTap() {
		// Rewinds the camera clip to its start at forward speed before playing.
		mainCamera.animation["Camera From Memory Menu To Game"].speed=1;
		mainCamera.animation["Camera From Memory Menu To Game"].time=0;
		mainCamera.animation.Play("Camera From Memory Menu To Game");
		GUICameraManager.instance.DisableMainCameraUI();
		bottomPanel.SetTime("00:00");
		bottomPanel.SetScore("0000");
		bottomPanel.SetInstruction(Localization.Localize("MEMORY_INSTRUCTION_0"));
		bottomPanel.panel.BringIn();
		topLeftPanel.panel.BringIn();
		topRightPanel.panel.BringIn();
		// Each tap starts a fresh round from the chosen mode's counts.
		StartGame();
	}
	
	public void SettingsReturnButtonTap() {
		EndGame();
		GUICameraManager.instance.DisableMainCameraUI();
		GameManager.instance.GameDidEnd();
		StartCoroutine(TransitionToMainMenu());
	}
	
	private IEnumerator TransitionToMainMenu() {
		// A speed of -1 with time set to the clip length plays the camera move backwards.
		mainCamera.animation["Camera From Main Menu To Memory"].speed=-1;
		mainCamera.animation["Camera From Main Menu To Memory"].time=mainCamera.animation["Camera From Main Menu To Memory"].length;
		mainCamera.animation.Play("Camera From Main Menu To Memory");
		while(mainCamera.animation.isPlaying) {
			yield return null;
		}
		// The book menu camera and UI return only once the reverse camera move ends.
		bookMenu.renderCamera.enabled=true;
		GUICameraManager.instance.EnableMainCameraUI();
	}
	
	public void SettingsModeEasyButtonTap() {
		gamePencilCount=4;
		gameColorCount=4;
		settingsInstructionsText.Text=Localization.Localize("MEMORY_INSTRUCTIONS_EASY");
	}
	
	public void SettingsModeNormalButtonTap() {
		gamePencilCount=6;
		gameColorCount=6;
		settingsInstructionsText.Text=Localization.Localize("MEMORY_INSTRUCTIONS_NORMAL");
	}
	
	public void SettingsModeHardButtonTap() {
		// Ten pencils with eight colors means at least two pencils share a color; the pencil box
		// needs at least ten pencils and eight materials.
		gamePencilCount=10;
		gameColorCount=8;
		settingsInstructionsText.Text=Localization.Localize("MEMORY_INSTRUCTIONS_HARD");
	}
	
	public void SettingsModeEndlessButtonTap() {
		// Toggles rather than sets, and nothing here resets it between games.
		gameEndlessMode=!gameEndlessMode;
	}
	
	public void StickyStopButtonTap() {
		victoryCameraManager.DisableScreenBlurring();
		GUICameraManager.instance.EnableMainCameraUI();
		mainCamera.animation["Camera From Memory Menu To Game"].speed=-1;
		mainCamera.animation["Camera From Memory Menu To Game"].time=mainCamera.animation["Camera From Memory Menu To Game"].length;
		mainCamera.animation.Play("Camera From Memory Menu To Game");
		fireworksCamera.SetActive(false);
		stickyNotePanel.Dismiss();
		bottomPanel.panel.Dismiss();
		topLeftPanel.panel.Dismiss();
		topRightPanel.panel.Dismiss();
		// Comes after the victory save, so nothing is written to storage here before EndGame
		// clears the round.
		EndGame();
	}
	
	public void StickyContinueButtonTap() {
		fireworksCamera.SetActive(false);
		victoryCameraManager.DisableScreenBlurring();
		stickyNotePanel.Dismiss();
		topLeftPanel.panel.BringIn();
		topRightPanel.panel.BringIn();
		// StartGame keeps score and time, and gameSavedTime makes the next win add only the new
		// time.
		StartGame();
	}
	
	public void AbandonButtonTap() {
		// The stats are written before EndGame because EndGame zeroes gameTime, gameSavedTime and
		// gameScore.
		JCloudData.SetFloat("Memory_Time",JCloudData.GetFloat("Memory_Time")+gameTime-gameSavedTime);
		if(gameScore>JCloudData.GetInt("Memory_Score")) {
			JCloudData.SetInt("Memory_Score",gameScore);
		}
		// Adds the full pencil count however many pencils were solved.
		JCloudData.SetInt("Memory_Colors",JCloudData.GetInt("Memory_Colors")+gamePencilCount);
		JCloudData.Save();
		EndGame();
		GUICameraManager.instance.EnableMainCameraUI();
		mainCamera.animation["Camera From Memory Menu To Game"].speed=-1;
		mainCamera.animation["Camera From Memory Menu To Game"].time=mainCamera.animation["Camera From Memory Menu To Game"].length;
		mainCamera.animation.Play("Camera From Memory Menu To Game");
		stickyNotePanel.Dismiss();
		bottomPanel.panel.Dismiss();
		topLeftPanel.panel.Dismiss();
		topRightPanel.panel.Dismiss();
		Screen.sleepTimeout=SettingsManager.instance.sleepTimeout;
		AdManager.ShowAd(10f);
	}
	
	/// <summary>
	/// Pausing hands the screen timeout back to the user's setting until the game resumes.
	/// </summary>
	public override void DidPauseGame() {
		Screen.sleepTimeout=SettingsManager.instance.sleepTimeout;
	}
	
	public override void DidUnpauseGame() {
		Screen.sleepTimeout=SleepTimeout.NeverSleep;
	}
}
