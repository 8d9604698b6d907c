/*
 * Plays the labyrinth game, opened with play.Open(4), through command strings: Round picks a
 * difficulty and taps Play, Ball prefixes trigger commands for the ball, On checks whether a named
 * group is active, and Tilt measures the board's lean. The tests check which stopper and
 * checkpoint groups each difficulty leaves on, the control modes, the board easing toward the
 * device tilt, scoring for falls and diamonds, ball sounds, winning and the endless restart, and
 * the spinning diamonds. Scores are read as the four-digit text in play.Score and saved totals
 * through JCloudData.
 */
using UnityEngine;
using Xunit;

public class LabyrinthTests
{
	/// <summary>
	/// The ball's name has a space, so it is quoted; the trigger target follows this prefix.
	/// </summary>
	private const string Ball = "trigger \"Labyrinth Ball\" ";

	private static void Round(Play play, string mode)
	{
		// The mode is picked before Play is tapped, and the 1.2-second wait lets the round start
		// before the test goes on.
		play.Run("tap LabyrinthManager SettingsMode" + mode + "ButtonTap", "tap LabyrinthManager SettingsPlayButtonTap", "wait 1.2");
	}

	private static bool On(Play play, string group)
	{
		// Counts the object's parents too, so a group whose parent is off reads as off.
		return Host.Find(group).activeInHierarchy;
	}

	/// <summary>How far the board leans from level, in degrees.</summary>
	private static float Tilt(Play play)
	{
		// The cross product of world up and the board's up has a length equal to the sine of the
		// angle between them, so Asin gives that angle; a 5-degree lean gives a length of about
		// 0.0872.
		return Mathf.Rad2Deg * (float)System.Math.Asin(Vector3.Cross(Vector3.up, play.scene.labyrinth.labyrinthGameArea.up).magnitude);
	}

	[Fact]
	public void DifficultyLeavesItsOwnGroupsOnEvenAfterAnotherRound()
	{
		using (Play play = new Play())
		{
			play.Open(4);
			Round(play, "Easy");
			// Easy keeps its own groups and Normal's stoppers on but turns Normal's checkpoints
			// off.
			Assert.True(On(play, "Stoppers Easy") && On(play, "Stoppers Normal") && On(play, "Checkpoints Easy"));
			Assert.False(On(play, "Checkpoints Normal"));
			play.Run("tap LabyrinthManager AbandonButtonTap", "wait 1.2");
			Round(play, "Normal");
			// Normal turns back on the checkpoints Easy had turned off and leaves only its own
			// groups on.
			Assert.True(On(play, "Stoppers Normal") && On(play, "Checkpoints Normal"));
			Assert.False(On(play, "Stoppers Easy") || On(play, "Checkpoints Easy"));
			Assert.Contains("[text] Labyrinth settingsInstructionsText: Fewer stoppers and checkpoints.", play.Output);
			play.Run("tap LabyrinthManager AbandonButtonTap", "wait 1.2");
			Round(play, "Hard");
			// Hard leaves no stoppers or checkpoints at all.
			Assert.False(On(play, "Stoppers") || On(play, "Checkpoints"));
		}
	}

	[Fact]
	public void ControlsPickTheInputAndTheRecenterRibbon()
	{
		using (Play play = new Play())
		{
			play.Open(4);
			play.Run("tap LabyrinthManager SettingsControlsBButtonTap");
			Round(play, "Easy");
			// Controls B gives input mode 3 with no recenter ribbon; Controls A gives mode 2 and
			// brings in the ribbon.
			Assert.Equal(3, play.scene.labyrinth.labyrinthInputManager.inputMode);
			Assert.DoesNotContain("[panel] Ribbon in", play.Output);
			play.Run("tap LabyrinthManager AbandonButtonTap", "wait 1.2", "tap LabyrinthManager SettingsControlsAButtonTap");
			Round(play, "Easy");
			Assert.Equal(2, play.scene.labyrinth.labyrinthInputManager.inputMode);
			Assert.Contains("[text] Ribbon Text: Recenter", play.Output);
			Assert.Contains("[panel] Ribbon in", play.Output);
		}
	}

