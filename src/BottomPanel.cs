using UnityEngine;

/// <summary>
/// The bottom panel of a running game: its instruction, its time and its score.
/// </summary>
public class BottomPanel : MonoBehaviour
{
	public UIPanel panel;
	public SpriteText instructionText;
	public SpriteText timeText;
	public SpriteText scoreText;

	public void SetInstruction(string instruction)
	{
		this.instructionText.Text = instruction;
	}

	public void SetTime(string time)
	{
		this.timeText.Text = time;
	}

	public void SetScore(string score)
	{
		this.scoreText.Text = score;
	}
}
