/*
 * Persistent audio singleton. Background music plays on bgMusicSource and one-shot effects on
 * soundSource. Other scripts reach it through the static instance.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;

	public AudioClip menusBackgroundMusic;
    public AudioClip gameBackgroundMusic;
	public AudioClip buttonSound;
	public AudioClip gameOverSound;
    public AudioClip winSound;

    public AudioSource bgMusicSource;
    public AudioSource soundSource;

    void Awake()
    {
        // A copy created by a later scene load destroys itself, so the first instance and its
        // playing music survive scene changes.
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

	// Use this for initialization
	void Start ()
    {
        PlayMenusBackgroundMusic();
	}

	public void PlayMenusBackgroundMusic()
	{
        // Menu music restarts only when another clip is loaded, so moving between menus does not
        // restart it.
        if (bgMusicSource.clip != menusBackgroundMusic)
        {
            StopBackgroundMusic();

            bgMusicSource.clip = menusBackgroundMusic;
            bgMusicSource.Play();
			bgMusicSource.volume = 1.0f;
        }
	}

	public void StopBackgroundMusic()
	{
		bgMusicSource.Stop();
	}

	public void PlayGameBackgroundMusic()
	{
		// Game music is always stopped and played from the start, but only when the saved isMusic
		// option is on.
		StopBackgroundMusic();

        if (OthersManager.instance.info.isMusic)
        {
            bgMusicSource.clip = gameBackgroundMusic;
            bgMusicSource.Play();
			bgMusicSource.volume = 0.6f;
        }
	}

	public void PlayButton()
	{
		soundSource.PlayOneShot(buttonSound);

        Debug.Log("PlayButton");
	}

	public void PlayGameOver()
	{
		// Game-over and win sounds are played at 70% of the source volume.
		soundSource.PlayOneShot(gameOverSound, 0.7f);
	}

    public void PlayWin()
    {
		soundSource.PlayOneShot(winSound, 0.7f);
    }

	public void PlaySound(AudioClip clip, float volumeScale = 1f)
	{
		soundSource.PlayOneShot(clip, volumeScale);
	}

    public void MuteMusic()
    {
        // Kept in the saved options, so Load and PlayGameBackgroundMusic keep the music off.
        bgMusicSource.mute = true;
        OthersManager.instance.info.isMusic = false;
        OthersManager.instance.Save();
    }
}