	[Fact]
	public void BoardEasesTowardTheTiltWithinItsMaximumAndHoldsWhilePaused()
	{
		using (Play play = new Play())
		{
			play.Open(4);
			Round(play, "Easy");
			// A tilt of 2 0 -1 asks for more than the board allows: after 0.1 second the lean is
			// partway, between 0.1 and 4 degrees, and after 3 more seconds it has settled at the
			// 5-degree maximum, compared to one decimal place.
			play.Run("tilt 2 0 -1", "wait 0.1");
			float early = Tilt(play);
			play.Run("wait 3");
			Assert.InRange(early, 0.1f, 4f);
			Assert.Equal(5f, Tilt(play), 1);
			play.Run("tilt 0 0 -1", "wait 0.2", "tap GameManager PauseButtonTap");
			float paused = Tilt(play);
			play.Run("wait 1");
			// While paused the lean does not change at all, so an exact comparison is used.
			Assert.Equal(paused, Tilt(play));
			// Tapping the ribbon takes the current tilt as the new level, so the board eases back
			// to flat.
			play.Run("tap GameManager ResumeButtonTap", "tilt 0.3 0 -0.95", "tap LabyrinthManager RibbonButtonTap", "wait 3");
			Assert.Equal(0f, Tilt(play), 1);
		}
	}

	[Fact]
	public void FallsCostAHundredOnceAndRespawnAtTheLaterCheckpoint()
	{
		using (Play play = new Play())
		{
			play.Open(4);
			Round(play, "Easy");
			Transform ball = play.scene.labyrinth.labyrinthBall;
			play.Run(Ball + "\"Failzone 1\"");
			// A fall at a score of 0 leaves it at 0000 rather than going below zero.
			Assert.Equal("0000", play.Score);
			Collider diamond = Host.Find("labyrinthdiamond").GetComponent<Collider>();
			ball.SendMessage("OnTriggerEnter", diamond);
			ball.SendMessage("OnTriggerEnter", diamond);
			// The same diamond entered twice scores 1000 only once.
			Assert.Equal("1000", play.Score);
			play.Run(Ball + "Checkpoint_3", Ball + "Checkpoint_1", "wait 2.1");
			// Reaching checkpoint 3 and then checkpoint 1 keeps checkpoint 3 as the respawn point.
			Assert.Equal(Host.Find("Checkpoint_3").transform.position, ball.position);
			play.Run(Ball + "\"Failzone 2\"", Ball + "\"Failzone 2\"");
			// Two falls in the same failzone cost 100 only once.
			Assert.Equal("0900", play.Score);
			play.Run("wait 1.5");
			Assert.Equal(Host.Find("Checkpoint_3").transform.position, ball.position);
			// The ball waits at the checkpoint with input off for between 1.5 and 2.1 seconds
			// after the fall; a later fall costs 100 again.
			Assert.False(play.scene.labyrinth.labyrinthInputManager.enabled);
			play.Run("wait 0.6");
			Assert.True(play.scene.labyrinth.labyrinthInputManager.enabled);
			play.Run(Ball + "\"Failzone 2\"");
			Assert.Equal("0800", play.Score);
		}
	}

	[Fact]
	public void KnocksAndRollingSetTheBallSound()
	{
		using (Play play = new Play())
		{
			play.Open(4);
			Round(play, "Easy");
			play.Run("collide \"Labyrinth Ball\" Plateau 1", "collide \"Labyrinth Ball\" labyrinthcorkstopper 1");
			Assert.Contains("[sound] Ball Rolling", play.Output);
			// Hitting the plateau and the cork stopper plays two knocks, each drawn from either of
			// two clips.
			Assert.Equal(2, play.Count("[sound] Labyrinth Ball woodKnockAudioClips 0") + play.Count("[sound] Labyrinth Ball woodKnockAudioClips 1"));
			AudioSource rolling = play.scene.labyrinth.labyrinthBall.GetComponent<AudioSource>();
			play.scene.labyrinth.labyrinthBallRigidbody.velocity = new Vector3(0.02f, 0f, 0f);
			PlayerLoop.Frame(Time.fixedDeltaTime);
			// A sideways speed of 0.02 gives full rolling volume, while the same-sized speed
			// straight down gives silence and a pitch of about 0.667.
			Assert.Equal(1f, rolling.volume, 3);
			play.scene.labyrinth.labyrinthBallRigidbody.velocity = new Vector3(0f, -0.0981f, 0f);
			PlayerLoop.Frame(Time.fixedDeltaTime);
			Assert.Equal(0f, rolling.volume, 3);
			Assert.Equal(0.666666f, rolling.pitch, 3);
			play.Run("leave \"Labyrinth Ball\" Plateau");
			// Leaving the plateau stops the rolling sound.
			Assert.False(rolling.isPlaying);
		}
	}

