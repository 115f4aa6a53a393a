// Stand-in for the Facebook SDK for Unity (Facebook.Unity, the Facebook sign-in and sharing service, not rebuilt):
// a plain local stand-in with no network. Init completes at once; login signs in the user id named by the
// WORDGAME_FB_USER setting (unset: "player1") and makes a local access token; logout clears it; feed share
// and app invite log what was asked and answer success. Every callback is called at once, before the call returns.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum ShareDialogMode
	{
		AUTOMATIC
	}

	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
		string RawResult { get; }
	}

	public interface ILoginResult : IResult
	{
	}

	public interface IShareResult : IResult
	{
		string PostId { get; }
	}

	public interface IAppInviteResult : IResult
	{
	}

	class FacebookResult : ILoginResult, IShareResult, IAppInviteResult
	{
		public string Error { get; set; }
		public bool Cancelled { get; set; }
		public string RawResult { get; set; }
		public string PostId { get; set; }
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }

		public string TokenString { get; private set; }
		public string UserId { get; private set; }

		internal AccessToken(string tokenString, string userId)
		{
			TokenString = tokenString;
			UserId = userId;
		}
	}

	public static class FB
	{
		static int counter;

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get; private set; }

		/// <summary>
		/// onHideUnity is ignored; the SDK calls it when its views cover or uncover the game.
		/// </summary>
		public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
		{
			IsInitialized = true;
			if (onInitComplete != null)
			{
				onInitComplete();
			}
		}

		/// <summary>
		/// Empty here, unlike the SDK, which logs an app activation event.
		/// </summary>
		public static void ActivateApp()
		{
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			LogIn(permissions, callback);
		}

		public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			LogIn(permissions, callback);
		}

		/// <summary>
		/// Read and publish logins share this path. Every requested permission is reported granted
		/// without a dialog, and Cancelled stays false, so the user can't refuse as in the SDK.
		/// </summary>
		static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			string userId = Environment.GetEnvironmentVariable("WORDGAME_FB_USER");
			if (string.IsNullOrEmpty(userId))
			{
				userId = "player1";
			}
			counter++;
			AccessToken.CurrentAccessToken = new AccessToken("token-" + userId + "-" + counter, userId);
			IsLoggedIn = true;
			UnityEngine.Debug.Log("Facebook stand-in: logged in as " + userId);

			Dictionary<string, object> raw = new Dictionary<string, object>();
			raw["user_id"] = userId;
			raw["access_token"] = AccessToken.CurrentAccessToken.TokenString;
			raw["granted_permissions"] = permissions == null ? new List<string>() : new List<string>(permissions);
			raw["callback_id"] = counter.ToString();
			if (callback != null)
			{
				callback(new FacebookResult { RawResult = Facebook.MiniJSON.Json.Serialize(raw) });
			}
		}

		public static void LogOut()
		{
			IsLoggedIn = false;
			AccessToken.CurrentAccessToken = null;
		}

		/// <summary>
		/// linkName, caption, linkDescription and picture are ignored, and no share dialog opens.
		/// </summary>
		public static void FeedShare(Uri link, string linkName, string caption, string linkDescription, Uri picture, FacebookDelegate<IShareResult> callback)
		{
			UnityEngine.Debug.Log("Facebook stand-in: shared " + link);
			counter++;
			string postId = (AccessToken.CurrentAccessToken != null ? AccessToken.CurrentAccessToken.UserId : "guest") + "_post" + counter;
			Dictionary<string, object> raw = new Dictionary<string, object>();
			raw["postId"] = postId;
			raw["callback_id"] = counter.ToString();
			if (callback != null)
			{
				callback(new FacebookResult { PostId = postId, RawResult = Facebook.MiniJSON.Json.Serialize(raw) });
			}
		}

		public static class Mobile
		{
			public static ShareDialogMode ShareDialogMode { get; set; }

			public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl, FacebookDelegate<IAppInviteResult> callback)
			{
				UnityEngine.Debug.Log("Facebook stand-in: invited to " + appLinkUrl);
				counter++;
				Dictionary<string, object> raw = new Dictionary<string, object>();
				raw["didComplete"] = true;
				raw["callback_id"] = counter.ToString();
				if (callback != null)
				{
					callback(new FacebookResult { RawResult = Facebook.MiniJSON.Json.Serialize(raw) });
				}
			}
		}
	}
}
