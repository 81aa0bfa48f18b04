using UnityEngine;

/// <summary>
/// Класс реализации менеджера игровой сцены
/// </summary>
public class GameManagerPVP : MonoBehaviour
{
    /// <summary>
    /// Ссылка на GameManager для синглтона
    /// </summary>
    public static GameManagerPVP instance;

    /// <summary>
    /// Ссылка на префаб игрока
    /// </summary>
    public GameObject playerPrefab;

    /// <summary>
    /// Ссылка на префаб камеры
    /// </summary>
    public GameObject cameraPrefab;

    /// <summary>
    /// Список с точками спавна игроков
    /// </summary>
    public SpawnPointPVP[] spawnPoints;

    /// <summary>
    /// Ссылка на противника для оффлайн режима
    /// </summary>
    public GameObject bot;

    /// <summary>
    /// Ссылка на префаб уничтожения
    /// </summary>
    public GameObject prefabEffectDead;

    /// <summary>
    /// Ссылка на префаб обычного урона
    /// </summary>
    public GameObject prefabEffectNormalDamage;

    /// <summary>
    /// Ссылка на префаб радиального урона
    /// </summary>
    public GameObject prefabEffectExplosionDamage;

    /// <summary>
    /// Ссылка на префаб кукол стикера
    /// </summary>
    public StickmanRagdoll prefabStickmanRagdoll;

    /// <summary>
    /// Ссылка на аудио для взрыва
    /// </summary>
    public AudioClip explode;


    /// <summary>
    /// Метод обработки события Awake
    /// </summary>
    private void Awake()
    {
        // The most recently loaded instance wins. There is no duplicate check, and it is not kept
        // across scenes.
        instance = this;
    }

    void Start()
    {
    }

    /// <summary>
    /// Метод создания игрока
    /// </summary>
    public void SpawnPlayer()
    {
        // The master client takes spawn point 0 and, against the bot, places the bot locally at
        // point 1. The other client takes point 1, so at least two spawn points are required.
        if (PhotonNetwork.isMasterClient)
        {
            spawnPoints[0].CreatePlayer();

            if(PhotonNetworkManager.instance.vsBot)
                Instantiate(bot, spawnPoints[1].transform.position, Quaternion.identity);
        }
        else
        {
            spawnPoints[1].CreatePlayer();
        }
    }

    /// <summary>
    /// Метод заспавнивания разлетающихся кукол стикера
    /// </summary>
    public void AddStickmanRagdoll(Vector3 pos)
    {
        // The ragdoll appears one unit above the given position.
        pos.y += 1;
        Instantiate(prefabStickmanRagdoll, pos, Quaternion.identity);
    }
}
