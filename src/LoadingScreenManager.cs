using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads the scene in single mode; no loading screen is drawn, so the colour is not used.
/// </summary>
public class LoadingScreenManager : MonoBehaviour
{
	public static void LoadScene(string sceneName, Color fadeColor)
	{
		SceneManager.LoadScene(sceneName);
	}
}
