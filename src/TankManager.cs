/*
 * Runs a tank target-shooting minigame in Unity: a settings menu picks a difficulty pool, a target
 * count and an optional endless mode, and the play button starts a camera animation while
 * StartGame resets the tank and activates a random set of targets. Input only takes effect once
 * CommenceGame sets gameIsActive, after the camera animation has finished or when a round is
 * continued. FixedUpdate turns joystick input into wheel torque, hull rotation and a speed clamp,
 * and Fire spawns projectiles that hold a reference back to this manager. Hits dismiss targets
 * through a fade coroutine and add to the score. In endless mode new targets respawn; otherwise
 * reaching zero remaining targets shows the victory screen. Time, best score and targets hit are
 * written to JCloudData on victory and on abandon.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// gameIsActive is not declared here and comes from Game; it gates FixedUpdate, Update, the fire
/// button and the UpdateTime loop.
/// </summary>
public class TankManager : Game
{
  
  public Transform tank;
  public Rigidbody tankRigidbody;
  public WheelCollider tankWheelFL;
  public WheelCollider tankWheelFR;
  public WheelCollider tankWheelML;
  public WheelCollider tankWheelMR;
  public WheelCollider tankWheelRL;
  public WheelCollider tankWheelRR;
  /// <summary>
  /// Multiplies the halved joystick y to give the motor torque applied equally to all six wheels.
  /// </summary>
  public float speed = 100f;
  /// <summary>
  /// Brake torque put on all six wheels whenever there is no forward or back input, so the tank
  /// holds still.
  /// </summary>
  public float brakeSpeed = 250f;
  /// <summary>
  /// Hull yaw in degrees per fixed step is input.x * turnSpeed * 33, so input.x 0.5 with turnSpeed
  /// 0.1 turns 1.65 degrees per step.
  /// </summary>
  public float turnSpeed = 10f;
  /// <summary>
  /// Upper bound on the rigidbody's speed; Start caches its square in maxVelocitySqr.
  /// </summary>
  public float maxVelocity = 1f;
  /// <summary>
  /// Used with the two fields below in AddExplosionForce centred on the cannon mouth, so each shot
  /// pushes the tank back.
  /// </summary>
  public float recoilExplosionForce = 1f;
  public float recoilExplosionRadius = 1f;
  public float recoilExplosionUpwardsModifier = 1f;
  /// <summary>
  /// Each axis holds half the joystick position and is refreshed every fixed step.
  /// </summary>
  private Vector2 input;
  
  public GameObject projectilePrefab;
  public GameObject projectileTrailPrefab;
  public Transform cannonOutTransform;

  /// <summary>
  /// Each fixed step a dismissed target's alpha drops by Time.deltaTime times this value, so at 1
  /// the fade takes about one second.
  /// </summary>
  public float tankTargetFadeModifier = 1f;
  /// <summary>
  /// Root whose Rigidbody children, inactive ones included, make up tankTargetsList in Start.
  /// </summary>
  public Transform tankTargets;
  /// <summary>
  /// Filled in Start whatever the inspector held; its indices line up with
  /// tankTargetInitialPosition and tankTargetInitialRotation.
  /// </summary>
  public List<Transform> tankTargetsList;
  /// <summary>
  /// StartGame draws only from the pool for the chosen difficulty, but SpawnNewTarget draws from
  /// easy, easy plus normal, or all three pools.
  /// </summary>
  public Transform tankTargetsEasy;
  public Transform tankTargetsNormal;
  public Transform tankTargetsHard;
  /// <summary>
  /// Opaque material restored on reset; the fade material below is swapped in while a target fades
  /// out.
  /// </summary>
  public Material tankTargetBaseMaterial;
  public Material tankTargetFadeMaterial;
  
  public MobileJoystick mobileJoystick;
  public UIButton mobileFireButton;
  
  public CameraManager cameraManager;
  public GameObject fireworksCamera;
  public VictoryCameraManager victoryCameraManager;
  
  public UIPanel stickyNotePanel;
  public BottomPanel bottomPanel;
  public TopLeftPanel topLeftPanel;
  public TopRightPanel topRightPanel;
  public RibbonManager ribbonPanel;
  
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
  
  public AudioSource tankEngineAudioSource;
  public AudioSource tankRotateAudioSource;
  
  public AudioSource tankCanonAudioSource;
  /// <summary>
  /// One clip is chosen at random per shot, so the array must not be empty.
  /// </summary>
  public AudioClip[] tankCanonAudioClips;
  
  public AudioClip tankValidTargetAudioClip;
  public AudioClip yipeeAudioClip;
  
  /// <summary>
  /// Played for collisions and run-over targets, at a volume that grows with the tank's speed.
  /// </summary>
  public AudioClip[] tankCollisionAudioClips;
  
  public BookMenu bookMenu;
  
  /* Exports */
  
  public override string title { get { return Localization.Localize("TANK_TITLE"); } }
  public override string description { get { return Localization.Localize("TANK_DESCRIPTION"); } }
  public override int illustrationIndex { get { return 2; } }
  
  public override string statATitle { get { return Localization.Localize("TANK_STAT_A"); } }
  public override string statBTitle { get { return Localization.Localize("TANK_STAT_B"); } }
  public override string statCTitle { get { return Localization.Localize("TANK_STAT_C"); } }
  
  public override string statAValue
  {
    get
    {
      // Stored total play time in seconds shown as mm:ss; 125.7 gives minutes 2 and seconds
      // floor(5.7) = 5, so "02:05".
      float totalTime = JCloudData.GetFloat("Tank_Time");
      int minutes = Mathf.FloorToInt(totalTime / 60.0f);
      int seconds = Mathf.FloorToInt(totalTime - minutes * 60);
      return minutes.ToString("D2") + ":" + seconds.ToString("D2");
    }
  }
  
  public override string statBValue
  {
    // Best single-round score, only raised when a round beats it.
    get { return JCloudData.GetInt("Tank_Score").ToString(); }
  }
  
  public override string statCValue
  {
    // Running total of targets hit over all rounds.
    get { return JCloudData.GetInt("Tank_Targets").ToString(); }
  }
  
  /* Variables */
  
  private int gameTargetCount = 4;
  
  /// <summary>
  /// Compared with sqrMagnitude in FixedUpdate so the speed check needs no square root.
  /// </summary>
  private float maxVelocitySqr;
  
  /// <summary>
  /// Grows in FixedUpdate while play is active and is cleared only by EndGame, so it carries across
  /// a continued round.
  /// </summary>
  private float gameTime;
  // The part of gameTime already added to the stored total by a win, so a round carried on from
  // it adds only its own time.
  private float gameSavedTime;
  private int gameScore;
  /// <summary>
  /// Counts down from gameTargetCount on each hit; in endless mode it goes below zero.
  /// </summary>
  private int gameRemainingTargets;
  /// <summary>
  /// 0 is easy, 1 normal, and any other value takes the hard branch in every switch.
  /// </summary>
  private int gameMode;
  private bool gameEndlessMode;
  
  /// <summary>
  /// Initial poses captured in Start and restored by StartGame, EndGame, Respawn and
  /// SpawnNewTarget.
  /// </summary>
  private Vector3 tankInitialPosition;
  private Quaternion tankInitialRotation;
  private Vector3[] tankTargetInitialPosition;
  private Quaternion[] tankTargetInitialRotation;
  
  private Camera mainCamera;
  
  /* Setup */
  
  private void Start()
  {
    // Cached for the camera animations and for placing the respawn overlay.
    mainCamera = Camera.main;
    
    settingsTitleText.Text = Localization.Localize("TANK_TITLE");
    settingsTitleShadow.Text = Localization.Localize("TANK_TITLE");
    // Matches the defaults of gameMode 0 and endless off, until a mode button calls
    // UpdateSettingsInstructions.
    settingsInstructionsText.Text = Localization.Localize("TANK_INSTRUCTIONS_EASY_MOBILE");
    settingsGameDifficultyText.Text = Localization.Localize("COMMON_GAME_DIFFICULTY");
    settingsEasyModeButton.Text = Localization.Localize("COMMON_EASY");
    settingsNormalModeButton.Text = Localization.Localize("COMMON_NORMAL");
    settingsHardModeButton.Text = Localization.Localize("COMMON_HARD");
    settingsEndlessModeButton.Text = Localization.Localize("COMMON_ENDLESS");
    settingsPlayButton.Text = Localization.Localize("BUTTON_PLAY");
    settingsReturnButton.Text = Localization.Localize("BUTTON_RETURN");
    
    tankInitialPosition = tank.position;
    tankInitialRotation = tank.rotation;
    // Brakes are applied from the start so the tank does not roll before play begins.
    tankWheelFL.brakeTorque = tankWheelFR.brakeTorque = tankWheelML.brakeTorque = tankWheelMR.brakeTorque = tankWheelRL.brakeTorque = tankWheelRR.brakeTorque = brakeSpeed;
    
    maxVelocitySqr = maxVelocity * maxVelocity;
    
    /* Grab the initials states of all the targets. */
    
    tankTargetsList = new List<Transform>();
    // Passing true includes inactive targets; every target must be recorded here because
    // SpawnNewTarget looks up its initial pose by index in this list.
    foreach (Rigidbody targetRigidbody in tankTargets.GetComponentsInChildren<Rigidbody>(true))
    {
      tankTargetsList.Add(targetRigidbody.transform);
    }
    
    tankTargetInitialPosition = new Vector3 [tankTargetsList.Count];
    tankTargetInitialRotation = new Quaternion [tankTargetsList.Count];
    for (int i = 0; i < tankTargetsList.Count; i++)
    {
      Transform target = tankTargetsList[i];
      tankTargetInitialPosition[i] = target.position;
      tankTargetInitialRotation[i] = target.rotation;
    }
  }
  
  void StartGame()
  {
    // Reset at the start of each round, so a continued round starts with the full count again.
    gameRemainingTargets = gameTargetCount;
    if (gameEndlessMode)
    {
      bottomPanel.SetInstruction(Localization.Localize("TANK_INSTRUCTION_1"));
    }
    else
    {
      bottomPanel.SetInstruction(Localization.Localize("TANK_INSTRUCTION_0_PART0") + gameRemainingTargets + Localization.Localize("TANK_INSTRUCTION_0_PART1"));
    }
    
    /* Reset tank position */
    
    tank.position = tankInitialPosition;
    tank.rotation = tankInitialRotation;
    // Clearing velocities keeps the tank from carrying motion from the previous round into the
    // reset pose.
    tankRigidbody.velocity = Vector3.zero;
    tankRigidbody.angularVelocity = Vector3.zero;
    tankWheelFL.brakeTorque = tankWheelFR.brakeTorque = tankWheelML.brakeTorque = tankWheelMR.brakeTorque = tankWheelRL.brakeTorque = tankWheelRR.brakeTorque = brakeSpeed;
    tankWheelFL.motorTorque = tankWheelFR.motorTorque = tankWheelML.motorTorque = tankWheelMR.motorTorque = tankWheelRL.motorTorque = tankWheelRR.motorTorque = 0;
    
    /* Reset targets and disable them. */
    
    for (int i = 0; i < tankTargetsList.Count; i++)
    {
      // Every target is deactivated and has each change DismissTarget makes undone (trigger
      // colliders, layer 2, kinematic body, fade material and alpha), so a target hit last round
      // comes back solid and opaque.
      Transform target = tankTargetsList[i];
      target.gameObject.SetActive(false);
      target.position = tankTargetInitialPosition[i];
      target.rotation = tankTargetInitialRotation[i];
      foreach (Collider targetCollider in target.GetComponentsInChildren<Collider>(true))
      {
        targetCollider.isTrigger = false;
      }
      SetLayerRecursively(target.gameObject, 0);
      target.rigidbody.isKinematic = false;
      target.rigidbody.velocity = Vector3.zero;
      target.rigidbody.angularVelocity = Vector3.zero;
      target.tag = "Untagged";
      target.renderer.sharedMaterial = tankTargetBaseMaterial;
      // An empty property block drops the alpha colour a fade left on the renderer.
      MaterialPropertyBlock emptyBlock = new MaterialPropertyBlock();
      emptyBlock.Clear();
      target.renderer.SetPropertyBlock(emptyBlock);
    }
    
    /* Fetch difficulty pool and randomly select objects to be active */
    
    List<GameObject> targetPool = new List<GameObject>();
    // Only the chosen difficulty's pool is used here, unlike the cumulative pools in
    // SpawnNewTarget.
    switch (gameMode)
    {
      case 0 : /* Easy */
        foreach (Rigidbody targetRigidbody in tankTargetsEasy.GetComponentsInChildren<Rigidbody>(true))
        {
          targetPool.Add(targetRigidbody.gameObject);
        }
        break;
      case 1 : /* Normal */
        foreach (Rigidbody targetRigidbody in tankTargetsNormal.GetComponentsInChildren<Rigidbody>(true))
        {
          targetPool.Add(targetRigidbody.gameObject);
        }
        break;
      default : /* Hard */
        foreach (Rigidbody targetRigidbody in tankTargetsHard.GetComponentsInChildren<Rigidbody>(true))
        {
          targetPool.Add(targetRigidbody.gameObject);
        }
        break;
    }
    // Draws without replacement, so the pool must hold at least gameTargetCount targets or the
    // empty list is indexed. With 6 in the pool and a count of 4, indices come from 0..5, then
    // 0..4, 0..3 and 0..2.
    for (int i = 0; i < gameTargetCount; i++)
    {
      int activeTargetIndex = Random.Range(0, targetPool.Count);
      targetPool[activeTargetIndex].SetActive(true);
      targetPool.Remove(targetPool[activeTargetIndex]);
    }
    
    // Layer 2 is Unity's built-in Ignore Raycast layer; EndGame puts the tank back on layer 0.
    SetLayerRecursively(tank.gameObject, 2);
    tankEngineAudioSource.pitch = 1;
    tankEngineAudioSource.Play();
  }
  
  void EndGame()
  {
    // Clears time and score; gameRemainingTargets is left for StartGame to reset.
    gameTime = 0.0f;
    gameSavedTime = 0.0f;
    gameScore = 0;
    
    tank.position = tankInitialPosition;
    tank.rotation = tankInitialRotation;
    tankRigidbody.velocity = Vector3.zero;
    tankRigidbody.angularVelocity = Vector3.zero;
    tankWheelFL.brakeTorque = tankWheelFR.brakeTorque = tankWheelML.brakeTorque = tankWheelMR.brakeTorque = tankWheelRL.brakeTorque = tankWheelRR.brakeTorque = brakeSpeed;
    tankWheelFL.motorTorque = tankWheelFR.motorTorque = tankWheelML.motorTorque = tankWheelMR.motorTorque = tankWheelRL.motorTorque = tankWheelRR.motorTorque = 0;
    
    SetLayerRecursively(tank.gameObject, 0);
    
    for (int i = 0; i < tankTargetsList.Count; i++)
    {
      tankTargetsList[i].gameObject.SetActive(false);
    }
    // Stops UpdateTime, any target fades and any pending SpawnNewTarget waits; a target in
    // mid-fade stays as it is but is deactivated by the loop above.
    StopAllCoroutines();
    tankEngineAudioSource.Stop();
    cameraManager.followTarget = null;
    gameIsActive = false;
  }
  
  private IEnumerator UpdateTime()
  {
    // Refreshes the clock once a second and exits at the first check after gameIsActive turns
    // false.
    while (gameIsActive)
    {
      int dMinutes = Mathf.FloorToInt(gameTime / 60.0f);
      int dSeconds = Mathf.FloorToInt(gameTime - dMinutes * 60);
      bottomPanel.SetTime(dMinutes.ToString("D2") + ":" + dSeconds.ToString("D2"));
      yield return new WaitForSeconds(1.0f);
    }
  }
  
  /* Input */
  
  void FixedUpdate()
  {
    // A time scale of zero counts as paused. Inside FixedUpdate, Time.deltaTime is the fixed step,
    // so gameTime advances by simulated time.
    if (!gameIsActive || Time.timeScale == 0)
    {
      return;
    }
    
    /* Track time */
    
    gameTime += Time.deltaTime;
    
    /* Parse mobile inputs. */

    input.x = mobileJoystick.position.x * .5f;
    // Both axes are halved before use, so full joystick travel gives half of speed as torque and
    // half the turn rate.
    input.y = mobileJoystick.position.y * .5f;
    
    /* Apply speed data to wheels. */
    
    if (input.y != 0)
    {
      // Forward and back input drives all wheels alike; turning comes only from rotating the
      // transform below, not from differential wheel torque.
      tankWheelFL.brakeTorque = tankWheelFR.brakeTorque = tankWheelML.brakeTorque = tankWheelMR.brakeTorque = tankWheelRL.brakeTorque = tankWheelRR.brakeTorque = 0;
      tankWheelFL.motorTorque = tankWheelFR.motorTorque = tankWheelML.motorTorque = tankWheelMR.motorTorque = tankWheelRL.motorTorque = tankWheelRR.motorTorque = input.y * speed;
    }
    else if (tankWheelFL.brakeTorque != brakeSpeed)
    {
      // Only the FL wheel is checked, since all six are always set together; brakes are re-applied
      // once when input returns to zero rather than every step.
      tankWheelFL.brakeTorque = tankWheelFR.brakeTorque = tankWheelML.brakeTorque = tankWheelMR.brakeTorque = tankWheelRL.brakeTorque = tankWheelRR.brakeTorque = brakeSpeed;
      tankWheelFL.motorTorque = tankWheelFR.motorTorque = tankWheelML.motorTorque = tankWheelMR.motorTorque = tankWheelRL.motorTorque = tankWheelRR.motorTorque = 0;
    }
    
    /* Add downforce depending on average RPMs. */
    
    float avgRPM = Mathf.Abs((tankWheelFL.rpm + tankWheelFR.rpm + tankWheelML.rpm + tankWheelMR.rpm + tankWheelRL.rpm + tankWheelRR.rpm) / 6f);
    // Uses the absolute value of the averaged rpm, so wheels spinning opposite ways cancel out; an
    // average of 200 rpm pushes down along the tank's local axis with a force of 2.
    if (avgRPM != 0f)
    {
      tankRigidbody.AddRelativeForce(Vector3.down * avgRPM * 0.01f);
    }
    
    /* Rotate the tank. */
      
    if (tankWheelFL.isGrounded || tankWheelFR.isGrounded || tankWheelML.isGrounded || tankWheelMR.isGrounded || tankWheelRL.isGrounded || tankWheelRR.isGrounded)
    {
      // Turning needs at least one grounded wheel; otherwise the turning sound is stopped.
      if (input.x != 0)
      {
        tank.Rotate(transform.up, input.x * turnSpeed * 33f);
        // Turn sound pitch follows stick deflection, so input.x 0.5 gives pitch 0.375.
        tankRotateAudioSource.pitch = Mathf.Abs(input.x) * 0.75f;
        if (!tankRotateAudioSource.isPlaying)
        {
          tankRotateAudioSource.Play();
        }
      }
      else
      {
        /* Make sure it doesn't keep playing when no longer turning. */
        if (tankRotateAudioSource.isPlaying)
        {
          tankRotateAudioSource.Stop();
        }
      }
    }
    else
    {
      /* Make sure it doesn't keep playing when out of ground contact. */
      if (tankRotateAudioSource.isPlaying)
      {
        tankRotateAudioSource.Stop();
      }
    }
    
    /* Apply velocity limits */
    
    Vector3 tankVelocity = tankRigidbody.velocity;
    // Scales velocity back to maxVelocity while keeping its direction; (3, 0, 4) has magnitude 5
    // and with maxVelocity 1 becomes (0.6, 0, 0.8).
    if (tankVelocity.sqrMagnitude > maxVelocitySqr)
    {
      tankRigidbody.velocity = tankVelocity.normalized * maxVelocity;
    }
    
    // Reads the velocity after the clamp, so the pitch runs from 1 at rest to 1 + maxVelocity.
    tankEngineAudioSource.pitch = 1 + tankRigidbody.velocity.magnitude;
  }
  
  void Update()
  {
    if (!gameIsActive || Time.timeScale == 0)
    {
      return;
    }
    
    // Keyboard controls: Space fires, R respawns with the score penalty.
    if (Input.GetKeyDown(KeyCode.Space))
    {
      Fire();
    }
    
    if (Input.GetKeyDown(KeyCode.R))
    {
      Respawn(true);
    }
  }
  
  /// <summary>
  /// Uses the same active and unpaused checks as Update before firing.
  /// </summary>
  public void MobileFireButtonTap()
  {
    if (!gameIsActive || Time.timeScale == 0)
    {
      return;
    }
    
    Fire();
  }
  
  private void Fire()
  {
    // Projectile and trail are separate instances spawned at the cannon mouth; the projectile
    // prefab must carry a TankProjectileManager, since it is given the trail and this manager.
    GameObject projectileObject = Instantiate(projectilePrefab, cannonOutTransform.position, cannonOutTransform.rotation) as GameObject;
    GameObject projectileTrailObject = Instantiate(projectileTrailPrefab, cannonOutTransform.position, cannonOutTransform.rotation) as GameObject;
    TankProjectileManager projectileManager = projectileObject.GetComponent<TankProjectileManager>();
    
    projectileManager.trail = projectileTrailObject.transform;
    projectileManager.manager = this;
    tankRigidbody.AddExplosionForce(recoilExplosionForce, cannonOutTransform.position, recoilExplosionRadius, recoilExplosionUpwardsModifier);
    // The recoil is an explosion at the cannon position, so it pushes the tank away from the
    // muzzle, with upward lift from the modifier.
    tankCanonAudioSource.PlayOneShot(tankCanonAudioClips[Random.Range(0, tankCanonAudioClips.Length)]);
  }
  
  public void DidHitTarget(GameObject target, bool bullseyes, Vector3 hitPoint)
  {
    // The target fades out two seconds after the hit.
    StartCoroutine(DismissTarget(target, 2));
    // A bullseye is worth 1000 and any other hit 500; D4 pads the score to four digits, so 500
    // shows as "0500".
    gameScore += (bullseyes ? 1000 : 500);
    bottomPanel.SetScore(gameScore.ToString("D4"));
    audio.PlayOneShot(tankValidTargetAudioClip);
    // Endless mode never goes through DecrementRemainingTargets, so it never reaches victory; it
    // still lowers gameRemainingTargets, past zero, so that abandon saves the targets hit.
    if (!gameEndlessMode)
    {
      DecrementRemainingTargets();
    }
    else
    {
      gameRemainingTargets--;
      /* Spawn a new target after a few seconds. */
      StartCoroutine(SpawnNewTarget(4));
    }
    
    // The overlay is skipped only when this hit just ended a normal round, as the victory screen
    // takes over.
    if (gameEndlessMode || gameRemainingTargets != 0)
    {
      if (bullseyes)
      {
        // Random.Range with integer bounds excludes the upper one, so the key ends in 0 or 1.
        GUICameraManager.instance.InstantiateTextOverlay(hitPoint, Localization.Localize("TANK_BULLSEYE_" + Random.Range(0, 2)), 1000);
      }
      else
      {
        GUICameraManager.instance.InstantiateTextOverlay(hitPoint, Localization.Localize("TANK_GREATSHOT_" + Random.Range(0, 2)), 500);
      }
    }
  }
  
  public void DidHitNonTarget()
  {
  }
    
  /// <summary>
  /// Running over a target scores 250 and fades it out like a shot hit, and in endless mode also
  /// schedules a replacement.
  /// </summary>
  public void DidRunOverTarget(GameObject target, Vector3 hitPoint)
  {
    StartCoroutine(DismissTarget(target, 2));
    gameScore += 250;
    bottomPanel.SetScore(gameScore.ToString("D4"));
    audio.PlayOneShot(tankValidTargetAudioClip);
    // Volume is (pitch - 1) * 2, which is twice the tank's speed: 0.4 gives 0.8, and at rest the
    // clip is silent.
    tankCanonAudioSource.PlayOneShot(tankCollisionAudioClips[Random.Range(0, tankCollisionAudioClips.Length)], (tankEngineAudioSource.pitch - 1f) * 2f);
    
    if (!gameEndlessMode)
    {
      DecrementRemainingTargets();
    }
    else
    {
      gameRemainingTargets--;
      /* Spawn a new target after a few seconds. */
      StartCoroutine(SpawnNewTarget(4));
    }
    
    // Same rule as for shot hits: no overlay when this hit ended a normal round.
    if (gameEndlessMode || gameRemainingTargets != 0)
    {
      GUICameraManager.instance.InstantiateTextOverlay(hitPoint, Localization.Localize("TANK_TARGETDOWN_" + Random.Range(0, 2)), 250);
    }
  }
  
  /// <summary>
  /// Uses the same speed-based volume as run-over hits.
  /// </summary>
  public void DidCollide()
  {
    tankCanonAudioSource.PlayOneShot(tankCollisionAudioClips[Random.Range(0, tankCollisionAudioClips.Length)], (tankEngineAudioSource.pitch - 1f) * 2f);
  }
  
  /// <summary>
  /// Turns the target into a kinematic trigger on the Ignore Raycast layer, so it no longer
  /// collides physically while it fades. Alpha falls each fixed step and is clamped to 0 so the
  /// loop ends exactly; with modifier 1 and a 0.02 s step that takes 50 steps. The final
  /// SetActive(false) is what makes the target available to SpawnNewTarget.
  /// </summary>
  private IEnumerator DismissTarget(GameObject target, int delay)
  {
    if (delay > 0)
    {
      yield return new WaitForSeconds(delay);
    }
    
    target.rigidbody.isKinematic = true;
    foreach (Collider targetCollider in target.GetComponentsInChildren<Collider>())
    {
      targetCollider.isTrigger = true;
    }
    SetLayerRecursively(target, 2);
    target.renderer.sharedMaterial = tankTargetFadeMaterial;

    float alpha = 1f;
    MaterialPropertyBlock alphaBlock = new MaterialPropertyBlock();
    while (alpha != 0)
    {
      alphaBlock.Clear();
      alphaBlock.AddColor("_Color", new Color(1f, 1f, 1f, alpha));
      target.renderer.SetPropertyBlock(alphaBlock);
      yield return new WaitForFixedUpdate();
      alpha -= Time.deltaTime * tankTargetFadeModifier;
      if (alpha < 0f)
      {
        alpha = 0f;
      }
    }
    target.SetActive(false);
  }
  
  /// <summary>
  /// Gathers inactive targets from the pools the difficulty allows, drops those nearest the tank,
  /// then resets and activates one at random. A target still fading is active, so it is not yet in
  /// the pool.
  /// </summary>
  private IEnumerator SpawnNewTarget(int delay)
  {
    if (delay > 0)
    {
      yield return new WaitForSeconds(delay);
    }
    
    /* Generate pool of available targets */
    
    List<Transform> targetPool = new List<Transform>();
    switch (gameMode)
    {
      case 0 : /* Easy */
        foreach (Rigidbody targetRigidbody in tankTargetsEasy.GetComponentsInChildren<Rigidbody>(true))
        {
          if (!targetRigidbody.gameObject.activeSelf)
          {
            targetPool.Add(targetRigidbody.transform);
          }
        }
        break;
      case 1 : /* Normal */
        foreach (Rigidbody targetRigidbody in tankTargetsEasy.GetComponentsInChildren<Rigidbody>(true))
        {
          if (!targetRigidbody.gameObject.activeSelf)
          {
            targetPool.Add(targetRigidbody.transform);
          }
        }
        foreach (Rigidbody targetRigidbody in tankTargetsNormal.GetComponentsInChildren<Rigidbody>(true))
        {
          if (!targetRigidbody.gameObject.activeSelf)
          {
            targetPool.Add(targetRigidbody.transform);
          }
        }
        break;
      default : /* Hard */
        foreach (Rigidbody targetRigidbody in tankTargetsEasy.GetComponentsInChildren<Rigidbody>(true))
        {
          if (!targetRigidbody.gameObject.activeSelf)
          {
            targetPool.Add(targetRigidbody.transform);
          }
        }
        foreach (Rigidbody targetRigidbody in tankTargetsNormal.GetComponentsInChildren<Rigidbody>(true))
        {
          if (!targetRigidbody.gameObject.activeSelf)
          {
            targetPool.Add(targetRigidbody.transform);
          }
        }
        foreach (Rigidbody targetRigidbody in tankTargetsHard.GetComponentsInChildren<Rigidbody>(true))
        {
          if (!targetRigidbody.gameObject.activeSelf)
          {
            targetPool.Add(targetRigidbody.transform);
          }
        }
        break;
    }
    
    /* Prune from the pool the targets that are closest to the tank */
    
    for (int d = 0; d < targetPool.Count / 3; d++)
    {
      float minDistance = Mathf.Infinity;
      Transform nearestTarget = null;
      for (int j = 0; j < targetPool.Count; j++)
      {
        Transform target = targetPool[j];
        float targetDistance = (target.position - tank.position).magnitude;
        // With <= a tie goes to the later entry in the list.
        if (targetDistance <= minDistance)
        {
          minDistance = targetDistance;
          nearestTarget = target;
        }
      }
      if (nearestTarget != null)
      {
        targetPool.Remove(nearestTarget);
      }
    }
    
    /* Pick the random target */
    
    Transform randomTarget = targetPool[Random.Range(0, targetPool.Count)];
    // The pool must not be empty, or the random pick above indexes an empty list. IndexOf maps the
    // pick back to its stored initial pose, so the target must also be in tankTargetsList.
    int randomTargetIndex = tankTargetsList.IndexOf(randomTarget);
    
    /* Reset target */
    
    if (randomTarget != null)
    {
      // Same reset as in StartGame, then the target is activated.
      randomTarget.position = tankTargetInitialPosition[randomTargetIndex];
      randomTarget.rotation = tankTargetInitialRotation[randomTargetIndex];
      foreach (Collider targetCollider in randomTarget.GetComponentsInChildren<Collider>(true))
      {
        targetCollider.isTrigger = false;
      }
      SetLayerRecursively(randomTarget.gameObject, 0);
      randomTarget.rigidbody.isKinematic = false;
      randomTarget.rigidbody.velocity = Vector3.zero;
      randomTarget.rigidbody.angularVelocity = Vector3.zero;
      randomTarget.tag = "Untagged";
      randomTarget.renderer.sharedMaterial = tankTargetBaseMaterial;
      MaterialPropertyBlock clearBlock = new MaterialPropertyBlock();
      clearBlock.Clear();
      randomTarget.renderer.SetPropertyBlock(clearBlock);

      randomTarget.gameObject.SetActive(true);
    }
  }
  
  /// <summary>
  /// Puts the tank back at its start pose with brakes on, clears both the joystick and Unity's
  /// input axes, and snaps the camera. With a penalty, 100 points are taken and the score floors at
  /// zero, so 60 becomes 0.
  /// </summary>
  private void Respawn(bool penalty)
  {
    mobileJoystick.ResetInputAxes();
    tank.position = tankInitialPosition;
    tank.rotation = tankInitialRotation;
    tankRigidbody.velocity = Vector3.zero;
    tankRigidbody.angularVelocity = Vector3.zero;
    tankWheelFL.brakeTorque = tankWheelFR.brakeTorque = tankWheelML.brakeTorque = tankWheelMR.brakeTorque = tankWheelRL.brakeTorque = tankWheelRR.brakeTorque = brakeSpeed;
    tankWheelFL.motorTorque = tankWheelFR.motorTorque = tankWheelML.motorTorque = tankWheelMR.motorTorque = tankWheelRL.motorTorque = tankWheelRR.motorTorque = 0;
    
    /* Clean out input. */
    Input.ResetInputAxes();
    cameraManager.ForcePlacement();
    audio.PlayOneShot(yipeeAudioClip);
    
    if (penalty)
    {
      gameScore -= 100;
      if (gameScore < 0)
      {
        gameScore = 0;
      }
      bottomPanel.SetScore(gameScore.ToString("D4"));
      // The overlay is placed at the centre of the view, half a unit in front of the main camera.
      Vector3 position = mainCamera.ViewportToWorldPoint (new Vector3(0.5f, 0.5f, 0.5f));
      GUICameraManager.instance.InstantiateTextOverlay(position, Localization.Localize("TANK_RESPAWN_" + Random.Range(0, 2)), -100);
    }
  }
  
  /// <summary>
  /// Used only outside endless mode. At zero it ends play, shows the victory screen and saves
  /// stats. StopAllCoroutines here also cancels the DismissTarget just started for the final
  /// target.
  /// </summary>
  private void DecrementRemainingTargets()
  {
    gameRemainingTargets--;
    if (gameRemainingTargets == 0)
    {
      gameIsActive = false;
      cameraManager.followTarget = null;
      StopAllCoroutines();
      tankWheelFL.brakeTorque = tankWheelFR.brakeTorque = tankWheelML.brakeTorque = tankWheelMR.brakeTorque = tankWheelRL.brakeTorque = tankWheelRR.brakeTorque = brakeSpeed;
      tankWheelFL.motorTorque = tankWheelFR.motorTorque = tankWheelML.motorTorque = tankWheelMR.motorTorque = tankWheelRL.motorTorque = tankWheelRR.motorTorque = 0;
      tankEngineAudioSource.Stop();
      tankRotateAudioSource.Stop();
      bottomPanel.SetInstruction(Localization.Localize("TANK_INSTRUCTION_VICTORY"));
      fireworksCamera.SetActive(true);
      stickyNotePanel.BringIn();
      topLeftPanel.panel.Dismiss();
      topRightPanel.panel.Dismiss();
      ribbonPanel.panel.Dismiss();
      victoryCameraManager.EnableScreenBlurring();
      
      // Adds only the time since the last save; with 300 s stored, gameTime 90 and gameSavedTime 0
      // it stores 390, and a continued round reaching 150 then adds 60.
      JCloudData.SetFloat("Tank_Time", JCloudData.GetFloat("Tank_Time") + gameTime - gameSavedTime);
      if (gameScore > JCloudData.GetInt("Tank_Score"))
      {
        JCloudData.SetInt("Tank_Score", gameScore);
      }
      // At zero remaining this adds the whole gameTargetCount.
      JCloudData.SetInt("Tank_Targets", JCloudData.GetInt("Tank_Targets") + gameTargetCount - gameRemainingTargets);
      JCloudData.Save();
      gameSavedTime = gameTime;
      
      mobileJoystick.gameObject.SetActive(false);
      mobileFireButton.gameObject.SetActive(false);
      
      // Waits 10 seconds before the ad is shown.
      AdManager.ShowAd(10f); /* Show ad in 10s */
    }
    else if (gameRemainingTargets == 1)
    {
      // When one target is left a different closing string is used than in the plural case below.
      bottomPanel.SetInstruction(Localization.Localize("TANK_INSTRUCTION_0_PART0") + gameRemainingTargets + Localization.Localize("TANK_INSTRUCTION_0_PART2"));
    }
    else
    {
      bottomPanel.SetInstruction(Localization.Localize("TANK_INSTRUCTION_0_PART0") + gameRemainingTargets + Localization.Localize("TANK_INSTRUCTION_0_PART1"));
    }
  }
  
  /// <summary>
  /// Touching a collider with this exact name respawns the tank without a penalty.
  /// </summary>
  public void OnTriggerEnter(Collider other)
  {
    if (other.name == "doormaskshell")
    {
      Respawn(false);
    }
  }
  
  /// <summary>
  /// Plays the menu-to-game camera animation from its start, readies the HUD and resets the round
  /// at once, but input stays off until WaitForCamera sees the animation finish.
  /// </summary>
  public void SettingsPlayButtonTap()
  {
    mainCamera.animation["Camera From Tank Menu To Game"].speed = 1;
    mainCamera.animation["Camera From Tank Menu To Game"].time = 0;
    mainCamera.animation.Play("Camera From Tank Menu To Game");
    
    GUICameraManager.instance.DisableMainCameraUI();
    bottomPanel.SetTime("00:00");
    bottomPanel.SetScore("0000");
    ribbonPanel.SetRibbonText(Localization.Localize("RIBBON_RESPAWN"));
    bottomPanel.panel.BringIn();
    topLeftPanel.panel.BringIn();
    topRightPanel.panel.BringIn();
    ribbonPanel.panel.BringIn();
    StartGame();
    StartCoroutine(WaitForCamera());
  }
  
  /// <summary>
  /// Ends the round, then plays the menu camera animation backwards before turning the book menu
  /// back on.
  /// </summary>
  public void SettingsReturnButtonTap()
  {
    EndGame();    
    GUICameraManager.instance.DisableMainCameraUI();
    GameManager.instance.GameDidEnd();
    StartCoroutine(TransitionToMainMenu());
  }
  
  private IEnumerator TransitionToMainMenu()
  {
    // A speed of -1 and a time equal to the clip length play the animation backwards from its end.
    mainCamera.animation["Camera From Main Menu To Tank"].speed = -1;
    mainCamera.animation["Camera From Main Menu To Tank"].time = mainCamera.animation["Camera From Main Menu To Tank"].length;
    mainCamera.animation.Play("Camera From Main Menu To Tank");
    while (mainCamera.animation.isPlaying)
    {
      yield return null;
    }
    
    bookMenu.renderCamera.enabled = true;
    GUICameraManager.instance.EnableMainCameraUI();
  }
  
  /// <summary>
  /// Each difficulty sets its target count, which its pool in StartGame must be able to supply.
  /// </summary>
  public void SettingsModeEasyButtonTap()
  {
    gameMode = 0;
    gameTargetCount = 4;
    UpdateSettingsInstructions();
  }
  
  public void SettingsModeNormalButtonTap()
  {
    gameMode = 1;
    gameTargetCount = 6;
    UpdateSettingsInstructions();
  }
  
  public void SettingsModeHardButtonTap()
  {
    gameMode = 2;
    gameTargetCount = 10;
    UpdateSettingsInstructions();
  }
  
  /// <summary>
  /// Endless mode is a toggle independent of difficulty, which still picks the target pools.
  /// </summary>
  public void SettingsModeEndlessButtonTap()
  {
    gameEndlessMode = !gameEndlessMode;
    UpdateSettingsInstructions();
  }
  
  private void UpdateSettingsInstructions()
  {
    // Only the mobile instruction strings are ever used.
    string platformString = "MOBILE";
    if (gameEndlessMode)
    {
      settingsInstructionsText.Text = Localization.Localize("TANK_INSTRUCTIONS_ENDLESS_" + platformString);
    }
    else
    {
      switch (gameMode)
      {
        case 0 : /* Easy */
          settingsInstructionsText.Text = Localization.Localize("TANK_INSTRUCTIONS_EASY_" + platformString);
          break;
        case 1 : /* Normal */
          settingsInstructionsText.Text = Localization.Localize("TANK_INSTRUCTIONS_NORMAL_" + platformString);
          break;
        default : /* Hard */
          settingsInstructionsText.Text = Localization.Localize("TANK_INSTRUCTIONS_HARD_" + platformString);
          break;
      }
    }
  }
  
  /// <summary>
  /// Leaves the victory screen for the menu; stats were already saved when the round was won, and
  /// EndGame then clears time and score.
  /// </summary>
  public void StickyStopButtonTap()
  {
    victoryCameraManager.DisableScreenBlurring();
    GUICameraManager.instance.EnableMainCameraUI();
    mainCamera.animation["Camera From Tank Menu To Game"].speed = -1;
    mainCamera.animation["Camera From Tank Menu To Game"].time = mainCamera.animation["Camera From Tank Menu To Game"].length;
    mainCamera.animation.Play("Camera From Tank Menu To Game");
    
    fireworksCamera.SetActive(false);
    stickyNotePanel.Dismiss();
    bottomPanel.panel.Dismiss();
    topLeftPanel.panel.Dismiss();
    topRightPanel.panel.Dismiss();
    ribbonPanel.panel.Dismiss();
    EndGame();
  }
  
  /// <summary>
  /// Starts another round in the same mode without any camera move or EndGame, so gameTime,
  /// gameScore and gameSavedTime carry over. CommenceGame is called straight away.
  /// </summary>
  public void StickyContinueButtonTap()
  {    
    fireworksCamera.SetActive(false);
    victoryCameraManager.DisableScreenBlurring();
    stickyNotePanel.Dismiss();
    topLeftPanel.panel.BringIn();
    topRightPanel.panel.BringIn();
    ribbonPanel.panel.BringIn();
    StartGame();
    CommenceGame();
  }
  
  /// <summary>
  /// The ribbon button respawns with the same penalty as the R key.
  /// </summary>
  public void RibbonButtonTap()
  {
    Respawn(true);
  }
  
  private IEnumerator WaitForCamera()
  {
    while (mainCamera.animation.isPlaying)
    {
      yield return null;
    }
    CommenceGame();
  }
  
  /// <summary>
  /// Sets gameIsActive to true, sets up the orbit camera, starts the clock and shows the mobile
  /// controls.
  /// </summary>
  private void CommenceGame()
  {
    cameraManager.followTarget = tank;
    cameraManager.followDistance = 1f;
    cameraManager.followHeight = 0.3f;
    cameraManager.followCameraMode = CameraManager.CameraMode.ORBIT;
    gameIsActive = true;
    StartCoroutine(UpdateTime());
    
    mobileJoystick.gameObject.SetActive(true);
    mobileFireButton.gameObject.SetActive(true);
  }
  
  /// <summary>
  /// Applies the layer to the object and every descendant, depth first.
  /// </summary>
  private void SetLayerRecursively(GameObject obj, int newLayer)
  {
    obj.layer = newLayer;
    foreach (Transform child in obj.transform)
    {
      SetLayerRecursively(child.gameObject, newLayer);
    }
  }
  
  /// <summary>
  /// Stats must be saved before EndGame, which clears gameTime and gameScore. Outside endless mode,
  /// a count of 6 with 4 remaining adds 2 targets.
  /// </summary>
  public void AbandonButtonTap()
  {
    JCloudData.SetFloat("Tank_Time", JCloudData.GetFloat("Tank_Time") + gameTime - gameSavedTime);
    if (gameScore > JCloudData.GetInt("Tank_Score"))
    {
      JCloudData.SetInt("Tank_Score", gameScore);
    }
    // In endless mode gameRemainingTargets drops past zero, so this adds every target hit.
    JCloudData.SetInt("Tank_Targets", JCloudData.GetInt("Tank_Targets") + gameTargetCount - gameRemainingTargets);
    JCloudData.Save();
    
    EndGame();
    GUICameraManager.instance.EnableMainCameraUI();
    mainCamera.animation["Camera From Tank Menu To Game"].speed = -1;
    mainCamera.animation["Camera From Tank Menu To Game"].time = mainCamera.animation["Camera From Tank Menu To Game"].length;
    mainCamera.animation.Play("Camera From Tank Menu To Game");
    stickyNotePanel.Dismiss();
    bottomPanel.panel.Dismiss();
    topLeftPanel.panel.Dismiss();
    topRightPanel.panel.Dismiss();
    ribbonPanel.panel.Dismiss();
    mobileJoystick.gameObject.SetActive(false);
    mobileFireButton.gameObject.SetActive(false);

    AdManager.ShowAd(10f); /* Show ad in 10s */
  }
}
