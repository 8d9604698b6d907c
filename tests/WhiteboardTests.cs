/*
 * Tests for the whiteboard (book game 1), run through Play. Tools are picked and drawn with by
 * pointer commands aimed at screen points. Board turns a board position into a screen point
 * through the main camera, so tests can aim at the board by its own coordinates. DrawMaterial
 * reads the PaintManager's private draw material by reflection, showing which brush texture and
 * colour are in use. The tests check tool placement, audio, painted texture content and the saved
 * drawing stats.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

public class WhiteboardTests
{
	private static void Tap(Play play, string target)
	{
		// A tap is a press and release at one spot, each followed by a short wait.
		play.Run("pointer " + target, "press", "wait 0.05", "release", "wait 0.05");
	}

	/// <summary>Where the board's face is seen at that point of the board (0 to 1 across and up).</summary>
	private static string Board(float u, float v)
	{
		// u spans x 19 to 21 and v spans y 0.5 to 1.5, just in front of z 0. For example, (0.75,
		// 0.5) gives (20.5, 1, -0.01).
		Vector3 seen = Camera.main.WorldToScreenPoint(new Vector3(19f + 2f * u, 0.5f + v, -0.01f));
		// The invariant culture keeps a dot as the decimal mark in the pointer command.
		return seen.x.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + seen.y.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	private static Material DrawMaterial(Play play)
	{
		return (Material)typeof(PaintManager).GetField("drawMaterial", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(play.scene.whiteboard);
	}

	[Fact]
	public void TapPicksAToolThatFollowsThePointerClampedToTheBoard()
	{
		using (Play play = new Play())
		{
			play.Open(1);
			GameObject eraser = Host.Find("Eraser");
			Tap(play, "Eraser");
			Assert.Same(play.scene.whiteboard.eraserBrushTexture, DrawMaterial(play).mainTexture);
			Assert.Same(play.scene.whiteboard.eraserAudioClip, eraser.audio.clip);
			play.Run("pointer " + Board(0.75f, 0.5f), "wait 0.5");
			// The eraser follows to 0.01 in front of the aimed point (20.5, 1).
			Assert.InRange(Vector3.Distance(new Vector3(20.5f, 1f, -0.02f), eraser.transform.position), 0f, 0.01f);
			play.Run("pointer 0 768", "wait 0.5");
			// A point far off the board clamps the eraser to local (0.925, 0.475, 0).
			Assert.Equal(new Vector3(0.925f, 0.475f, 0f), eraser.transform.localPosition);
			Tap(play, "marker_blue");
			// Picking the marker takes the audio off the eraser and gives a blue, marker-textured
			// brush.
			Assert.Null(eraser.audio);
			Assert.Equal(new Color(0f, 0f, 1f), DrawMaterial(play).color);
			Assert.Same(play.scene.whiteboard.markerBrushTexture, DrawMaterial(play).mainTexture);
		}
	}

	[Fact]
	public void TapOnTheHeldToolChangesNothingAndPutBackRestoresThePose()
	{
		using (Play play = new Play())
		{
			play.Open(1);
			GameObject marker = Host.Find("marker_red");
			Vector3 start = marker.transform.position;
			Quaternion pose = marker.transform.rotation;
			Tap(play, "marker_red");
			AudioSource sound = marker.audio;
			// Just below the board's lower edge (y 0.499 against 0.5), so the tap there reaches
			// the held marker.
			Vector3 edge = Camera.main.WorldToScreenPoint(new Vector3(20f, 0.499f, -0.01f));
			play.Run("pointer " + edge.x + " " + edge.y, "wait 0.5", "press", "wait 0.05", "release", "wait 0.05");
			Assert.Same(sound, marker.audio);
			Assert.NotEqual(start, marker.transform.position);
			Tap(play, "\"Put Back Area\"");
			// Put Back Area restores the starting pose, removes the audio and clears the brush
			// texture.
			Assert.Equal(start, marker.transform.position);
			Assert.Equal(pose, marker.transform.rotation);
			Assert.Null(marker.audio);
			Assert.Null(DrawMaterial(play).mainTexture);
		}
	}

	[Fact]
	public void DrawingPaintsAlongTheStrokeAndTheSoundFollowsItsSpeed()
	{
		using (Play play = new Play())
		{
			play.Open(1);
			Texture board = play.scene.whiteboard.boardCollider.renderer.material.mainTexture;
			Tap(play, "marker_red");
			AudioSource sound = Host.Find("marker_red").audio;
			play.Run("pointer " + Board(0.25f, 0.5f), "press", "wait 0.02");
			// Pressing paints 4 entries. A move of 0.05 across then adds 9 × 4 more, for 40 in
			// all.
			Assert.Equal(4, board.content.Count);
			Assert.Equal(1f, sound.pitch);
			Assert.True(sound.isPlaying);
			play.Run("pointer " + Board(0.3f, 0.5f), "wait 0.02");
			// The expected pitch rises with the stroke, to 0.75 + 0.05 × 10.
			Assert.Equal(0.75f + 0.05f * 10f, sound.pitch, 3);
			Assert.Equal(4 + 9 * 4, board.content.Count);
			play.Run("wait 0.05");
			// After 0.05 seconds with no movement the sound stops.
			Assert.False(sound.isPlaying);
			play.Run("release", "wait 0.05");
			board.content.Clear();
			// Resuming from a pause repaints all 40 entries into the cleared texture.
			play.Run("tap GameManager OnApplicationPause false");
			Assert.Equal(40, board.content.Count);
		}
	}

	[Fact]
	public void LeavingAddsTimeAndLengthsShownInCentimetres()
	{
		using (Play play = new Play())
		{
			play.Open(1);
			Tap(play, "marker_red");
			play.Run("pointer " + Board(0.2f, 0.5f), "press", "wait 0.02", "pointer " + Board(0.6f, 0.5f), "wait 0.02", "release", "wait 1");
			Tap(play, "Eraser");
			play.Run("pointer " + Board(0.5f, 0.5f), "press", "wait 0.02", "release", "wait 0.05");
			play.Run("tap PaintManager SettingsReturnButtonTap");
			// An eraser press with no movement records 0.01, so the drawn total is 0.01 plus 4 for
			// the stroke from 0.2 to 0.6, shown as 4 cm.
			Assert.Equal(0.01f + 4f, JCloudData.GetFloat("Whiteboard_Drawn"), 3);
			Assert.Equal(0.01f, JCloudData.GetFloat("Whiteboard_Erased"), 5);
			Assert.InRange(JCloudData.GetFloat("Whiteboard_Time"), 1f, 2f);
			Assert.Contains("[text] statBValueText: 4 cm", play.Output);
			Assert.Contains("[panel] Top Left Panel out", play.Output);
			Assert.Contains("[panel] Top Right Panel out", play.Output);
			play.Run("wait 1.5", "tap BookMenu PlayGame", "wait 1.5", "wait 3", "tap PaintManager AbandonButtonTap");
			Assert.Equal(0.01f + 4f, JCloudData.GetFloat("Whiteboard_Drawn"), 3);
			// Reopening and abandoning adds time but no drawing, so the time builds to 4 to 5.5
			// seconds.
			Assert.InRange(JCloudData.GetFloat("Whiteboard_Time"), 4f, 5.5f);
			Assert.Contains("[ad] in 10 s", play.Output);
		}
	}
}
