/*
 * Runs a tilting-board ball game. A settings menu picks the difficulty, endless play and control
 * mode, and play begins once a camera animation ends. The ball collects diamonds for points and
 * passes checkpoints; a fall into the fail zone costs points and respawns the ball at the last
 * checkpoint. Callbacks from other components change the shared score, time and checkpoint fields,
 * and most of them are guarded by gameIsActive. StartGame resets the board and must be followed by
 * CommenceGame, which turns play and input on; EndGame clears everything. Time, best score and
 * diamond totals go to JCloudData on a win or when the player abandons.
 */
using UnityEngine;
using System.Collections;

public class LabyrinthManager : Game {
    
    public Transform labyrinthBall;
    public Rigidbody labyrinthBallRigidbody;
    
    public LabyrinthInputManager labyrinthInputManager;
    
    public Transform labyrinthGameArea;
    public GameObject labyrinthDiamonds;
    
    public GameObject labyrinthStoppers;
    public GameObject labyrinthStoppersEasy;
    public GameObject labyrinthStoppersNormal;
    
    public GameObject labyrinthCheckpoints;
    public GameObject labyrinthCheckpointsEasy;
    public GameObject labyrinthCheckpointsNormal;
    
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
    
    public SpriteText settingsGameControlsText;
    public UIButtonRadio3D settingsControlsAButton;
    public UIButtonRadio3D settingsControlsBButton;
    
    public UIButton3D settingsPlayButton;
    public UIButton3D settingsReturnButton;
    
    public BookMenu bookMenu;
    
    // Labyrinth properties.
    private Vector3 labyrinthBallInitialPosition;
    private Quaternion labyrinthBallInitialRotation;
    
    /// <summary>
    /// Highest checkpoint index reached this round. It starts at -1, so a checkpoint with index 0
    /// is accepted; checkpointPosition is where the ball respawns.
    /// </summary>
    private int checkpointIndex;
    private Vector3 checkpointPosition;
    
    // Game properties.
    private float gameTime;
    // The part of gameTime already added to the stored total by a win, so a round carried on
    // from it adds only its own time.
    private float gameSavedTime;
    
    /// <summary>
    /// Never below 0. It loses 100 per fall and gains 1000 per diamond. StartGame does not reset
    /// it, so an endless restart or a continue after a win keeps the running score; only EndGame
    /// zeroes it.
    /// </summary>
    private int gameScore;
    /// <summary>
    /// 0, 1 and 2 are set by the easy, normal and hard buttons. The switch in StartGame treats any
    /// value other than 0 or 1 like 2.
    /// </summary>
    private int gameMode;
    private int gameCollectedDiamondCount;
    /// <summary>
    /// True from a fall until Respawn finishes. While it is set, further fail-zone hits neither
    /// cost points again nor start a second Respawn.
    /// </summary>
    private bool gameWillRespawn;
    
    /// <summary>
    /// Toggled rather than set, so each tap of the endless button flips it. When it is on, a win
    /// restarts the board after two seconds instead of showing the victory screen.
    /// </summary>
    private bool gameEndlessMode;
    
    // Misc.
    private Camera mainCamera;
    
    // Game info.
    public override string title {
        get {
            return Localization.Localize("LABYRINTH_TITLE");
        }
    }
    
    public override string description {
        get {
            return Localization.Localize("LABYRINTH_DESCRIPTION");
        }
    }
    
    public override int illustrationIndex {
        get {
            return 4;
        }
    }
    
    public override string statATitle {
        get {
            return Localization.Localize("LABYRINTH_STAT_A");
        }
    }
    
    public override string statBTitle {
        get {
            return Localization.Localize("LABYRINTH_STAT_B");
        }
    }
    
    public override string statCTitle {
        get {
            return Localization.Localize("LABYRINTH_STAT_C");
        }
    }
    
