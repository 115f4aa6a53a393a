using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scene's root script and the program's start. It drives the current scene through
/// toUpdate / toFixedUpdate, runs the timers and keeps the list of open menus.
/// </summary>
public class UpdateController : MonoBehaviour {

	public static UpdateController instance;

	// Set by each scene: its per-frame and per-fixed-step functions.
	public static Actions.VoidFloat toUpdate;
	public static Actions.VoidFloat toFixedUpdate;

	// Seconds since the current scene was made (ScenePassageController resets it).
	public static float timeSinceLevelLoad;

	// Set in the scene; WinMenu shows it, the map hides it.
	public GameObject starsParticles;

	// Open menus, oldest first. Menu registers and unregisters itself.
	public static List<Menu> menus = new List<Menu>();

	private class TimerEntry {
		public float timeLeft;
		public Actions.VoidVoid callback;
	}

	private static List<TimerEntry> timers = new List<TimerEntry>();

	// Bumped by StopAllTimers, so a running Update stops firing the timers it had collected.
	private static int timersGeneration;

	void Awake() {
		instance = this;
		// A new root means a new run: forget what an earlier one left behind.
		toUpdate = null;
		toFixedUpdate = null;
		timeSinceLevelLoad = 0f;
		menus = new List<Menu>();
		timers = new List<TimerEntry>();
	}

	void Start() {
		new Settings();
		new WordsController();
		new MainMenuController();
	}

	/// <summary>
	/// Calls f in the first Update at least `seconds` from now (0 = the next Update). A timer added
	/// while timers fire waits for a later Update.
	/// </summary>
	public static void Timer(float seconds, Actions.VoidVoid f) {
		if (f == null)
			return;
		TimerEntry entry = new TimerEntry();
		entry.timeLeft = seconds;
		entry.callback = f;
		timers.Add(entry);
	}

	public static void StopAllTimers() {
		timers.Clear();
		timersGeneration++;
	}

	/// <summary>
	/// Closes every open menu, newest first. Returns true if one was open.
	/// </summary>
	public static bool RemoveMenus() {
		if (menus.Count == 0)
			return false;
		List<Menu> open = new List<Menu>(menus);
		for (int i = open.Count - 1; i >= 0; i--) {
			open[i].Close();
		}
		return true;
	}

	void Update() {
		float deltaTime = Time.deltaTime;
		timeSinceLevelLoad += deltaTime;

		// Only the timers that exist now count down; the due ones leave the list before they fire.
		List<TimerEntry> due = new List<TimerEntry>();
		List<TimerEntry> current = new List<TimerEntry>(timers);
		for (int i = 0; i < current.Count; i++) {
			current[i].timeLeft -= deltaTime;
			if (current[i].timeLeft <= 0f)
				due.Add(current[i]);
		}
		for (int i = 0; i < due.Count; i++) {
			timers.Remove(due[i]);
		}
		int generation = timersGeneration;
		for (int i = 0; i < due.Count; i++) {
			// StopAllTimers from a callback cancels the rest of this batch too.
			if (generation != timersGeneration)
				break;
			due[i].callback();
		}

		if (toUpdate != null)
			toUpdate(deltaTime);
	}

	void FixedUpdate() {
		if (toFixedUpdate != null)
			toFixedUpdate(Time.fixedDeltaTime);
	}

}
