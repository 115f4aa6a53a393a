using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A board tile: a button showing its letter on a texture of its type. A special tile
/// (coolness 4+) shows direction arrows borrowed from GameController's pool.
/// </summary>
public class GUILetter : GUIButton {

	public enum Type {
		Standart,
		Ice,
		Legend
	}

	// Arrows: size and distance from the tile centre along each direction (metres), layer above it.
	private const float arrowSize = 1f;
	private const float arrowDistance = 1.2f;
	private const float arrowLayerOffset = 0.1f;

	private string _letter;
	private Type _type;
	private int _coolness;
	private List<GUIImage> arrows = new List<GUIImage>();
	private List<Vector2> arrowDirections = new List<Vector2>();

	// The texture of a tile in a word being spelled.
	public static Texture selectedTexture {
		get { return ResourcesController.Load("Textures/Letters/Selected") as Texture; }
	}

	/// <summary>
	/// A bare holder: no GameObject, not registered; the caller assigns gameObject.
	/// </summary>
	public GUILetter(bool isHolder) : base() {
	}

	public GUILetter(Type type) : base(GamePullController.CreateLetter(), true) {
		_type = type;
		TextMesh textMesh = GetTextMesh();
		if (textMesh != null) {
			textMesh.anchor = TextAnchor.MiddleCenter;
			textMesh.color = new Color(0.19f, 0.21f, 0.21f);
			textMesh.characterSize = 0.5f;
		}
		SetTexture();
	}

	// Also moves its arrows (done on every re-placing, see OnPlaced).
	public new Vector2 positionInMeters {
		get { return base.positionInMeters; }
		set { base.positionInMeters = value; }
	}

	/// <summary>
	/// Shown upper-case; "ё" (the wildcard) shows "?", "-" is a blocker with no text.
	/// </summary>
	public string letter {
		get { return _letter; }
		set {
			_letter = value;
			TextMesh textMesh = GetTextMesh();
			if (textMesh != null) {
				string shown = value != null ? value : string.Empty;
				textMesh.text = shown == "-" ? string.Empty : shown.Replace('ё', '?').ToUpper();
			}
			SetTexture();
		}
	}

	public Type type {
		get { return _type; }
		set {
			_type = value;
			SetTexture();
		}
	}

	/// <summary>
	/// 0 plain; 4 row arrows; 5 row and column; 6 and more row, column and diagonals.
	/// </summary>
	public int coolness {
		get { return _coolness; }
		set {
			_coolness = value;
			ReleaseArrows();
			TakeArrows();
			SetTexture();
		}
	}

	public void SetTexture() {
		if (_letter == "-")
			textureName = "Textures/Letters/Blocker";
		else
			textureName = "Textures/Letters/" + _type + (_coolness > 0 ? "Cool" : string.Empty);
	}

	public void RemoveCoolEffect() {
		coolness = 0;
	}

	public override void Destroy() {
		ReleaseArrows();
		base.Destroy();
	}

	protected override void OnPlaced() {
		for (int i = 0; i < arrows.Count; i++) {
			PlaceArrow(arrows[i], arrowDirections[i]);
		}
	}

	private void TakeArrows() {
		if (_coolness < 4 || !IsAlive() || GameController.instance == null)
			return;
		List<Vector2> directions = new List<Vector2>();
		directions.Add(new Vector2(1f, 0f));
		directions.Add(new Vector2(-1f, 0f));
		if (_coolness >= 5) {
			directions.Add(new Vector2(0f, 1f));
			directions.Add(new Vector2(0f, -1f));
		}
		if (_coolness >= 6) {
			directions.Add(new Vector2(1f, 1f));
			directions.Add(new Vector2(-1f, 1f));
			directions.Add(new Vector2(1f, -1f));
			directions.Add(new Vector2(-1f, -1f));
		}
		for (int i = 0; i < directions.Count; i++) {
			// The pool hands out images of size (0,0); null when all are in use.
			GUIImage arrow = GameController.instance.GetSpecialTileArrow();
			if (arrow == null || arrow.gameObject == null)
				break;
			arrow.isClickable = false;
			arrows.Add(arrow);
			arrowDirections.Add(directions[i]);
			PlaceArrow(arrow, directions[i]);
		}
	}

	// Size (0,0) gives an arrow back to the pool.
	private void ReleaseArrows() {
		for (int i = 0; i < arrows.Count; i++) {
			arrows[i].sizeInMeters = Vector2.zero;
		}
		arrows.Clear();
		arrowDirections.Clear();
	}

	private void PlaceArrow(GUIImage arrow, Vector2 direction) {
		arrow.isStatic = _isStatic;
		arrow.layer = _layer + arrowLayerOffset;
		arrow.rotation = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
		arrow.sizeInMeters = new Vector2(arrowSize, arrowSize);
		arrow.positionInMeters = _position + direction * arrowDistance;
	}

	private TextMesh GetTextMesh() {
		return IsAlive() ? _gameObject.GetComponent<TextMesh>() : null;
	}

}
