/*
 * Persistent singleton that handles matchmaking. Connect leads to the lobby, which joins a random
 * room or creates a two-player room. WaitForConnection then waits up to maxWaitTime for the room
 * to fill. If time runs out it sets vsBot and closes the room; either way it loads the match scene
 * with the in-game menu added. A CheckConnection watchdog exits to the main menu when ack times
 * stop changing for over 5 seconds. When the opponent leaves, this client is shown the win panel
 * if no result is up, then everything is destroyed and disconnected.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PhotonNetworkManager : Photon.MonoBehaviour
{
    /// <summary>
    /// Set by the first instance's Awake; later copies destroy their own GameObject.
    /// </summary>
    public static PhotonNetworkManager instance;

    [SerializeField]
    private float maxWaitTime = 10;

    public bool vsBot
    {
        get;
        private set;
    }

    int m_LastPhotonACKTime;
    double m_LastPhotonACKTimeReceived;
    private InGameMenuPVP inGameMenu;
    Coroutine connectionCor;
    Coroutine connectionState;

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        // Lets the master client's LoadLevel take other clients in the room to the same scene.
        PhotonNetwork.automaticallySyncScene = true;
    }

    void Start()
    {
        PhotonNetwork.sendRate = 30;
        // OnPhotonSerializeView on networked objects such as HeroTankPVP then runs about 20 times
        // a second.
        PhotonNetwork.sendRateOnSerialize = 20;
    }

    public void Connect()
    {
        // Application.version is the Photon game version, so only builds with the same version are
        // matched together.
        PhotonNetwork.ConnectUsingSettings(Application.version);
    }

    void OnJoinedLobby()
    {
        PhotonNetwork.JoinRandomRoom();
    }

    void OnPhotonRandomJoinFailed()
    {
        // A null name lets the server generate one.
        PhotonNetwork.CreateRoom(null, new RoomOptions() { MaxPlayers = 2 }, TypedLobby.Default);
    }

    void OnJoinedRoom()
    {
        connectionCor = StartCoroutine(WaitForConnection());
        Debug.Log("Joined Room " + PhotonNetwork.room);
    }

    void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
    }

    void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        inGameMenu = FindObjectOfType<InGameMenuPVP>();

        PhotonNetwork.DestroyPlayerObjects(otherPlayer.ID);
        // The opponent leaving counts as a win unless a result panel is already showing.
        if (!inGameMenu.winMenu.activeInHierarchy && !inGameMenu.loseMenu.activeInHierarchy)
            inGameMenu.winMenu.SetActive(true);

        PhotonNetwork.DestroyAll();
        PhotonNetwork.Disconnect();
    }

    IEnumerator CheckConnection()
    {
        while (true)
        {
            if (PhotonNetwork.connected)
            {
                // Records network time whenever the ack time changes. If it has stayed the same
                // for over 5 seconds, the client exits. m_LastPhotonACKTimeReceived stays zero
                // until the first change, so no exit happens before any ack.
                if (m_LastPhotonACKTime != PhotonNetwork.networkingPeer.LastSendAckTime)
                {
                    m_LastPhotonACKTime = PhotonNetwork.networkingPeer.LastSendAckTime;
                    m_LastPhotonACKTimeReceived = PhotonNetwork.time;
                }
                else if (m_LastPhotonACKTimeReceived != 0 && (PhotonNetwork.time - m_LastPhotonACKTimeReceived) > 5)
                {
                    //выходим
                    inGameMenu = FindObjectOfType<InGameMenuPVP>();
                    inGameMenu.ExitToMainMenu();
                    PhotonNetwork.Disconnect();
                }
            }
            yield return null;
        }
    }

    public void StopConnection()
    {
        if (connectionCor != null)
        {
            StopCoroutine(connectionCor);
            StopCoroutine(connectionState);
        }
    }

    IEnumerator WaitForConnection()
    {
        // Counts down by frame time; for example, 10 seconds at 60 fps is about 600 frames.
        float timeLeft = maxWaitTime;
        connectionState = StartCoroutine(CheckConnection());
        while (PhotonNetwork.playerList.Length < PhotonNetwork.room.MaxPlayers)
        {
            if (timeLeft <= 0)
            {
                vsBot = true;
                // Closing the room keeps anyone else from joining what is now a bot match.
                PhotonNetwork.room.IsOpen = false;
                PhotonNetwork.LoadLevel("PvPSceneDesert");
                // The menu scene is added on top of the level rather than replacing it.
                SceneManager.LoadScene("MenuInGamePVP", LoadSceneMode.Additive);
                yield break;
            }
            else
                timeLeft -= Time.deltaTime;
            yield return null;
        }
        vsBot = false;
        PhotonNetwork.LoadLevel("PvPSceneDesert");
        SceneManager.LoadScene("MenuInGamePVP", LoadSceneMode.Additive);
    }
}
