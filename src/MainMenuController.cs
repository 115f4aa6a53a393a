/*
 * Builds the main menu scene and makes itself the single menu instance, destroying any previous
 * one. It routes the per-frame update to its own Update, starts the animation, GUI and slide
 * controllers, and creates a background, a Facebook login button and a Play button. The Facebook
 * button hides itself while a user is logged in and reacts to login events. Play loads the
 * location selection scene, and its transition callback detaches the login handler and tears down
 * GamePullController before continuing. Update creates the looping theme music on first use and
 * quits on Escape.
 */
using UnityEngine;
using EnumX;

public class MainMenuController
{
    public static bool isPreordered = false;
    
    public static MainMenuController instance;

    public GameObject themeMusic = null;

    private GUIButton facebookButton;

    private GUIText facebookText;

    private bool facebookHidden;

    private GUIButton start;

    private GUIText startText;

    public MainMenuController() : this(true) {}
    public MainMenuController(bool preorder)
    {
        // Once true it stays true; otherwise it becomes !preorder. The default constructor passes
        // true and so leaves false unchanged, while new MainMenuController(false) sets true for
        // good.
        isPreordered = (isPreordered == true) ? true : !preorder;

        // The previous menu's Destroy removes its music and login handler, so that an old instance
        // is not left reacting to login events.
        if (MainMenuController.instance != null)
        {
            MainMenuController.instance.Destroy();
        }
        MainMenuController.instance = this;
        // Replaces whatever per-frame callback the previous scene installed and clears the
        // fixed-step one.
        UpdateController.toUpdate = Update;
        UpdateController.toFixedUpdate = null;
        Settings.scene = Settings.Scene.Menu;
        AnimationBox.LoadAnimations();
        AnimationController.Create();
        new GamePullController();
        new GUIController();
        new SlideController(38.4f, 21.6F, SlideController.Mode.ReadOnly, 3);
        CameraController.ResizeCamera(21.6f);
        Create();
        AdsControllerNew.instance.HideBanner();
    }

    private void OnFacebookLogin(bool success, string token)
    {
        this.UpdateFacebookButton();
    }

    /// <summary>
    /// Hides the button and text by shifting them by (1000, 1000) while logged in and shifts them
    /// back on logout; facebookHidden stops a shift being applied twice. The button at (0, -11.18)
    /// moves to (1000, 988.82) on login and returns on logout.
    /// </summary>
    private void UpdateFacebookButton()
    {
        bool isLoggedIn = FacebookController.instance.IsLoggedIn();

        if (facebookText != null)
        {
            facebookText.text = (FacebookController.instance.IsLoggedIn() == false) ? "Login" : string.Empty;
        }

        if (!isLoggedIn && facebookHidden)
        {
            if (facebookButton != null)
            {
                facebookButton.positionInMeters -= new Vector2(1000, 1000);
            }

            if (facebookText != null)
            {
                facebookText.positionInMeters -= new Vector2(1000, 1000);
            }

            facebookHidden = false;
        }
        else if (isLoggedIn && !facebookHidden)
        {
            if (this.facebookButton != null)
            {
                facebookButton.positionInMeters += new Vector2(1000, 1000);
            }

            if (this.facebookText != null)
            {
                facebookText.positionInMeters += new Vector2(1000, 1000);
            }

            facebookHidden = true;
        }
    }

