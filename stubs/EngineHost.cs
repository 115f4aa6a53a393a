// Stand-in for the Unity engine (UnityEngine), which is not on this machine: the frame loop and the devices
// (mouse, keys, pause, IMGUI presses, what the screen shows) that the player and the tests drive.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static float frameTime = 1f / 30f;
		public static bool quitRequested;
		/// <summary>IMGUI button labels drawn in the last frame.</summary>
		public static List<string> guiLabels = new List<string>();

		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<MonoBehaviour> toStart = new List<MonoBehaviour>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static int frameCount;

		static float fixedTime; // scaled time not yet covered by FixedUpdate steps
		static List<string> guiPresses = new List<string>();
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		enum MouseAction { Down, Move, Up }

		struct MouseEvent
		{
			public MouseAction action;
			public Vector2 position;
		}

		// Each mouse event gets a frame of its own: one that comes while another is still unseen waits here.
		static List<MouseEvent> mouseQueue = new List<MouseEvent>();
		static bool mouseEventThisFrame;

		/// <summary>Destroys every GameObject, clears input, time, coroutines and IMGUI state, reseeds Random,
		/// writes unsaved PlayerPrefs then reloads them from the setting, and empties the Resources cache.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
				Object.Destroy(go);
			objects.Clear();
			behaviours.Clear();
			toStart.Clear();
			coroutines.Clear();
			frameCount = 0;
			fixedTime = 0f;
			Time.time = 0f;
			Time.deltaTime = 0f;
			Time.timeScale = 1f;
			Time.fixedDeltaTime = 0.02f;
			Input.ClearEdges();
			Input.mouseHeld = false;
			Input.mousePosition = Vector3.zero;
			mouseQueue.Clear();
			mouseEventThisFrame = false;
			guiLabels.Clear();
			guiPresses.Clear();
			quitRequested = false;
			Random.Reseed();
			Resources.ClearCache();
			PlayerPrefs.SaveIfDirty();
			PlayerPrefs.Load();
		}

		/// <summary>One frame: time advances by frameTime * timeScale; Start of new behaviours (in the order added);
		/// FixedUpdate steps; Update; coroutine resumptions; OnGUI; PlayerPrefs written if changed; then the
		/// one-frame input edges end and the next waiting mouse event (if any) is applied.</summary>
		public static void Frame()
		{
			frameCount++;
			Time.deltaTime = frameTime * Time.timeScale;
			Time.time += Time.deltaTime;

			foreach (MonoBehaviour b in toStart.ToArray()) {
				if (b.destroyed || !b.enabled || !b.gameObject.activeSelf)
					continue; // a disabled one starts when enabled
				toStart.Remove(b);
				b.started = true;
				Call(b, "Start");
			}

			if (Time.fixedDeltaTime > 0f) {
				fixedTime += Time.deltaTime;
				while (fixedTime >= Time.fixedDeltaTime) {
					fixedTime -= Time.fixedDeltaTime;
					CallRunning("FixedUpdate");
				}
			}

			CallRunning("Update");

			foreach (Coroutine c in coroutines.ToArray()) {
				if (c.owner.destroyed)
					c.finished = true;
				if (!c.finished && c.IsReady())
					c.Step();
			}
			coroutines.RemoveAll(c => c.finished);

			guiLabels.Clear();
			CallRunning("OnGUI");

			PlayerPrefs.SaveIfDirty();

			Input.ClearEdges();
			guiPresses.Clear();
			mouseEventThisFrame = false;
			ApplyMouseEvent();
		}

		/// <summary>Frames until that much unscaled time has passed.</summary>
		public static void Run(float seconds)
		{
			int frames = (int)Math.Ceiling(seconds / frameTime - 0.001f);
			for (int i = 0; i < frames; i++)
				Frame();
		}

		/// <summary>Screen pixels, Unity's bottom-left origin. Seen by GetMouseButtonDown(0) in the next frame.</summary>
		public static void MouseDown(Vector2 screen) { QueueMouse(MouseAction.Down, screen); }
		public static void MouseMove(Vector2 screen) { QueueMouse(MouseAction.Move, screen); }
		/// <summary>Seen by GetMouseButtonUp(0) in the next frame, or in the one after when the down is still unseen.</summary>
		public static void MouseUp(Vector2 screen) { QueueMouse(MouseAction.Up, screen); }

		/// <summary>GetKeyDown(key) is true during the next frame.</summary>
		public static void Key(KeyCode key) { Input.keysDown.Add(key); }

		/// <summary>OnApplicationPause(paused) on every MonoBehaviour of an active object.</summary>
		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour b in behaviours.ToArray()) {
				if (!b.destroyed && b.gameObject.activeSelf)
					Call(b, "OnApplicationPause", paused);
			}
		}

		/// <summary>The IMGUI button with this label returns true when it is drawn in the next frame.</summary>
		public static void PressGUI(string label) { guiPresses.Add(label); }

		internal static bool TakeGUIPress(string label) { return guiPresses.Remove(label); }

		/// <summary>What is on screen, front (smallest z) first, in reference pixels from the top-left of
		/// 1080x1920: images, buttons and texts whose box overlaps the camera view, then the IMGUI labels.</summary>
		public static List<string> ScreenLines()
		{
			List<(float z, int order, string line)> found = new List<(float z, int order, string line)>();
			Camera camera = Camera.main;
			if (camera != null) {
				Vector3 cam = camera.transform.position;
				float viewHeight = 2f * camera.orthographicSize;
				float viewWidth = viewHeight * camera.aspect;
				foreach (GameObject go in objects) {
					if (!go.activeSelf)
						continue;
					Transform t = go.transform;
					Renderer r = go.GetComponent<Renderer>();
					TextMesh tm = go.GetComponent<TextMesh>();
					bool image = r != null && r.enabled && r.material.mainTexture != null && r.material.color.a > 0f
						&& t.localScale.x != 0f && t.localScale.y != 0f;
					bool text = tm != null && !string.IsNullOrEmpty(tm.text) && tm.color.a > 0f;
					if (!image && !text)
						continue;
					float x = t.position.x, y = t.position.y, w, h;
					if (image) {
						w = Math.Abs(t.localScale.x);
						h = Math.Abs(t.localScale.y);
					} else
						TextBox(tm, ref x, ref y, out w, out h);
					if (x + w / 2f <= cam.x - viewWidth / 2f || x - w / 2f >= cam.x + viewWidth / 2f
						|| y + h / 2f <= cam.y - viewHeight / 2f || y - h / 2f >= cam.y + viewHeight / 2f)
						continue;
					string where = string.Format(CultureInfo.InvariantCulture, "{0},{1} {2}x{3}",
						Round((x - cam.x) / viewWidth * 1080f + 540f), Round(960f - (y - cam.y) / viewHeight * 1920f),
						Round(w / viewWidth * 1080f), Round(h / viewHeight * 1920f));
					string line;
					if (image && text)
						line = "button " + r.material.mainTexture.name + " " + Quote(tm.text) + " " + where;
					else if (image)
						line = (go.name.Contains("GUIButton") ? "button " : "image ") + r.material.mainTexture.name + " " + where;
					else
						line = "text " + Quote(tm.text) + " " + where;
					found.Add((t.position.z, found.Count, line));
				}
			}
			found.Sort((a, b) => a.z != b.z ? a.z.CompareTo(b.z) : a.order.CompareTo(b.order));
			List<string> lines = new List<string>();
			foreach (var f in found)
				lines.Add(f.line);
			if (guiLabels.Count > 0) {
				List<string> labels = new List<string>();
				foreach (string label in guiLabels)
					labels.Add(Quote(label));
				lines.Add("gui " + string.Join(" | ", labels));
			}
			return lines;
		}

		/// <summary>A text's box: characterSize high a line, 0.6 of that wide a character of the longest line,
		/// placed by its anchor (x, y come in as the anchor point and go out as the centre).</summary>
		static void TextBox(TextMesh tm, ref float x, ref float y, out float w, out float h)
		{
			string[] rows = tm.text.Split('\n');
			int longest = 0;
			foreach (string row in rows)
				longest = Math.Max(longest, row.Length);
			h = tm.characterSize * rows.Length;
			w = 0.6f * tm.characterSize * longest;
			int column = (int)tm.anchor % 3; // 0 left, 1 centre, 2 right
			int band = (int)tm.anchor / 3;   // 0 upper, 1 middle, 2 lower
			x += (1 - column) * w / 2f;
			y += (band - 1) * h / 2f;
		}

		static string Quote(string text) { return "\"" + text.Replace("\n", "\\n") + "\""; }

		static int Round(float f) { return (int)Math.Round(f, MidpointRounding.AwayFromZero); }

		static void QueueMouse(MouseAction action, Vector2 position)
		{
			mouseQueue.Add(new MouseEvent { action = action, position = position });
			ApplyMouseEvent();
		}

		static void ApplyMouseEvent()
		{
			if (mouseEventThisFrame || mouseQueue.Count == 0)
				return;
			MouseEvent e = mouseQueue[0];
			mouseQueue.RemoveAt(0);
			mouseEventThisFrame = true;
			Input.mousePosition = e.position;
			if (e.action == MouseAction.Down) {
				Input.mouseHeld = true;
				Input.mouseDown = true;
			} else if (e.action == MouseAction.Up) {
				Input.mouseHeld = false;
				Input.mouseUp = true;
			}
		}

		/// <summary>Calls the named lifecycle method on started, enabled behaviours of active objects.</summary>
		static void CallRunning(string method)
		{
			foreach (MonoBehaviour b in behaviours.ToArray()) {
				if (b.started && !b.destroyed && b.enabled && b.gameObject.activeSelf)
					Call(b, method);
			}
		}

		/// <summary>Calls a lifecycle method found by name (any access, also in base classes) if the behaviour
		/// has one. As in Unity, an exception is logged and the frame goes on.</summary>
		internal static void Call(MonoBehaviour b, string method, params object[] args)
		{
			MethodInfo m = Find(b.GetType(), method, args.Length == 0 ? Type.EmptyTypes : new Type[] { typeof(bool) });
			if (m == null)
				return;
			try {
				m.Invoke(b, args);
			} catch (TargetInvocationException e) {
				Debug.LogError(e.InnerException);
			}
		}

		static MethodInfo Find(Type type, string name, Type[] parameters)
		{
			MethodInfo m;
			if (methods.TryGetValue((type, name), out m))
				return m;
			BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				m = t.GetMethod(name, flags, null, parameters, null);
			methods[(type, name)] = m;
			return m;
		}
	}
}
