/*
 * Tests for the memory game (book game 0), driven through Play by scripted taps, pointer moves and
 * waits. Each round goes through Round: it picks a mode, starts play, reads each pencil's colour
 * as its index in pencilMaterials while the colours show, then waits until the pencils are grey
 * and input is live. The tests then drag ink pots onto pencils. They check the score text, the
 * captured output lines and the stats saved through JCloudData. Host.Find looks objects up by name
 * across the scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MemoryTests
{
	/// <summary>Plays a round up to live input; gives the pot index of each pencil's colour, read while the lid was open.</summary>
	private static int[] Round(Play play, string mode)
	{
		// The 5-second wait must come before the colours are read, and the read must come before
		// the 7.5-second wait, because the pencils turn grey by the end of the round's countdown.
		play.Run("tap MemoryManager SettingsMode" + mode + "ButtonTap", "tap MemoryManager SettingsPlayButtonTap", "wait 5");
		List<int> colours = new List<int>();
		foreach (Renderer pencil in Host.Find("pencils").GetComponentsInChildren<Renderer>())
		{
			// IndexOf gives -1 when a pencil's material is not one of the colour materials, so
			// tests that assert no -1 prove every pencil showed a real colour.
			colours.Add(Array.IndexOf(play.scene.memory.pencilMaterials, pencil.sharedMaterial));
		}
		play.Run("wait 7.5");
		return colours.ToArray();
	}

	[Fact]
	public void SettingsDeskSetsDifficultyAndReturnGoesBack()
	{
		using (Play play = new Play())
		{
			play.Open(0);
			// Hard is tapped only to check its instructions text; Normal then replaces it before
			// the round.
			play.Run("tap MemoryManager SettingsModeHardButtonTap");
			Assert.Contains("[text] Memory settingsInstructionsText: Ten pencils in eight colours.", play.Output);
			play.Run("tap MemoryManager SettingsModeNormalButtonTap");
			// Normal deals six pencils, read here as six colour indices.
			Assert.Equal(6, Round(play, "Normal").Length);
			play.Run("tap MemoryManager AbandonButtonTap", "wait 1.5", "tap MemoryManager SettingsReturnButtonTap", "wait 1.5");
			Assert.Contains("[animation] Main Camera: Camera From Main Menu To Memory", play.Output);
			Assert.Equal(new Vector3(0f, 1.5f, -1.5f), Camera.main.transform.position);
			Assert.True(play.scene.bookMenu.renderCamera.enabled);
			// The 6 shown here matches the six pencils of the abandoned Normal round.
			Assert.Contains("[text] statCValueText: 6", play.Output);
		}
	}

	[Fact]
	public void RoundRevealsColoursCountsDownThenGreysThePencils()
	{
		using (Play play = new Play())
		{
			play.Open(0);
			int[] colours = Round(play, "Easy");
			Assert.DoesNotContain(-1, colours);
			string output = play.Output;
			int close = output.IndexOf("[animation] top: Pencil Box Close");
			int six = output.IndexOf("Remember the colours: 6 seconds left");
			int one = output.IndexOf("Remember the colours: 1 second left");
			int grey = output.IndexOf("[material] pencil_0: Grey Pencil");
			// The lid closes first, then the countdown runs from 6 seconds down to 1 second, and
			// only after that does pencil_0 turn grey.
			Assert.True(close < six && six < one && one < grey);
			Assert.True(play.scene.memory.gameIsActive);
			Assert.Contains("[text] Instruction: Drag the ink onto the pencils.", output);
		}
	}

	[Fact]
	public void InkScoresRightAndWrongColoursNeverBelowZero()
	{
		using (Play play = new Play())
		{
			play.Open(0);
			int[] colours = Round(play, "Easy");
			// Any pot other than the right one works. For example, colour 7 gives (7 + 1) % 8 = 0,
			// so the index stays within the eight pots.
			int wrong = (colours[0] + 1) % 8;
			play.Drag("inkpot_" + wrong, "pencil_0");
			// The -100 overlay is shown, but the score stays at 0000 instead of going negative.
			Assert.Equal("0000", play.Score);
			Assert.Contains("[text] Overlay Points: -100", play.Output);
			Assert.Contains("[sound] Memory inkInvalidAudioClip", play.Output);
			play.Drag("inkpot_" + colours[0], "pencil_0");
			Assert.Equal("1000", play.Score);
			Assert.Same(play.scene.memory.pencilMaterials[colours[0]], Host.Find("pencil_0").renderer.sharedMaterial);
			Assert.Contains("[text] Overlay Points: +1000", play.Output);
			play.Drag("inkpot_" + wrong, "pencil_1");
			// The wrong pot may happen to be pencil_1's colour. Then it scores +1000 for 2000;
			// otherwise -100 brings 1000 down to 0900.
			Assert.Equal(colours[1] == wrong ? "2000" : "0900", play.Score);
			// A drop on the table leaves no ink drop behind and does not change the score.
			play.Drag("inkpot_" + colours[2], "Table");
			Assert.Null(Host.Find("Ink Drop(Clone)"));
			Assert.Equal(colours[1] == wrong ? "2000" : "0900", play.Score);
		}
	}

	[Fact]
	public void HoverOverlayOnlyOnAGreyPencil()
	{
		using (Play play = new Play())
		{
			play.Open(0);
			int[] colours = Round(play, "Easy");
			play.Drag("inkpot_" + colours[0], "pencil_0");
			// The drag starts on a pot and is held over pencil_1, which is still grey; its second
			// material is the hover overlay.
			play.Run("pointer inkpot_0", "press", "wait 0.1", "pointer pencil_1", "wait 0.1");
			Assert.Equal(2, Host.Find("pencil_1").renderer.sharedMaterials.Length);
			// Moving over pencil_0, already coloured, shows no overlay there and takes the overlay
			// off pencil_1.
			play.Run("pointer pencil_0", "wait 0.1");
			Assert.Single(Host.Find("pencil_0").renderer.sharedMaterials);
			Assert.Single(Host.Find("pencil_1").renderer.sharedMaterials);
			play.Run("release", "wait 0.05");
		}
	}

	[Fact]
	public void AllPencilsRightWinsAndSavesStats()
	{
		using (Play play = new Play())
		{
			play.Open(0);
			int[] colours = Round(play, "Easy");
			for (int i = 0; i < colours.Length; i++)
			{
				play.Drag("inkpot_" + colours[i], "pencil_" + i);
			}
			Assert.Contains("[panel] Sticky Note in", play.Output);
			Assert.Contains("[blur] on", play.Output);
			Assert.Contains("[text] Instruction: Well done, every pencil is right!", play.Output);
			// Four right pencils at 1000 each make 4000.
			Assert.Equal(4000, JCloudData.GetInt("Memory_Score"));
			Assert.Equal(4, JCloudData.GetInt("Memory_Colors"));
			Assert.False(play.scene.memory.gameIsActive);
			play.Run("tap MemoryManager StickyContinueButtonTap");
			Assert.Contains("[blur] off", play.Output);
			// Continue starts a new round; 12.5 seconds covers Round's 5 + 7.5 seconds until input
			// is live again.
			play.Run("wait 12.5");
			Assert.True(play.scene.memory.gameIsActive);
			play.Run("tap MemoryManager StickyStopButtonTap", "wait 1.5");
			Assert.False(play.scene.memory.gameIsActive);
			Assert.Contains("[panel] Bottom Panel out", play.Output);
		}
	}

	[Fact]
	public void EndlessCarriesScoreAndTimeIntoTheNextRound()
	{
		using (Play play = new Play())
		{
			play.Open(0);
			play.Run("tap MemoryManager SettingsModeEndlessButtonTap");
			int[] colours = Round(play, "Easy");
			for (int i = 0; i < colours.Length; i++)
			{
				play.Drag("inkpot_" + colours[i], "pencil_" + i);
			}
			// In endless mode a win shows no sticky note, but the colour stat is still saved.
			Assert.DoesNotContain("[panel] Sticky Note in", play.Output);
			Assert.Equal(4, JCloudData.GetInt("Memory_Colors"));
			play.Run("wait 5");
			colours = new int[4];
			for (int i = 0; i < 4; i++)
			{
				// Round is not reused here, because the next round starts on its own. Easy mode
				// has four pencils, so only pencil_0 to pencil_3 are read.
				colours[i] = Array.IndexOf(play.scene.memory.pencilMaterials, Host.Find("pencil_" + i).renderer.sharedMaterial);
			}
			play.Run("wait 7.5");
			play.Drag("inkpot_" + colours[0], "pencil_0");
			// The 4000 from the first round carries over, and one right pencil adds 1000.
			Assert.Equal("5000", play.Score);
			Assert.NotEqual("00:00", play.scene.bottomPanel.timeText.Text);
			play.Run("tap MemoryManager AbandonButtonTap");
			Assert.InRange(JCloudData.GetFloat("Memory_Time"), 1.5f, 2.5f);
		}
	}

	[Fact]
	public void HardModeDealsTenPencilsFromEightColours()
	{
		using (Play play = new Play())
		{
			play.Open(0);
			int[] colours = Round(play, "Hard");
			Assert.Equal(10, colours.Length);
			Assert.DoesNotContain(-1, colours);
			// Ten pencils from eight colours can repeat, so the count of distinct colours only has
			// to lie between 1 and 8.
			Assert.InRange(new HashSet<int>(colours).Count, 1, 8);
		}
	}

	[Fact]
	public void AbandonAddsTimeAndEveryPencil()
	{
		using (Play play = new Play())
		{
			play.Open(0);
			int[] colours = Round(play, "Easy");
			play.Drag("inkpot_" + colours[0], "pencil_0");
			play.Run("wait 2", "tap MemoryManager AbandonButtonTap");
			// All four dealt pencils count towards the colour stat, though only one was inked.
			Assert.Equal(4, JCloudData.GetInt("Memory_Colors"));
			Assert.Equal(1000, JCloudData.GetInt("Memory_Score"));
			Assert.InRange(JCloudData.GetFloat("Memory_Time"), 2f, 4f);
			// After leaving, the screen goes back to the system sleep setting and an ad is
			// scheduled.
			Assert.Equal(SleepTimeout.SystemSetting, Screen.sleepTimeout);
			Assert.Contains("[ad] in 10 s", play.Output);
		}
	}

	[Fact]
	public void InkBumpMapScrolls()
	{
		using (Play play = new Play())
		{
			// No game is opened; the ink surface scrolls from the start.
			Material ink = Host.Find("Ink Surface").renderer.sharedMaterial;
			Vector2 before = ink.GetTextureOffset("_BumpMap");
			play.Run("wait 1");
			Vector2 after = ink.GetTextureOffset("_BumpMap");
			// One second moves the bump map offset by 1 in x and 0.5 in y, checked to two
			// decimals.
			Assert.Equal(1f, after.x - before.x, 2);
			Assert.Equal(0.5f, after.y - before.y, 2);
		}
	}
}
