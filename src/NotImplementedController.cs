/*
 * Stands in as a scene that shows the "InDevelopment" text, installs no per-frame update, and
 * after a timer loads the location selection scene.
 */
using UnityEngine;
using EnumX;

public class NotImplementedController
{
    public static NotImplementedController instance;
    public NotImplementedController()
    {
        instance = this;
        UpdateController.toUpdate = null;
        UpdateController.toFixedUpdate = null;
        Settings.scene = Settings.Scene.Menu;
        new GamePullController();
        new GUIController();
        new SlideController(0, 0, SlideController.Mode.ReadOnly, 3);
        Create();
    }
    private void Create()
    {
        GUIText notImplementedText = new GUIText(Settings.GetText("InDevelopment"), 0f,
            new Vector2(0, 0), new Vector2(0.2f, 0.2f), GUIText.FontName.Font5, true, TextAnchor.MiddleCenter, false);
        // When the timer fires, GamePullController is destroyed before the continuation a moves
        // the scene on.
        UpdateController.Timer(2, delegate()
        {
            ScenePassageController.instance.LoadScene<SelectLocationController>(delegate(Actions.VoidVoid a)
            {
                GamePullController.Destroy();
                a();
            });
        });
    }
}
