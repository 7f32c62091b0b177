using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Sits in the loading scene and loads the scene that was asked for.
/// </summary>
public class SceneLoader : MonoBehaviour {
	public static string sceneToLoad;

	void Start () {
		SceneManager.LoadScene(sceneToLoad);
	}
}
