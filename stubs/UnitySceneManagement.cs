// Stand-in for the Unity engine (UnityEngine.SceneManagement), which is not on this machine: only so Settings.cs's using compiles.
namespace UnityEngine.SceneManagement
{
	public class SceneManager { }
}
