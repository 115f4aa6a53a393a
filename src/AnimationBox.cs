using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The frame animations the game knows: name -> the texture names of its frames.
/// </summary>
public class AnimationBox {

	private static Dictionary<string, List<string>> animations;

	public static void LoadAnimations() {
		if (animations != null)
			return;
		animations = new Dictionary<string, List<string>>();
		animations.Add("Lightning", Frames("Textures/Lightning/", 4));
	}

	public static List<string> Get(string name) {
		LoadAnimations();
		if (animations.ContainsKey(name))
			return animations[name];
		Debug.LogWarning("AnimationBox: no animation " + name);
		return new List<string>();
	}

	// folder + "1" .. folder + count
	private static List<string> Frames(string folder, int count) {
		List<string> frames = new List<string>();
		for (int i = 1; i <= count; i++) {
			frames.Add(folder + i);
		}
		return frames;
	}

}