	[Fact]
	public void WinZoneWinsAndSavesStats()
	{
		using (Play play = new Play())
		{
			play.Open(4);
			Round(play, "Easy");
			play.Run(Ball + "labyrinthdiamond", "wait 1", Ball + "Winzone");
			Assert.Contains("[panel] Sticky Note in", play.Output);
			Assert.Contains("[text] Instruction: You reached the goal!", play.Output);
			// The first win saves a score of 1000, one diamond and a time between 1 and 1.5
			// seconds, taken from the 1-second wait.
			Assert.Equal(1000, JCloudData.GetInt("Labyrinth_Score"));
			Assert.Equal(1, JCloudData.GetInt("Labyrinth_Diamonds"));
			Assert.InRange(JCloudData.GetFloat("Labyrinth_Time"), 1f, 1.5f);
			play.Run("tap LabyrinthManager StickyContinueButtonTap", "wait 0.1");
			Assert.True(play.scene.labyrinth.gameIsActive);
			// Continuing starts a new round with the diamond back in place.
			Assert.True(Host.Find("labyrinthdiamond").activeInHierarchy);
			play.Run(Ball + "labyrinthdiamond", "tap LabyrinthManager AbandonButtonTap", "wait 1.2");
			// Abandoning after a second diamond still adds to the saved totals, giving 2000 and
			// two diamonds, and the stats page then shows 2.
			Assert.Equal(2000, JCloudData.GetInt("Labyrinth_Score"));
			Assert.Equal(2, JCloudData.GetInt("Labyrinth_Diamonds"));
			Assert.InRange(JCloudData.GetFloat("Labyrinth_Time"), 1f, 1.5f);
			Assert.False(play.scene.labyrinth.labyrinthBall.gameObject.activeSelf);
			play.Run("tap LabyrinthManager SettingsReturnButtonTap", "wait 1.2");
			Assert.Contains("[text] statCValueText: 2", play.Output);
		}
	}

	[Fact]
	public void EndlessRestartsTwoSecondsAfterTheWinZone()
	{
		using (Play play = new Play())
		{
			play.Open(4);
			play.Run("tap LabyrinthManager SettingsModeEndlessButtonTap");
			Round(play, "Easy");
			Vector3 start = play.scene.labyrinth.labyrinthBall.position;
			// In endless mode the ball is moved onto the goal and the win zone ends the round
			// without the sticky note, still saving the diamond.
			play.Run(Ball + "labyrinthdiamond", "move \"Labyrinth Ball\" 50.4 0.05 0.4", Ball + "Winzone");
			Assert.DoesNotContain("[panel] Sticky Note in", play.Output);
			Assert.Equal(1, JCloudData.GetInt("Labyrinth_Diamonds"));
			Assert.False(play.scene.labyrinth.gameIsActive);
			play.Run("wait 2.1");
			// After about 2 seconds the round restarts and the ball is back where it began.
			Assert.True(play.scene.labyrinth.gameIsActive);
			Assert.Equal(start, play.scene.labyrinth.labyrinthBall.position);
		}
	}

	[Fact]
	public void DiamondsSpin()
	{
		using (Play play = new Play())
		{
			play.Open(4);
			Round(play, "Easy");
			Transform diamond = Host.Find("labyrinthdiamond").transform;
			Vector3 before = diamond.forward;
			play.Run("wait 0.5");
			// In half a second each diamond's forward axis turns by 50 degrees, compared to whole
			// degrees.
			Assert.Equal(50f, Mathf.Rad2Deg * (float)System.Math.Acos(Vector3.Dot(before, diamond.forward)), 0);
		}
	}
}
