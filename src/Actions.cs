using UnityEngine;

// Delegates the game passes around instead of System.Action, so callers can write
// Actions.VoidVoid and friends.
namespace Actions {

	public delegate void VoidVoid();
	public delegate void VoidInt(int v);
	public delegate void VoidFloat(float v);
	public delegate float FloatFloat(float v);
	public delegate void VoidVector2(Vector2 v);

	// Scene passages get the step that builds the next scene, to call once the old one is cleaned up.
	public delegate void VoidVoidVoid(VoidVoid next);

}
