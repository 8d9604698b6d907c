using UnityEngine;

/// <summary>
/// Base of the five mini-games. The book menu reads the texts and stats that each game gives, and
/// GameManager tells the game on view when it is picked, paused and resumed.
/// </summary>
public abstract class Game : MonoBehaviour
{
	[HideInInspector]
	public bool gameIsActive;

	public abstract string title { get; }
	public abstract string description { get; }
	public abstract int illustrationIndex { get; }
	public abstract string statATitle { get; }
	public abstract string statBTitle { get; }
	public abstract string statCTitle { get; }
	public abstract string statAValue { get; }
	public abstract string statBValue { get; }
	public abstract string statCValue { get; }

	public virtual void DidPickGameFromMenu()
	{
	}

	public virtual void DidPauseGame()
	{
	}

	public virtual void DidUnpauseGame()
	{
	}
}
