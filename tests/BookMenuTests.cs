/*
 * Drives the book menu through a Play harness: taps, waits and pointer moves go as command strings
 * to play.Run, while play.host.Wait and PlayerLoop.Frame advance time directly. Results are read
 * from the printed output, where the stubs log texts, panels, sounds and animations as tagged
 * lines that play.Count counts and play.Output holds, and from state such as the book's page and
 * turn, the main camera UI flag, Screen.sleepTimeout, Time and JCloudData. The pages seen here run
 * from 1 for the main menu to 8 for the credits, with game n on page n + 2.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using Xunit;

public class BookMenuTests
{
	[Fact]
	public void StartDrawsTheMainMenuOneFrameLater()
	{
		using (Play play = new Play())
		{
			Host host = new Host();
			// After the first frame the title has been printed once; a second frame prints it
			// again, so the count goes from 1 to 2 while the book stays on page 1.
			PlayerLoop.Frame(Host.FrameTime);
			Assert.Equal(1, play.Count("[text] mainMenuTitleText: The Toy Book"));
			PlayerLoop.Frame(Host.FrameTime);
			Assert.Equal(2, play.Count("[text] mainMenuTitleText: The Toy Book"));
			Assert.Equal(1, host.scene.bookMenu.book.page);
		}
	}

	[Fact]
	public void FlipTurnsPageByPageDrawingEachSpread()
	{
		using (Play play = new Play())
		{
			MegaBook book = play.scene.bookMenu.book;
			play.Run("tap BookMenu GoToGame2");
			// Half a second into the flip from page 1 toward page 4, the main camera UI is off and
			// page1 is shown, so the next tap is refused with a host message.
			play.host.Wait(0.5f);
			Assert.False(GUICameraManager.instance.mainCameraUIEnabled);
			Assert.True(play.scene.bookMenu.page1.enabled);
			play.Run("tap BookMenu GoToGame0");
			Assert.Contains("[host] main camera UI is off: tap ignored", play.Output);
			play.host.Wait(2f);
			// Going from page 1 to page 4 passes three pages, hence three flip sounds, and the
			// turn is back at 0 once the book rests.
			Assert.Equal(4, book.page);
			Assert.Equal(0f, book.turn);
			Assert.True(GUICameraManager.instance.mainCameraUIEnabled);
			Assert.False(play.scene.bookMenu.page1.enabled);
			Assert.Equal(3, play.Count("[sound] Page Flip"));
			string output = play.Output;
			// Each spread's title is printed as its page comes up, so Memory, Whiteboard and Tank
			// appear in that order.
			Assert.True(output.IndexOf("[text] gameTitleText: Memory") < output.IndexOf("[text] gameTitleText: Whiteboard"));
			Assert.True(output.IndexOf("[text] gameTitleText: Whiteboard") < output.LastIndexOf("[text] gameTitleText: Tank"));
			Assert.Contains("[text] statCTitleText: Targets down", output);
			int[] pages = new int[6];
			// Starting from page 4, each tap is given 5 seconds: Next goes to 5, Previous to 4,
			// Settings to 7, Previous to 6, Credits to 8 and Main Menu to 1.
			string[] taps = { "GoToNext", "GoToPrevious", "GoToSettings", "GoToPrevious", "GoToCredits", "GoToMainMenu" };
			for (int i = 0; i < taps.Length; i++)
			{
				play.Run("tap BookMenu " + taps[i]);
				play.host.Wait(5f);
				pages[i] = book.page;
			}
			Assert.Equal(new int[] { 5, 4, 7, 6, 8, 1 }, pages);
			Assert.Contains("[text] settingsSleepTitleText: Screen sleep", play.Output);
		}
	}

	[Fact]
	public void FartherPagesFlipFaster()
	{
		using (Play play = new Play())
		{
			play.Run("tap BookMenu GoToNext");
			// A single-page flip is not done after 0.9 seconds, yet six pages, from 2 to 8, are
			// passed in 4.5 seconds; at 0.9 seconds a page they would take 5.4.
			play.host.Wait(0.9f);
			Assert.Equal(1, play.scene.bookMenu.book.page);
			play.host.Wait(4f);
			play.Run("tap BookMenu GoToCredits");
			play.host.Wait(4.5f);
			Assert.Equal(8, play.scene.bookMenu.book.page);
		}
	}

	[Fact]
	public void OneLargeFrameStepPassesSeveralPages()
	{
		using (Play play = new Play())
		{
			play.Run("tap BookMenu GoToGame4");
			PlayerLoop.Frame(Host.FrameTime);
			// One ordinary frame starts the flip, then a single 3-second frame carries the book
			// the whole way from page 1 to page 6 and leaves the turn at 0.
			PlayerLoop.Frame(3f);
			Assert.Equal(6, play.scene.bookMenu.book.page);
			Assert.Equal(0f, play.scene.bookMenu.book.turn);
			Assert.Contains("[text] gameTitleText: Labyrinth", play.Output);
		}
	}

	[Fact]
	public void StatsPageShowsTheCloudTotalsAndTheNewOnesAfterAGame()
	{
		using (Play play = new Play())
		{
			play.Run("tap BookMenu GoToGame1", "wait 2", "tap BookMenu PlayGame", "wait 1.5");
			Assert.True(play.scene.whiteboard.gameIsActive);
			// The 65 seconds waited in the game show as 01:05; the stored time may be up to a
			// second more, which allows for time counted around that wait.
			play.host.Wait(65f);
			play.Run("tap PaintManager SettingsReturnButtonTap");
			Assert.Contains("[text] statAValueText: 01:05", play.Output);
			Assert.InRange(JCloudData.GetFloat("Whiteboard_Time"), 65f, 66f);
		}
	}

	[Fact]
	public void StatValuesAreMinutesAndSecondsFromTheCloud()
	{
		using (Play play = new Play())
		{
			// Seconds are cut to whole ones but centimetres are rounded: 135.7 s gives 02:15, 6005
			// s gives 100:05 with minutes not capped at 59, and 12.6 gives 13 cm.
			JCloudData.SetFloat("Memory_Time", 135.7f);
			JCloudData.SetFloat("Tank_Time", 6005f);
			JCloudData.SetInt("Tank_Score", 4250);
			JCloudData.SetFloat("Whiteboard_Drawn", 12.6f);
			Assert.Equal("02:15", play.scene.memory.statAValue);
			Assert.Equal("100:05", play.scene.tank.statAValue);
			Assert.Equal("4250", play.scene.tank.statBValue);
			Assert.Equal("13 cm", play.scene.whiteboard.statBValue);
		}
	}

	[Fact]
	public void PlayGameFliesToTheGameThenStartsIt()
	{
		using (Play play = new Play())
		{
			play.Run("tap BookMenu GoToGame1", "wait 2", "tap BookMenu PlayGame", "wait 0.5");
			// Half a second after Play the camera is still flying, so the game is not yet active
			// and both the UI and the book's render camera are off.
			Assert.Contains("[animation] Main Camera: Camera From Main Menu To Whiteboard", play.Output);
			Assert.False(play.scene.whiteboard.gameIsActive);
			Assert.False(GUICameraManager.instance.mainCameraUIEnabled);
			Assert.False(play.scene.bookMenu.renderCamera.enabled);
			play.host.Wait(1f);
			Assert.True(play.scene.whiteboard.gameIsActive);
			Assert.True(GUICameraManager.instance.mainCameraUIEnabled);
			// One more second ends the flight with the game started, the UI back on and the main
			// camera at the whiteboard position.
			Assert.Equal(new Vector3(20f, 1f, -2f), Camera.main.transform.position);
			Assert.Contains("[panel] Top Left Panel in", play.Output);
		}
	}

	[Fact]
	public void PauseAndResumeTheRunningGame()
	{
		using (Play play = new Play())
		{
			play.Run("tap BookMenu GoToGame0", "wait 2", "tap BookMenu PlayGame", "wait 1.5", "tap MemoryManager SettingsPlayButtonTap", "wait 1");
			Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
			play.Run("tap GameManager PauseButtonTap");
			// Pausing sets the time scale to 0 and hands the sleep setting back to the system, so
			// Time.time does not move during the 1-second wait.
			Assert.Equal(0f, Time.timeScale);
			Assert.Equal(SleepTimeout.SystemSetting, Screen.sleepTimeout);
			float time = Time.time;
			play.host.Wait(1f);
			Assert.Equal(time, Time.time);
			play.Run("tap GameManager ResumeButtonTap");
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
		}
	}

	[Fact]
	public void SettingsPageTogglesTheSleepSettingThatGamesGiveBack()
	{
		using (Play play = new Play())
		{
			// Each tap on the sleep button switches between never sleeping and the system's
			// setting, and both the screen and the shown text follow at once.
			play.Run("tap BookMenu GoToSettings", "wait 4", "tap SettingsManager SettingsSleepButtonTap");
			Assert.Equal(SleepTimeout.NeverSleep, SettingsManager.instance.sleepTimeout);
			Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
			Assert.Contains("[text] settingsSleepValueText: Never", play.Output);
			play.Run("tap SettingsManager SettingsSleepButtonTap");
			Assert.Equal(SleepTimeout.SystemSetting, Screen.sleepTimeout);
			Assert.Contains("[text] settingsSleepValueText: As the system sets it", play.Output);
		}
	}

	[Fact]
	public void CreditsPage()
	{
		using (Play play = new Play())
		{
			play.Run("tap BookMenu GoToCredits", "wait 5");
			// Five seconds are enough to reach the credits on page 8.
			Assert.Equal(8, play.scene.bookMenu.book.page);
			Assert.Contains("[text] creditsTitleText: Credits", play.Output);
			Assert.Contains("[text] creditsRightText: Thank you for playing!", play.Output);
		}
	}

	[Fact]
	public void ComingBackFromPauseRedrawsTheBookAndRestoresTheBoard()
	{
		using (Play play = new Play())
		{
			play.Run("tap BookMenu GoToGame1", "wait 2", "tap BookMenu PlayGame", "wait 1.5");
			// Picking the red marker and pressing at 500 500 paints GL vertices into the board's
			// texture content, which is then emptied to stand for a texture lost while paused.
			play.Run("pointer marker_red", "press", "wait 0.1", "release", "wait 0.1", "pointer 500 500", "press", "wait 0.1", "release", "wait 0.1");
			Texture board = play.scene.whiteboard.boardCollider.renderer.material.mainTexture;
			int painted = board.content.Count;
			Assert.True(painted > 0);
			board.content.Clear();
			int drawn = play.Count("[text] statBValueText: 0 cm");
			// Returning from pause refills the board with the same number of vertices and prints
			// the stats again, so the 0 cm count goes up.
			play.Run("tap GameManager OnApplicationPause false");
			Assert.Equal(painted, board.content.Count);
			Assert.True(play.Count("[text] statBValueText: 0 cm") > drawn);
		}
	}

	[Fact]
	public void TextOverlayShowsSignedPointsThenGoes()
	{
		using (Play play = new Play())
		{
			// Positive points get a plus sign, negative ones keep their minus; the overlay sits at
			// the screen point of the world origin with z set to 0 and is gone after 2 seconds.
			GUICameraManager.instance.InstantiateTextOverlay(Vector3.zero, "Great", 1000);
			GUICameraManager.instance.InstantiateTextOverlay(Vector3.zero, "Oops", -100);
			GUICameraManager.instance.InstantiateTextOverlay(Vector3.zero, "Checkpoint", 0);
			Assert.Contains("[text] Overlay Points: +1000", play.Output);
			Assert.Contains("[text] Overlay Points: -100", play.Output);
			GameObject overlay = Host.Find("Text Overlay(Clone)");
			Vector3 seen = Camera.main.WorldToScreenPoint(Vector3.zero);
			Assert.Equal(new Vector3(seen.x, seen.y, 0f), overlay.transform.position);
			play.host.Wait(2f);
			Assert.Null(Host.Find("Text Overlay(Clone)"));
		}
	}

	[Fact]
	public void LocalizeGivesTheKeyWhenTheFileLacksIt()
	{
		// A key missing from the localization file comes back unchanged.
		Assert.Equal("Play", Localization.Localize("BUTTON_PLAY"));
		Assert.Equal("NO_SUCH_KEY", Localization.Localize("NO_SUCH_KEY"));
	}
}
