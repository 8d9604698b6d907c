using UnityEngine;

/// <summary>
/// Holds the five games in book order (0 Memory, 1 Whiteboard, 2 Tank, 3 Plane, 4 Labyrinth),
/// remembers the one being played, and relays pause, resume and lost render textures.
/// </summary>
public class GameManager : MonoBehaviour
{
	public static GameManager instance;
	public Game[] gameArray;
	public BookMenu bookMenu;
	private Game currentGame;

	private void Awake()
	{
		GameManager.instance = this;
	}

	public void GameDidStart(int gameIndex)
	{
		this.currentGame = this.gameArray[gameIndex];
		this.currentGame.DidPickGameFromMenu();
	}

	/// <summary>
	/// The game has saved its stats, so the book is redrawn to show the new totals.
	/// </summary>
	public void GameDidEnd()
	{
		this.currentGame = null;
		this.bookMenu.Refresh();
	}

	public void PauseButtonTap()
	{
		Time.timeScale = 0f;
		if (this.currentGame != null)
		{
			this.currentGame.DidPauseGame();
		}
	}

	public void ResumeButtonTap()
	{
		Time.timeScale = 1f;
		if (this.currentGame != null)
		{
			this.currentGame.DidUnpauseGame();
		}
	}

	/// <summary>
	/// Render textures lose their content while the application is in the background, so every
	/// object that draws into one is told when it comes back.
	/// </summary>
	private void OnApplicationPause(bool paused)
	{
		if (paused)
		{
			return;
		}
		foreach (GameObject sceneObject in (GameObject[])Object.FindObjectsOfType(typeof(GameObject)))
		{
			sceneObject.SendMessage("DidInvalidateRenderTextures", SendMessageOptions.DontRequireReceiver);
		}
	}
}
