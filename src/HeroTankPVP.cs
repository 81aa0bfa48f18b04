/*
 * Drives one player's tank in a two-player Photon match. The owning client reads keyboard axes or
 * mouse clicks to move and aim. Remote copies only ease toward the position and rotation received
 * in OnPhotonSerializeView. At start the owner's object joins the Hero layer, while the other
 * client's copy joins the Enemy layer and has its materials swapped. OneBounce shots fire locally
 * and are rebuilt on other clients by the SendPlayersShot RPC, which spawns the bullet at the
 * sender's muzzle pose and advances it using the spacing of state packets. Further RPCs set the
 * health bar and end the round when a tank dies.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HeroTankPVP : BaseTankPVP
{
    [System.Serializable]
    public struct MaterialChanger
    {
        public MeshRenderer renderer;
        public Material newMaterial;
        public int materialIndex;
        /// <summary>
        /// Reads the renderer's material array, replaces one slot and assigns the whole array back,
        /// because Unity's renderer.materials getter returns a copy and writing an element of it
        /// alone changes nothing on the renderer. materialIndex must be below the array length or
        /// an IndexOutOfRangeException is thrown.
        /// </summary>
        public void Change()
        {
            Material[] materials = renderer.materials;
            materials[materialIndex] = newMaterial;
            renderer.materials = materials;
        }
    }
    /// <summary>
    /// OneBounce is 0 and the rest count up from it; AddBullet fires only for OneBounce, so the
    /// other values produce no shot through that method.
    /// </summary>
    public enum TypeBullets
    {
        OneBounce = 0,
        Triple,
        Curve,
        MineCurve,
        Power
    }
    public TypeBullets typeBullet;
    public BaseBullet bulletPrefabTriple;
    public BaseBullet bulletPrefabCurve;
    public BaseBullet bulletPrefabMineCurve;
    public BaseBullet bulletPrefabPower;
    public Transform checkHit1;
    public Transform checkHit2;
    public Transform transformAim1;
    public Transform transformAim2;
    public GameObject hpBar;
    /// <summary>
    /// Applied only on the copy of a tank owned by the other client, so the opponent looks
    /// different from your own tank.
    /// </summary>
    [SerializeField]
    private List<MaterialChanger> matChanger;

    #region Photon Synch Monolit

    /// <summary>
    /// Photon timestamps of the two most recent state packets; their difference becomes offsetTime.
    /// </summary>
    private double currentPacketTime;
    private double lastPacketTime;
    /// <summary>
    /// Seconds between the last two state packets; for example, packets stamped 10.00 and 10.05
    /// give 0.05.
    /// </summary>
    private float offsetTime;

    private Vector3 correctPlayerPos = Vector3.zero;
    private Quaternion correctPlayerRot = Quaternion.identity;
    /// <summary>
    /// Lerp speed per second; at 60 fps each frame closes 8/60, about 13%, of the remaining gap to
    /// the received pose.
    /// </summary>
    private float SmoothingDelay = 8;

    #endregion

    void Awake()
    {
        // A remote copy rests where it was spawned until its first state arrives.
        correctPlayerPos = transform.position;
        correctPlayerRot = transform.rotation;
    }

    protected override void StartInit()
    {
        base.StartInit();
        //определяем свой объект
        //если это мой, задаётся слой героев, в против случае пришельцев
        if (photonView.isMine)
        {
            gameObject.layer = LayerMask.NameToLayer("Hero");
        }
        else
        {
            gameObject.layer = LayerMask.NameToLayer("Enemy");
            for (int i = 0; i < matChanger.Count; i++)
            {
                matChanger[i].Change();
            }
        }
        // Only clients other than the master client tilt the health bar 90 degrees about X; the
        // master keeps the prefab orientation.
        if (!PhotonNetwork.isMasterClient)
        {
            hpBar.transform.Rotate(90, 0, 0);
        }
    }

    /// <summary>
    /// Loops until stopped or the object is destroyed, calling CalculateAngleTower with a zero
    /// vector every half second.
    /// </summary>
    private IEnumerator Shooting()
    {
        while (true)
        {
            CalculateAngleTower(new Vector2(0, 0), true, true);
            yield return new WaitForSeconds(0.5f);
        }
    }

    void FixedUpdate()
    {
        // Movement runs here only on the owning client; remote copies are placed in Update from
        // network state instead.
        if (photonView.isMine)
        {
            //задание вектора
            //ПК вариант
            if (!OthersManager.IsTouchControl())
            {
                // With inverted control the axes swap and change sign: Vertical 1 gives moveVec
                // (1,0,0) when inverted and (-1,0,0) when not. Under touch control moveVec is left
                // to whatever MoveTo from the joystick set.
                if (invertedControl)
                {
                    moveVec = new Vector3(Input.GetAxis("Vertical"), 0f, -Input.GetAxis("Horizontal"));
                }
                else
                {
                    moveVec = new Vector3(-Input.GetAxis("Vertical"), 0f, Input.GetAxis("Horizontal"));
                }
            }
            UpdateTankPosition();
        }
    }

    void Update()
    {
        if (photonView.isMine)
        {
            if (!OthersManager.IsTouchControl())
            {
                // A left-button press aims the turret using the mouse's screen position.
                if (Input.GetMouseButtonDown(0))
                    CalculateAngleTower(Input.mousePosition, false, true);
            }
            base.Update();
        }
        else
        {
            // Remote copy: each frame moves part of the way toward the last received pose, so
            // motion stays smooth between packets.
            transform.position = Vector3.Lerp(transform.position, correctPlayerPos, SmoothingDelay * Time.deltaTime);
            transform.rotation = Quaternion.Lerp(transform.rotation, correctPlayerRot, SmoothingDelay * Time.deltaTime);
        }
        // The health bar follows the tank on X and Z but keeps its own height.
        hpBar.transform.position = new Vector3(this.gameObject.transform.position.x, hpBar.transform.position.y, this.gameObject.transform.position.z);
    }

    public override void AddBullet(Vector3 position, string layer, bool isHero)
    {
        if (typeBullet == TypeBullets.OneBounce)
        {
            // Non-owners return so a shot is fired only once, by the tank's owner, and reaches
            // others through the RPC below.
            if (!photonView.isMine) { return; }
            base.AddBullet(position, layer, isHero);

            // Sends the shooter's ID, the turret's local angles and the muzzle pose to the other
            // clients so they rebuild the same shot.
            photonView.RPC("SendPlayersShot", PhotonTargets.Others, PhotonNetwork.player.ID, tankTowerObject.transform.localEulerAngles, spawnerBulletTransform.position, spawnerBulletTransform.rotation);
        }
    }

    public void Disabled()
    {
        isSleepMove = true;
    }

    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // Position then rotation are written in this order, and the reading branch must take them
        // in the same order.
        if (stream.isWriting)
        {
            stream.SendNext(transform.position);
            stream.SendNext(transform.rotation);
        }
        if (stream.isReading)
        {
            correctPlayerPos = (Vector3)stream.ReceiveNext();
            correctPlayerRot = (Quaternion)stream.ReceiveNext();

            lastPacketTime = currentPacketTime;
            currentPacketTime = info.timestamp;
            // On the first packet lastPacketTime is still zero, so offsetTime equals that packet's
            // full timestamp.
            offsetTime = (float)(currentPacketTime - lastPacketTime);
        }
    }

    // RPC
    [PunRPC]
    private void SendPlayerGroup(string layer)
    {
        // Moves every other HeroTankPVP in the scene to the named layer; this instance keeps its
        // own layer.
        HeroTankPVP[] heroes = FindObjectsOfType<HeroTankPVP>();
        for (int i = 0; i < heroes.Length; i++)
        {
            if (heroes[i] != this)
            {
                heroes[i].gameObject.layer = LayerMask.NameToLayer(layer);
            }
        }
    }

    [PunRPC]
    void SendPlayersShot(int playerID, Vector3 eulerAngles, Vector3 truePosition, Quaternion trueRotation)
    {
        // True only when the RPC names this client's own player ID.
        bool isMine = PhotonNetwork.player.ID == playerID;

        tankTowerObject.transform.localEulerAngles = eulerAngles;

        BulletPVP bullet = Instantiate(bulletPrefab, truePosition, trueRotation) as BulletPVP;

        bullet.SetLayerIgnore(LayerMask.LayerToName(gameObject.layer), isMine);

        PlayShotAnimation();

        // offsetTime multiplied by bullet speed; for example, 0.05 s at speed 20 gives 1.0, which
        // SyncUpdate uses to let a remote copy catch up.
        float timeOnSent = offsetTime * bullet.speed;

        if (!isMine)
        {
            bullet.SyncUpdate(timeOnSent);
        }
    }

    [PunRPC]
    void UpdateHpBar(float value)
    {
        // Image.fillAmount is clamped by Unity to 0..1, so callers send a fraction of full health.
        healthBar.fillAmount = value;

        SoundManager.instance.PlaySound(hitSound, 1);
    }

    [PunRPC]
    void SendPlayerDeath()
    {
        //удаляем пули
        foreach (BulletPVP item in FindObjectsOfType<BulletPVP>())
        {
            // Clears every PVP bullet in the scene, then removes the tank's parent object and
            // shows the win menu on this client; Destroy takes effect at frame end, so Win still
            // runs.
            Destroy(item.gameObject);
        }
        Destroy(transform.parent.gameObject);

        inGameMenu.Win();
    }
}
