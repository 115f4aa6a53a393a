/*
 * Keeps a static list of active animations and advances each one on every Update call. Removals
 * are queued and only applied after the pass, so an animation may remove itself while it updates.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimationController {
    private static List<ObjectAnimation> animations = new List<ObjectAnimation>();
    private static List<ObjectAnimation> animationsToRemove = new List<ObjectAnimation> ();

    public static void Create()
    {
        animations = new List<ObjectAnimation>();
    }
    public static void Add(ObjectAnimation objectAnimation)
    {
        animations.Add(objectAnimation);
    }

    public static void Remove(ObjectAnimation objectAnimation)
    {
        animationsToRemove.Add(objectAnimation);
    }

	public static void Update (float deltaTime) {
        // Goes backwards, so animations added during the pass are not updated until the next call.
        for(int i = animations.Count - 1; i >= 0 ; i--)
        {
            animations[i].Update(deltaTime);
        }

        foreach(var animation in animationsToRemove)
        {
            animations.Remove(animation);
        }
        animationsToRemove.Clear();
	}
}
