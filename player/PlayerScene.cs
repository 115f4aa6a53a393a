using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Builds the game's one scene as the Unity editor holds it: a camera, the stars particles and the root
/// object carrying every controller script, with the inspector values the scripts expect.
/// </summary>
public static class PlayerScene
{
	public static string[] productIds = { "wordgame.coins500", "wordgame.coins1200", "wordgame.coins3000", "wordgame.removeads" };
	public static int[] pricesInCents = { 99, 199, 399, 299 };

	public static GameObject Build()
	{
		GameObject camera = new GameObject("Main Camera");
		camera.AddComponent<Camera>().orthographic = true;
		camera.transform.position = new Vector3(0f, 0f, -50f);

		GameObject starsParticles = new GameObject("StarsParticles");
		starsParticles.SetActive(false);

		// The root's collider is the one ScenePassageController turns on to block input: in front of
		// every layer and larger than any map.
		GameObject root = new GameObject("Scene");
		root.transform.position = new Vector3(0f, 0f, -45f);
		root.transform.localScale = new Vector3(100000f, 100000f, 1f);
		root.AddComponent<BoxCollider>().enabled = false;

		root.AddComponent<UpdateController>().starsParticles = starsParticles;
		root.AddComponent<ScenePassageController>();
		root.AddComponent<AudioController>();
		root.AddComponent<AnalyticsController>();
		root.AddComponent<FacebookController>();
		root.AddComponent<BackendController>();
		root.AddComponent<AdsControllerNew>().adConfigURL = "file://" + Path.Combine(AppContext.BaseDirectory, "adconfig.txt");
		IAPController iap = root.AddComponent<IAPController>();
		iap.androidProductIds = productIds;
		iap.iOSProductIds = productIds;
		iap.pricesInCents = pricesInCents;
		root.AddComponent<CheatController>();
		root.AddComponent<EventManager>();
		return root;
	}
}
