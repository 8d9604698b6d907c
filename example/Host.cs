// The host that plays the engine's part: it loads the scene, runs the player loop, and hands the
// player's input and the physics contacts to the scripts, one command a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;

public class Host
{
	public const float FrameTime = 1f / 60f;
	public readonly Scene scene;

	public Host()
	{
		this.scene = Scene.Load();
	}

	/// <summary>Runs the player loop for that much game time at 60 frames a second.</summary>
	public void Wait(float seconds)
	{
		int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
		for (int i = 0; i < frames; i++)
		{
			PlayerLoop.Frame(FrameTime);
		}
	}

	/// <summary>The first active object of that name, else the first of that name.</summary>
	public static GameObject Find(string name)
	{
		GameObject found = null;
		foreach (GameObject candidate in PlayerLoop.AllObjects())
		{
			if (candidate.name == name)
			{
				if (candidate.activeInHierarchy)
				{
					return candidate;
				}
				found = found ?? candidate;
			}
		}
		return found;
	}

	private static float Number(string text)
	{
		return float.Parse(text, CultureInfo.InvariantCulture);
	}

	private static GameObject Named(string name)
	{
		GameObject found = Find(name);
		if (found == null)
		{
			throw new ArgumentException("no object named " + name);
		}
		return found;
	}

	/// <summary>Runs one command line; a line that names nothing known is answered with one line.</summary>
	public void Run(string line)
	{
		int comment = line.IndexOf('#');
		List<string> words = new List<string>();
		foreach (Match match in Regex.Matches(comment < 0 ? line : line.Substring(0, comment), "\"([^\"]*)\"|(\\S+)"))
		{
			words.Add(match.Groups[1].Success ? match.Groups[1].Value : match.Groups[2].Value);
		}
		if (words.Count == 0)
		{
			return;
		}
		try
		{
			this.Command(words);
		}
		catch (Exception exception) when (exception is ArgumentException || exception is FormatException || exception is ArgumentOutOfRangeException || exception is MissingMethodException)
		{
			Console.WriteLine("[host] unknown: " + line.Trim() + " (" + exception.Message + ")");
		}
	}

	private void Command(List<string> words)
	{
		switch (words[0] + "/" + words.Count)
		{
		case "tap/3":
		case "tap/4":
			this.Tap(words[1], words[2], words.Count == 4 ? words[3] : null);
			break;
		case "wait/2":
			this.Wait(Number(words[1]));
			break;
		case "pointer/3":
			Input.SetPointer(new Vector3(Number(words[1]), Number(words[2]), 0f));
			break;
		case "pointer/2":
			Input.SetPointer(Camera.main.WorldToScreenPoint(Named(words[1]).transform.position));
			break;
		case "press/1":
		case "release/1":
			Input.SetButton(words[0] == "press");
			break;
		case "key/2":
			Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
			break;
		case "axis/3":
			Input.SetAxis(words[1], Number(words[2]));
			break;
		case "tilt/4":
			Input.acceleration = new Vector3(Number(words[1]), Number(words[2]), Number(words[3]));
			break;
		case "move/5":
			Named(words[1]).transform.position = new Vector3(Number(words[2]), Number(words[3]), Number(words[4]));
			break;
		case "trigger/3":
		case "collide/4":
		case "leave/3":
			this.Contact(words[0], Named(words[1]), Named(words[2]), words.Count == 4 ? Number(words[3]) : 0f);
			break;
		default:
			throw new ArgumentException("no such command");
		}
	}

	/// <summary>
	/// Sends the message to the scene's component of that type, as its button would. The 3D UI
	/// seen through the main camera (the book and the settings desks) takes no tap while
	/// GUICameraManager has it off.
	/// </summary>
	private void Tap(string typeName, string method, string value)
	{
		Type type = typeof(Game).Assembly.GetType(typeName) ?? typeof(UnityEngine.Object).Assembly.GetType("UnityEngine." + typeName);
		if (type == null)
		{
			throw new ArgumentException("no such type");
		}
		Component target = null;
		foreach (GameObject candidate in PlayerLoop.AllObjects())
		{
			Component component = candidate.GetComponent(type);
			if (component != null && (target == null || (candidate.activeInHierarchy && !target.gameObject.activeInHierarchy)))
			{
				target = component;
			}
		}
		if (target == null)
		{
			throw new ArgumentException("no such component");
		}
		bool mainCameraUI = type == typeof(BookMenu) || type == typeof(SettingsManager) || (target is Game && method.StartsWith("Settings"));
		if (mainCameraUI && !GUICameraManager.instance.mainCameraUIEnabled)
		{
			Console.WriteLine("[host] main camera UI is off: tap ignored");
			return;
		}
		object argument = null;
		if (value == "true" || value == "false")
		{
			argument = value == "true";
		}
		else if (value != null)
		{
			argument = Number(value);
		}
		target.SendMessage(method, argument);
	}

	/// <summary>A trigger, collide or leave between two objects; as in the engine, none while either is switched off.</summary>
	private void Contact(string kind, GameObject self, GameObject other, float speed)
	{
		if (!self.activeInHierarchy || !other.activeInHierarchy)
		{
			Console.WriteLine("[host] " + (self.activeInHierarchy ? other : self).name + " is switched off: no contact");
		}
		else if (kind == "trigger")
		{
			self.SendMessage("OnTriggerEnter", other.GetComponent<Collider>(), SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			this.Collide(self, other, speed, kind == "collide");
		}
	}

	/// <summary>OnCollisionEnter or OnCollisionExit on the object's scripts: one contact with the other at that relative speed.</summary>
	public void Collide(GameObject self, GameObject other, float speed, bool enter)
	{
		Collider selfCollider = self.GetComponentInChildren<Collider>();
		Collider otherCollider = other.GetComponent<Collider>();
		Vector3 direction = (self.transform.position - other.transform.position).normalized;
		Collision collision = new Collision
		{
			collider = otherCollider,
			relativeVelocity = (direction == Vector3.zero ? Vector3.forward : direction) * speed,
			contacts = new ContactPoint[] { new ContactPoint { thisCollider = selfCollider, otherCollider = otherCollider, point = other.transform.position } }
		};
		self.SendMessage(enter ? "OnCollisionEnter" : "OnCollisionExit", collision, SendMessageOptions.DontRequireReceiver);
	}
}
