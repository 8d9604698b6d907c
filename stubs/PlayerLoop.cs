// Stand-in for the Unity engine's player loop: Awake, OnEnable, OnDisable, Start, FixedUpdate,
// Update, coroutines and LateUpdate, called by name as the engine does, and Time. The host
// (example/) builds the scene between BeginLoad and EndLoad, then calls Frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime;
		public static float time;
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		public static int frameCount;
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		private readonly MonoBehaviour owner;
		private readonly IEnumerator routine;
		internal bool done;
		internal float resumeTime;
		internal int yieldFrame;
		internal bool waitsForFixedUpdate;
		internal Coroutine waitsFor;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
		}

		internal bool Ready(bool fixedStep)
		{
			if (this.done || this.waitsForFixedUpdate != fixedStep)
			{
				return false;
			}
			return fixedStep || ((this.waitsFor == null || this.waitsFor.done) && Time.time >= this.resumeTime && Time.frameCount > this.yieldFrame);
		}

		internal void Step()
		{
			this.waitsForFixedUpdate = false;
			this.waitsFor = null;
			bool more;
			try
			{
				more = this.routine.MoveNext();
			}
			catch (Exception exception)
			{
				PlayerLoop.LogException(exception);
				more = false;
			}
			if (!more)
			{
				this.done = true;
				this.owner.coroutines.Remove(this);
				return;
			}
			object current = this.routine.Current;
			this.resumeTime = Time.time;
			this.yieldFrame = Time.frameCount;
			if (current is WaitForSeconds)
			{
				this.resumeTime = Time.time + ((WaitForSeconds)current).seconds;
			}
			else if (current is WaitForFixedUpdate)
			{
				this.waitsForFixedUpdate = true;
			}
			else if (current is Coroutine)
			{
				this.waitsFor = (Coroutine)current;
			}
			else if (current is IEnumerator)
			{
				this.waitsFor = this.owner.StartCoroutine((IEnumerator)current);
			}
		}
	}

	public static class PlayerLoop
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static bool loading;
		private static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
		private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		private static float fixedAccumulator;

		/// <summary>Every object of the scene, active or not, prefabs included.</summary>
		public static GameObject[] AllObjects()
		{
			return objects.ToArray();
		}

		/// <summary>
		/// Forgets every object and resets time, input and the cloud store, so that a new scene
		/// starts afresh.
		/// </summary>
		public static void Reset()
		{
			objects.Clear();
			pendingDestroys.Clear();
			Time.time = fixedAccumulator = 0f;
			Time.deltaTime = 0f;
			Time.frameCount = 0;
			Time.timeScale = 1f;
			Input.Reset();
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
			JCloudData.Forget();
			loading = false;
		}

		/// <summary>While the scene loads, no message is sent; EndLoad then wakes it, as a scene file would.</summary>
		public static void BeginLoad()
		{
			loading = true;
		}

		public static void EndLoad()
		{
			loading = false;
			foreach (GameObject gameObject in objects.ToArray())
			{
				if (gameObject.transform.parent == null)
				{
					Loaded(gameObject);
				}
			}
		}

		internal static void Loaded(GameObject root)
		{
			if (loading)
			{
				return;
			}
			MonoBehaviour[] behaviours = root.GetComponentsInChildren<MonoBehaviour>(false);
			foreach (MonoBehaviour behaviour in behaviours)
			{
				Awake(behaviour);
			}
			foreach (MonoBehaviour behaviour in behaviours)
			{
				Enable(behaviour);
			}
		}

		private static void Awake(MonoBehaviour behaviour)
		{
			if (!behaviour.awoken && behaviour.gameObject.activeInHierarchy)
			{
				behaviour.awoken = true;
				Invoke(behaviour, "Awake", null);
			}
		}

		private static void Enable(MonoBehaviour behaviour)
		{
			if (behaviour.awoken && !behaviour.enableSent && behaviour.enabled && behaviour.gameObject.activeInHierarchy && !behaviour.destroyed)
			{
				behaviour.enableSent = true;
				Invoke(behaviour, "OnEnable", null);
			}
		}

		private static void Disable(MonoBehaviour behaviour, bool deactivated)
		{
			if (deactivated)
			{
				behaviour.StopAllCoroutines();
			}
			if (behaviour.enableSent)
			{
				behaviour.enableSent = false;
				Invoke(behaviour, "OnDisable", null);
			}
		}

		internal static void ComponentAdded(Component component)
		{
			MonoBehaviour behaviour = component as MonoBehaviour;
			if (behaviour != null && !loading)
			{
				Awake(behaviour);
				Enable(behaviour);
			}
		}

		internal static void ActiveChanged(GameObject gameObject, bool wasActive)
		{
			if (loading || wasActive == gameObject.activeInHierarchy)
			{
				return;
			}
			if (gameObject.activeInHierarchy)
			{
				Loaded(gameObject);
			}
			else
			{
				foreach (MonoBehaviour behaviour in gameObject.GetComponentsInChildren<MonoBehaviour>(true))
				{
					if (!behaviour.gameObject.activeInHierarchy)
					{
						Disable(behaviour, true);
					}
				}
			}
		}

		internal static void EnabledChanged(Behaviour component)
		{
			MonoBehaviour behaviour = component as MonoBehaviour;
			if (behaviour == null || loading)
			{
				return;
			}
			if (behaviour.enabled)
			{
				Awake(behaviour);
				Enable(behaviour);
			}
			else
			{
				Disable(behaviour, false);
			}
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		/// <summary>Calls the named method, public or private, if the behaviour's type has it.</summary>
		internal static bool Invoke(MonoBehaviour behaviour, string methodName, object value)
		{
			MethodInfo method = Find(behaviour.GetType(), methodName);
			if (method == null)
			{
				return false;
			}
			object[] arguments = method.GetParameters().Length == 0 ? null : new object[] { value };
			object result;
			try
			{
				result = method.Invoke(behaviour, arguments);
			}
			catch (TargetInvocationException exception)
			{
				LogException(exception.InnerException);
				return true;
			}
			if (result is IEnumerator)
			{
				behaviour.StartCoroutine((IEnumerator)result);
			}
			return true;
		}

		/// <summary>As the engine does, a script's exception is printed and the loop goes on.</summary>
		internal static void LogException(Exception exception)
		{
			Console.WriteLine("[exception] " + exception.GetType().Name + ": " + exception.Message + " " + exception.StackTrace.Split('\n')[0].Trim());
		}

		private static MethodInfo Find(Type type, string methodName)
		{
			string key = type.FullName + "." + methodName;
			MethodInfo method;
			if (methods.TryGetValue(key, out method))
			{
				return method;
			}
			for (Type current = type; method == null && current != null && current != typeof(MonoBehaviour); current = current.BaseType)
			{
				foreach (MethodInfo candidate in current.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (candidate.Name == methodName && candidate.GetParameters().Length <= 1)
					{
						method = candidate;
						break;
					}
				}
			}
			methods[key] = method;
			return method;
		}

		private static List<MonoBehaviour> Running()
		{
			List<MonoBehaviour> running = new List<MonoBehaviour>();
			foreach (GameObject gameObject in objects.ToArray())
			{
				if (!gameObject.activeInHierarchy)
				{
					continue;
				}
				foreach (Component component in gameObject.components.ToArray())
				{
					MonoBehaviour behaviour = component as MonoBehaviour;
					if (behaviour != null && behaviour.enabled && !behaviour.destroyed)
					{
						running.Add(behaviour);
					}
				}
			}
			return running;
		}

		private static void Send(string methodName)
		{
			foreach (MonoBehaviour behaviour in Running())
			{
				if (behaviour.enabled && behaviour.gameObject.activeInHierarchy && !behaviour.destroyed && behaviour.started)
				{
					Invoke(behaviour, methodName, null);
				}
			}
		}

		private static void ResumeCoroutines(bool fixedStep)
		{
			foreach (GameObject gameObject in objects.ToArray())
			{
				if (!gameObject.activeInHierarchy)
				{
					continue;
				}
				foreach (Component component in gameObject.components.ToArray())
				{
					MonoBehaviour behaviour = component as MonoBehaviour;
					if (behaviour == null)
					{
						continue;
					}
					foreach (Coroutine coroutine in behaviour.coroutines.ToArray())
					{
						if (coroutine.Ready(fixedStep) && gameObject.activeInHierarchy)
						{
							coroutine.Step();
						}
					}
				}
			}
		}

		/// <summary>Runs one frame of the given real duration, at the current time scale.</summary>
		public static void Frame(float realDeltaTime)
		{
			Input.BeginFrame();
			Time.frameCount++;
			float scaled = realDeltaTime * Time.timeScale;
			foreach (MonoBehaviour behaviour in Running())
			{
				if (!behaviour.started && behaviour.enabled && behaviour.gameObject.activeInHierarchy)
				{
					behaviour.started = true;
					Invoke(behaviour, "Start", null);
				}
			}
			fixedAccumulator += scaled;
			// No maximum delta time limits this loop, so a long frame runs every fixed step that
			// fits, while Unity clamps the frame time by Time.maximumDeltaTime first.
			while (fixedAccumulator >= Time.fixedDeltaTime - 0.00001f)
			{
				fixedAccumulator -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				Send("FixedUpdate");
				ResumeCoroutines(true);
			}
			// Time.time stays at the previous frame's value through the fixed steps above, while
			// Unity gives the advancing fixed time inside FixedUpdate.
			Time.time += scaled;
			Time.deltaTime = scaled;
			Send("Update");
			ResumeCoroutines(false);
			foreach (GameObject gameObject in objects.ToArray())
			{
				Animation animation = gameObject.activeInHierarchy ? gameObject.animation : null;
				if (animation != null)
				{
					animation.Advance(scaled);
				}
			}
			Send("LateUpdate");
			foreach (KeyValuePair<Object, float> pending in pendingDestroys.ToArray())
			{
				if (pending.Value <= Time.time)
				{
					pendingDestroys.Remove(pending);
					DestroyNow(pending.Key);
				}
			}
		}

		private static void DestroyNow(Object obj)
		{
			GameObject gameObject = obj as GameObject;
			Component component = obj as Component;
			if (gameObject != null)
			{
				bool wasActive = gameObject.activeInHierarchy;
				foreach (MonoBehaviour behaviour in gameObject.GetComponentsInChildren<MonoBehaviour>(true))
				{
					if (wasActive)
					{
						Disable(behaviour, true);
					}
				}
				foreach (Component part in gameObject.components)
				{
					part.destroyed = true;
				}
				foreach (Transform child in gameObject.transform)
				{
					DestroyNow(child.gameObject);
				}
				gameObject.transform.SetParent(null);
				objects.Remove(gameObject);
			}
			else if (component != null)
			{
				if (component is MonoBehaviour)
				{
					Disable((MonoBehaviour)component, true);
				}
				component.gameObject.components.Remove(component);
			}
			// No OnDestroy message is sent here, while Unity calls OnDestroy on each destroyed
			// script that had been awoken.
			obj.destroyed = true;
		}
	}
}
