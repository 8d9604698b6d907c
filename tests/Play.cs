using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh scene from the host, with a cloud file of its own and what it prints captured. A script
/// exception printed by the player loop fails the test.
/// </summary>
public sealed class Play : IDisposable
{
	public readonly Host host;
	private readonly StringWriter output = new StringWriter();
	private readonly TextWriter console = Console.Out;
	private readonly string cloudFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".jcloud");

	public Play()
	{
		Environment.SetEnvironmentVariable("JCLOUDDATA_FILE", this.cloudFile);
		Console.SetOut(this.output);
		this.host = new Host();
		this.host.Wait(0.1f);
	}

	public Scene scene
	{
		get { return this.host.scene; }
	}

	public string Score
	{
		get { return this.scene.bottomPanel.scoreText.Text; }
	}

	public string Output
	{
		get { return this.output.ToString(); }
	}

	public void Run(params string[] lines)
	{
		foreach (string line in lines)
		{
			this.host.Run(line);
		}
	}

	/// <summary>The active objects under the root that carry that component: lit targets or stars.</summary>
	public static List<GameObject> Lit<T>(Transform root) where T : Component
	{
		List<GameObject> lit = new List<GameObject>();
		foreach (T part in root.GetComponentsInChildren<T>())
		{
			lit.Add(part.gameObject);
		}
		return lit;
	}

	/// <summary>Turns the book to the game's spread and plays it: the camera flies to its desk.</summary>
	public void Open(int game)
	{
		this.Run("tap BookMenu GoToGame" + game, "wait 3.5", "tap BookMenu PlayGame", "wait 1.5");
	}

	/// <summary>Presses on one object, drags to another and releases there.</summary>
	public void Drag(string from, string to)
	{
		this.Run("pointer " + from, "press", "wait 0.1", "pointer " + to, "wait 0.1", "release", "wait 0.05");
	}

	/// <summary>How many printed lines are exactly this one.</summary>
	public int Count(string line)
	{
		return Array.FindAll(this.Output.Split('\n'), printed => printed.TrimEnd('\r') == line).Length;
	}

	public void Dispose()
	{
		Console.SetOut(this.console);
		File.Delete(this.cloudFile);
		Assert.DoesNotContain("[exception]", this.Output);
	}
}
