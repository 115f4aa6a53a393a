using UnityEngine;

/// <summary>
/// A line (or lines) of text. It shows Settings.TranslateText of its text; the raw text is kept
/// so a language change can show it again. Texts never take clicks.
/// </summary>
public class GUIText : GUIObject {

	public enum FontName {
		Font2,
		Font5
	}

	// TextMesh.characterSize (text height in metres) for one unit of sizeInMeters.y.
	private const float heightPerSize = 5f;
	// The pixel constructor's size is 50 times smaller in the same units.
	private const float pixelSizeToSize = 0.02f;

	public FontName font;
	public TextAnchor anchor;
	public bool isShadowed;
	public bool isInterface;

	private string _text = string.Empty;
	private Color _textColor = Color.white;

	public GUIText(string text, float layer, Vector2 position, Vector2 size, FontName font, bool isStatic, TextAnchor anchor, bool isShadowed = false) : base(GamePullController.CreateText()) {
		SetUpText(text, font, anchor, isShadowed);
		Setup(null, layer, position, size, isStatic);
	}

	/// <summary>
	/// Screen-fixed, its anchor point that many reference pixels from the named edges; the text
	/// height is size.y * 0.1 metres.
	/// </summary>
	public GUIText(string text, float? left, float? top, float? right, float? bottom, Vector2 size, FontName font, float layer, TextAnchor anchor, bool isInterface, bool isShadowed) : base(GamePullController.CreateText()) {
		this.isInterface = isInterface;
		SetUpText(text, font, anchor, isShadowed);
		Setup(null, layer, PixelPosition(left, top, right, bottom), size * pixelSizeToSize, false);
	}

	public string text {
		get { return _text; }
		set {
			_text = value != null ? value : string.Empty;
			TextMesh textMesh = GetTextMesh();
			if (textMesh != null)
				textMesh.text = Settings.TranslateText(_text);
		}
	}

	public Color textColor {
		get { return _textColor; }
		set {
			_textColor = value;
			ApplyColor();
		}
	}

	private void SetUpText(string text, FontName font, TextAnchor anchor, bool isShadowed) {
		this.font = font;
		this.anchor = anchor;
		this.isShadowed = isShadowed;
		TextMesh textMesh = GetTextMesh();
		if (textMesh != null) {
			textMesh.anchor = anchor;
			textMesh.font = font.ToString();
		}
		this.text = text;
	}

	// The size goes into the text height; the transform keeps a unit scale (mirrored if asked).
	protected override void ApplyScale(Transform transform) {
		transform.localScale = new Vector3(mirrorX, mirrorY, 1f);
		TextMesh textMesh = GetTextMesh();
		if (textMesh != null)
			textMesh.characterSize = _size.y * heightPerSize;
	}

	// The text shows textColor tinted by color (white by default).
	protected override void ApplyColor() {
		base.ApplyColor();
		TextMesh textMesh = GetTextMesh();
		if (textMesh != null)
			textMesh.color = new Color(_textColor.r * _color.r, _textColor.g * _color.g, _textColor.b * _color.b, _textColor.a * _color.a);
	}

	private TextMesh GetTextMesh() {
		return IsAlive() ? _gameObject.GetComponent<TextMesh>() : null;
	}

}