    /// <summary>
    /// Stored total play time as minutes:seconds. Minutes are not capped and D2 only pads, so 6000
    /// s shows as "100:00".
    /// </summary>
    public override string statAValue {
        get {
            float totalSeconds = JCloudData.GetFloat("Labyrinth_Time");
            int minutes = Mathf.FloorToInt(totalSeconds / 60.0f);
            int seconds = Mathf.FloorToInt(totalSeconds - (minutes * 60.0f));
            
            return minutes.ToString("D2") + ":" + seconds.ToString("D2");
        }
    }
    
    public override string statBValue {
        get {
            int score = JCloudData.GetInt("Labyrinth_Score");
            return score.ToString();
        }
    }
    
    public override string statCValue {
        get {
            int diamonds = JCloudData.GetInt("Labyrinth_Diamonds");
            return diamonds.ToString();
        }
    }
    
    private void Start() {
        mainCamera = Camera.main;
        
        // Set labels.
        this.settingsTitleText.Text = Localization.Localize("LABYRINTH_TITLE");
        this.settingsTitleShadow.Text = Localization.Localize("LABYRINTH_TITLE");
        // Easy instructions match gameMode's default of 0.
        this.settingsInstructionsText.Text = Localization.Localize("LABYRINTH_INSTRUCTIONS_EASY");
        this.settingsGameDifficultyText.Text = Localization.Localize("COMMON_GAME_DIFFICULTY");
        this.settingsEasyModeButton.Text = Localization.Localize("COMMON_EASY");
        this.settingsNormalModeButton.Text = Localization.Localize("COMMON_NORMAL");
        this.settingsHardModeButton.Text = Localization.Localize("COMMON_HARD");
        this.settingsEndlessModeButton.Text = Localization.Localize("COMMON_ENDLESS");
        this.settingsGameControlsText.Text = Localization.Localize("COMMON_GAME_CONTROLS");
        this.settingsPlayButton.Text = Localization.Localize("BUTTON_PLAY");
        this.settingsReturnButton.Text = Localization.Localize("BUTTON_RETURN");
        
        this.settingsControlsAButton.Text = Localization.Localize("LABYRINTH_CONTROLS_A_MOBILE");
        this.settingsControlsBButton.Text = Localization.Localize("LABYRINTH_CONTROLS_B_MOBILE");
        
        // Start off with motion and gyro controls.
        this.labyrinthInputManager.inputMode = 2;
        
        // Save initial position/rotation of labyrinth ball.
        this.labyrinthBallInitialPosition = this.labyrinthBall.position;
        // Captured once, before any round, so StartGame, EndGame and the first checkpoint all
        // reset the ball to this pose.
        this.labyrinthBallInitialRotation = this.labyrinthBall.rotation;
    }
    
