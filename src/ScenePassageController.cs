using UnityEngine;

/// <summary>
/// Changes scenes. Input is blocked by the BoxCollider on its own GameObject (in front of
/// everything) from the request until the new scene is made.
/// </summary>
public class ScenePassageController : MonoBehaviour {

	public static ScenePassageController instance;

	private Actions.VoidVoidVoid pendingPassage;
	private Actions.VoidVoid pendingNext;

	void Awake() {
		instance = this;
	}

	/// <summary>
	/// On the next Update, calls passage with the step that makes the scene T. A request made
	/// while another one waits is ignored.
	/// </summary>
	public void LoadScene<T>(Actions.VoidVoidVoid passage) where T : class {
		if (pendingNext != null) {
			Debug.Log("ScenePassageController: already loading a scene, ignored " + typeof(T).Name);
			return;
		}
		Debug.Log("Load scene " + typeof(T).Name);
		SetBlocking(true);
		pendingPassage = passage;
		pendingNext = delegate() {
			CameraController.cameraPosition = Vector2.zero;
			System.Activator.CreateInstance(typeof(T));
			UpdateController.timeSinceLevelLoad = 0f;
			SetBlocking(false);
		};
	}

	void Update() {
		if (pendingNext == null)
			return;
		Actions.VoidVoidVoid passage = pendingPassage;
		Actions.VoidVoid next = pendingNext;
		pendingPassage = null;
		pendingNext = null;
		if (passage != null)
			passage(next);
		else
			next();
	}

	private void SetBlocking(bool on) {
		BoxCollider blocker = GetComponent<BoxCollider>();
		if (blocker != null)
			blocker.enabled = on;
	}

}
