/*
 * Starts each clip on a new GameObject with its own AudioSource, and files that source under music
 * or sounds so each group can be muted on its own. Callers keep the returned GameObject as the
 * handle for pausing and removing the clip. Each frame, Update destroys non-looping clips that
 * have ended, leaves paused ones alone, and drops entries whose objects were destroyed elsewhere.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays clips from Resources on their own GameObjects. Music and sounds are muted separately,
/// following Settings.music and Settings.sounds. Its objects outlive scenes (the theme does).
/// </summary>
public class AudioController : MonoBehaviour {

	public static AudioController instance;

	private List<AudioSource> music = new List<AudioSource>();
	private List<AudioSource> sounds = new List<AudioSource>();
	/// <summary>
	/// Sources paused on purpose. They report as not playing and would otherwise be destroyed as
	/// finished.
	/// </summary>
	private List<AudioSource> paused = new List<AudioSource>();

	void Awake() {
		instance = this;
	}

	public GameObject CreateAudio(string name, bool loop = false, bool isMusic = false) {
		GameObject audio = new GameObject("Audio " + name);
		AudioSource source = audio.AddComponent<AudioSource>();
		source.clip = ResourcesController.Load(name) as AudioClip;
		source.loop = loop;
		// Mute is read from Settings only at start; later changes reach running clips through the
		// Mute and UnMute methods.
		source.mute = isMusic ? !Settings.music : !Settings.sounds;
		source.Play();
		if (isMusic)
			music.Add(source);
		else
			sounds.Add(source);
		return audio;
	}

	public void RemoveAudio(GameObject audio) {
		if (audio == null)
			return;
		AudioSource source = audio.GetComponent<AudioSource>();
		if (source != null) {
			// The source is forgotten before Destroy so that Update no longer checks it.
			source.Stop();
			Forget(source);
		}
		Destroy(audio);
	}

	public void PauseAudio(GameObject audio) {
		AudioSource source = SourceOf(audio);
		if (source == null)
			return;
		source.Pause();
		// The Contains check keeps a source listed once even if it is paused twice.
		if (!paused.Contains(source))
			paused.Add(source);
	}

	public void UnPauseAudio(GameObject audio) {
		AudioSource source = SourceOf(audio);
		if (source == null)
			return;
		source.UnPause();
		paused.Remove(source);
	}

	public void MuteMusic() {
		SetMute(music, true);
	}

	public void UnMuteMusic() {
		SetMute(music, false);
	}

	public void MuteSounds() {
		SetMute(sounds, true);
	}

	public void UnMuteSounds() {
		SetMute(sounds, false);
	}

	void Update() {
		RemoveFinished(sounds);
		RemoveFinished(music);
	}

	// Destroys one-shot clips that have ended; drops entries destroyed elsewhere.
	private void RemoveFinished(List<AudioSource> list) {
		// Walks backwards so that RemoveAt does not skip the following entry.
		for (int i = list.Count - 1; i >= 0; i--) {
			AudioSource source = list[i];
			if (source == null) {
				list.RemoveAt(i);
				paused.Remove(source);
				continue;
			}
			if (!source.loop && !source.isPlaying && !paused.Contains(source)) {
				list.RemoveAt(i);
				Destroy(source.gameObject);
			}
		}
	}

	private void SetMute(List<AudioSource> list, bool mute) {
		for (int i = 0; i < list.Count; i++) {
			if (list[i] != null)
				list[i].mute = mute;
		}
	}

	private void Forget(AudioSource source) {
		music.Remove(source);
		sounds.Remove(source);
		paused.Remove(source);
	}

	private static AudioSource SourceOf(GameObject audio) {
		if (audio == null)
			return null;
		return audio.GetComponent<AudioSource>();
	}

}