    /// <summary>
    /// Puts the board back to its start state for the chosen mode, but leaves gameIsActive, score
    /// and time untouched; CommenceGame starts play.
    /// </summary>
    private void StartGame() {
        this.gameCollectedDiamondCount = 0;
        
        this.labyrinthBall.position = this.labyrinthBallInitialPosition;
        this.labyrinthBall.rotation = this.labyrinthBallInitialRotation;
        
        // Without zeroing both velocities, the ball would keep the momentum it had before being
        // teleported.
        this.labyrinthBallRigidbody.velocity = Vector3.zero;
        this.labyrinthBallRigidbody.angularVelocity = Vector3.zero;
        
        this.labyrinthBall.gameObject.SetActive(true);
        
        // Reset so that the first checkpoint passed is accepted, and so that a fall before any
        // checkpoint respawns at the start.
        this.checkpointIndex = -1;
        this.checkpointPosition = this.labyrinthBallInitialPosition;
        
        // Initial message.
        this.bottomPanel.SetInstruction(Localization.Localize("LABYRINTH_INSTRUCTION_0"));
        
        // Reset labyrinth game area.
        this.labyrinthGameArea.localRotation = Quaternion.identity;
        
        // Reset diamonds.
        this.labyrinthDiamonds.SetActive(true);
        // Passing true includes inactive children, which is needed because collected diamonds were
        // deactivated.
        foreach (Collider diamond in this.labyrinthDiamonds.GetComponentsInChildren<Collider>(true)) {
            diamond.gameObject.SetActive(true);
        }

        // Reset stoppers and checkpoints.
        switch (this.gameMode) {
            // Easy keeps both stopper sets and only the easy checkpoints. Normal keeps only the
            // normal sets. Hard turns both parent groups off, so there are no stoppers or
            // checkpoints and every respawn is at the start.
            case 0:
                this.labyrinthStoppers.SetActive(true);
                this.labyrinthCheckpoints.SetActive(true);
                
                this.labyrinthStoppersEasy.SetActive(true);
                this.labyrinthStoppersNormal.SetActive(true);
                
                this.labyrinthCheckpointsEasy.SetActive(true);
                this.labyrinthCheckpointsNormal.SetActive(false);
                
                break;
            case 1:
                this.labyrinthStoppers.SetActive(true);
                this.labyrinthCheckpoints.SetActive(true);

                this.labyrinthStoppersNormal.SetActive(true);
                this.labyrinthStoppersEasy.SetActive(false);
                
                this.labyrinthCheckpointsNormal.SetActive(true);
                this.labyrinthCheckpointsEasy.SetActive(false);
                
                break;
            default:
                this.labyrinthStoppers.SetActive(false);
                this.labyrinthCheckpoints.SetActive(false);
                
                break;
        }
        
        this.gameWillRespawn = false;
        
        // Keeps the screen awake during play. The win, abandon and pause paths restore the user
        // setting.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }
    
    /// <summary>
    /// Tears a round down completely, including score and time, and hides the ball and board
    /// pieces.
    /// </summary>
    private void EndGame() {
        this.gameTime = 0.0f;
        this.gameSavedTime = 0.0f;
        this.gameScore = 0;
        
        this.labyrinthBall.position = this.labyrinthBallInitialPosition;
        this.labyrinthBall.rotation = this.labyrinthBallInitialRotation;
        
        this.labyrinthBallRigidbody.velocity = Vector3.zero;
        this.labyrinthBallRigidbody.angularVelocity = Vector3.zero;
        
        this.labyrinthBall.gameObject.SetActive(false);
        
        this.labyrinthGameArea.localRotation = Quaternion.identity;
        
        this.labyrinthDiamonds.SetActive(false);
        
        this.labyrinthStoppers.SetActive(false);
        
        // Cancels any pending Respawn or Restart, so they cannot move the ball or re-enable input
        // after the game has ended.
        this.StopAllCoroutines();
        
        gameIsActive = false;
        
        this.labyrinthInputManager.enabled = false;
        
        this.gameWillRespawn = false;
    }
    
    private void LateUpdate() {
        // The clock stops while play is inactive or while the game is paused through a timeScale
        // of 0.
        if (!gameIsActive || Time.timeScale == 0.0f) {
            return;
        }
        
        // Accumulates across continued rounds, because StartGame does not reset it.
        this.gameTime += Time.deltaTime;
        
        // Whole minutes and seconds. For example, 75.4 s gives 1 and 15, shown as "01:15".
        int minutes = Mathf.FloorToInt(this.gameTime / 60.0f);
        int seconds = Mathf.FloorToInt(this.gameTime - (minutes * 60.0f));
        
        this.bottomPanel.SetTime(minutes.ToString("D2") + ":" + seconds.ToString("D2"));
    }
    
    public void BallDidFallInFailzone() {
        if (!gameIsActive) {
            return;
        }

        // Ignores repeated fail-zone contacts during the respawn window.
        if (this.gameWillRespawn) {
            return;
        }
        
        // Clamped at zero, so a score of 50 becomes 0, not -50.
        this.gameScore -= 100;
        if (this.gameScore < 0) {
            this.gameScore = 0;
        }
        
        this.bottomPanel.SetScore(this.gameScore.ToString("D4"));
        // The integer Random.Range(0, 3) returns 0, 1 or 2, which picks one of three localized
        // messages.
        GUICameraManager.instance.InstantiateTextOverlay(this.labyrinthBall.position, Localization.Localize("LABYRINTH_FALL_" + Random.Range(0, 3).ToString()), -100);
        
        this.gameWillRespawn = true;
        
        StartCoroutine(Respawn(1));
    }
    
    /// <summary>
    /// After the given delay, puts the ball back on the last checkpoint, levels the board, then
    /// keeps input off for one more second so the player cannot tilt before the ball settles. If
    /// play stopped before it runs, gameWillRespawn stays set until StartGame clears it.
    /// </summary>
    private IEnumerator Respawn(int delay) {
        if (!gameIsActive) {
            yield break;
        }
        
        if (delay != 0) {
            yield return new WaitForSeconds(delay);
        }
        
        this.labyrinthBall.position = this.checkpointPosition;
        this.labyrinthBall.rotation = this.labyrinthBallInitialRotation;
        
        this.labyrinthBallRigidbody.velocity = Vector3.zero;
        this.labyrinthBallRigidbody.angularVelocity = Vector3.zero;
        
        this.labyrinthGameArea.localRotation = Quaternion.identity;
        
        this.labyrinthInputManager.enabled = false;
        
        yield return new WaitForSeconds(1.0f);
        
        this.labyrinthInputManager.enabled = true;
        
        this.gameWillRespawn = false;
    }
    
    /// <summary>
    /// Used by endless mode. Score and time carry over because only StartGame and CommenceGame run.
    /// </summary>
    private IEnumerator Restart(int delay) {
        yield return new WaitForSeconds(delay);
        
        this.StartGame();
        this.CommenceGame();
    }
    
    /// <summary>
    /// Both branches stop play and input first, so the ball can no longer trigger anything. Endless
    /// mode schedules a restart; otherwise the victory screen appears. Stats are saved either way.
    /// </summary>
    public void BallDidFallInWinzone() {
        if (!gameIsActive) {
            return;
        }
        
        if (this.gameEndlessMode) {
            gameIsActive = false;
            
            this.labyrinthInputManager.enabled = false;
            
            StartCoroutine(Restart(2));
        } else {
            gameIsActive = false;
            
            this.labyrinthInputManager.enabled = false;
            
            this.bottomPanel.SetInstruction(Localization.Localize("LABYRINTH_INSTRUCTION_VICTORY"));
            
            this.fireworksCamera.SetActive(true);
            
            this.stickyNotePanel.BringIn();
            this.topLeftPanel.panel.Dismiss();
            this.topRightPanel.panel.Dismiss();
            this.victoryCameraManager.EnableScreenBlurring();
            
            if (this.labyrinthInputManager.inputMode == 2) {
                this.ribbonPanel.panel.Dismiss();
            }
            
            Screen.sleepTimeout = SettingsManager.instance.sleepTimeout;
            
            AdManager.ShowAd(10.0f);
        }
        
        // Adds only the time not yet saved. For example, gameTime 90 with gameSavedTime 60 adds 30
        // seconds. The score is kept as a best, and diamonds are summed.
        JCloudData.SetFloat("Labyrinth_Time", JCloudData.GetFloat("Labyrinth_Time") + this.gameTime - this.gameSavedTime);
        if (this.gameScore > JCloudData.GetInt("Labyrinth_Score")) {
            JCloudData.SetInt("Labyrinth_Score", this.gameScore);
        }
        JCloudData.SetInt("Labyrinth_Diamonds", JCloudData.GetInt("Labyrinth_Diamonds") + this.gameCollectedDiamondCount);
        JCloudData.Save();
        // Marks this time as counted, so a continued round or a later abandon does not add it
        // again.
        this.gameSavedTime = this.gameTime;
    }
    
    /// <summary>
    /// An already deactivated diamond returns early, so several contacts count it once.
    /// </summary>
    public void BallDidCollectDiamond(GameObject diamond) {
        if (!diamond.activeSelf) {
            return;
        }
        
        diamond.SetActive(false);
        
        this.gameCollectedDiamondCount++;
        
        this.gameScore += 1000;
        this.bottomPanel.SetScore(this.gameScore.ToString("D4"));
        GUICameraManager.instance.InstantiateTextOverlay(this.labyrinthBall.position, Localization.Localize("LABYRINTH_COLLECT_" + Random.Range(0, 3).ToString()), 1000);
    }
    
    /// <summary>
    /// Only a strictly higher index moves the respawn point. With checkpointIndex 2, going back
    /// through checkpoint 1 returns false and leaves the point unchanged.
    /// </summary>
    public bool BallDidPassCheckpoint(int index, Vector3 position) {
        if (index > this.checkpointIndex ) {
            this.checkpointIndex = index;
            this.checkpointPosition = position;
            GUICameraManager.instance.InstantiateTextOverlay(position, Localization.Localize("LABYRINTH_CHECKPOINT"), 0);

            return true;
        }
        
        return false;
    }
    
    // Settings.
    public void SettingsPlayButtonTap() {
        // Plays the menu-to-game camera move from its start. StartGame runs right away, but play
        // waits in WaitForCamera until the move ends.
        this.mainCamera.animation["Camera From Labyrinth Menu To Game"].speed = 1.0f;
        this.mainCamera.animation["Camera From Labyrinth Menu To Game"].time = 0.0f;
        this.mainCamera.animation.Play("Camera From Labyrinth Menu To Game");
        
        GUICameraManager.instance.DisableMainCameraUI();
        
        this.bottomPanel.SetTime("00:00");
        this.bottomPanel.SetScore("0000");
        
        this.ribbonPanel.SetRibbonText(Localization.Localize("RIBBON_RECENTER"));
        
        this.bottomPanel.panel.BringIn();
        this.topLeftPanel.panel.BringIn();
        this.topRightPanel.panel.BringIn();
        
        // The ribbon is shown only for control mode 2; each dismiss path checks the same mode.
        if (this.labyrinthInputManager.inputMode == 2) {
            this.ribbonPanel.panel.BringIn();
        }
        
        this.StartGame();
        
        StartCoroutine(WaitForCamera());
    }
    
    /// <summary>
    /// Ends the round and plays the camera back to the main menu, then hands control to the game
    /// manager.
    /// </summary>
    public void SettingsReturnButtonTap() {
        this.EndGame();
        
        GUICameraManager.instance.DisableMainCameraUI();
        GameManager.instance.GameDidEnd();
        
        StartCoroutine(TransitionToMainMenu());
    }
    
    private IEnumerator TransitionToMainMenu() {
        // A speed of -1 starting at the clip's end plays the intro camera move in reverse.
        this.mainCamera.animation["Camera From Main Menu To Labyrinth"].speed = -1.0f;
        this.mainCamera.animation["Camera From Main Menu To Labyrinth"].time = this.mainCamera.animation["Camera From Main Menu To Labyrinth"].length;
        this.mainCamera.animation.Play("Camera From Main Menu To Labyrinth");
        
        // The book menu camera and main UI come back only once the reverse move has finished.
        while (this.mainCamera.animation.isPlaying) {
            yield return null;
        }
        
        this.bookMenu.renderCamera.enabled = true;
        
        GUICameraManager.instance.EnableMainCameraUI();
    }
    
    public void SettingsModeEasyButtonTap() {
        this.gameMode = 0;
        
        this.settingsInstructionsText.Text = Localization.Localize("LABYRINTH_INSTRUCTIONS_EASY");
    }
    
    public void SettingsModeNormalButtonTap() {
        this.gameMode = 1;

        this.settingsInstructionsText.Text = Localization.Localize("LABYRINTH_INSTRUCTIONS_NORMAL");
    }
    
    public void SettingsModeHardButtonTap() {
        this.gameMode = 2;

        this.settingsInstructionsText.Text = Localization.Localize("LABYRINTH_INSTRUCTIONS_HARD");
    }
    
    public void SettingsModeEndlessButtonTap() {
        // Toggles, unlike the difficulty buttons, which set a fixed value.
        this.gameEndlessMode = !this.gameEndlessMode;
    }
    
    public void SettingsControlsAButtonTap() {
        this.labyrinthInputManager.inputMode = 2;
    }
    
    public void SettingsControlsBButtonTap() {
        this.labyrinthInputManager.inputMode = 3;
    }
    
    // Victory.
    public void StickyStopButtonTap() {
        this.victoryCameraManager.DisableScreenBlurring();

        GUICameraManager.instance.EnableMainCameraUI();

        this.mainCamera.animation["Camera From Labyrinth Menu To Game"].speed = -1.0f;
        this.mainCamera.animation["Camera From Labyrinth Menu To Game"].time = this.mainCamera.animation["Camera From Labyrinth Menu To Game"].length;
        this.mainCamera.animation.Play("Camera From Labyrinth Menu To Game");
        
        this.fireworksCamera.SetActive(false);
        
        this.stickyNotePanel.Dismiss();
        this.bottomPanel.panel.Dismiss();
        this.topLeftPanel.panel.Dismiss();
        this.topRightPanel.panel.Dismiss();
        
        if (this.labyrinthInputManager.inputMode == 2) {
            this.ribbonPanel.panel.Dismiss();
        }
        
        this.EndGame();
    }
    
    /// <summary>
    /// Starts a fresh board without resetting score, time or gameSavedTime. The next save therefore
    /// adds only the time played after the win.
    /// </summary>
    public void StickyContinueButtonTap() {
        this.fireworksCamera.SetActive(false);
        this.victoryCameraManager.DisableScreenBlurring();
        
        this.stickyNotePanel.Dismiss();
        
        this.topLeftPanel.panel.BringIn();
        this.topRightPanel.panel.BringIn();
        
        if (this.labyrinthInputManager.inputMode == 2) {
            this.ribbonPanel.panel.BringIn();
        }
        
        this.StartGame();
        this.CommenceGame();
    }
    
    public void RibbonButtonTap() {
        this.labyrinthInputManager.Recenter();
    }
    
    /// <summary>
    /// Recentering only after the camera stops means the neutral tilt is read from the device's
    /// settled position.
    /// </summary>
    private IEnumerator WaitForCamera() {
        while (this.mainCamera.animation.isPlaying) {
            yield return null;
        }
        
        this.labyrinthInputManager.Recenter();
        this.CommenceGame();
    }
    
    /// <summary>
    /// Must follow StartGame; it is the only method here that sets gameIsActive true.
    /// </summary>
    private void CommenceGame() {
        gameIsActive = true;
        
        this.labyrinthInputManager.enabled = true;
    }
    
    // Game end.
    public void AbandonButtonTap() {
        // Saves as a win does, before EndGame zeroes time and score.
        JCloudData.SetFloat("Labyrinth_Time", JCloudData.GetFloat("Labyrinth_Time") + this.gameTime - this.gameSavedTime);
        if (this.gameScore > JCloudData.GetInt("Labyrinth_Score")) {
            JCloudData.SetInt("Labyrinth_Score", this.gameScore);
        }
        JCloudData.SetInt("Labyrinth_Diamonds", JCloudData.GetInt("Labyrinth_Diamonds") + this.gameCollectedDiamondCount);
        JCloudData.Save();
        
        this.EndGame();
        
        GUICameraManager.instance.EnableMainCameraUI();
        
        this.mainCamera.animation["Camera From Labyrinth Menu To Game"].speed = -1.0f;
        this.mainCamera.animation["Camera From Labyrinth Menu To Game"].time = this.mainCamera.animation["Camera From Labyrinth Menu To Game"].length;
        this.mainCamera.animation.Play("Camera From Labyrinth Menu To Game");
        
        this.stickyNotePanel.Dismiss();
        this.bottomPanel.panel.Dismiss();
        this.topLeftPanel.panel.Dismiss();
        this.topRightPanel.panel.Dismiss();
        
        if (this.labyrinthInputManager.inputMode == 2) {
            this.ribbonPanel.panel.Dismiss();
        }
        
        Screen.sleepTimeout = SettingsManager.instance.sleepTimeout;
        
        AdManager.ShowAd(10.0f);
    }
    
    // Pausing.
    public override void DidPauseGame() {
        Screen.sleepTimeout = SettingsManager.instance.sleepTimeout;
    }
    
    public override void DidUnpauseGame() {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }
}
