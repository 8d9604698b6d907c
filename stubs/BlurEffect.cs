// Stand-in for the standard assets' blur image effect on the main camera: it draws nothing and
// prints when it is switched on or off.
using System;
using UnityEngine;

public class BlurEffect : MonoBehaviour
{
	private void OnEnable()
	{
		Console.WriteLine("[blur] on");
	}

	private void OnDisable()
	{
		Console.WriteLine("[blur] off");
	}
}
