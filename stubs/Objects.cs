// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// Behaviour, MonoBehaviour, Transform). No rendering or physics: objects, hierarchy, components
// and messages only; PlayerLoop.cs drives their life cycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class HideInInspector : Attribute
	{
	}

	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver
	}

	public enum Space
	{
		World,
		Self
	}

	public class Object
	{
		internal bool destroyed;
		private string objectName;

		public virtual string name
		{
			get { return this.objectName; }
			set { this.objectName = value; }
		}

		public static implicit operator bool(Object obj)
		{
			return !ReferenceEquals(obj, null) && !obj.destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = !a;
			bool bNull = !b;
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			return ReferenceEquals(this, other);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (obj)
			{
				PlayerLoop.ScheduleDestroy(obj, t);
			}
		}

		public static Object Instantiate(Object original)
		{
			// Only a GameObject can be copied in this stub, since a component passed here fails
			// the cast, while Unity clones the component's whole GameObject and returns the copied
			// component.
			return ((GameObject)original).CloneAt(null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return ((GameObject)original).CloneAt(position, rotation);
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject gameObject in PlayerLoop.objects.ToArray())
			{
				if (!gameObject.activeInHierarchy)
				{
					continue;
				}
				if (type.IsInstanceOfType(gameObject))
				{
					found.Add(gameObject);
				}
				foreach (Component component in gameObject.components)
				{
					if (type.IsInstanceOfType(component))
					{
						found.Add(component);
					}
				}
			}
			Object[] typed = (Object[])Array.CreateInstance(type, found.Count);
			found.CopyTo(typed);
			return typed;
		}

		public override string ToString()
		{
			// The bare name is returned here, while Unity adds the object's type in parentheses
			// after the name.
			return this.name;
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		private bool selfActive = true;
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			this.components.Add(new Transform { gameObject = this });
			PlayerLoop.objects.Add(this);
		}

		public Transform transform
		{
			get { return (Transform)this.components[0]; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public bool activeSelf
		{
			get { return this.selfActive; }
		}

		public bool activeInHierarchy
		{
			get
			{
				Transform parent = this.transform.parent;
				return this.selfActive && !this.destroyed && (parent == null || parent.gameObject.activeInHierarchy);
			}
		}

		public void SetActive(bool value)
		{
			if (this.selfActive == value)
			{
				return;
			}
			bool wasActive = this.activeInHierarchy;
			this.selfActive = value;
			PlayerLoop.ActiveChanged(this, wasActive);
		}

		public Component AddComponent(Type type)
		{
			Component component = (Component)Activator.CreateInstance(type);
			component.gameObject = this;
			this.components.Add(component);
			PlayerLoop.ComponentAdded(component);
			return component;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)this.AddComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component component in this.components)
			{
				if (type.IsInstanceOfType(component) && !component.destroyed)
				{
					return component;
				}
			}
			return null;
		}

		public T GetComponent<T>() where T : Component
		{
			return (T)this.GetComponent(typeof(T));
		}

		public T[] GetComponents<T>() where T : Component
		{
			List<T> found = new List<T>();
			foreach (Component component in this.components)
			{
				if (component is T && !component.destroyed)
				{
					found.Add((T)component);
				}
			}
			return found.ToArray();
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			T[] found = this.GetComponentsInChildren<T>(false);
			return found.Length == 0 ? null : found[0];
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return this.GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			List<T> found = new List<T>();
			this.Collect(found, includeInactive);
			return found.ToArray();
		}

		private void Collect<T>(List<T> found, bool includeInactive) where T : Component
		{
			if (!includeInactive && !this.activeInHierarchy)
			{
				return;
			}
			foreach (Component component in this.components)
			{
				if (component is T && !component.destroyed)
				{
					found.Add((T)component);
				}
			}
			foreach (Transform child in this.transform)
			{
				child.gameObject.Collect(found, includeInactive);
			}
		}

		public void SendMessage(string methodName, object value)
		{
			this.SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			this.SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component component in this.components.ToArray())
			{
				MonoBehaviour behaviour = component as MonoBehaviour;
				if (behaviour != null && !behaviour.destroyed)
				{
					received |= PlayerLoop.Invoke(behaviour, methodName, value);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				// This stub throws when no behaviour has the method, while Unity logs an error and
				// goes on.
				throw new MissingMethodException(this.name, methodName);
			}
		}

		public Renderer renderer
		{
			get { return this.GetComponent<Renderer>(); }
		}

		public AudioSource audio
		{
			get { return this.GetComponent<AudioSource>(); }
		}

		public Animation animation
		{
			get { return this.GetComponent<Animation>(); }
		}

		public Rigidbody rigidbody
		{
			get { return this.GetComponent<Rigidbody>(); }
		}

		/// <summary>
		/// Copies this object with its children and components. References that point inside the
		/// copied hierarchy are pointed at the copies, as the engine does.
		/// </summary>
		internal GameObject CloneAt(Vector3? position, Quaternion? rotation)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = this.CopyTree(null, map);
			copy.name = this.name + "(Clone)";
			foreach (Object target in map.Values)
			{
				Component component = target as Component;
				if (component == null || component is Transform)
				{
					continue;
				}
				for (Type type = component.GetType(); type != typeof(Component); type = type.BaseType)
				{
					foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						Object value = field.GetValue(component) as Object;
						Object mapped;
						if (!ReferenceEquals(value, null) && map.TryGetValue(value, out mapped))
						{
							field.SetValue(component, mapped);
						}
					}
				}
			}
			if (position.HasValue)
			{
				copy.transform.position = position.Value;
				copy.transform.rotation = rotation.Value;
			}
			PlayerLoop.Loaded(copy);
			return copy;
		}

		private GameObject CopyTree(Transform parent, Dictionary<Object, Object> map)
		{
			bool loading = PlayerLoop.loading;
			PlayerLoop.loading = true;
			GameObject copy = new GameObject(this.name);
			PlayerLoop.loading = loading;
			copy.tag = this.tag;
			copy.layer = this.layer;
			copy.selfActive = this.selfActive;
			map[this] = copy;
			Transform transform = this.transform;
			map[transform] = copy.transform;
			copy.transform.SetParent(parent);
			copy.transform.localPosition = transform.localPosition;
			copy.transform.localRotation = transform.localRotation;
			copy.transform.localScale = transform.localScale;
			foreach (Component component in this.components)
			{
				if (component is Transform || component.destroyed)
				{
					continue;
				}
				Component clone = component.Clone();
				clone.gameObject = copy;
				copy.components.Add(clone);
				map[component] = clone;
			}
			foreach (Transform child in transform)
			{
				child.gameObject.CopyTree(copy.transform, map);
			}
			return copy;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public override string name
		{
			get { return this.gameObject.name; }
			set { this.gameObject.name = value; }
		}

		public Transform transform
		{
			get { return this.gameObject.transform; }
		}

		public string tag
		{
			get { return this.gameObject.tag; }
			set { this.gameObject.tag = value; }
		}

		public Renderer renderer
		{
			get { return this.gameObject.renderer; }
		}

		public AudioSource audio
		{
			get { return this.gameObject.audio; }
		}

		public Animation animation
		{
			get { return this.gameObject.animation; }
		}

		public Rigidbody rigidbody
		{
			get { return this.gameObject.rigidbody; }
		}

		public Component GetComponent(Type type)
		{
			return this.gameObject.GetComponent(type);
		}

		public T GetComponent<T>() where T : Component
		{
			return this.gameObject.GetComponent<T>();
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			return this.gameObject.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return this.gameObject.GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			return this.gameObject.GetComponentsInChildren<T>(includeInactive);
		}

		public void SendMessage(string methodName, object value)
		{
			this.gameObject.SendMessage(methodName, value);
		}

		internal virtual Component Clone()
		{
			return (Component)this.MemberwiseClone();
		}
	}

	public class Behaviour : Component
	{
		private bool isEnabled = true;

		public bool enabled
		{
			get { return this.isEnabled; }
			set
			{
				if (this.isEnabled == value)
				{
					return;
				}
				this.isEnabled = value;
				PlayerLoop.EnabledChanged(this);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;
		internal bool enableSent;
		internal List<Coroutine> coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine coroutine = new Coroutine(this, routine);
			this.coroutines.Add(coroutine);
			coroutine.Step();
			return coroutine;
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine coroutine in this.coroutines)
			{
				coroutine.done = true;
			}
			this.coroutines.Clear();
		}

		internal override Component Clone()
		{
			MonoBehaviour clone = (MonoBehaviour)base.Clone();
			clone.awoken = false;
			clone.started = false;
			clone.enableSent = false;
			clone.coroutines = new List<Coroutine>();
			return clone;
		}
	}

	public class Transform : Component, IEnumerable
	{
		private Transform parentTransform;
		private readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent
		{
			get { return this.parentTransform; }
			set
			{
				Vector3 worldPosition = this.position;
				Quaternion worldRotation = this.rotation;
				bool wasActive = this.gameObject.activeInHierarchy;
				this.SetParent(value);
				this.position = worldPosition;
				this.rotation = worldRotation;
				PlayerLoop.ActiveChanged(this.gameObject, wasActive);
			}
		}

		internal void SetParent(Transform value)
		{
			if (this.parentTransform != null)
			{
				this.parentTransform.children.Remove(this);
			}
			this.parentTransform = value;
			if (value != null)
			{
				value.children.Add(this);
			}
		}

		public IEnumerator GetEnumerator()
		{
			return this.children.ToArray().GetEnumerator();
		}

		public Vector3 position
		{
			get
			{
				if (this.parentTransform == null)
				{
					return this.localPosition;
				}
				return this.parentTransform.position + this.parentTransform.rotation * Vector3.Scale(this.parentTransform.lossyScale, this.localPosition);
			}
			set
			{
				if (this.parentTransform == null)
				{
					this.localPosition = value;
					return;
				}
				Vector3 local = Quaternion.Inverse(this.parentTransform.rotation) * (value - this.parentTransform.position);
				Vector3 scale = this.parentTransform.lossyScale;
				this.localPosition = new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
			}
		}

		public Quaternion rotation
		{
			get { return this.parentTransform == null ? this.localRotation : this.parentTransform.rotation * this.localRotation; }
			set { this.localRotation = this.parentTransform == null ? value : Quaternion.Inverse(this.parentTransform.rotation) * value; }
		}

		public Vector3 lossyScale
		{
			get { return this.parentTransform == null ? this.localScale : Vector3.Scale(this.parentTransform.lossyScale, this.localScale); }
		}

		public Vector3 forward
		{
			get { return this.rotation * Vector3.forward; }
		}

		public Vector3 up
		{
			get { return this.rotation * Vector3.up; }
		}

		public void Rotate(Vector3 eulerAngles)
		{
			this.Rotate(eulerAngles, Space.Self);
		}

		public void Rotate(Vector3 eulerAngles, Space relativeTo)
		{
			Quaternion turn = Quaternion.Euler(eulerAngles);
			if (relativeTo == Space.Self)
			{
				this.localRotation = this.localRotation * turn;
			}
			else
			{
				this.rotation = turn * this.rotation;
			}
		}

		public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo)
		{
			this.Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo);
		}

		public void Rotate(Vector3 axis, float angle)
		{
			this.Rotate(axis, angle, Space.Self);
		}

		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			if (relativeTo == Space.Self)
			{
				this.localRotation = this.localRotation * Quaternion.AngleAxis(angle, axis);
			}
			else
			{
				this.rotation = Quaternion.AngleAxis(angle, axis) * this.rotation;
			}
		}

		public void Translate(Vector3 translation)
		{
			this.Translate(translation, Space.Self);
		}

		public void Translate(Vector3 translation, Space relativeTo)
		{
			this.position += relativeTo == Space.Self ? this.TransformDirection(translation) : translation;
		}

		public Vector3 TransformDirection(Vector3 direction)
		{
			return this.rotation * direction;
		}

		public Transform FindChild(string name)
		{
			foreach (Transform child in this.children)
			{
				if (child.name == name)
				{
					return child;
				}
			}
			return null;
		}

		public bool IsChildOf(Transform parent)
		{
			for (Transform current = this; current != null; current = current.parentTransform)
			{
				if (current == parent)
				{
					return true;
				}
			}
			return false;
		}
	}
}
