/*
 * Tests for the tank game (book game 2), run through Play. Lit returns the active target objects
 * that carry rigidbodies. Round starts a mode and moves those targets away, and each test then
 * places a target where a shell or the tank should reach it. Hits are made by firing with a key or
 * button, or by faked collisions at given speeds. The tests check the score, the output lines,
 * target fading and the stats saved through JCloudData.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class TankTests
{
	private static List<GameObject> Lit(Play play)
	{
		return Play.Lit<Rigidbody>(play.scene.tank.tankTargets);
	}

	/// <summary>Plays a round of that difficulty; the lit targets are put out of the cannon's way.</summary>
	private static List<GameObject> Round(Play play, string mode)
	{
		play.Run("tap TankManager SettingsMode" + mode + "ButtonTap", "tap TankManager SettingsPlayButtonTap", "wait 1.2");
		List<GameObject> lit = Lit(play);
		for (int i = 0; i < lit.Count; i++)
		{
			// Targets are set 1 apart along x at z = 5: (25, 0.1, 5), (26, 0.1, 5) and so on.
			lit[i].transform.position = new Vector3(25f + i, 0.1f, 5f);
		}
		return lit;
	}

	[Fact]
	public void DifficultySetsTheTargetCount()
	{
		using (Play play = new Play())
		{
			play.Open(2);
			string[] modes = { "Easy", "Normal", "Hard" };
			int[] counts = { 4, 6, 10 };
			for (int i = 0; i < modes.Length; i++)
			{
				Assert.Equal(counts[i], Round(play, modes[i]).Count);
				// Every lit target must sit under the child of tankTargets named after the mode.
				Assert.All(Lit(play), target => Assert.True(target.transform.IsChildOf(play.scene.tank.tankTargets.FindChild(modes[i]))));
				play.Run("tap TankManager AbandonButtonTap", "wait 1.2");
			}
			play.Run("tap TankManager SettingsModeEndlessButtonTap");
			Assert.Contains("[text] Tank Game settingsInstructionsText: Targets keep coming. Drive with the joystick, fire with the button.", play.Output);
		}
	}

	[Fact]
	public void CameraFollowsAndTheJoystickDrivesAndTurns()
	{
		using (Play play = new Play())
		{
			play.Open(2);
			Round(play, "Easy");
			Transform tank = play.scene.tank.tank;
			Assert.Same(tank, play.scene.cameraManager.followTarget);
			Assert.Equal(CameraManager.CameraMode.ORBIT, play.scene.cameraManager.followCameraMode);
			play.Run("wait 2");
			// After 2 seconds the camera sits within 0.05 of the point 0.3 above and 1 behind the
			// tank.
			Assert.InRange(Vector3.Distance(Camera.main.transform.position, tank.position + new Vector3(0f, 0.3f, -1f)), 0f, 0.05f);
			play.Run("pointer 200 200", "press", "wait 0.1", "pointer 200 300", "wait 0.1");
			// Joystick up drives the wheels with torque 50 and releases the brakes.
			Assert.Equal(50f, play.scene.tank.tankWheelRR.motorTorque);
			Assert.Equal(0f, play.scene.tank.tankWheelFL.brakeTorque);
			Quaternion heading = tank.rotation;
			play.Run("pointer 300 200", "wait 0.1");
			Assert.NotEqual(heading, tank.rotation);
			Assert.True(play.scene.tank.tankRotateAudioSource.isPlaying);
			play.Run("release", "wait 0.1");
			Assert.Equal(0f, play.scene.tank.tankWheelRR.motorTorque);
			// Letting go removes the torque and puts on a brake torque of 250.
			Assert.Equal(250f, play.scene.tank.tankWheelFL.brakeTorque);
		}
	}

	[Fact]
	public void ShellsScoreBullseyeTargetSplashOrNothingAndHitTargetsFade()
	{
		using (Play play = new Play())
		{
			play.Open(2);
			List<GameObject> lit = Round(play, "Easy");
			// A target placed at (30, 0.1, 1.2) takes the shell as a bullseye, worth 1000.
			lit[0].transform.position = new Vector3(30f, 0.1f, 1.2f);
			play.Run("key Space", "wait 1.2");
			Assert.Equal("1000", play.Score);
			Assert.Contains("[text] Overlay Points: +1000", play.Output);
			lit[0].transform.position = new Vector3(25f, 0.1f, 5f);
			// Targets at x 30.05 and 30.18 are each hit off-centre, and the expected score means a
			// single shot gives both +500.
			lit[1].transform.position = new Vector3(30.05f, 0.1f, 1.2f);
			lit[2].transform.position = new Vector3(30.18f, 0.1f, 1.2f);
			play.Run("tap TankManager MobileFireButtonTap", "wait 1.2");
			Assert.Equal("2000", play.Score);
			Assert.Equal(2, play.Count("[text] Overlay Points: +500"));
			// The third shot hits nothing. After 4 seconds the hit targets have faded and gone
			// inactive, while lit[3], never hit, is still active.
			play.Run("key Space", "wait 4");
			Assert.Equal("2000", play.Score);
			Assert.Contains("[material] Tank Target: Tank Game tankTargetFadeMaterial", play.Output);
			Assert.False(lit[0].activeSelf);
			Assert.False(lit[2].activeSelf);
			Assert.True(lit[3].activeSelf);
		}
	}

	[Fact]
	public void RunningOverATargetFastScoresAndCrashesSound()
	{
		using (Play play = new Play())
		{
			play.Open(2);
			List<GameObject> lit = Round(play, "Easy");
			GameObject tank = play.scene.tank.tank.gameObject;
			// A run-over at speed 0.2 scores nothing; at 0.5 it scores 250.
			play.host.Collide(tank, lit[0], 0.2f, true);
			Assert.Equal("0000", play.Score);
			play.host.Collide(tank, lit[0], 0.5f, true);
			Assert.Equal("0250", play.Score);
			// Hitting the bullseye child also scores 250, since the score rises from 0250 to 0500,
			// and leaves two of four targets.
			play.host.Collide(tank, lit[1].transform.FindChild("Tank Target Bullseyes").gameObject, 0.5f, true);
			Assert.Equal("0500", play.Score);
			Assert.Contains("[text] Instruction: 2 targets left", play.Output);
			// The count covers both crash clips, so the floor hit must add exactly one line
			// whichever clip plays.
			int crashes = play.Count("[sound] Tank Game tankCollisionAudioClips 0") + play.Count("[sound] Tank Game tankCollisionAudioClips 1");
			play.Run("collide Tank Floor 1");
			Assert.Equal(crashes + 1, play.Count("[sound] Tank Game tankCollisionAudioClips 0") + play.Count("[sound] Tank Game tankCollisionAudioClips 1"));
		}
	}

	[Fact]
	public void RespawnCostsAHundredButNotThroughTheDoorMask()
	{
		using (Play play = new Play())
		{
			play.Open(2);
			List<GameObject> lit = Round(play, "Easy");
			Transform tank = play.scene.tank.tank;
			Vector3 start = tank.position;
			play.Run("key R", "wait 0.05");
			// A respawn at a score of zero keeps it at 0000.
			Assert.Equal("0000", play.Score);
			play.host.Collide(tank.gameObject, lit[0], 1f, true);
			tank.position = new Vector3(31f, 0.05f, 2f);
			play.Run("key R", "wait 0.05");
			// The run-over gave 250, and key R costs 100 and puts the tank back at its start.
			Assert.Equal("0150", play.Score);
			Assert.Equal(start, tank.position);
			play.Run("tap TankManager RibbonButtonTap");
			// The ribbon button also costs 100, taking 150 to 50.
			Assert.Equal("0050", play.Score);
			tank.position = new Vector3(31f, 0.05f, 2f);
			play.Run("trigger Tank doormaskshell");
			// Respawning through the door mask costs nothing but still returns the tank to its
			// start.
			Assert.Equal("0050", play.Score);
			Assert.Equal(start, tank.position);
			// The assertion requires exactly four yipee lines in the output.
			Assert.Equal(3, play.Count("[sound] Tank Game yipeeAudioClip") - 1);
		}
	}

	[Fact]
	public void LastTargetWinsAndSavesStats()
	{
		using (Play play = new Play())
		{
			play.Open(2);
			List<GameObject> lit = Round(play, "Easy");
			foreach (GameObject target in lit)
			{
				play.host.Collide(play.scene.tank.tank.gameObject, target, 1f, true);
			}
			Assert.Contains("[panel] Sticky Note in", play.Output);
			Assert.Contains("[text] Instruction: Every target is down!", play.Output);
			Assert.Equal(4, JCloudData.GetInt("Tank_Targets"));
			// Four run-overs at 250 each make 1000.
			Assert.Equal(1000, JCloudData.GetInt("Tank_Score"));
			play.Run("tap TankManager StickyContinueButtonTap", "wait 0.1");
			Assert.Equal(4, Lit(play).Count);
			Assert.True(play.scene.tank.gameIsActive);
			// After Continue, one second and then abandon, the targets and score stay the same and
			// the time rises to between 1.2 and 1.35 seconds.
			play.Run("wait 1", "tap TankManager AbandonButtonTap", "wait 1.2");
			Assert.Equal(4, JCloudData.GetInt("Tank_Targets"));
			Assert.InRange(JCloudData.GetFloat("Tank_Time"), 1.2f, 1.35f);
			Assert.Equal(1000, JCloudData.GetInt("Tank_Score"));
			play.Run("tap TankManager SettingsReturnButtonTap", "wait 1.2");
			Assert.Contains("[text] statCValueText: 4", play.Output);
		}
	}

	[Fact]
	public void EndlessNeverWinsAndLightsANewTarget()
	{
		using (Play play = new Play())
		{
			play.Open(2);
			play.Run("tap TankManager SettingsModeEndlessButtonTap");
			List<GameObject> lit = Round(play, "Easy");
			foreach (GameObject target in lit)
			{
				play.host.Collide(play.scene.tank.tank.gameObject, target, 1f, true);
			}
			Assert.DoesNotContain("[panel] Sticky Note in", play.Output);
			Assert.True(play.scene.tank.gameIsActive);
			// In endless mode the hit targets are all gone after 3.5 seconds, and one second later
			// four new ones are lit.
			play.Run("wait 3.5");
			Assert.Empty(Lit(play));
			play.Run("wait 1");
			Assert.Equal(4, Lit(play).Count);
			play.Run("tap TankManager AbandonButtonTap");
			Assert.Equal(4, JCloudData.GetInt("Tank_Targets"));
			Assert.Equal(1000, JCloudData.GetInt("Tank_Score"));
		}
	}
}
