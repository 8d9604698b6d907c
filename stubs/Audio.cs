// Stand-in for the Unity engine's audio: sources keep their settings and print what they play.
using System;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public AudioClip(string name)
		{
			this.name = name;
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool playOnAwake = true;
		private bool playing;

		public bool isPlaying
		{
			get { return this.playing; }
		}

		public void Play()
		{
			// isPlaying stays true until Stop; Unity clears it when a non-looping clip ends.
			this.playing = true;
			if (this.clip != null)
			{
				Console.WriteLine("[sound] " + this.clip.name);
			}
		}

		public void Stop()
		{
			this.playing = false;
		}

		public void PlayOneShot(AudioClip clip)
		{
			this.PlayOneShot(clip, 1f);
		}

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip != null)
			{
				Console.WriteLine("[sound] " + clip.name);
			}
		}
	}
}
