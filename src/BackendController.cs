/*
 * Keeps the player's progress in step with a GameUp datastore, keyed by the logged-in Facebook
 * user. A Facebook login event starts the flow. _Login gets or restores a session.
 * LoadRemoteProfile fetches the newest stored profile and merges it into PlayerPrefs and Settings,
 * and then ProfileUpdatedEvent is raised. SavePreferences stamps local data with the current UTC
 * ticks and pushes a snapshot through SaveRemoteProfile. The session field gates every datastore
 * call, and ShowInputBlockShadow and HideInputBlockShadow cover the screen and show an activity
 * indicator while the login and sync run.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Facebook.MiniJSON;

public class BackendController : MonoBehaviour
{
	public static BackendController instance; // Singelton
    /// <summary>
    /// A non-null value means the overlay is showing, so this field is also the flag that makes
    /// showing and hiding the overlay no-ops when repeated.
    /// </summary>
    private GUIImageAlpha black = null;
    /// <summary>
    /// Set while a put is in flight and cleared only in the _SaveProfile callback, so a save
    /// requested meanwhile is dropped, not queued.
    /// </summary>
    private bool savingRemoteProfile = false;
    /// <summary>
    /// Stays null until _Login succeeds and is cleared again by _Logout; _SaveProfile and
    /// _LoadProfile report failure at once while it is null.
    /// </summary>
    private GameUp.SessionClient session = null;
    /// <summary>
    /// Static and set to false only while the input-blocking overlay is up.
    /// </summary>
    public static bool keyboardAllowed = true;
    public delegate void ProfileUpdatedEventHandler();
    public event ProfileUpdatedEventHandler ProfileUpdatedEvent;

    /// <summary>
    /// Sets the API key here, so it is in place before the login handler subscribed in Start can
    /// run.
    /// </summary>
    void Awake()
	{
        instance = this;
        _StartBackend();
    }

	void Start ()
	{
        // Unity runs every scene object's Awake before any Start, so FacebookController.instance
        // is expected to exist by now.
        FacebookController.instance.LoginEvent += OnFacebookLogin;
    }

	void OnDestroy ()
	{
        FacebookController.instance.LoginEvent -= OnFacebookLogin;
    }

	void Update ()
	{
	}

	public static bool HasInternet ()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}

	public void ShowInputBlockShadow ()
	{
        // Repeated calls do nothing, so only one overlay and one indicator are ever active.
        if (black == null) {
            Handheld.SetActivityIndicatorStyle (AndroidActivityIndicatorStyle.Large);
            Handheld.StartActivityIndicator();
            ScenePassageController.instance.gameObject.GetComponent<BoxCollider>().enabled = true;
            keyboardAllowed = false;
            // The overlay is sized to the camera's current view and placed at its position, so it
            // covers whatever is on screen at the moment it is created.
            black = new GUIImageAlpha ("Textures/Black", 20.0f, new Vector2 (0.0f, 0.0f) + CameraController.cameraPosition, new Vector2 (CameraController.widthInMeters, CameraController.heightInMeters), true, false);
            black.color = new Color (1, 1, 1, 0.75f);
            black.isClickable = true;
        }
    }

    public void HideInputBlockShadow ()
	{
        if (black != null) {
            Handheld.StopActivityIndicator();
            ScenePassageController.instance.gameObject.GetComponent<BoxCollider>().enabled = false;
            keyboardAllowed = true;
            // Destroying the overlay and then nulling the field lets the next ShowInputBlockShadow
            // build a fresh one.
            black.Destroy ();
            black = null;
        }
    }

	private void OnFacebookLogin(bool success, string token)
	{
        // A failed login or an empty token clears the stored session instead.
        if (success && !string.IsNullOrEmpty (token)) {
            // Perform adjutant login.
            ShowInputBlockShadow ();
            // The overlay stays up through both the login and the profile load, and each end
            // branch hides it. LoadRemoteProfile calls its callback on every path, so the overlay
            // cannot be left showing.
            _Login(token, (loginSuccess) => {
                if (loginSuccess) {
                    LoadRemoteProfile((syncSuccess) => {
                        HideInputBlockShadow();
                        // syncSuccess is true whenever the query found a profile, even when the
                        // merge was skipped. If no profile is stored yet, the event is not raised.
                        if (ProfileUpdatedEvent != null && syncSuccess) {
                            ProfileUpdatedEvent();
                        }
                    });
	            }
	            else {
	            	HideInputBlockShadow();
	            }
	        });
        } else {
            _Logout();
        }
    }

	public void SavePreferences()
	{
        // Ticks count 100-nanosecond steps since year 1. The value is stored as a string because
        // PlayerPrefs has no long setter. The Facebook id is recorded next to it so that a later
        // load can tell whose data the timestamp belongs to.
        long now = DateTime.UtcNow.Ticks;
		PlayerPrefs.SetString("timestamp", now.ToString());
		PlayerPrefs.SetString("facebookIdForTimestamp", FacebookController.instance.GetUserId());
		// The save is fire-and-forget with no callback. PlayerPrefs.Save runs straight away and
		// does not wait for the remote put.
		SaveRemoteProfile(now, null);
        PlayerPrefs.Save();
    }

	public void SaveRemoteProfile(long now, Action<bool> callback)
	{
		Debug.Log("SaveRemoteProfile() called.");

		// Returns false when nobody is logged in or a save is already in flight.
		if (!FacebookController.instance.IsLoggedIn() || savingRemoteProfile) {
			if (callback != null)
				callback(false);

			return;
		}

		savingRemoteProfile = true;
		var data  = new Dictionary<string, object>();

        data["timestamp"] = now;
        // Booleans go out as 0/1. ads_disabled is the inverse of AdsEnabled().
        data["music"] = Settings.music ? 1 : 0;
        data["sounds"] = Settings.sounds ? 1 : 0;
        data["ads_disabled"] = AdsControllerNew.instance.AdsEnabled() ? 0 : 1;
        data["money"] = Settings.money;
        data["did_rate_game"] = PlayerPrefs.GetInt("DidRateGame", 0);
        data["got_rate_money"] = PlayerPrefs.GetInt("GotRateMoney", 0);
        data["skill1_count"] = PlayerPrefs.GetInt("Skill1Count", 0);
        data["skill2_count"] = PlayerPrefs.GetInt("Skill2Count", 0);
        data["skill3_count"] = PlayerPrefs.GetInt("Skill3Count", 0);

        // Three keys per level are built from the Location enum name; for example, world 1, level
        // 3 gives the name of (Settings.Location)1 followed by "_3_points". That yields worlds ×
        // levels × 3 entries.
        Dictionary<string, int> gameStats = new Dictionary<string, int> ();
        for (int world = 0; world < Settings.GetNumWorlds (); ++world) {
            for (int level = 0; level < Settings.GetNumLevelsPerWorld (); ++level) {
                gameStats[((Settings.Location)world) + "_" + level + "_points"] = PlayerPrefs.GetInt (((Settings.Location)world) + "_" + level + "_points", 0);
                gameStats[((Settings.Location)world) + "_" + level + "_stars"] = PlayerPrefs.GetInt (((Settings.Location)world) + "_" + level + "_stars", 0);
                gameStats[((Settings.Location)world) + "_" + level + "_words"] = PlayerPrefs.GetInt (((Settings.Location)world) + "_" + level + "_words", 0);
            }
        }

        // The nested maps are sent as JSON strings, so the stored profile stays one flat
        // dictionary.
        data["scores"] = Json.Serialize (gameStats);

        Dictionary<string, int> progress = new Dictionary<string, int> ();
        Dictionary<string, int> state = new Dictionary<string, int> ();
        foreach (AchievmentController.Achievement achievement in AchievmentController.GetAchievementList ()) {
            progress[achievement.id] = PlayerPrefs.GetInt ("AchievmentProgress" + achievement.id, 0);
            state[achievement.id] = PlayerPrefs.GetInt ("AchievmentState" + achievement.id, 0);
        }

        data["achievement_progress"] = Json.Serialize (progress);
        data["achievement_state"] = Json.Serialize (state);

        // _SaveProfile calls back on every path, including a null session, so savingRemoteProfile
        // is always reset.
        _SaveProfile(FacebookController.instance.GetUserId(), data, (success) => {
			Debug.Log("SaveRemoteProfile() database result: " + success);
            savingRemoteProfile = false;
            if (callback != null)
			callback(success);
		});
	}

	public void LoadRemoteProfile(Action<bool> callback)
	{
		Debug.Log("LoadRemoteProfile() called");

		if (!FacebookController.instance.IsLoggedIn()) {
			if (callback != null)
				callback(false);

			return;
		}

        _LoadProfile (FacebookController.instance.GetUserId (), (success, data) => {
            Debug.Log("LoadRemoteProfile() database result: " + success);
            if (success) {
                // The merge runs when the remote copy is newer or when the local stamp belongs to
                // another or unknown user. For example, local 100 and remote 200 merge, while
                // local 300 and remote 200 for the same id skip.
                long localTimestamp = long.Parse(PlayerPrefs.GetString("timestamp", "0"));
                // The hard (long) casts assume numbers arrive boxed as long. MiniJSON's
                // Deserialize returns integers that way for the nested strings below.
                long remoteTimestamp = (long)data["timestamp"];
                string localFacebookId = PlayerPrefs.GetString("facebookIdForTimestamp", "unknown");
                string remoteFacebookId = FacebookController.instance.GetUserId();

                if (remoteTimestamp > localTimestamp || ! localFacebookId.Equals(remoteFacebookId)) {
                    Debug.Log("LoadRemoteProfile() performing merge: local timestamp less than remote.");
                    Settings.money = (int)(long)data["money"];

                    // Only the keys present in the remote data are written, and every other local
                    // level stat is left as it was.
                    Dictionary<string, object> gameStats = Json.Deserialize (data["scores"] as string) as Dictionary<string, object>;
                    for (int world = 0; world < Settings.GetNumWorlds (); ++world) {
                        for (int level = 0; level < Settings.GetNumLevelsPerWorld (); ++level) {
                            string points = ((Settings.Location)world) + "_" + level + "_points";
                            string stars = ((Settings.Location)world) + "_" + level + "_stars";
                            string words = ((Settings.Location)world) + "_" + level + "_words";
                            if (gameStats.ContainsKey (points))
                                PlayerPrefs.SetInt (points, (int)(long)gameStats[points]);

                            if (gameStats.ContainsKey (stars))
                                PlayerPrefs.SetInt (stars, (int)(long)gameStats[stars]);

                            if (gameStats.ContainsKey (words))
                                PlayerPrefs.SetInt (words, (int)(long)gameStats[words]);
                            }
                    }

                    PlayerPrefs.SetInt ("Skill1Count", (int)(long)data["skill1_count"]);
                    PlayerPrefs.SetInt ("Skill2Count", (int)(long)data["skill2_count"]);
                    PlayerPrefs.SetInt ("Skill3Count", (int)(long)data["skill3_count"]);

                    Dictionary<string, object> progress = Json.Deserialize (data["achievement_progress"] as string) as Dictionary<string, object>;
                    Dictionary<string, object> state = Json.Deserialize (data["achievement_state"] as string) as Dictionary<string, object>;
                    foreach (AchievmentController.Achievement achievement in AchievmentController.GetAchievementList ()) {
                        if (progress.ContainsKey (achievement.id))
                            PlayerPrefs.SetInt ("AchievmentProgress" + achievement.id, (int)(long)progress[achievement.id]);

                        if (state.ContainsKey (achievement.id))
                            PlayerPrefs.SetInt ("AchievmentState" + achievement.id, (int)(long)state[achievement.id]);
                    }

                    PlayerPrefs.SetInt ("DidRateGame", (int)(long)data["did_rate_game"]);
                    PlayerPrefs.SetInt ("GotRateMoney", (int)(long)data["got_rate_money"]);

                    // `as long?` yields null for a non-long value, and null > 0 is false, so such
                    // a value turns the setting off instead of throwing.
                    Settings.music = (data["music"] as long?) > 0;
                    Settings.sounds = (data["sounds"] as long?) > 0;

                    int adsDisabled = (int)(long)data["ads_disabled"];
                    // The merge can only disable ads, never re-enable them.
                    if (adsDisabled >= 1 && AdsControllerNew.instance.AdsEnabled())
                        AdsControllerNew.instance.DisableAds();
                } else {
                    Debug.Log("LoadRemoteProfile() skipping merge: local timestamp greater than remote.");
                }
            }
            if (callback != null)
                callback(success);
        });
    }

	private void _StartBackend ()
	{
		GameUp.Client.ApiKey = "YOUR_GAMEUP_API_KEY";
	}

    private void _Login (string accessToken, Action<bool> callback)
    {
        // The Facebook state is checked again here, because a login event can arrive after the
        // user has logged out.
        if (! FacebookController.instance.IsLoggedIn ()) {
            if (callback != null)
                callback(false);
            return;
        }

        // The session is cleared first, so a failed login leaves none behind.
        session = null;
        string storedSession = PlayerPrefs.GetString("SESSION");

        // A cached session is reused without any network check; only a fresh OAuth login is
        // confirmed with a Ping.
        if(string.IsNullOrEmpty(storedSession))
        {
            GameUp.Client.LoginOAuthFacebook(accessToken, delegate(GameUp.SessionClient sessionClient)
            {
                sessionClient.Ping(delegate()
                {
                    Debug.Log("Ping was successful with a valid apikey and token");
                    // The session is cached only after the ping succeeds, so an unverified session
                    // is never stored.
                    PlayerPrefs.SetString("SESSION", sessionClient.Serialize());
                    session = sessionClient;
                    if (callback != null)
                        callback(true);
                }, delegate(int status, string reason) {
                    Debug.LogErrorFormat("The request failed with '{0}' and '{1}'.", status, reason);
                    if (callback != null)
                        callback(false);
                });
            }, delegate(int status, string reason)
            {
                Debug.LogErrorFormat("Could not link Facebook account got '{0}'.", reason);
                if (callback != null)
                    callback(false);
            });
        }
        else
        {
            GameUp.SessionClient sessionClient = GameUp.SessionClient.Deserialize(storedSession);
            session = sessionClient;
            if (callback != null)
                callback(true);
        }
    }

    private void _Logout ()
    {
        // An empty string makes the next _Login perform a fresh OAuth login.
        PlayerPrefs.SetString("SESSION", string.Empty);
        session = null;
    }

    private string _GetStorageKey ()
    {
        // Concatenates a random number up to 99999, the current ticks and the analytics user id,
        // then keeps the first 32 characters.
        string randomStr = UnityEngine.Random.Range(0, 100000).ToString() + DateTime.UtcNow.Ticks.ToString() + AnalyticsController.userId;
        return randomStr.Substring(0, 32);
    }

    private void _SaveProfile (string playerId, Dictionary<string, object> data, Action<bool> callback)
    {
        if (session == null) {
            if (callback != null)
                callback (false);
            return;
        }

        var key = "profiles";
        var name = "mypublicprofilestoragekey";
        // This adds player_id to the caller's own dictionary, which is what lets _LoadProfile find
        // the record by query.
        data ["player_id"] = playerId;
        session.DatastorePut<Dictionary<string, object>> (key, name, data, GameUp.DatastorePermission.IO_READ_ALL, delegate () {
            Debug.LogFormat ("Successfully stored profile.");
            if (callback != null)
                callback (true);
        }, delegate (int status, string reason) {
            Debug.LogErrorFormat ("The profile store request failed with '{0}' and '{1}'.", status, reason);
            if (callback != null)
                callback (false);
        });
    }

    private void _LoadProfile (string playerId, Action<bool, Dictionary<string, object>> callback)
    {
        if (session == null) {
            if (callback != null)
                callback (false, null);
            return;
        }

        string collection = "profiles";
        // The query matches this player's records, sorts them newest first by update time, and
        // takes one, so only the latest record is used.
        string query = "value.data.player_id: " + playerId;
        string sortBy = "value.metadata.updated_at:desc";
        int limit = 1;
        session.DatastoreQuery (collection, query, sortBy, limit, delegate (GameUp.DatastoreSearchResultList results) {
            Debug.LogFormat ("Result of Datastore query: {0}.", results.Count);
            // An empty result is reported as a failure, so a user with no stored profile gets
            // false.
            if (results.Count > 0) {
                GameUp.DatastoreObject obj = results.Results [0];

                if (callback != null)
                    callback (true, new Dictionary<string, object> (obj.Data));
            } else {
                if (callback != null)
                    callback (false, null);
            }
        }, delegate (int status, string reason) {
            Debug.LogErrorFormat ("The profile load request failed with '{0}' and '{1}'.", status, reason);
            if (callback != null)
                callback (false, null);
        });
    }
}