    private void Create()
    {
        Debug.Log(Settings.language);

        //Now we create the background image.
        GUIImage back = new GUIImage(true);
        back.layer = -4;
        back.texture = ResourcesController.Load("Textures/Interface/Start/Back") as Texture;
        back.positionInMeters = new Vector2(0, 0);
        back.sizeInMeters = new Vector2(-1, -1);
        back.isStatic = true;

        FacebookController.instance.LoginEvent += OnFacebookLogin;
        float fbButtonPosY = -11.18f;

        // Guards keep the text and button from being created twice if Create runs again.
        if (facebookText == null)
        {
            facebookText = new GUIText((FacebookController.instance.IsLoggedIn() == false) ? "Login" : string.Empty,
                    -2.9f, new Vector2(1f, fbButtonPosY+0.18f), new Vector2(0.3f, 0.3f), GUIText.FontName.Font5, false, TextAnchor.MiddleCenter, true);
        }

        if (facebookButton == null)
        {
            this.facebookButton = new GUIButton("Textures/Interface/Buttons/FBButton", -3, new Vector2(0, fbButtonPosY), new Vector2(-1, -1), true, null, null, null, null);
            this.facebookButton.OnButtonDown = delegate()
            {
                this.facebookText.positionInMeters += new Vector2(0.03f, -0.3f);
                this.facebookButton.textureName = "Textures/Interface/Buttons/FBButtonPushed";
            };
            this.facebookButton.OnButtonUp = delegate()
            {
                this.facebookText.positionInMeters = new Vector2(1f, fbButtonPosY+0.18f);
                this.facebookButton.textureName = "Textures/Interface/Buttons/FBButton";
            };
            // Without internet a popup appears and login is not attempted; a successful login
            // comes back through LoginEvent to OnFacebookLogin, which hides the button.
            this.facebookButton.OnClick = delegate()
            {
                if (!BackendController.HasInternet())
                {
                    new MessagePopupMenu("Error", "Internet connection\nunavailable.", null, 10f);
                    return;
                }
                if (!FacebookController.instance.IsLoggedIn())
                {
                    FacebookController.instance.CallFBLogin();
                }
            };
        }

        UpdateFacebookButton();

        startText = new GUIText("Play", 
              -2.9f, new Vector2(0, -15.5f), new Vector2(0.4f, 0.4f), GUIText.FontName.Font5, false, TextAnchor.MiddleCenter, true);
        startText.textColor = new Color(0.19f, 0.21f, 0.21f);

        start = new GUIButton( true );
        start.layer = -3;
        start.texture = ResourcesController.Load("Textures/Interface/Buttons/GreenButton") as Texture;
        start.positionInMeters = new Vector2( 0, -16 );
        start.sizeInMeters = new Vector2(-1, -1);
        start.OnButtonDown = delegate()
        {
            start.positionInMeters = new Vector2(0, -16);
            start.texture = ResourcesController.Load("Textures/Interface/Buttons/GreenButtonPushed") as Texture;
            start.sizeInMeters = new Vector2(-1, -1);
            startText.positionInMeters = new Vector2(0.03f, -15.7f);
        };
        start.OnButtonUp = delegate()
        {
            start.positionInMeters = new Vector2(0, -16);
            start.texture = ResourcesController.Load("Textures/Interface/Buttons/GreenButton") as Texture;
            start.sizeInMeters = new Vector2(-1, -1);
            startText.positionInMeters = new Vector2(0f, -15.5f);
        };
        start.OnClick = delegate()
        {
            // The transition callback receives a continuation a, which is called only after the
            // Facebook references and handler and the GamePullController are released.
            ScenePassageController.instance.LoadScene<SelectLocationController>(delegate(Actions.VoidVoid a)
            {              
                facebookText = null;
                facebookButton = null;
                FacebookController.instance.LoginEvent -= OnFacebookLogin;

                GamePullController.Destroy();
                a();
            });
        };
    }

    /// <summary>
    /// Called by the next menu's constructor; it releases the music and login handler but leaves
    /// the buttons in place.
    /// </summary>
    public void Destroy()
    {
        AudioController.instance.RemoveAudio(themeMusic);
        FacebookController.instance.LoginEvent -= OnFacebookLogin;
        facebookText = null;
        facebookButton = null;
    }

    private void Update(float deltaTime)
    {
        // Created on the first frame rather than in the constructor, then kept; looping is
        // requested by the second flag.
        if(themeMusic == null)
        {
            themeMusic = AudioController.instance.CreateAudio(enums.audio_clips.them.ToString(), true, true);
            themeMusic.GetComponent<AudioSource>().volume = 0.7f;
        }

        // RemoveMenus is evaluated only after Escape and keyboardAllowed pass; if it returns true
        // the app stays open.
        if (Input.GetKeyDown(KeyCode.Escape) && BackendController.keyboardAllowed && !UpdateController.RemoveMenus())
        {
            Debug.Log("QUIT");
            Application.Quit();
        }
        AnimationController.Update(deltaTime);
        // Meters per screen pixel: a camera 38.4 meters wide on a 1920-pixel screen gives 0.02.
        SlideController.frictionDelta = CameraController.widthInMeters / Screen.width;
        SlideController.instance.Update(deltaTime);
    }
}
