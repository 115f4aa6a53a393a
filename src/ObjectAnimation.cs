using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the frames one after another on a GUIObject, one every frameTime seconds. It is ticked
/// by AnimationController while it plays; a non-looping one stops on its last frame.
/// </summary>
public class ObjectAnimation {

	public GUIObject target;
	public List<string> frames;
	public float frameTime;
	public bool loop;

	private int frame;
	private float time;
	private bool isPlaying;

	public ObjectAnimation(GUIObject target, List<string> frames, float frameTime, bool loop) {
		this.target = target;
		this.frames = frames != null ? frames : new List<string>();
		this.frameTime = frameTime;
		this.loop = loop;
		frame = 0;
		time = 0f;
		if (target == null || this.frames.Count == 0)
			return;
		target.textureName = this.frames[0];
		isPlaying = true;
		AnimationController.Add(this);
	}

	public void Update(float deltaTime) {
		if (!isPlaying)
			return;
		// The object went away (scene change, Destroy): nothing left to animate.
		if (target == null || target.gameObject == null) {
			Stop();
			return;
		}
		time += deltaTime;
		// How many frames are due now (at least one a tick when frameTime is 0).
		int steps = 1;
		if (frameTime > 0f) {
			steps = (int)(time / frameTime);
			time -= steps * frameTime;
		}
		int newFrame = frame;
		bool ended = false;
		for (int i = 0; i < steps && !ended; i++) {
			newFrame++;
			if (newFrame >= frames.Count) {
				if (loop) {
					newFrame = 0;
				} else {
					newFrame = frames.Count - 1;
					ended = true;
				}
			}
		}
		if (newFrame != frame) {
			frame = newFrame;
			target.textureName = frames[frame];
		}
		if (ended)
			Stop();
	}

	public void Stop() {
		if (!isPlaying)
			return;
		isPlaying = false;
		AnimationController.Remove(this);
	}

}
