// Stand-in for the Unity engine's legacy animation: clips are blank placeholders with a name, a
// length and, where the scene gives one, the pose of their object at the clip's start and end,
// which the object takes when the clip ends forwards or backwards.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length = 1f;
		public bool hasPose;
		public Vector3 startPosition;
		public Quaternion startRotation = Quaternion.identity;
		public Vector3 endPosition;
		public Quaternion endRotation = Quaternion.identity;
	}

	public class AnimationState
	{
		public string name;
		public float speed = 1f;
		public float time;
		public bool enabled;
		internal AnimationClip clip;

		public float length
		{
			get { return this.clip.length; }
		}
	}

	public class Animation : Behaviour
	{
		private Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		public AnimationState this[string name]
		{
			get { return this.states[name]; }
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			this.states[newName] = new AnimationState { name = newName, clip = clip };
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState state in this.states.Values)
				{
					if (state.enabled)
					{
						return true;
					}
				}
				return false;
			}
		}

		public bool Play(string animation)
		{
			// An unknown name throws KeyNotFoundException here, as the indexer does; Unity's Play
			// returns false and its indexer gives null.
			AnimationState played = this.states[animation];
			foreach (AnimationState state in this.states.Values)
			{
				state.enabled = false;
			}
			played.enabled = true;
			Console.WriteLine("[animation] " + this.name + ": " + animation);
			return true;
		}

		public void Stop()
		{
			foreach (AnimationState state in this.states.Values)
			{
				state.enabled = false;
				state.time = 0f;
			}
		}

		internal void Advance(float deltaTime)
		{
			foreach (AnimationState state in this.states.Values)
			{
				if (!state.enabled)
				{
					continue;
				}
				state.time += deltaTime * state.speed;
				bool forwardEnd = state.speed >= 0f && state.time >= state.clip.length;
				if (!forwardEnd && !(state.speed < 0f && state.time <= 0f))
				{
					continue;
				}
				state.enabled = false;
				state.time = 0f;
				// Unity samples curves each frame; here the object only snaps to the stored end or
				// start pose when the clip finishes.
				if (state.clip.hasPose)
				{
					this.transform.position = forwardEnd ? state.clip.endPosition : state.clip.startPosition;
					this.transform.rotation = forwardEnd ? state.clip.endRotation : state.clip.startRotation;
				}
			}
		}

		internal override Component Clone()
		{
			Animation clone = (Animation)base.Clone();
			clone.states = new Dictionary<string, AnimationState>(this.states);
			return clone;
		}
	}
}
