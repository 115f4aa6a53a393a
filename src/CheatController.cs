/*
 * Provides a hidden debug menu in builds where AnalyticsController.IsLiveVersion is false. Update
 * counts quick taps or clicks and opens the menu after a burst of them. OnGUI then draws buttons
 * that set a flag, add money or raise events for other controllers to handle, until Dismiss closes
 * it.
 */
using UnityEngine;

public class CheatController : MonoBehaviour
{
	public static CheatController instance; // Singelton

    public delegate void UnlockAllLevelsEventHandler ();
    public event UnlockAllLevelsEventHandler UnlockAllLevelsEvent;

    public delegate void FinishLevelEventHandler ();
    public event FinishLevelEventHandler FinishLevelEvent;

    public delegate void InjectCapitalEventHandler ();
    public event InjectCapitalEventHandler InjectCapitalEvent;

    public delegate void AchievementEventHandler ();
    public event AchievementEventHandler AchievementEvent;

    /// <summary>
    /// Static, so it stays set after the menu is dismissed and can be read anywhere.
    /// </summary>
    public static bool unlockAllLevels = false;

    private int touchCount = 0;
    private float touchTime = 0;
    private bool GUIEnabled = false;

    private float ScaleFactor = 1.0f;

    private GUIStyle textStyle;
    private GUIStyle buttonStyle;

    void Awake ()
	{
        instance = this;
    }

	void Start ()
	{
	}

	void Update ()
	{
        if (! AnalyticsController.IsLiveVersion) {
	        if ((Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended) || Input.GetMouseButtonDown(0)) {
	            float currentTime = Time.time;
	            // A tap within 0.5 s of the previous one adds to the count, and a slower tap
	            // resets it to 0. Taps in a burst count 0, 1, 2, 3, 4, so the menu opens on the
	            // fifth.
	            if (currentTime - touchTime < 0.5f)
	                ++touchCount;
	            else
	                touchCount = 0;

	            touchTime = currentTime;

	            if (touchCount >= 4)
	                GUIEnabled = true;
	        }
	    }
	}

	protected int FontSize {
		get {
			// With ScaleFactor 1 this gives 16.
			return (int)System.Math.Round (this.ScaleFactor * 16);
		}
	}

	protected GUIStyle TextStyle {
		get {
			// The style is built lazily on first use because GUI.skin can only be read during
			// OnGUI.
			if (this.textStyle == null) {
				this.textStyle = new GUIStyle (GUI.skin.textArea);
				this.textStyle.alignment = TextAnchor.UpperLeft;
				this.textStyle.wordWrap = true;
				this.textStyle.padding = new RectOffset (10, 10, 10, 10);
				this.textStyle.stretchHeight = true;
				this.textStyle.stretchWidth = false;
			this.textStyle.fontSize = this.FontSize;
			}

			return this.textStyle;
		}
	}

	protected GUIStyle ButtonStyle {
		get {
			if (this.buttonStyle == null) {
				this.buttonStyle = new GUIStyle (GUI.skin.button);
			this.buttonStyle.fontSize = this.FontSize;
			}

			return this.buttonStyle;
		}
	}

	protected static int ButtonHeight {
		get {
			return 60;
		}
	}

	protected static int MainWindowWidth {
		get {
				return Screen.width;
		}
	}

	private bool Button (string label)
	{
		// Each button is at least 60 × ScaleFactor pixels high and no wider than the screen.
		return GUILayout.Button(label, this.ButtonStyle, GUILayout.MinHeight (CheatController.ButtonHeight * this.ScaleFactor), GUILayout.MaxWidth (CheatController.MainWindowWidth));
	}

    void OnGUI ()
	{
		if (GUIEnabled) {
			GUILayout.BeginVertical ();
			GUILayout.Space (10);
			if (Button ("Unlock all levels")) {
				unlockAllLevels = true;
				if (UnlockAllLevelsEvent != null)
					UnlockAllLevelsEvent ();
			}
            if (Button ("Finish level")) {
                if (FinishLevelEvent != null)
                    FinishLevelEvent ();
            }
            if (Button ("Inject capital (999)")) {
                // Money is changed directly, and listeners to InjectCapitalEvent can then refresh
                // their displays.
                Settings.money += 999;
                if (InjectCapitalEvent != null)
                    InjectCapitalEvent ();
            }
            if (Button ("Achievement Popup")) {
                if (AchievementEvent != null)
                    AchievementEvent ();
            }
            if (Button ("Dismiss")) {
				GUIEnabled = false;
			}
			GUILayout.EndVertical ();
		}
	}
}
