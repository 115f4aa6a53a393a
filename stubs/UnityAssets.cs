// Stand-in for the Unity engine (UnityEngine), which is not on this machine: resources, audio, PlayerPrefs and the log.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>Loads from the folder the WORDGAME_RESOURCES setting names, else the nearest folder named
	/// "Resources" walking up from the program's folder, then from the current directory.</summary>
	public static class Resources
	{
		static Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static string folder;

		/// <summary>path.txt as a TextAsset, path.png as a Texture, path.wav as an AudioClip; else null. Cached by path.</summary>
		public static Object Load(string path)
		{
			Object loaded;
			if (cache.TryGetValue(path, out loaded))
				return loaded;
			loaded = LoadFile(path);
			cache[path] = loaded;
			return loaded;
		}

		/// <summary>Forgets what was loaded and where the folder is (EngineHost.Reset calls it).</summary>
		internal static void ClearCache()
		{
			cache.Clear();
			folder = null;
		}

		static Object LoadFile(string path)
		{
			if (folder == null)
				folder = FindFolder();
			if (folder == null)
				return null;
			string file = Path.Combine(folder, path);
			if (File.Exists(file + ".txt"))
				return new TextAsset { name = path, text = File.ReadAllText(file + ".txt") };
			if (File.Exists(file + ".png")) {
				// The IHDR chunk holds the width and height, big-endian, at bytes 16-23.
				byte[] head = new byte[24];
				using (FileStream s = File.OpenRead(file + ".png"))
					s.ReadExactly(head, 0, head.Length);
				return new Texture {
					name = path,
					width = BinaryPrimitives.ReadInt32BigEndian(head.AsSpan(16)),
					height = BinaryPrimitives.ReadInt32BigEndian(head.AsSpan(20))
				};
			}
			if (File.Exists(file + ".wav"))
				return new AudioClip { name = path, length = WavLength(File.ReadAllBytes(file + ".wav")) };
			return null;
		}

		/// <summary>Seconds of sound: the data chunk's size over the fmt chunk's byte rate.</summary>
		static float WavLength(byte[] wav)
		{
			int byteRate = 0;
			int pos = 12; // after "RIFF", the size and "WAVE"
			while (pos + 8 <= wav.Length) {
				string id = Encoding.ASCII.GetString(wav, pos, 4);
				int size = BinaryPrimitives.ReadInt32LittleEndian(wav.AsSpan(pos + 4));
				if (id == "fmt " && pos + 20 <= wav.Length)
					byteRate = BinaryPrimitives.ReadInt32LittleEndian(wav.AsSpan(pos + 16));
				if (id == "data")
					return byteRate > 0 ? size / (float)byteRate : 0f;
				pos += 8 + size + (size % 2);
			}
			return 0f;
		}

		static string FindFolder()
		{
			string setting = Environment.GetEnvironmentVariable("WORDGAME_RESOURCES");
			if (!string.IsNullOrEmpty(setting))
				return setting;
			string found = FindUp(AppContext.BaseDirectory);
			if (found == null)
				found = FindUp(Directory.GetCurrentDirectory());
			return found;
		}

		static string FindUp(string start)
		{
			for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent) {
				string candidate = Path.Combine(d.FullName, "Resources");
				if (Directory.Exists(candidate))
					return candidate;
			}
			return null;
		}
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class TextAsset : Object
	{
		public string text;
	}

	public class AudioClip : Object
	{
		/// <summary>Seconds.</summary>
		public float length;
	}

	/// <summary>Plays nothing; keeps the state: a clip plays for its length of game time, or forever when looping.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
		public bool mute;
		bool playing, paused;
		float startTime, pauseTime;

		public void Play()
		{
			playing = clip != null;
			paused = false;
			startTime = Time.time;
		}

		public void Pause()
		{
			if (playing && !paused) {
				paused = true;
				pauseTime = Time.time;
			}
		}

		public void UnPause()
		{
			if (paused) {
				paused = false;
				startTime += Time.time - pauseTime;
			}
		}

		public void Stop()
		{
			playing = false;
			paused = false;
		}

		public bool isPlaying
		{
			get { return playing && !paused && (loop || (clip != null && Time.time - startTime < clip.length)); }
		}
	}

	/// <summary>Int and string values kept in the JSON file the WORDGAME_PREFS setting names (memory only when unset).
	/// Read at first use; Save writes; EngineHost.Frame writes at its end when something changed.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		static string file;
		static bool dirty;

		static Dictionary<string, object> Values
		{
			get
			{
				if (values == null)
					Load();
				return values;
			}
		}

		/// <summary>Reads the file the setting names now (EngineHost.Reset calls it).</summary>
		internal static void Load()
		{
			values = new Dictionary<string, object>();
			dirty = false;
			file = Environment.GetEnvironmentVariable("WORDGAME_PREFS");
			if (string.IsNullOrEmpty(file) || !File.Exists(file))
				return;
			try {
				using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file))) {
					foreach (JsonProperty p in doc.RootElement.EnumerateObject()) {
						if (p.Value.ValueKind == JsonValueKind.Number)
							values[p.Name] = (int)p.Value.GetDouble();
						else if (p.Value.ValueKind == JsonValueKind.String)
							values[p.Name] = p.Value.GetString();
					}
				}
			} catch (Exception e) {
				Debug.LogWarning("PlayerPrefs: could not read " + file + ": " + e.Message);
			}
		}

		/// <summary>Writes the file if a value changed since the last write.</summary>
		internal static void SaveIfDirty()
		{
			if (dirty)
				Save();
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static void SetInt(string key, int value) { Set(key, value); }

		public static string GetString(string key, string defaultValue = "")
		{
			object v;
			return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		public static void SetString(string key, string value) { Set(key, value ?? ""); }

		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		public static void DeleteKey(string key)
		{
			if (Values.Remove(key))
				dirty = true;
		}

		public static void DeleteAll()
		{
			Values.Clear();
			dirty = true;
		}

		public static void Save()
		{
			Dictionary<string, object> all = Values;
			dirty = false;
			if (string.IsNullOrEmpty(file))
				return;
			File.WriteAllText(file, JsonSerializer.Serialize(all, new JsonSerializerOptions { WriteIndented = true }));
		}

		static void Set(string key, object value)
		{
			Values[key] = value;
			dirty = true;
		}
	}

	/// <summary>One line each to standard error.</summary>
	public static class Debug
	{
		public static void Log(object message) { Write("[log] ", message); }
		public static void LogWarning(object message) { Write("[warning] ", message); }
		public static void LogError(object message) { Write("[error] ", message); }
		public static void LogFormat(string format, params object[] args) { Write("[log] ", string.Format(format, args)); }
		public static void LogErrorFormat(string format, params object[] args) { Write("[error] ", string.Format(format, args)); }

		static void Write(string prefix, object message)
		{
			Console.Error.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
		}
	}
}
