// Stand-in for the Unity engine (UnityEngine), which is not on this machine: objects, components, behaviours and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;

		public virtual string name { get; set; }

		/// <summary>At once (not at the end of the frame): a GameObject with all its components, OnDestroy called
		/// on its MonoBehaviours; a component is removed from its GameObject.</summary>
		public static void Destroy(Object o)
		{
			if (o == null)
				return;
			// "is" here, not != null: Object's == treats a destroyed object as null.
			if (o is GameObject go) {
				go.destroyed = true;
				EngineHost.objects.Remove(go);
				foreach (Component c in go.components.ToArray())
					DestroyComponent(c);
				return;
			}
			if (o is Component component) {
				if (component is Transform)
					return; // Unity refuses to destroy a Transform
				component.gameObject.components.Remove(component);
				DestroyComponent(component);
				return;
			}
			o.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			c.destroyed = true;
			if (c is MonoBehaviour b) {
				EngineHost.behaviours.Remove(b);
				EngineHost.toStart.Remove(b);
				EngineHost.Call(b, "OnDestroy");
			}
		}

		/// <summary>The live GameObjects and components of active objects that are a T.</summary>
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> found = new List<T>();
			foreach (GameObject go in EngineHost.objects) {
				if (!go.activeSelf)
					continue;
				if (go is T)
					found.Add(go as T);
				foreach (Component c in go.components) {
					if (c is T)
						found.Add(c as T);
				}
			}
			return found.ToArray();
		}

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		/// <summary>As in Unity, a destroyed object equals null.</summary>
		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b))
				return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public override bool Equals(object other) { return ReferenceEquals(this, other); }
		public override int GetHashCode() { return base.GetHashCode(); }
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		bool active = true;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			Transform t = new Transform();
			t.gameObject = this;
			components.Add(t);
			EngineHost.objects.Add(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active; } }

		public void SetActive(bool value) { active = value; }

		/// <summary>Awake runs at once on a MonoBehaviour; its Start runs in the next EngineHost.Frame before its first Update.</summary>
		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			if (c is MonoBehaviour b) {
				EngineHost.behaviours.Add(b);
				EngineHost.toStart.Add(b);
				EngineHost.Call(b, "Awake");
			}
			return c;
		}

		public T GetComponent<T>() where T : Component
		{
			foreach (Component c in components) {
				if (c is T && !c.destroyed)
					return (T)c;
			}
			return null;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public Transform transform { get { return gameObject.transform; } }

		/// <summary>As in Unity, a component's name is its GameObject's.</summary>
		public override string name
		{
			get { return ReferenceEquals(gameObject, null) ? null : gameObject.name; }
			set { gameObject.name = value; }
		}

		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
	}

	public class Transform : Component
	{
		public Vector3 position;
		public Vector3 localScale = Vector3.one;
		/// <summary>z is the rotation in degrees.</summary>
		public Vector3 eulerAngles;
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	/// <summary>Awake, Start, Update, FixedUpdate, OnGUI, OnDestroy and OnApplicationPause(bool) are found by name
	/// (any access, also in base classes) and called by EngineHost.</summary>
	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		/// <summary>Runs the routine at once up to its first yield; EngineHost.Frame resumes it after Update.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine(this, routine);
			EngineHost.coroutines.Add(c);
			c.Step();
			return c;
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in EngineHost.coroutines) {
				if (c.owner == this)
					c.finished = true;
			}
		}
	}

	/// <summary>A running routine: a stack of IEnumerators (a yielded IEnumerator runs to its end first).</summary>
	public class Coroutine
	{
		internal MonoBehaviour owner;
		internal bool finished;
		Stack<IEnumerator> stack = new Stack<IEnumerator>();
		int resumeFrame;
		float resumeTime;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			stack.Push(routine);
		}

		/// <summary>True when the last yield has been waited out: null and WWW the next frame, WaitForSeconds
		/// also that much game time.</summary>
		internal bool IsReady() { return EngineHost.frameCount >= resumeFrame && Time.time >= resumeTime; }

		/// <summary>Runs the routine to its next yield (or its end).</summary>
		internal void Step()
		{
			while (!finished) {
				IEnumerator top = stack.Peek();
				bool more;
				try {
					more = top.MoveNext();
				} catch (Exception e) {
					Debug.LogError(e);
					finished = true;
					return;
				}
				if (finished)
					return; // stopped from inside
				if (!more) {
					stack.Pop();
					if (stack.Count == 0)
						finished = true;
					continue;
				}
				IEnumerator nested = top.Current as IEnumerator;
				if (nested != null) {
					stack.Push(nested);
					continue;
				}
				resumeFrame = EngineHost.frameCount + 1;
				WaitForSeconds wait = top.Current as WaitForSeconds;
				resumeTime = wait != null ? Time.time + wait.seconds : 0f;
				return;
			}
		}
	}

	public class WaitForSeconds
	{
		internal float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// <summary>Done at once: file:// URLs and plain paths read the file; any other URL fails with "no network".</summary>
	public class WWW
	{
		public string text = "";
		public string error;
		public bool isDone = true;

		public WWW(string url)
		{
			string path = url;
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				path = new Uri(url).LocalPath;
			else if (url.Contains("://")) {
				error = "no network";
				return;
			}
			try {
				text = File.ReadAllText(path);
			} catch (Exception e) {
				error = e.Message;
			}
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		public Vector3 center = Vector3.zero;
	}

	public class Material
	{
		public Texture mainTexture;
		public Color color = Color.white;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material = new Material();
	}

	public class MeshRenderer : Renderer { }

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
		public TextAnchor anchor = TextAnchor.MiddleCenter;
		/// <summary>Height of one line of text in metres.</summary>
		public float characterSize = 1f;
		public int fontSize;
		public string font;
	}
}
