using UnityEngine;

/// <summary>
/// The orthographic camera: its width in metres and its position. Moving it re-places the
/// screen-fixed GUI objects.
/// </summary>
public static class CameraController {

	// Used only when there is no camera (tests without a scene).
	private static float widthWithoutCamera = 21.6f;
	private static Vector2 positionWithoutCamera = Vector2.zero;

	public static void ResizeCamera(float widthInMeters) {
		widthWithoutCamera = widthInMeters;
		Camera camera = Camera.main;
		if (camera == null)
			return;
		camera.orthographicSize = widthInMeters / camera.aspect / 2f;
	}

	public static float widthInMeters {
		get {
			Camera camera = Camera.main;
			if (camera == null)
				return widthWithoutCamera;
			return camera.orthographicSize * 2f * camera.aspect;
		}
	}

	public static float heightInMeters {
		get {
			Camera camera = Camera.main;
			if (camera == null)
				return widthWithoutCamera * Screen.height / (float)Screen.width;
			return camera.orthographicSize * 2f;
		}
	}

	public static Vector2 cameraPosition {
		get {
			Camera camera = Camera.main;
			if (camera == null)
				return positionWithoutCamera;
			Vector3 position = camera.transform.position;
			return new Vector2(position.x, position.y);
		}
		set {
			positionWithoutCamera = value;
			Camera camera = Camera.main;
			if (camera != null) {
				Vector3 position = camera.transform.position;
				camera.transform.position = new Vector3(value.x, value.y, position.z);
			}
			GUIController.OnCameraMove();
		}
	}

}
