/*
 * Wraps the Facebook Unity SDK for the scene. It initializes the SDK on Start, runs the login
 * flows and raises LoginEvent when the tracked login status changes. Calls to SendLoginEvent reach
 * subscribers only when the status differs from the stored one, and a polling coroutine adds
 * logout reports when the SDK session ends on its own. A busy flag keeps init and login from
 * overlapping: Init and the login calls set it, and OnInitComplete or HandleLoginResult clears it.
 * Share and Invite open SDK dialogs and report a bool to the caller's callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using Facebook.Unity;

public class FacebookController : MonoBehaviour
{
    public delegate void FacebookLoginEventHandler(bool success, string token);
    /// <summary>
    /// Assigned in Awake, so it is null before any controller wakes, and the last one to wake
    /// replaces earlier ones.
    /// </summary>
    public static FacebookController instance = null;
    /// <summary>
    /// Holds the last status passed through SendLoginEvent. It starts false, so a first report of
    /// false is dropped.
    /// </summary>
    bool curLoginStatus = false;
    bool busy = false;

    private event FacebookLoginEventHandler loginEventHandlers = null;
    /// <summary>
    /// Forwards to the private event so outside code can subscribe but only this class can raise
    /// it.
    /// </summary>
    public event FacebookLoginEventHandler LoginEvent
    {
        add
        {
            loginEventHandlers += value;
        }
        remove
        {
            loginEventHandlers -= value;
        }
    }

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        Init();

        StartCoroutine(LogoutEventChecker());
    }

    /// <summary>
    /// Polls every half second and reports only a drop to logged out. It reads the SDK's own
    /// session state, so a session that ends outside this controller is reported too.
    /// </summary>
    IEnumerator LogoutEventChecker()
    {
        // Seeded with the state at coroutine start, so an SDK that begins logged out raises
        // nothing on the first pass.
        bool previousStateLoggedIn = FB.IsLoggedIn;
        while (true)
        {
            bool loggedIn = FB.IsLoggedIn;
            if (loggedIn != previousStateLoggedIn)
            {
                if (!loggedIn)
                {
                    if (loginEventHandlers != null)
                    {
                        // Because SendLoginEvent drops repeats, this adds nothing when
                        // CallFBLogout has already reported false.
                        SendLoginEvent(false, null);
                    }
                }
                previousStateLoggedIn = loggedIn;
            }
            yield return new WaitForSeconds(0.5f);
        }
    }

    void Update()
    {

    }

    void SendLoginEvent(bool status, string token)
    {
        // For example, two false reports in a row: the second returns here and no handler runs.
        if (status == curLoginStatus)
        {
            return;
        }
        curLoginStatus = status;
        if (loginEventHandlers != null)
        {
            loginEventHandlers(status, token);
        }
    }

    /// <summary>
    /// Invokes the handlers directly at about 0.1, 0.7 and 1.8 seconds after it starts, bypassing
    /// the repeat check in SendLoginEvent.
    /// </summary>
    IEnumerator _TestDoubleLogin(bool status, string token)
    {
        yield return new WaitForSeconds(0.1f);
        if (loginEventHandlers != null)
        {
            loginEventHandlers(status, token);
        }
        yield return new WaitForSeconds(0.6f);
        if (loginEventHandlers != null)
        {
            loginEventHandlers(status, token);
        }
        yield return new WaitForSeconds(1.1f);
        if (loginEventHandlers != null)
        {
            loginEventHandlers(status, token);
        }
    }

    /// <summary>
    /// On resume the app is re-activated. Unlike Init, the init path here neither sets busy nor
    /// sets ShareDialogMode before OnInitComplete runs.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            //if we are able to activate the app
            if (FB.IsInitialized)
            {
                FB.ActivateApp();
            }
            else
            {
                //Handle FB.Init
                FB.Init(() =>
                {
                    FB.ActivateApp();
                    OnInitComplete();
                }, OnHideUnity);
            }
        }
    }

    private void Init()
    {
        if (busy)
        {
            return;
        }
        // The busy flag is set here and only cleared in OnInitComplete, so CallFBLogin and
        // CallFBLoginForPublish return early until init finishes. If the init callback never runs,
        // login stays blocked. When the SDK is already initialized, OnInitComplete runs at once.
        busy = true;
        if (FB.IsInitialized)
        {
            FB.ActivateApp();

            FB.Mobile.ShareDialogMode = ShareDialogMode.AUTOMATIC;

            OnInitComplete();
        }
        else
        {
            FB.Init(() =>
            {
                FB.ActivateApp();

                FB.Mobile.ShareDialogMode = ShareDialogMode.AUTOMATIC;

                OnInitComplete();
            }, OnHideUnity);
        }
    }

    /// <summary>
    /// Returns silently while busy or before the SDK is initialized. HandleLoginResult clears busy
    /// when the SDK answers.
    /// </summary>
    public void CallFBLogin()
    {
        if (busy)
        {
            return;
        }
        if (!FB.IsInitialized)
        {
            return;
        }
        busy = true;
        var perms = new List<string>() { "public_profile", "email", "user_friends" };
        FB.LogInWithReadPermissions(perms, HandleLoginResult);
    }

    /// <summary>
    /// Same guards as CallFBLogin, but it asks for publish permissions.
    /// </summary>
    public void CallFBLoginForPublish()
    {
        if (busy)
        {
            return;
        }
        if (!FB.IsInitialized)
        {
            return;
        }
        busy = true;

        var perms = new List<string>() { "publish_actions" };
        FB.LogInWithPublishPermissions(perms, HandleLoginResult);
    }

    public void CallFBLogout()
    {
        FB.LogOut();
        // Reports false at once rather than waiting up to half a second for the polling coroutine.
        SendLoginEvent(false, null);
    }

    private void OnInitComplete()
    {
        busy = false;
        // Acts only when the SDK holds a stored token. Without one, no event is sent and
        // curLoginStatus stays false.
        if (AccessToken.CurrentAccessToken != null)
        {
            if (!FB.IsLoggedIn)
            {
                // busy was cleared just above, so this login call is not blocked by its own guard.
                CallFBLogin();
            }
            else
            {
                string token = null;
                if (AccessToken.CurrentAccessToken != null &&
                    AccessToken.CurrentAccessToken.TokenString != null)
                {
                    token = AccessToken.CurrentAccessToken.TokenString;
                }
                // A missing or empty token reports false, which is then dropped if the status is
                // already false.
                SendLoginEvent(!string.IsNullOrEmpty(token), token);
            }
        }
    }

    /// <summary>
    /// Setting timeScale to 0 freezes time-scaled game updates while the SDK's UI covers the game.
    /// </summary>
    private void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            //pause the game - we will need to hide
            Time.timeScale = 0;
        }
        else
        {
            //resume the game - we're getting focus again
            Time.timeScale = 1;
        }
    }

    void HandleLoginResult(IResult result)
    {
        // Cleared before any check, so every outcome, failure included, lets login be tried again.
        busy = false;
        bool success = true;
        if (result == null)
        {
            success = false;
        }
        else if (!string.IsNullOrEmpty(result.Error))
        {
            success = false;
        }
        else if (result.Cancelled)
        {
            success = false;
        }
        else if (!string.IsNullOrEmpty(result.RawResult))
        {
        }
        string token = null;
        if (AccessToken.CurrentAccessToken != null && AccessToken.CurrentAccessToken.TokenString != null)
        {
            token = AccessToken.CurrentAccessToken.TokenString;
        }
        // Both conditions are needed: a result with no error or cancel but no token string still
        // reports false.
        SendLoginEvent(success && !string.IsNullOrEmpty(token), token);
        // The field is "None" whenever success is true, even if the missing token made the event
        // false. Otherwise it carries the SDK error text, or "unknown" when the result is null or
        // has no error, as with a cancel.
        AnalyticsController.instance.LogEvent("facebookLogin", new Dictionary<string, object>()
        {{"error", !success ? (result == null || string.IsNullOrEmpty(result.Error) ? "unknown" : result.Error) : "None"}});
    }

    public bool IsLoggedIn()
    {
        // Returns the last status sent through SendLoginEvent, not FB.IsLoggedIn directly.
        return curLoginStatus;
    }

    public string GetUserId()
    {
        // Each of the three missing conditions yields the same "unknown" value.
        if (!FB.IsInitialized)
        {
            return "unknown";
        }
        if (!FB.IsLoggedIn)
        {
            return "unknown";
        }
        if (AccessToken.CurrentAccessToken == null)
        {
            return "unknown";
        }
        return AccessToken.CurrentAccessToken.UserId;
    }

    public void Share(string url, string title, string description, Action<bool> callback)
    {
        if (string.IsNullOrEmpty(url))
        {
            // An empty or null url falls back to the fixed app link.
            url = "https://fb.me/APP_LINK_ID";
        }
        string name = title;
        string caption = "Alpha Bunny";
        string desc = description;
        Uri pic = new Uri("https://cdn.example/supportfiles/springwordsfbshare.png");
        FB.FeedShare(
            linkName: name,
            linkDescription: desc,
            link: new Uri(url),
            picture: pic,
            caption: caption, callback: (IShareResult result) =>
          {
              // A cancel or error gives false. A finished share gives true whether or not a post
              // id comes back.
              if (result.Cancelled || !string.IsNullOrEmpty(result.Error))
              {
                  Debug.Log("ShareLink Error: " + result.Error);
                  if (callback != null)
                  {
                      callback(false);
                  }
              }
              else if (!string.IsNullOrEmpty(result.PostId))
              {
                  // Print post identifier of the shared content
                  Debug.Log(result.PostId);
                  if (callback != null)
                  {
                      callback(true);
                  }
              }
              else
              {
                  // Share succeeded without postID
                  Debug.Log("ShareLink success!");
                  if (callback != null)
                  {
                      callback(true);
                  }
              }
          }
            );
    }

    public void Invite(Action<bool> callback)
    {
        // A cancel or error gives false and anything else gives true. A null callback is skipped
        // in both cases.
        FB.Mobile.AppInvite(new Uri("https://fb.me/APP_LINK_ID"), new Uri("https://cdn.example/supportfiles/springwordsfbinvite.png"), (IAppInviteResult result) =>
        {
            if (result.Cancelled || !string.IsNullOrEmpty(result.Error))
            {
                if (callback != null)
                {
                    callback(false);
                }
            }
            else
            {
                if (callback != null)
                {
                    callback(true);
                }
            }
        });
    }
}
