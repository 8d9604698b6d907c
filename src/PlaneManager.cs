/*
 * Runs a toy-plane minigame in which the player collects stars, built on the Game base class. The
 * settings buttons choose a difficulty, which sets a star tier and a star count, and toggle
 * endless mode. The play button runs a camera animation and calls StartGame to reset the plane and
 * light random stars; WaitForCamera then calls CommenceGame, which sets gameIsActive and gives the
 * plane to the follow camera. While gameIsActive is set, FixedUpdate flies the plane from its
 * measured per-step displacement, and star triggers raise the score. In non-endless mode the last
 * star ends the round and saves totals through JCloudData, and EndGame returns everything to the
 * menu state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlaneManager : Game
{
	// Settings
	public float planeMaxSpeed = 2.5f;
	
	// Plane object
	public Transform plane;
	public Rigidbody planeRigidbody;
	/// <summary>
	/// Destroyed and replaced by a new instance of planeTrailPrefab on every start, end and
	/// respawn, so each run begins with a fresh trail object parented to the plane.
	/// </summary>
	public GameObject planeTrail;
	public GameObject planeTrailPrefab;
	public Transform planePropeller;
	/// <summary>
	/// Its alpha follows speed in Update as min(1, planeSpeed * 0.5), so it is fully opaque from
	/// planeSpeed 2 upward.
	/// </summary>
	public Material planePropellerTrickMaterial;

	// Stars
	public Transform stars;
	/// <summary>
	/// StartGame draws from the union of tiers up to the chosen difficulty, while SpawnNewStar
	/// draws from the chosen tier alone; EndGame hides every star under the stars root.
	/// </summary>
	public Transform starsEasy;
	public Transform starsNormal;
	public Transform starsHard;

	// Spawn
	private int gameStarCount = 4;
	
	// Mobile joystick
	public MobileJoystick mobileJoystick;
	
	// Camera manager object
	public CameraManager cameraManager;

	// Game objects
	public GameObject fireworksCamera;

	public VictoryCameraManager victoryCameraManager;
	
	// Stickynote panel
	public UIPanel stickyNotePanel;

	// Panels
	public BottomPanel bottomPanel;
	public TopLeftPanel topLeftPanel;
	public TopRightPanel topRightPanel;
	public RibbonManager ribbonPanel;

	// Settings panel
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
	
	// Audio objects
	public AudioSource planeEngineAudioSource;
	public AudioSource planeOneShotAudioSource;
	public AudioClip starCollectAudioClip;
	public AudioClip yipeeAudioClip;
	/// <summary>
	/// One clip is picked at random for each non-wheel collision, so the array needs at least one
	/// clip.
	/// </summary>
	public AudioClip[] planeCollisionAudioClips;

	// Book menu
	public BookMenu bookMenu;
	
	// Private instance variables
	private Vector3 gravity;
	private Vector3 planeLastPosition;
	/// <summary>
	/// Distance moved since the previous FixedUpdate times 100, not the Rigidbody velocity; for
	/// example, 0.02 units in one step gives 2.
	/// </summary>
	private float planeSpeed;

	// Settings variables
	private bool gameEndlessMode;
	/// <summary>
	/// 0 is easy, 1 is normal, and any other value is treated as hard.
	/// </summary>
	private int gameMode;

	// In-game variables
	private float gameTime;
	// The part of gameTime already added to the stored total by a win, so a round carried on
	// from it adds only its own time.
	private float gameSavedTime;
	private int gameScore;
	private int gameRemainingStars;
	private int gameCollectedStars;

	private Vector3 planeInitialPosition;
	private Quaternion planeInitialRotation;
	private Color planePropellerMaterialColor;

	private Camera mainCamera;

	/// <summary>
	/// Joystick position scaled by 0.75, recomputed on every FixedUpdate.
	/// </summary>
	private Vector2 input;

	// Game definition methods

	public override string title
	{
		get
		{
			return Localization.Localize("PLANE_TITLE");
		}
	}

	public override string description
	{
		get
		{
			return Localization.Localize("PLANE_DESCRIPTION");
		}
	}

	public override int illustrationIndex
	{
		get
		{
			return 3;
		}
	}
	
	public override string statATitle
	{
		get
		{
			return Localization.Localize("PLANE_STAT_A");
		}
	}
	
	public override string statBTitle
	{
		get
		{
			return Localization.Localize("PLANE_STAT_B");
		}
	}
	
	public override string statCTitle
	{
		get
		{
			return Localization.Localize("PLANE_STAT_C");
		}
	}
	
	public override string statAValue
	{
		get
		{
			// Stored total in seconds shown as MM:SS; for example, 125.7 gives 2 minutes and
			// floor(5.7) = 5 seconds, so "02:05". D2 pads to at least two digits, so 6000 seconds
			// shows "100:00".
			float totalTime = JCloudData.GetFloat("Plane_Time");
			int minutes = Mathf.FloorToInt(totalTime / 60);
			int seconds = Mathf.FloorToInt(totalTime - 60 * minutes);
			string minutesString = minutes.ToString("D2");
			string secondsString = seconds.ToString("D2");
			
			return minutesString + ":" + secondsString;
		}
	}
	
	public override string statBValue
	{
		get
		{
			// Best single-round score, raised only when a saved round beats it.
			return JCloudData.GetInt("Plane_Score").ToString();
		}
	}
	
	public override string statCValue
	{
		get
		{
			// Running total of stars collected over all saved rounds.
			return JCloudData.GetInt("Plane_Stars").ToString();
		}
	}

	// Game state handlers

	void Start()
	{
		// Initialization

		mainCamera = Camera.main;

		// Apply localization

		settingsTitleText.Text = Localization.Localize("PLANE_TITLE");
		settingsTitleShadow.Text = Localization.Localize("PLANE_TITLE");
		settingsInstructionsText.Text = Localization.Localize("PLANE_INSTRUCTIONS_EASY_MOBILE");
		settingsGameDifficultyText.Text = Localization.Localize("COMMON_GAME_DIFFICULTY");
		settingsEasyModeButton.Text = Localization.Localize("COMMON_EASY");
		settingsNormalModeButton.Text = Localization.Localize("COMMON_NORMAL");
		settingsHardModeButton.Text = Localization.Localize("COMMON_HARD");
		settingsEndlessModeButton.Text = Localization.Localize("COMMON_ENDLESS");
		settingsPlayButton.Text = Localization.Localize("BUTTON_PLAY");
		settingsReturnButton.Text = Localization.Localize("BUTTON_RETURN");

		// Set variables

		gravity = Physics.gravity;
		planeLastPosition = plane.position;

		planeInitialPosition = plane.position;
		planeInitialRotation = plane.rotation;

		planePropellerMaterialColor = new Color(1f, 1f, 1f, 0);
		planePropellerTrickMaterial.color = planePropellerMaterialColor;
	}

	/// <summary>
	/// Prepares a round but leaves gameIsActive unset; CommenceGame must follow before the plane
	/// flies. It also moves the plane's hierarchy to layer 2, which EndGame sets back to 0.
	/// </summary>
	void StartGame()
	{
		// Initialize game state
		
		gameRemainingStars = gameStarCount;
		gameCollectedStars = 0; 

		if(gameEndlessMode)
		{
			bottomPanel.SetInstruction(Localization.Localize("PLANE_INSTRUCTION_1"));
		}
		else
		{
			// Built from two localized halves around the count, for example PART0 + "4" + PART1.
			bottomPanel.SetInstruction(Localization.Localize("PLANE_INSTRUCTION_0_PART0") + gameRemainingStars + Localization.Localize("PLANE_INSTRUCTION_0_PART1"));
		}
		
		plane.transform.position = planeInitialPosition;
		plane.transform.rotation = planeInitialRotation;
		// Reset together with the position so the first FixedUpdate measures no displacement;
		// otherwise the teleport distance would count as a large planeSpeed.
		planeLastPosition = planeInitialPosition;
		
		planeRigidbody.velocity = Vector3.zero;
		planeRigidbody.angularVelocity = Vector3.zero;
		
		planePropellerMaterialColor.a = 0f;
		planePropellerTrickMaterial.color = planePropellerMaterialColor;
		
		Destroy(planeTrail);
		planeTrail = Instantiate(planeTrailPrefab) as GameObject;
		planeTrail.transform.parent = plane;
		planeTrail.transform.localPosition = Vector3.zero;
		planeTrail.transform.localRotation = Quaternion.identity;
		planeTrail.transform.localScale = Vector3.one;
		
		// Find the stars to turn on
		
		List<GameObject> starPool = new List<GameObject>();
		// The pool grows with difficulty: easy draws from easy stars only, normal from easy and
		// normal, and hard from all three tiers. Passing true includes inactive stars.
		switch(gameMode)
		{
		case 0:
			foreach(Collider starCollider in starsEasy.GetComponentsInChildren<Collider>(true))
			{
				starPool.Add(starCollider.gameObject);
			}
			break;
		case 1:
			foreach(Collider starCollider in starsEasy.GetComponentsInChildren<Collider>(true))
			{
				starPool.Add(starCollider.gameObject);
			}
			foreach(Collider starCollider in starsNormal.GetComponentsInChildren<Collider>(true))
			{
				starPool.Add(starCollider.gameObject);
			}
			break;
		default:
			foreach(Collider starCollider in starsEasy.GetComponentsInChildren<Collider>(true))
			{
				starPool.Add(starCollider.gameObject);
			}
			foreach(Collider starCollider in starsNormal.GetComponentsInChildren<Collider>(true))
			{
				starPool.Add(starCollider.gameObject);
			}
			foreach(Collider starCollider in starsHard.GetComponentsInChildren<Collider>(true))
			{
				starPool.Add(starCollider.gameObject);
			}
			break;
		}
		
		// Get random stars from stars pool

		for(int i = 0; i < gameStarCount; i++)
		{
			// Int Random.Range excludes the upper bound, so the index stays in range. Each pick is
			// removed so no star is chosen twice, which means the pool must hold at least
			// gameStarCount stars.
			int randomIndex = Random.Range(0, starPool.Count);
			starPool[randomIndex].SetActive(true);
			starPool.Remove(starPool[randomIndex]);
		}
		
		// Start game
		
		planeTrail.SetActive(true);
		
		SetLayerRecursively(plane.gameObject, 2);
		
		planeEngineAudioSource.pitch = 1f;
		planeEngineAudioSource.Play();
	}

	/// <summary>
	/// Zeroes time and score, puts the plane back, hides the trail and all stars, and releases the
	/// camera. gameRemainingStars and gameCollectedStars are left for StartGame to reset.
	/// </summary>
	void EndGame()
	{
		// Reset state
		
		gameTime = 0;
		gameSavedTime = 0;
		gameScore = 0;
		
		plane.transform.position = planeInitialPosition;
		plane.transform.rotation = planeInitialRotation;
		
		planeRigidbody.velocity = Vector3.zero;
		planeRigidbody.angularVelocity = Vector3.zero;
		
		planePropellerMaterialColor.a = 0f;
		planePropellerTrickMaterial.color = planePropellerMaterialColor;
		
		// Clears Unity's input axes; the on-screen joystick is reset separately in Respawn.
		Input.ResetInputAxes();
		
		Destroy(planeTrail);
		planeTrail = Instantiate(planeTrailPrefab) as GameObject;
		planeTrail.transform.parent = plane;
		planeTrail.transform.localPosition = Vector3.zero;
		planeTrail.transform.localRotation = Quaternion.identity;
		planeTrail.transform.localScale = Vector3.one;
		planeTrail.SetActive(false);
		
		SetLayerRecursively(plane.gameObject, 0);
		
		// Remove stars
		
		foreach(Collider starCollider in stars.GetComponentsInChildren<Collider>(true))
		{
			starCollider.gameObject.SetActive(false);
		}
		
		// Stop game

		StopAllCoroutines();

		planeEngineAudioSource.Stop();
		
		cameraManager.followTarget = null;
		
		gameIsActive = false;
	}
	
	/// <summary>
	/// Redraws MM:SS once a second while gameIsActive is set, so the display can lag gameTime by up
	/// to a second.
	/// </summary>
	IEnumerator UpdateTime()
	{
		while(gameIsActive)
		{
			int minutes = Mathf.FloorToInt(gameTime / 60);
			int seconds = Mathf.FloorToInt(gameTime - 60 * minutes);
			string minutesString = minutes.ToString("D2");
			string secondsString = seconds.ToString("D2");
			
			bottomPanel.SetTime(minutesString + ":" + secondsString);
			
			yield return new WaitForSeconds(1f);
		}
	}

	void FixedUpdate()
	{
		// Update time
		if(!gameIsActive || Time.timeScale == 0)
		{
			return;
		}

		gameTime += Time.deltaTime;
		
		// Update plane
		
		planeSpeed = Vector3.Distance(plane.position, planeLastPosition) * 100;
		
		// Thrust is min(max, 1 + 1.25 * speed) minus a climb penalty. For example, with max 2.5
		// and speed 0.8 the base is min(2.5, 2) = 2; nose up with forward.y 0.5 subtracts 0.35,
		// giving 1.65. Diving makes forward.y negative and so adds thrust.
		float forceMagnitude = Mathf.Min(planeMaxSpeed, 1f + (planeSpeed * 1.25f)) - (plane.forward.y * 0.7f * planeMaxSpeed / 2.5f);

		if(forceMagnitude != 0)
		{
			planeRigidbody.AddRelativeForce(Vector3.forward * forceMagnitude);
		}
		
		input.x = mobileJoystick.position.x * 0.75f;
		input.y = mobileJoystick.position.y * 0.75f;

		if(input.y != 0)
		{
			// Pitch torque about the local x axis; full joystick deflection gives 0.75 * 0.015.
			planeRigidbody.AddRelativeTorque(input.y * Vector3.right * 0.01f * 1.5f);
		}
		
		// Share of gravity cancelled, from 0 to 1. With the default max of 2.5 it equals
		// planeSpeed, so it reaches 1 at planeSpeed 1.
		float speedFactor = Mathf.Min(1, planeSpeed / planeMaxSpeed * 2.5f);
		
		if(speedFactor != 0)
		{
			planeRigidbody.AddForce(-gravity * speedFactor);
		}
		
		if(speedFactor != 1)
		{
			// Below full lift, adds pitch torque of (1 - speedFactor) * planeSpeed * 0.1; for
			// example, speed 0.5 gives 0.5 * 0.5 * 0.1 = 0.025.
			planeRigidbody.AddRelativeTorque(Vector3.right * (1 - speedFactor) * planeSpeed * 0.1f);
		}
		
		if(input.x != 0)
		{
			// Rolls the transform directly about its own forward axis by -input.x * speed² * 100 *
			// dt degrees. Squaring speed keeps the roll weak when slow; for example, input 0.75,
			// speed 1 and dt 0.02 give -1.5 degrees per step.
			plane.Rotate(plane.forward, - input.x * planeSpeed * planeSpeed * 100 * Time.deltaTime, Space.World);
		}
		
		// Propeller turns planeSpeed * 25 degrees per fixed step.
		planePropeller.Rotate(Vector3.forward, planeSpeed * 25);
		
		// Stored last so the next step's planeSpeed measures only that step's movement.
		planeLastPosition = plane.position;
	}
	
	void Update()
	{
		// Trick ability only available when game is active

		if(!gameIsActive)
		{
			return;
		}
		
		// Per-frame visuals and the R-key respawn run only while gameIsActive is set.
		planePropellerMaterialColor.a = Mathf.Min(1, planeSpeed * 0.5f);
		planePropellerTrickMaterial.color = planePropellerMaterialColor;

		if(Input.GetKeyDown(KeyCode.R))
		{
			Respawn(true);
		}
		
		// Engine pitch rises with speed; for example, speed 1 gives 1.75.
		planeEngineAudioSource.pitch = 1 + (planeSpeed) * 0.75f;
	}

	/// <summary>
	/// Called by the R key and the ribbon button with a penalty, and by touching doormaskshell
	/// without one. It never changes time or stars. The penalty takes 100 off the score, clamped at
	/// 0.
	/// </summary>
	void Respawn(bool penalty)
	{
		mobileJoystick.ResetInputAxes();

		plane.transform.position = planeInitialPosition;
		plane.transform.rotation = planeInitialRotation;
		planeLastPosition = planeInitialPosition;

		planeRigidbody.velocity = Vector3.zero;
		planeRigidbody.angularVelocity = Vector3.zero;

		Destroy(planeTrail);
		planeTrail = Instantiate(planeTrailPrefab) as GameObject;
		planeTrail.transform.parent = plane;
		planeTrail.transform.localPosition = Vector3.zero;
		planeTrail.transform.localRotation = Quaternion.identity;
		planeTrail.transform.localScale = Vector3.one;
		planeTrail.SetActive(true);

		cameraManager.ForcePlacement();

		planeOneShotAudioSource.PlayOneShot(yipeeAudioClip);

		if(penalty)
		{
			gameScore -= 100;

			if(gameScore < 0)
			{
				gameScore = 0;
			}

			bottomPanel.SetScore(gameScore.ToString("D4"));
			
			// Viewport centre at depth 0.5 in front of the main camera.
			Vector3 position = mainCamera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 0.5f));
			// Random.Range(0, 2) yields 0 or 1, choosing one of two text variants.
			GUICameraManager.instance.InstantiateTextOverlay(position, Localization.Localize("PLANE_RESPAWN_" + Random.Range(0, 2)), -100);
		}
	}

	/// <summary>
	/// Public so ToyPlaneManager can forward to it. A crash clip plays only if some contact pair
	/// has no collider whose name contains "Wheel". Volume is (pitch - 1) * 2, which equals 1.5 *
	/// speed; for example, speed 0.4 gives 0.6.
	/// </summary>
	public void OnCollisionEnter(Collision collision)
	{
		bool collisionWithoutWheelsInvolved = false;
		
		foreach(ContactPoint contactPoint in collision.contacts)
		{
			if(!contactPoint.thisCollider.name.Contains("Wheel") && !contactPoint.otherCollider.name.Contains("Wheel"))
			{
				collisionWithoutWheelsInvolved = true;
				break;
			}
		}
		
		if(collisionWithoutWheelsInvolved)
		{
			planeOneShotAudioSource.PlayOneShot(planeCollisionAudioClips[Random.Range(0, planeCollisionAudioClips.Length)], (planeEngineAudioSource.pitch - 1) * 2);
		}
	}
	
	public void OnTriggerEnter(Collider other)
	{
		// Also requires the star to still be active, so a star already taken is not counted again.
		if(other.name == "Star" && other.gameObject.activeSelf)
		{
			other.gameObject.SetActive(false);
			
			// 1000 per star; D4 pads to four digits, and larger scores such as 12000 show in full.
			gameScore += 1000;

			bottomPanel.SetScore(gameScore.ToString("D4"));
			
			planeOneShotAudioSource.PlayOneShot(starCollectAudioClip);
			
			gameCollectedStars++;
			
			if(!gameEndlessMode)
			{
				DecrementRemainingStars();
			}
			else
			{
				// In endless mode a new star appears after 4 seconds and gameRemainingStars never
				// drops, so the praise overlay always shows.
				StartCoroutine(SpawnNewStar(4));
			}
			
			// The overlay is skipped only when this star has just finished a non-endless round.
			if(gameRemainingStars != 0)
			{
				GUICameraManager.instance.InstantiateTextOverlay(other.transform.position, Localization.Localize("PLANE_GREATFLYING_" + Random.Range(0, 4)), 1000);
			}
		}
		else if(other.name == "doormaskshell")
		{
			Respawn(false);
		}
	}

	/// <summary>
	/// Used only in non-endless mode. At zero it stops play without EndGame, so plane, score and
	/// gameTime stay for a Continue. It then shows the victory UI and saves; otherwise it updates
	/// the instruction, with PART2 for the single-star wording.
	/// </summary>
	void DecrementRemainingStars()
	{
		gameRemainingStars--;
		
		if (gameRemainingStars == 0)
		{
			// Stop game
			
			gameIsActive = false;

			cameraManager.followTarget = null;

			planeEngineAudioSource.Stop();

			StopAllCoroutines();
			
			// Show stuff

			bottomPanel.SetInstruction(Localization.Localize("PLANE_INSTRUCTION_VICTORY"));
			
			fireworksCamera.SetActive(true);
			
			stickyNotePanel.BringIn();

			topLeftPanel.panel.Dismiss();
			topRightPanel.panel.Dismiss();
			ribbonPanel.panel.Dismiss();
			
			victoryCameraManager.EnableScreenBlurring();

			// Save game

			JCloudData.SetFloat("Plane_Time", JCloudData.GetFloat("Plane_Time") + gameTime - gameSavedTime);

			if(gameScore > JCloudData.GetInt("Plane_Score"))
			{
				JCloudData.SetInt("Plane_Score", gameScore);
			}

			// StartGame zeroes gameCollectedStars each round, so each save adds only that round's
			// stars.
			JCloudData.SetInt("Plane_Stars", JCloudData.GetInt("Plane_Stars") + gameCollectedStars);
			
			JCloudData.Save();
			// Marks time already stored so AbandonButtonTap or a later win does not add it twice.
			gameSavedTime = gameTime;
			
			mobileJoystick.gameObject.SetActive(false);

			AdManager.ShowAd(10.0f);
		}
		else if (gameRemainingStars == 1)
		{
			bottomPanel.SetInstruction(Localization.Localize("PLANE_INSTRUCTION_0_PART0") + gameRemainingStars + Localization.Localize("PLANE_INSTRUCTION_0_PART2"));
		}
		else
		{
			bottomPanel.SetInstruction(Localization.Localize("PLANE_INSTRUCTION_0_PART0") + gameRemainingStars + Localization.Localize("PLANE_INSTRUCTION_0_PART1"));
		}
	}

	/// <summary>
	/// After the delay, lights one random inactive star from the current tier only: easy for 0,
	/// normal for 1, hard otherwise. That tier must hold at least one inactive star.
	/// </summary>
	IEnumerator SpawnNewStar(int delay)
	{
		// Wait delay seconds
		
		if(delay > 0)
		{
			yield return new WaitForSeconds(delay);
		}
		
		// Find random star to place
		
		List<GameObject> starPool = new List<GameObject>();
		switch(gameMode)
		{
		case 0:
			foreach(Collider starCollider in starsEasy.GetComponentsInChildren<Collider>(true))
			{
				if(!starCollider.gameObject.activeSelf)
				{
					starPool.Add(starCollider.gameObject);
				}
			}
			break;
		case 1:
			foreach(Collider starCollider in starsNormal.GetComponentsInChildren<Collider>(true))
			{
				if(!starCollider.gameObject.activeSelf)
				{
					starPool.Add(starCollider.gameObject);
				}
			}
			break;
		default:
			foreach(Collider starCollider in starsHard.GetComponentsInChildren<Collider>(true))
			{
				if(!starCollider.gameObject.activeSelf)
				{
					starPool.Add(starCollider.gameObject);
				}
			}
			break;
		}
		
		GameObject randomStar = starPool[Random.Range(0, starPool.Count)];
		
		// Place star
		
		randomStar.SetActive(true);
	}

	//
	// Settings panel
	//

	public void SettingsPlayButtonTap()
	{
		// Plays forward from the start of the clip.
		mainCamera.animation["Camera From Plane Menu To Game"].speed = 1;
		mainCamera.animation["Camera From Plane Menu To Game"].time = 0;
		mainCamera.animation.Play("Camera From Plane Menu To Game");

		GUICameraManager.instance.DisableMainCameraUI();

		bottomPanel.SetTime("00:00");
		bottomPanel.SetScore("0000");

		ribbonPanel.SetRibbonText(Localization.Localize("RIBBON_RESPAWN"));
		
		bottomPanel.panel.BringIn();
		topLeftPanel.panel.BringIn();
		topRightPanel.panel.BringIn();
		ribbonPanel.panel.BringIn();
		
		// StartGame runs now so stars and plane are ready, while WaitForCamera delays CommenceGame
		// until the camera animation stops.
		StartGame();
		
		StartCoroutine(WaitForCamera());
	}
	
	public void SettingsReturnButtonTap()
	{
		// Leaves from the settings panel without saving, tells GameManager the game ended, and
		// flies the camera back.
		EndGame();

		GUICameraManager.instance.DisableMainCameraUI();

		GameManager.instance.GameDidEnd();

		StartCoroutine(TransitionToMainMenu());
	}

	IEnumerator TransitionToMainMenu()
	{
		// Speed -1 with time set to the clip's length plays the clip backwards from its end,
		// reversing the flight from the main menu.
		mainCamera.animation["Camera From Main Menu To Plane"].speed = -1;
		mainCamera.animation["Camera From Main Menu To Plane"].time = mainCamera.animation["Camera From Main Menu To Plane"].length;
		mainCamera.animation.Play("Camera From Main Menu To Plane");
		
		// Polls each frame until no animation plays on the camera, then returns control to the
		// book menu camera and the UI.
		while(mainCamera.animation.isPlaying)
		{
			yield return null;
		}
		
		bookMenu.renderCamera.enabled = true;
		GUICameraManager.instance.EnableMainCameraUI();
	}
	
	public void SettingsModeEasyButtonTap()
	{
		// Each difficulty sets the tier and the star count together and leaves the endless flag
		// unchanged.
		gameMode = 0;
		gameStarCount = 4;

		UpdateSettingsInstructions();
	}
	
	public void SettingsModeNormalButtonTap()
	{
		gameMode = 1;
		gameStarCount = 6;

		UpdateSettingsInstructions();
	}
	
	public void SettingsModeHardButtonTap()
	{
		gameMode = 2;
		gameStarCount = 10;

		UpdateSettingsInstructions();
	}

	public void SettingsModeEndlessButtonTap()
	{
		// Toggles independently of difficulty, so both settings combine.
		gameEndlessMode = !gameEndlessMode;

		UpdateSettingsInstructions();
	}

	void UpdateSettingsInstructions()
	{
		// Fixed suffix picks the mobile instruction keys; endless text replaces the difficulty
		// text.
		string platformString = "MOBILE";
		
		if(gameEndlessMode)
		{
			settingsInstructionsText.Text = Localization.Localize("PLANE_INSTRUCTIONS_ENDLESS_" + platformString);
		}
		else
		{
			switch(gameMode)
			{
			case 0:
				settingsInstructionsText.Text = Localization.Localize("PLANE_INSTRUCTIONS_EASY_" + platformString);
				break;
			case 1:
				settingsInstructionsText.Text = Localization.Localize("PLANE_INSTRUCTIONS_NORMAL_" + platformString);
				break;
			default:
				settingsInstructionsText.Text = Localization.Localize("PLANE_INSTRUCTIONS_HARD_" + platformString);
				break;
			}
		}
	}

	//
	// Sticky Note Panel
	//

	public void StickyStopButtonTap()
	{
		// Leaves the victory screen: reverses the camera, hides the panels and calls EndGame. It
		// does not save, because DecrementRemainingStars already did.
		victoryCameraManager.DisableScreenBlurring();

		GUICameraManager.instance.EnableMainCameraUI();
		
		mainCamera.animation["Camera From Plane Menu To Game"].speed = -1;
		mainCamera.animation["Camera From Plane Menu To Game"].time = mainCamera.animation["Camera From Plane Menu To Game"].length;
		mainCamera.animation.Play("Camera From Plane Menu To Game");

		fireworksCamera.SetActive(false);

		stickyNotePanel.Dismiss();

		bottomPanel.panel.Dismiss();
		topLeftPanel.panel.Dismiss();
		topRightPanel.panel.Dismiss();
		ribbonPanel.panel.Dismiss();
		
		EndGame();
	}

	public void StickyContinueButtonTap()
	{
		// Starts another round at once, with no camera animation, keeping score and gameTime. The
		// bottom panel is not brought back in because the victory path never dismissed it.
		fireworksCamera.SetActive(false);

		victoryCameraManager.DisableScreenBlurring();
		
		stickyNotePanel.Dismiss();

		topLeftPanel.panel.BringIn();
		topRightPanel.panel.BringIn();
		ribbonPanel.panel.BringIn();

		StartGame();

		CommenceGame();
	}

	//
	// Ribbon panel
	//
	
	public void RibbonButtonTap()
	{
		// Ribbon respawn always costs the penalty.
		Respawn(true);
	}

	//
	// Helper methods
	//
	
	IEnumerator WaitForCamera()
	{
		// If the player leaves first, EndGame's StopAllCoroutines cancels this wait.
		while(mainCamera.animation.isPlaying)
		{
			yield return null;
		}
		
		CommenceGame();
	}
	
	void CommenceGame()
	{
		// Hands the plane to the follow camera in FREE mode, starts the clock and shows the
		// joystick; it assumes StartGame has already run.
		cameraManager.followTarget = plane;
		cameraManager.followDistance = 0.75f;
		cameraManager.followHeight = 0.1f;
		cameraManager.followCameraMode = CameraManager.CameraMode.FREE;
		
		gameIsActive = true;

		StartCoroutine(UpdateTime());

		mobileJoystick.gameObject.SetActive(true);
	}
	
	void SetLayerRecursively(GameObject obj, int newLayer)
	{
		// Depth-first over the whole hierarchy, setting each child's layer as well.
		obj.layer = newLayer;
		
		foreach (Transform child in obj.transform)
			SetLayerRecursively(child.gameObject, newLayer);
	}

	public void AbandonButtonTap()
	{
		// Saves mid-round totals the same way a win does. It must run before EndGame, which zeroes
		// gameTime, gameSavedTime and gameScore.
		JCloudData.SetFloat("Plane_Time", JCloudData.GetFloat("Plane_Time") + gameTime - gameSavedTime);
		
		if(gameScore > JCloudData.GetInt("Plane_Score"))
		{
			JCloudData.SetInt("Plane_Score", gameScore);
		}
		
		JCloudData.SetInt("Plane_Stars", JCloudData.GetInt("Plane_Stars") + gameCollectedStars);
		
		JCloudData.Save();
		
		EndGame();

		GUICameraManager.instance.EnableMainCameraUI();

		mainCamera.animation["Camera From Plane Menu To Game"].speed = -1;
		mainCamera.animation["Camera From Plane Menu To Game"].time = mainCamera.animation["Camera From Plane Menu To Game"].length;
		mainCamera.animation.Play("Camera From Plane Menu To Game");
		
		stickyNotePanel.Dismiss();
		
		bottomPanel.panel.Dismiss();
		topLeftPanel.panel.Dismiss();
		topRightPanel.panel.Dismiss();
		ribbonPanel.panel.Dismiss();

		mobileJoystick.gameObject.SetActive(false);

		AdManager.ShowAd(10.0f);
	}
}
