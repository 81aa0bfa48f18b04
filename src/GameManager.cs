using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The campaign level's manager: it counts the enemy tanks, wins the level when the last one dies,
/// shows game over when the hero dies and keeps the hero's health bar.
/// </summary>
public class GameManager : MonoBehaviour
{
	public static GameManager instance;

	/// <summary>
	/// Set by HeroTank in Awake.
	/// </summary>
	public static HeroTank hero;

	public List<BaseTank> enemies = new List<BaseTank>();

	public GameObject prefabEffectDead;
	public GameObject prefabEffectNormalDamage;
	public GameObject prefabEffectExplosionDamage;
	public StickmanRagdoll prefabStickmanRagdoll;
	public AudioClip explode;

	public Image healthBar;
	public GameObject winMenu;
	public GameObject gameOverMenu;
	public float delayShowGameOver = 1f;

	private void Awake()
	{
		instance = this;
	}

	public void IncreaseEnemyTanks(BaseTank tank)
	{
		enemies.Add(tank);
	}

	public void DecreaseEnemyTanks(BaseTank tank)
	{
		enemies.Remove(tank);
		if (enemies.Count == 0)
		{
			ShowWin();
		}
	}

	void ShowWin()
	{
		// The hero stops and takes no more damage once the level is won.
		if (hero)
		{
			hero.Disabled();
			hero.NoTakingDamage();
		}
		if (SoundManager.instance)
		{
			SoundManager.instance.StopBackgroundMusic();
			SoundManager.instance.PlayWin();
		}
		winMenu.SetActive(true);
	}

	/// <summary>
	/// percent runs from 0 to 100.
	/// </summary>
	public void RefreshHealthBar(float percent)
	{
		healthBar.fillAmount = percent / 100f;
	}

	public void StartShowGameOver()
	{
		StartCoroutine(ShowGameOver());
	}

	IEnumerator ShowGameOver()
	{
		// The hero's death effect plays out before the screen shows.
		yield return new WaitForSeconds(delayShowGameOver);
		if (SoundManager.instance)
		{
			SoundManager.instance.StopBackgroundMusic();
			SoundManager.instance.PlayGameOver();
		}
		gameOverMenu.SetActive(true);
	}

	public void AddStickmanRagdoll(Vector3 pos)
	{
		// The ragdoll appears one unit above the given position.
		pos.y += 1;
		Instantiate(prefabStickmanRagdoll, pos, Quaternion.identity);
	}
}
