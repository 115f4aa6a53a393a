using UnityEngine;

/// <summary>
/// Base of everything on screen. It keeps the requested position, size, layer and so on, and
/// places its GameObject from them: z = -layer (a higher layer is nearer and hit first); a
/// static object sits at its world position, a non-static one keeps its place on the screen
/// (position relative to the camera). Every member is safe when gameObject is null or destroyed.
/// </summary>
public class GUIObject {

	// Metres per texture pixel for sizes taken from the texture.
	public const float pixelsPerMeter = 50f;
	// Width of the reference screen in pixels, for the pixel constructors.
	public const float referenceWidth = 1080f;

	protected GameObject _gameObject;
	protected Vector2 _position = Vector2.zero;
	protected Vector2 sizeRequest = new Vector2(-1f, -1f);
	protected Vector2 _size = Vector2.zero;
	protected float _layer;
	protected bool _isStatic = true;
	protected float _rotation;
	protected Texture _texture;
	protected string _textureName;
	protected Color _color = Color.white;
	protected bool _isClickable;
	protected float mirrorX = 1f;
	protected float mirrorY = 1f;

	// A bare holder with no GameObject (not registered).
	protected GUIObject() {
	}

	protected GUIObject(GameObject gameObject) {
		_gameObject = gameObject;
		if (gameObject != null)
			GUIController.Add(this);
		Place();
	}

	/// <summary>
	/// Assigning an object from outside takes over its current place, size and look.
	/// </summary>
	public GameObject gameObject {
		get { return _gameObject; }
		set {
			_gameObject = value;
			if (IsAlive())
				TakeOverGameObject();
		}
	}

	public Vector2 positionInMeters {
		get { return _position; }
		set {
			_position = value;
			Place();
		}
	}

	/// <summary>
	/// A -1 part comes from the texture at 50 px a metre keeping its aspect; the request is kept,
	/// so a texture set later recomputes it.
	/// </summary>
	public Vector2 sizeInMeters {
		get { return _size; }
		set {
			sizeRequest = value;
			ComputeSize();
			Place();
		}
	}

	public float layer {
		get { return _layer; }
		set {
			_layer = value;
			Place();
		}
	}

	public bool isStatic {
		get { return _isStatic; }
		set {
			_isStatic = value;
			Place();
		}
	}

	// Degrees, counter-clockwise.
	public float rotation {
		get { return _rotation; }
		set {
			_rotation = value;
			Place();
		}
	}

	public Texture texture {
		get { return _texture; }
		set {
			_texture = value;
			_textureName = value != null ? value.name : null;
			Renderer renderer = GetRenderer();
			if (renderer != null)
				renderer.material.mainTexture = value;
			ComputeSize();
			Place();
		}
	}

	public string textureName {
		get { return _textureName; }
		set {
			texture = string.IsNullOrEmpty(value) ? null : ResourcesController.Load(value) as Texture;
			_textureName = value;
		}
	}

	public Color color {
		get { return _color; }
		set {
			_color = value;
			ApplyColor();
		}
	}

	// Whether clicks hit it (its BoxCollider).
	public bool isClickable {
		get { return _isClickable; }
		set {
			_isClickable = value;
			if (!IsAlive())
				return;
			BoxCollider collider = _gameObject.GetComponent<BoxCollider>();
			if (collider != null)
				collider.enabled = value;
		}
	}

	public void Mirror(bool x, bool y) {
		mirrorX = x ? -1f : 1f;
		mirrorY = y ? -1f : 1f;
		Place();
	}

	public virtual void Destroy() {
		GUIController.Remove(_gameObject, this);
		if (IsAlive())
			Object.Destroy(_gameObject);
		_gameObject = null;
	}

	/// <summary>
	/// Re-places the transform from the stored values (GUIController calls it when the camera
	/// moves).
	/// </summary>
	internal void Place() {
		if (!IsAlive())
			return;
		Transform transform = _gameObject.transform;
		Vector2 world = _isStatic ? _position : CameraController.cameraPosition + _position;
		transform.position = new Vector3(world.x, world.y, -_layer);
		transform.eulerAngles = new Vector3(0f, 0f, _rotation);
		ApplyScale(transform);
		OnPlaced();
	}

