/*
 * Loads assets by path with Unity's Resources.Load and logs a warning for an empty path or an
 * asset that is not found; LoadIgnore loads without warnings.
 */
using UnityEngine;

/// <summary>
/// Thin wrapper over Resources.Load that can report missing assets.
/// </summary>
public static class ResourcesController {

	public static Object Load(string path) {
		return Load(path, true);
	}

	public static Object Load(string path, bool warnIfMissing) {
		// A null or empty path returns null before Resources.Load is called.
		if (string.IsNullOrEmpty(path)) {
			if (warnIfMissing)
				Debug.LogWarning("ResourcesController: empty resource path");
			return null;
		}
		Object result = Resources.Load(path);
		if (result == null && warnIfMissing)
			Debug.LogWarning("ResourcesController: missing resource " + path);
		return result;
	}

	public static Object LoadIgnore(string path) {
		return Load(path, false);
	}

}
