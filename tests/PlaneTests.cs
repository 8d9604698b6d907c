/*
 * Tests for the plane game (book game 3), run through Play. Lit returns the active star objects
 * that carry colliders, so collected stars drop out of the count. Round picks a mode, starts play
 * and waits 1.2 seconds. Fly moves the plane forward and runs exactly one fixed physics step, so
 * the game sees that distance as the plane's speed for the step. Stars, respawns and crashes are
 * faked with trigger and collide commands, and the tests then check the score, the output and the
 * saved stats.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PlaneTests
{
	private static List<GameObject> Lit(Play play)
	{
		// GetComponentsInChildren without includeInactive skips inactive objects, so only stars
		// still lit are counted.
		return Play.Lit<Collider>(play.scene.plane.stars);
	}

	private static void Round(Play play, string mode)
	{
		play.Run("tap PlaneManager SettingsMode" + mode + "ButtonTap", "tap PlaneManager SettingsPlayButtonTap", "wait 1.2");
	}

	/// <summary>One physics step in which the plane has flown that far forward.</summary>
	private static void Fly(Play play, float distance)
	{
		Transform plane = play.scene.plane.plane;
		plane.position += plane.forward * distance;
		// One fixed step, so a velocity change measured afterwards is exactly one step's worth.
		PlayerLoop.Frame(Time.fixedDeltaTime);
	}

	[Fact]
	public void DifficultySetsTheStarCount()
	{
		using (Play play = new Play())
		{
			play.Open(3);
			string[] modes = { "Easy", "Normal", "Hard" };
			// Easy, Normal and Hard light 4, 6 and 10 stars. Each round is abandoned before the
			// next mode is picked.
			int[] counts = { 4, 6, 10 };
			for (int i = 0; i < modes.Length; i++)
			{
				Round(play, modes[i]);
				Assert.Equal(counts[i], Lit(play).Count);
				play.Run("tap PlaneManager AbandonButtonTap", "wait 1.2");
			}
			play.Run("tap PlaneManager SettingsModeEndlessButtonTap");
			Assert.Contains("[text] Plane Game settingsInstructionsText: Stars keep coming. Steer with the joystick.", play.Output);
		}
	}

	[Fact]
	public void FlightFollowsSpeedAndTheJoystick()
	{
		using (Play play = new Play())
		{
			play.Open(3);
			Round(play, "Easy");
			Assert.Same(play.scene.plane.plane, play.scene.cameraManager.followTarget);
			Assert.Equal(CameraManager.CameraMode.FREE, play.scene.cameraManager.followCameraMode);
			Rigidbody body = play.scene.plane.planeRigidbody;
			// With velocity zeroed first, the velocity afterwards is only what one step adds: (0,
			// 9.81, 2.25) times the fixed step.
			body.velocity = Vector3.zero;
			Fly(play, 0.01f);
			Assert.Equal(new Vector3(0f, 9.81f, 2.25f) * Time.fixedDeltaTime, body.velocity);
			play.Run("wait 0.01");
			// After that flight the engine pitch is 1.75 and the propeller blur is half
			// transparent.
			Assert.Equal(1.75f, play.scene.plane.planeEngineAudioSource.pitch, 3);
			Assert.Equal(0.5f, play.scene.plane.planePropellerTrickMaterial.color.a, 3);
			// Dragging from (200, 200) to (200, 300) moves the joystick straight up by 100 pixels.
			play.Run("pointer 200 200", "press", "wait 0.1", "pointer 200 300", "wait 0.1");
			body.angularVelocity = Vector3.zero;
			Fly(play, 0.01f);
			// The pitch turn added in one step is expected to be 0.75 × 0.015 × the fixed step
			// about the x axis.
			Assert.Equal(0.75f * 0.015f * Time.fixedDeltaTime, body.angularVelocity.x, 5);
		}
	}

	[Fact]
	public void SlowPlaneBarelyRolls()
	{
		using (Play play = new Play())
		{
			play.Open(3);
			Round(play, "Easy");
			play.Run("pointer 200 200", "press", "wait 0.1", "pointer 300 200", "wait 0.1");
			Transform plane = play.scene.plane.plane;
			Vector3 before = plane.up;
			Fly(play, 0.001f);
			// The angle between the up vectors before and after, in degrees, is asin of their
			// cross product's length.
			float slow = Mathf.Rad2Deg * (float)System.Math.Asin(Vector3.Cross(before, plane.up).magnitude);
			before = plane.up;
			Fly(play, 0.01f);
			float fast = Mathf.Rad2Deg * (float)System.Math.Asin(Vector3.Cross(before, plane.up).magnitude);
			// With the joystick pushed right, a step of 0.001 gives a roll of 0.001° to 0.05°, and
			// a step of 0.01 gives 1° to 2°.
			Assert.InRange(slow, 0.001f, 0.05f);
			Assert.InRange(fast, 1f, 2f);
		}
	}

	[Fact]
	public void StarsScoreAndCountDownAndRespawnCosts()
	{
		using (Play play = new Play())
		{
			play.Open(3);
			Round(play, "Easy");
			play.Run("trigger \"Toy Plane\" Star", "trigger \"Toy Plane\" Star", "trigger \"Toy Plane\" Star");
			// Three of the four Easy stars give 3000 and leave one.
			Assert.Equal("3000", play.Score);
			Assert.Contains("[text] Instruction: 1 star left", play.Output);
			play.Run("key R", "wait 0.05", "tap PlaneManager RibbonButtonTap");
			// Key R and the ribbon button are two respawns at 100 each, so 3000 falls to 2800.
			Assert.Equal("2800", play.Score);
			play.scene.plane.plane.position = Vector3.zero;
			play.Run("trigger \"Toy Plane\" doormaskshell");
			Assert.Equal("2800", play.Score);
			// The door mask sends the plane to (40, 0.1, 0) at no cost.
			Assert.Equal(new Vector3(40f, 0.1f, 0f), play.scene.plane.plane.position);
			play.Run("collide \"Toy Plane\" Floor 1");
			Assert.Contains("[sound] Plane Game planeCollisionAudioClips", play.Output);
		}
	}

	[Fact]
	public void CrashOnWheelsIsSilent()
	{
		using (Play play = new Play())
		{
			play.Open(3);
			Round(play, "Easy");
			// A small box 0.05 below the plane acts as a wheel. Its hit on the floor at speed 1
			// plays no crash sound, unlike the body's hit.
			GameObject wheel = Scene.Make("Wheel", play.scene.plane.plane, 0f, -0.05f, 0f);
			Scene.Box(wheel, 0.02f, 0.02f, 0.02f);
			play.host.Collide(wheel, Host.Find("Floor"), 1f, true);
			Assert.DoesNotContain("[sound] Plane Game planeCollisionAudioClips", play.Output);
		}
	}

	[Fact]
	public void EndlessLightsAnotherStar()
	{
		using (Play play = new Play())
		{
			play.Open(3);
			play.Run("tap PlaneManager SettingsModeEndlessButtonTap");
			Round(play, "Hard");
			for (int i = 0; i < 7; i++)
			{
				play.Run("trigger \"Toy Plane\" Star");
			}
			// Seven of ten Hard stars collected leaves three lit; 4.1 seconds later all ten are
			// lit again.
			Assert.Equal(3, Lit(play).Count);
			play.Run("wait 4.1");
			Assert.Equal(10, Lit(play).Count);
			Assert.Contains("[text] Instruction: Collect as many stars as you can!", play.Output);
		}
	}

	[Fact]
	public void LastStarWinsAndSavesStats()
	{
		using (Play play = new Play())
		{
			play.Open(3);
			Round(play, "Easy");
			// A respawn at a score of zero leaves the score at zero, so the four stars still give
			// exactly 4000.
			play.Run("wait 2", "key R", "wait 0.05");
			for (int i = 0; i < 4; i++)
			{
				play.Run("trigger \"Toy Plane\" Star");
			}
			Assert.Contains("[panel] Sticky Note in", play.Output);
			Assert.Contains("[text] Instruction: Every star is collected!", play.Output);
			Assert.Equal(4, JCloudData.GetInt("Plane_Stars"));
			Assert.Equal(4000, JCloudData.GetInt("Plane_Score"));
			Assert.InRange(JCloudData.GetFloat("Plane_Time"), 2f, 2.5f);
			play.Run("tap PlaneManager StickyContinueButtonTap", "wait 0.1");
			Assert.Equal(4, Lit(play).Count);
			play.Run("trigger \"Toy Plane\" Star", "tap PlaneManager AbandonButtonTap", "wait 1.2");
			// Stats gather across Continue: a fifth star makes 5 and 5000, while the saved time
			// grows only a little.
			Assert.Equal(5, JCloudData.GetInt("Plane_Stars"));
			Assert.Equal(5000, JCloudData.GetInt("Plane_Score"));
			Assert.InRange(JCloudData.GetFloat("Plane_Time"), 2f, 2.6f);
			play.Run("tap PlaneManager SettingsReturnButtonTap", "wait 1.2");
			Assert.Contains("[text] statCValueText: 5", play.Output);
		}
	}
}
