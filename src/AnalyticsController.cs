/*
 * Records gameplay, session and purchase events through the DeltaDNA SDK from one scene object
 * reached through a static instance. Awake publishes the instance and the client version. Start
 * starts the SDK and opens the first foreground period. Pause and resume callbacks keep the start
 * time, pause time and session seconds in PlayerPrefs, so a session outlasts a process restart.
 * Custom events are collected per event name in an in-memory attribute table, then LogEvent merges
 * them with caller attributes and common fields; the purchase methods build their transaction
 * events directly instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DeltaDNA;

public class AnalyticsController : MonoBehaviour
{
    /// <summary>
    /// When true, Start uses the live key and ERROR logging; when false, the development key and
    /// DEBUG logging.
    /// </summary>
    public static bool IsLiveVersion = true;
    public static AnalyticsController instance;

    public static string userId
    {
        get { return SystemInfo.deviceUniqueIdentifier; }
    }
    public static string platform
    {
        get { return "Android"; }
    }
    public static string os
    {
        get { return SystemInfo.operatingSystem; }
    }
    /// <summary>
    /// Awake overwrites this with Application.version, so the default only holds until Awake runs.
    /// </summary>
    public static string version = "1.0.0";

    string deltaDNAKeyDev = "YOUR_DELTADNA_DEV_KEY";
    string deltaDNAKeyLive = "YOUR_DELTADNA_LIVE_KEY";

    /// <summary>
    /// Seconds played in the current session, summed over finished foreground periods and mirrored
    /// in PlayerPrefs.
    /// </summary>
    int sessionTime = 0;

    /// <summary>
    /// Seconds since the epoch at the latest resume; pauseTime holds the latest pause on the same
    /// scale.
    /// </summary>
    int startTime = 0;
    int pauseTime = 0;

    /// <summary>
    /// Pending attributes per event name, filled by ResetEvent, BuildEvent and IncEventAttrib and
    /// cleared by LogEvent after recording.
    /// </summary>
    Dictionary<string, Dictionary<string, System.Object>> attributeHolder = new Dictionary<string, Dictionary<string, System.Object>>();
    int levelsPlayed = 0;
    public static int GetUTCSecondsSinceNotSoLongAgo()
    {
        // Whole seconds since a fixed UTC epoch, small enough for PlayerPrefs ints;
        // Convert.ToInt32 rounds the fractional total and throws OverflowException once it passes
        // int.MaxValue.
        int seconds = System.Convert.ToInt32((DateTime.UtcNow.Subtract(new DateTime(2015,  1,  1,  0,  0,  0, DateTimeKind.Utc)).TotalSeconds));
        return seconds;
    }
    void Awake()
    {
        // If another copy runs Awake later, it replaces this reference.
        instance = this;
        version = Application.version;
    }
    bool hasStarted = false;
    void Start()
    {
        DeltaDNA.Logger.Level logLevel = (IsLiveVersion ? DeltaDNA.Logger.Level.ERROR : DeltaDNA.Logger.Level.DEBUG);
        DDNA.Instance.SetLoggingLevel(logLevel);

        DDNA.Instance.ClientVersion = version;
        DDNA.Instance.StartSDK((IsLiveVersion ? deltaDNAKeyLive : deltaDNAKeyDev),
                               "https://collectYOUR_ENVIRONMENT_ID.deltadna.net/collect/api",
                               "https://engageYOUR_ENVIRONMENT_ID.deltadna.net",
                               userId);
        // On a fresh install no pause time is stored, so the gap is zero and no usage event is
        // sent.
        OnForeground();
        // Until this is set, resume callbacks skip OnForeground, so it never runs before the SDK
        // has started.
        hasStarted = true;
    }

	void Update ()
    {

    }
    void OnForeground()
    {
        startTime = AnalyticsController.GetUTCSecondsSinceNotSoLongAgo();
        PlayerPrefs.SetInt("AnalyticsStartTime", startTime);
        // Falls back to startTime when no pause was ever saved. For example, a pause at 1000 and a
        // resume at 1400 give a gap of 400 and end the session, while a resume at 1250 continues
        // it.
        pauseTime = PlayerPrefs.GetInt("AnalyticsPauseTime", startTime);
        levelsPlayed = PlayerPrefs.GetInt("AnalyticsLevelsPlayed", 0);
        sessionTime = PlayerPrefs.GetInt("AnalyticsSessionTime", 0);
        // A gap of more than 300 seconds between pause and resume starts a new session. The
        // previous session's stored time and level count are sent as one "usage" event, then both
        // are reset. Shorter gaps continue the same session.
        if (startTime - pauseTime > 300)
        {
            ResetEvent("usage");
            BuildEvent("usage", "totalTime", sessionTime);
            BuildEvent("usage", "levelsPlayed", levelsPlayed);
            LogEvent("usage");

            sessionTime = 0;
            PlayerPrefs.SetInt("AnalyticsSessionTime", sessionTime);
            levelsPlayed = 0;
            PlayerPrefs.SetInt("AnalyticsLevelsPlayed", levelsPlayed);
        }

        // Writes the new start time, and any reset counters, to disk at once.
        PlayerPrefs.Save();
    }
    /// <summary>
    /// Unity passes true when the app goes to the background and false when it returns.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus == false)
        {
            if (hasStarted)
            {
                OnForeground();
            }
        }
        else
        {
            pauseTime = AnalyticsController.GetUTCSecondsSinceNotSoLongAgo();
            PlayerPrefs.SetInt("AnalyticsPauseTime", pauseTime);

            // Adds this foreground period to the session total; a resume at 500 and a pause at 620
            // add 120 seconds.
            sessionTime += (pauseTime - startTime);
            PlayerPrefs.SetInt("AnalyticsSessionTime", sessionTime);

            BackendController.instance.SavePreferences();
        }
    }
    /// <summary>
    /// Starts an empty attribute set for name and stamps its start time under deltaTime, which
    /// LogEvent turns into elapsed seconds.
    /// </summary>
    public void ResetEvent(string name)
    {
        if (attributeHolder.ContainsKey(name))
        {
            attributeHolder[name].Clear();
        }
        else
        {
            attributeHolder[name] = new Dictionary<string, System.Object>();
        }
        attributeHolder[name]["deltaTime"] = GetUTCSecondsSinceNotSoLongAgo();
    }
    /// <summary>
    /// Records premium Coins spent on an in-game item. It does not use attributeHolder or the
    /// common fields that LogEvent adds.
    /// </summary>
    public void LogTransaction(int spent, string product, string type, int received)
    {
        var transaction = new GameEvent("transaction")
            .AddParam("transactionName", "Coins Spent")
            .AddParam("transactionType", "PURCHASE")
            .AddParam("productsReceived", new Product()
                .AddItem(product, type, received))
            .AddParam("productsSpent", new Product()
                     .AddVirtualCurrency("Coins", "PREMIUM", spent));
        DDNA.Instance.RecordEvent(transaction);
    }
    /// <summary>
    /// Reads the receipt and signature IAPController stored last, so it must follow the purchase
    /// that set them.
    /// </summary>
    public void LogCoinPurchase(string sku, int received, int paid)
    {
        var transaction = new GameEvent("transaction")
            .AddParam("transactionName", sku)
            .AddParam("transactionType", "PURCHASE")
            .AddParam("transactionServer", "GOOGLE")
            .AddParam("transactionReceipt", IAPController.s_lastPurchaseReceipt)
            .AddParam("transactionReceiptSignature", IAPController.s_lastPurchaseSignature)
            .AddParam("productsReceived", new Product()
                .AddVirtualCurrency("Coins", "PREMIUM", received))
            .AddParam("productsSpent", new Product()
                     .SetRealCurrency("USD", paid));
        DDNA.Instance.RecordEvent(transaction);
    }
    public void LogRemoveAdsPurchase(string sku, int paid)
    {
        var transaction = new GameEvent("transaction")
            .AddParam("transactionName", sku)
            .AddParam("transactionType", "PURCHASE")
            .AddParam("transactionServer", "GOOGLE")
            .AddParam("transactionReceipt", IAPController.s_lastPurchaseReceipt)
            .AddParam("transactionReceiptSignature", IAPController.s_lastPurchaseSignature)
            .AddParam("productsReceived", new Product()
                .AddItem("RemoveAds", "NonConsumable", 1))
            .AddParam("productsSpent", new Product()
                     .SetRealCurrency("USD", paid));
        DDNA.Instance.RecordEvent(transaction);
    }
    /// <summary>
    /// Creates the entry for name on first use; a repeated key overwrites the earlier value.
    /// </summary>
    public void BuildEvent(string name, string key, System.Object value)
    {
        if (!attributeHolder.ContainsKey(name))
        {
            attributeHolder[name] = new Dictionary<string, object>();
        }
        attributeHolder[name][key] = value;
    }
    public void IncEventAttrib(string name, string key, int increment)
    {
        if (!attributeHolder.ContainsKey(name))
        {
            attributeHolder[name] = new Dictionary<string, object>();
        }
        if(!attributeHolder[name].ContainsKey(key))
        {
            attributeHolder[name][key] = 0;
        }
        // The cast throws InvalidCastException if BuildEvent stored a value of another type under
        // this key.
        int currentValue = (int)attributeHolder[name][key];
        attributeHolder[name][key] = currentValue + increment;
    }
	/// <summary>
	/// Fills the caller's dictionary in place, or a new one when it is null. Pending values win
	/// over caller values with the same key.
	/// </summary>
	public void LogEvent(string name, Dictionary<string, System.Object> attributes = null)
    {
        if (attributes == null)
        {
            attributes = new Dictionary<string, object>();
        }
        if (attributeHolder.ContainsKey(name))
        {
            foreach (var entry in attributeHolder[name])
            {
                if (entry.Key.Equals("deltaTime"))
                {
                    // Sends elapsed seconds instead of the stored stamp; a stamp of 5000 read at
                    // 5042 sends 42.
                    attributes["deltaTime"] = GetUTCSecondsSinceNotSoLongAgo() - (int)attributeHolder[name]["deltaTime"];
                }
                else
                {
                    attributes[entry.Key] = entry.Value;
                }
            }
        }

        // Every "levelPlayed" event adds to the persisted levels-played count that the next usage
        // event reports.
        if (name.Equals("levelPlayed"))
        {
            levelsPlayed = PlayerPrefs.GetInt("AnalyticsLevelsPlayed", 0);
            levelsPlayed++;
            PlayerPrefs.SetInt("AnalyticsLevelsPlayed", levelsPlayed);
            if (attributes.ContainsKey("levelWon")
               && attributes.ContainsKey("levelId"))
            {
                int? levelId = attributes["levelId"] as int?;
                if (((attributes["levelWon"] as bool?) ?? false) && levelId.HasValue)
                {
                    // Keeps the higher of the won level's id and the stored value.
                    PlayerPrefs.SetInt("AnalyticsHighestLevel", Mathf.Max(levelId.Value, PlayerPrefs.GetInt("AnalyticsHighestLevel", 0)));
                }
            }
        }
        attributes["facebookId"] = FacebookController.instance.GetUserId();
        // Overwrites any caller playerLevel with the stored highest won level.
        attributes["playerLevel"] = PlayerPrefs.GetInt("AnalyticsHighestLevel", 0);

        // When DDNA.Instance is null, nothing is recorded and the pending attributes stay, to be
        // sent with the next LogEvent for this name.
        if (DDNA.Instance != null)
        {
            var req = new GameEvent(name);
            foreach (var entry in attributes)
            {
                req.AddParam(entry.Key, entry.Value);
            }

		    DDNA.Instance.RecordEvent(req);
            if (attributeHolder.ContainsKey(name))
            {
                attributeHolder[name].Clear();
            }
        }
    }
}
