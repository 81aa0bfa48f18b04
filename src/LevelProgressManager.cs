using UnityEngine;

/// <summary>
/// Persistent holder of the campaign's progress options, read by HeroTank when a level starts.
/// </summary>
public class LevelProgressManager : MonoBehaviour
{
	public static LevelProgressManager instance;

	public bool isDoubleHealth;

	void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
		}
		else
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}
}
