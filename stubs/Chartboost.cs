// Stand-in for the Chartboost ad SDK (ChartboostSDK, an ad network, not rebuilt): a plain local stand-in with
// no network that shows nothing. cache marks an ad of a location as cached (it stays cached after a show, as
// with auto-caching). A show of a cached interstitial raises didDisplayInterstitial, didCloseInterstitial,
// didDismissInterstitial; of a cached rewarded video didDisplayRewardedVideo, didCompleteRewardedVideo (reward
// 10), didCloseRewardedVideo, didDismissRewardedVideo; a show of an uncached ad raises its fail-to-load event.
// Events are raised at once, before the show returns, and only when they have subscribers.
using System;
using System.Collections.Generic;

namespace ChartboostSDK
{
	public class CBLocation
	{
		public static readonly CBLocation Default = new CBLocation("Default");

		readonly string name;

		CBLocation(string name)
		{
			this.name = name;
		}

		public override string ToString()
		{
			return name;
		}
	}

	public enum CBImpressionError
	{
		NoAdFound
	}

	public static class Chartboost
	{
		const int rewardedVideoReward = 10;

		static HashSet<CBLocation> cachedInterstitials = new HashSet<CBLocation>();
		static HashSet<CBLocation> cachedRewardedVideos = new HashSet<CBLocation>();

		public static event Action<CBLocation> didDisplayInterstitial;
		public static event Action<CBLocation> didClickInterstitial;
		public static event Action<CBLocation> didCloseInterstitial;
		public static event Action<CBLocation> didDismissInterstitial;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;

		public static event Action<CBLocation> didDisplayRewardedVideo;
		public static event Action<CBLocation> didClickRewardedVideo;
		public static event Action<CBLocation> didCloseRewardedVideo;
		public static event Action<CBLocation> didDismissRewardedVideo;
		public static event Action<CBLocation, int> didCompleteRewardedVideo;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo;

		public static bool hasInterstitial(CBLocation location)
		{
			return cachedInterstitials.Contains(location);
		}

		public static void cacheInterstitial(CBLocation location)
		{
			cachedInterstitials.Add(location);
		}

		public static void showInterstitial(CBLocation location)
		{
			if (!cachedInterstitials.Contains(location))
			{
				if (didFailToLoadInterstitial != null)
				{
					didFailToLoadInterstitial(location, CBImpressionError.NoAdFound);
				}
				return;
			}
			if (didDisplayInterstitial != null)
			{
				didDisplayInterstitial(location);
			}
			if (didCloseInterstitial != null)
			{
				didCloseInterstitial(location);
			}
			if (didDismissInterstitial != null)
			{
				didDismissInterstitial(location);
			}
		}

		public static bool hasRewardedVideo(CBLocation location)
		{
			return cachedRewardedVideos.Contains(location);
		}

		public static void cacheRewardedVideo(CBLocation location)
		{
			cachedRewardedVideos.Add(location);
		}

		public static void showRewardedVideo(CBLocation location)
		{
			if (!cachedRewardedVideos.Contains(location))
			{
				if (didFailToLoadRewardedVideo != null)
				{
					didFailToLoadRewardedVideo(location, CBImpressionError.NoAdFound);
				}
				return;
			}
			if (didDisplayRewardedVideo != null)
			{
				didDisplayRewardedVideo(location);
			}
			if (didCompleteRewardedVideo != null)
			{
				didCompleteRewardedVideo(location, rewardedVideoReward);
			}
			if (didCloseRewardedVideo != null)
			{
				didCloseRewardedVideo(location);
			}
			if (didDismissRewardedVideo != null)
			{
				didDismissRewardedVideo(location);
			}
		}
	}
}
