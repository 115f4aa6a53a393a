using UnityEngine;

/// <summary>
/// The touch reader: turns the mouse (one finger) into GameController.OnButtonDown / OnOver /
/// OnButtonUp / OnClick, and in Slide mode scrolls the camera vertically inside the limits.
/// </summary>
public class SlideController {

	public enum Mode {
		ReadOnly,
		Slide
	}

	public static SlideController instance;

	// Metres the camera moves for one screen pixel of drag; each scene sets it every frame.
	public static float frictionDelta = 0.02f;

	// A press that travelled this many pixels or more is a drag, not a click.
	private const float clickTravel = 20f;

	public Vector2 horizontalLimits;
	public Vector2 verticalLimits;
	public Mode mode;
	public int fingers;

	private bool isDown;
	private Vector2 lastPosition;
	private float travel;

	/// <summary>
	/// A fixed view of that size: no scrolling.
	/// </summary>
	public SlideController(float width, float height, Mode mode, int fingers) : this(Vector2.zero, Vector2.zero, mode, fingers) {
	}

	/// <summary>
	/// Limits are distances from the origin: verticalLimits.x below it, verticalLimits.y above it.
	/// </summary>
	public SlideController(Vector2 horizontalLimits, Vector2 verticalLimits, Mode mode, int fingers) {
		instance = this;
		this.horizontalLimits = horizontalLimits;
		this.verticalLimits = verticalLimits;
		this.mode = mode;
		this.fingers = fingers;
	}

	public void Update(float deltaTime) {
		Vector3 mouse = Input.mousePosition;
		Vector2 position = new Vector2(mouse.x, mouse.y);
		bool downNow = Input.GetMouseButtonDown(0);

		if (downNow) {
			isDown = true;
			lastPosition = position;
			travel = 0f;
			GameController.OnButtonDown(position);
		}

		if (isDown && (downNow || Input.GetMouseButton(0))) {
			Vector2 delta = position - lastPosition;
			travel += delta.magnitude;
			if (mode == Mode.Slide && delta.y != 0f)
				Scroll(delta.y);
			lastPosition = position;
			GameController.OnOver(position);
		}

		if (Input.GetMouseButtonUp(0)) {
			bool wasDown = isDown;
			if (isDown)
				travel += (position - lastPosition).magnitude;
			isDown = false;
			GameController.OnButtonUp(position);
			// Only a press this reader saw start, and that did not slide, is a click.
			if (wasDown && travel < clickTravel)
				GameController.OnClick(position);
		}
	}

	private void Scroll(float deltaPixelsY) {
		Vector2 camera = CameraController.cameraPosition;
		float halfView = CameraController.heightInMeters / 2f;
		float min = -verticalLimits.x + halfView;
		float max = verticalLimits.y - halfView;
		float y = camera.y - deltaPixelsY * frictionDelta;
		if (min > max)
			y = (min + max) / 2f;
		else
			y = Mathf.Clamp(y, min, max);
		if (y != camera.y)
			CameraController.cameraPosition = new Vector2(camera.x, y);
	}

}
