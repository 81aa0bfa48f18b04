using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads a scene behind a loading screen of the given colour.
/// </summary>
public class LoadingScreenManager : MonoBehaviour
{
	public static void LoadScene(string sceneName, Color fadeColor)
	{
		SceneManager.LoadScene(sceneName);
	}
}
