// Stand-in for the Unity engine (UnityEngine), which is not on this machine: camera, raycasts, input, screen, time and device.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>An orthographic camera looking along +z. Screen pixels: origin at the bottom-left, y up.</summary>
	public class Camera : Behaviour
	{
		public bool orthographic;
		/// <summary>Half the view height in metres.</summary>
		public float orthographicSize = 5f;

		public float aspect { get { return Screen.width / (float)Screen.height; } }

		/// <summary>The first enabled camera of an active object.</summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject go in EngineHost.objects) {
					if (!go.activeSelf)
						continue;
					foreach (Component c in go.components) {
						Camera camera = c as Camera;
						if (camera != null && camera.enabled && !camera.destroyed)
							return camera;
					}
				}
				return null;
			}
		}

		/// <summary>z of the result is the camera's z plus screenPos.z.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 screenPos)
		{
			Vector3 cam = transform.position;
			float x = cam.x + (screenPos.x / Screen.width - 0.5f) * 2f * orthographicSize * aspect;
			float y = cam.y + (screenPos.y / Screen.height - 0.5f) * 2f * orthographicSize;
			return new Vector3(x, y, cam.z + screenPos.z);
		}

		/// <summary>From the world point under the pixel at the camera's z, along (0, 0, 1).</summary>
		public Ray ScreenPointToRay(Vector3 screenPos)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 0f)), new Vector3(0f, 0f, 1f));
		}
	}

	public struct Ray
	{
		public Vector3 origin, direction;

		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Transform transform;
		public float distance;
	}

	public static class Physics
	{
		/// <summary>The nearest enabled BoxCollider of an active object whose x/y box holds the ray's origin and
		/// that lies 0..maxDistance in front of it (z of its transform). Boxes of zero width or height are never hit.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
		{
			hit = new RaycastHit();
			BoxCollider nearest = null;
			float nearestDistance = 0f;
			foreach (GameObject go in EngineHost.objects) {
				if (!go.activeSelf)
					continue;
				foreach (Component c in go.components) {
					BoxCollider box = c as BoxCollider;
					if (box == null || !box.enabled)
						continue;
					Transform t = go.transform;
					float halfWidth = Math.Abs(t.localScale.x * box.size.x) / 2f;
					float halfHeight = Math.Abs(t.localScale.y * box.size.y) / 2f;
					if (halfWidth <= 0f || halfHeight <= 0f)
						continue;
					if (Math.Abs(ray.origin.x - (t.position.x + box.center.x)) > halfWidth)
						continue;
					if (Math.Abs(ray.origin.y - (t.position.y + box.center.y)) > halfHeight)
						continue;
					float d = t.position.z - ray.origin.z;
					if (d < 0f || d > maxDistance)
						continue;
					if (nearest == null || d < nearestDistance) {
						nearest = box;
						nearestDistance = d;
					}
				}
			}
			if (nearest == null)
				return false;
			hit.point = new Vector3(ray.origin.x, ray.origin.y, nearest.transform.position.z);
			hit.transform = nearest.transform;
			hit.distance = nearestDistance;
			return true;
		}
	}

	/// <summary>The mouse only (the host drives it through EngineHost); no touches.</summary>
	public static class Input
	{
		internal static bool mouseHeld, mouseDown, mouseUp;
		internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get; internal set; }
		public static int touchCount { get { return 0; } }

		public static Touch GetTouch(int index) { throw new ArgumentOutOfRangeException("index", "Index out of bounds."); }

		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		/// <summary>A key is only ever down for the one frame after EngineHost.Key.</summary>
		public static bool GetKey(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
		public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }

		/// <summary>Ends the one-frame edges (EngineHost.Frame calls it at its end).</summary>
		internal static void ClearEdges()
		{
			mouseDown = false;
			mouseUp = false;
			keysDown.Clear();
		}
	}

	public struct Touch
	{
		public TouchPhase phase;
		public Vector2 position;
		public int fingerId;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32 }

	public static class Screen
	{
		public static int width = 1080;
		public static int height = 1920;
		public static ScreenOrientation orientation = ScreenOrientation.Portrait;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
	}

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	/// <summary>Game time, scaled by timeScale; EngineHost advances it.</summary>
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float fixedDeltaTime = 0.02f;
		public static float timeScale = 1f;
	}

	public static class Application
	{
		public static string version = "1.0.0";
		/// <summary>Reachable, unless the WORDGAME_OFFLINE setting is 1.</summary>
		public static NetworkReachability internetReachability
		{
			get { return Environment.GetEnvironmentVariable("WORDGAME_OFFLINE") == "1" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; }
		}

		public static void Quit() { EngineHost.quitRequested = true; }

		public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier = "local-device";
		public static string operatingSystem = "Android (stand-in)";
	}

	/// <summary>The device's busy indicator: nothing to show here.</summary>
	public static class Handheld
	{
		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { }
		public static void StartActivityIndicator() { }
		public static void StopActivityIndicator() { }
	}

	public enum AndroidActivityIndicatorStyle { DontShow = -1, Large = 0, InversedLarge = 1, Small = 2, InversedSmall = 3 }

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
}
