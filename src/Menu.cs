using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of every menu. A menu registers itself in UpdateController.menus when made, so
/// UpdateController.RemoveMenus (Escape) can close it, and it owns the GUI objects it adds. All of
/// them are screen-fixed (isStatic = false), placed in metres from the view centre and layered from
/// the menu's layer + 5 up: the dim at +5, the panel at +5.1, buttons at +5.2 and labels at +5.3.
/// Close runs only once: it unregisters, destroys the objects, then calls onClose.
/// A menu opened while a tutorial step is open dismisses that step.
/// Outside a level, the map's scrolling is held while a menu is open (a drag over a menu would
/// scroll the map behind it): the menu puts a read-only SlideController in place and gives the
/// previous one back when it closes.
/// </summary>
public class Menu {

	public List<GUIObject> objects;
	public Actions.VoidVoid onClose;
	public float layer;
	// True once Close has run.
	public bool isClosed;

	public static readonly Color textColor = new Color(0.19f, 0.21f, 0.21f, 1f);

	private SlideController heldSlide;
	private SlideController previousSlide;

	public Menu(float layer, Actions.VoidVoid onClose){

		// A tutorial step lifts its objects over the other menus, so a new menu ends it.
		if (!(this is TutorialMenu)) TutorialMenu.Dismiss();

		this.layer = layer;
		this.onClose = onClose;
		objects = new List<GUIObject>();

		if (UpdateController.menus == null) UpdateController.menus = new List<Menu>();
		UpdateController.menus.Add(this);

		HoldScrolling();

	}

	public T Add<T>(T o) where T : GUIObject {

		if (o != null) objects.Add(o);
		return o;

	}

	public virtual void Close(){

		if (isClosed) return;
		isClosed = true;

		if (UpdateController.menus != null) UpdateController.menus.Remove(this);

		for (int i = 0; i < objects.Count; i++){
			if (objects[i] != null) objects[i].Destroy();
		}
		objects.Clear();

		ReleaseScrolling();

		if (onClose != null) onClose();

	}

	/// <summary>
	/// A black image over the whole view at alpha 0.6. It is clickable so it catches the touches
	/// meant for what lies under it.
	/// </summary>
	public GUIImageAlpha Dim(){

		GUIImageAlpha dim = new GUIImageAlpha("Textures/Black", layer + 5f, Vector2.zero, new Vector2(CameraController.widthInMeters, CameraController.heightInMeters), false, true);
		dim.color = new Color(0f, 0f, 0f, 0.6f);
		dim.isClickable = true;
		return Add(dim);

	}

	public GUIImage Panel(Vector2 size){

		GUIImage panel = new GUIImage("Textures/Interface/Menu/Panel", layer + 5.1f, Vector2.zero, size, false);
		return Add(panel);

	}

	/// <summary>
	/// size is the GUIText size (text height in metres = size * 5).
	/// </summary>
	public GUIText Label(string text, Vector2 pos, float size){

		GUIText label = new GUIText(text, layer + 5.3f, pos, new Vector2(size, size), GUIText.FontName.Font5, false, TextAnchor.MiddleCenter, false);
		label.textColor = textColor;
		return Add(label);

	}

	/// <summary>
	/// A green 6 x 2.4 m button with its label on it; a label too long for 6 m widens it.
	/// </summary>
	public GUIButton Button(string label, Vector2 pos, Actions.VoidVoid onClick){

		float labelSize = 0.18f;
		float width = Mathf.Max(6f, LongestLine(label) * 0.6f * labelSize * 5f + 1f);

		GUIButton button = new GUIButton("Textures/Interface/Buttons/GreenButton", layer + 5.2f, pos, new Vector2(width, 2.4f), false, null, null, null, null);
		button.OnClick = onClick;
		button.OnButtonDown = delegate(){
			button.textureName = "Textures/Interface/Buttons/GreenButtonPushed";
		};
		button.OnButtonUp = delegate(){
			button.textureName = "Textures/Interface/Buttons/GreenButton";
		};
		Add(button);

		Label(label, pos, labelSize);

		return button;

	}

	private static int LongestLine(string text){

		if (text == null) return 0;
		int longest = 0;
		string[] lines = text.Split('\n');
		for (int i = 0; i < lines.Length; i++){
			if (lines[i].Length > longest) longest = lines[i].Length;
		}
		return longest;

	}

	private void HoldScrolling(){

		if (Settings.scene == Settings.Scene.Game) return;
		if (SlideController.instance == null) return;

		previousSlide = SlideController.instance;
		new SlideController(0f, 0f, SlideController.Mode.ReadOnly, 3);
		heldSlide = SlideController.instance;

	}

	/// <summary>
	/// Gives the scrolling back only when this menu's read-only controller is still the current one.
	/// When a newer menu still holds it, that menu will give back what this one had kept.
	/// </summary>
	private void ReleaseScrolling(){

		if (heldSlide == null) return;

		if (SlideController.instance == heldSlide){
			SlideController.instance = previousSlide;
		}
		else if (UpdateController.menus != null){
			for (int i = 0; i < UpdateController.menus.Count; i++){
				if (UpdateController.menus[i].previousSlide == heldSlide) UpdateController.menus[i].previousSlide = previousSlide;
			}
		}

		heldSlide = null;
		previousSlide = null;

	}

}