	protected virtual void ApplyScale(Transform transform) {
		transform.localScale = new Vector3(_size.x * mirrorX, _size.y * mirrorY, 1f);
	}

	// Called after every re-placing (GUILetter moves its arrows here).
	protected virtual void OnPlaced() {
	}

	protected virtual void ApplyColor() {
		Renderer renderer = GetRenderer();
		if (renderer != null)
			renderer.material.color = _color;
	}

	// Unity's == makes a destroyed object equal null.
	protected bool IsAlive() {
		return _gameObject != null;
	}

	protected Renderer GetRenderer() {
		return IsAlive() ? _gameObject.GetComponent<Renderer>() : null;
	}

	private void ComputeSize() {
		float width = sizeRequest.x;
		float height = sizeRequest.y;
		bool autoWidth = width == -1f;
		bool autoHeight = height == -1f;
		if (autoWidth || autoHeight) {
			if (_texture == null || _texture.width <= 0 || _texture.height <= 0) {
				if (autoWidth)
					width = 0f;
				if (autoHeight)
					height = 0f;
			} else if (autoWidth && autoHeight) {
				width = _texture.width / pixelsPerMeter;
				height = _texture.height / pixelsPerMeter;
			} else if (autoWidth) {
				width = height * _texture.width / _texture.height;
			} else {
				height = width * _texture.height / _texture.width;
			}
		}
		_size = new Vector2(width, height);
	}

	// Reads back what an adopted object shows now (GameController hands a tile to a holder).
	private void TakeOverGameObject() {
		Transform transform = _gameObject.transform;
		Vector3 position = transform.position;
		Vector3 scale = transform.localScale;
		_isStatic = true;
		_position = new Vector2(position.x, position.y);
		_layer = -position.z;
		_rotation = transform.eulerAngles.z;
		mirrorX = scale.x < 0f ? -1f : 1f;
		mirrorY = scale.y < 0f ? -1f : 1f;
		_size = new Vector2(Mathf.Abs(scale.x), Mathf.Abs(scale.y));
		sizeRequest = _size;
		Renderer renderer = GetRenderer();
		if (renderer != null) {
			_texture = renderer.material.mainTexture;
			_textureName = _texture != null ? _texture.name : null;
			_color = renderer.material.color;
		}
		BoxCollider collider = _gameObject.GetComponent<BoxCollider>();
		if (collider != null)
			_isClickable = collider.enabled;
	}

	/// <summary>
	/// Metres for one reference pixel (the view is 1080 of them across).
	/// </summary>
	protected static float MetersPerPixel() {
		return CameraController.widthInMeters / referenceWidth;
	}

	/// <summary>
	/// The centre, relative to the camera, of an object that many reference pixels from the named
	/// screen edges (left before right, top before bottom; none = the middle).
	/// </summary>
	protected static Vector2 PixelPosition(float? left, float? top, float? right, float? bottom) {
		float meters = MetersPerPixel();
		float width = CameraController.widthInMeters;
		float height = CameraController.heightInMeters;
		float x = 0f;
		float y = 0f;
		if (left != null)
			x = -width / 2f + left.Value * meters;
		else if (right != null)
			x = width / 2f - right.Value * meters;
		if (top != null)
			y = height / 2f - top.Value * meters;
		else if (bottom != null)
			y = -height / 2f + bottom.Value * meters;
		return new Vector2(x, y);
	}

	// Shared body of the metre constructors.
	protected void Setup(string texture, float layer, Vector2 position, Vector2 size, bool isStatic) {
		_isStatic = isStatic;
		_layer = layer;
		_position = position;
		if (texture != null)
			textureName = texture;
		sizeInMeters = size;
	}

	// Shared body of the pixel constructors: screen-fixed.
	protected void SetupPixels(string texture, float? left, float? top, float? right, float? bottom, float widthPx, float heightPx, float layer) {
		float meters = MetersPerPixel();
		Setup(texture, layer, PixelPosition(left, top, right, bottom), new Vector2(widthPx * meters, heightPx * meters), false);
	}

}
