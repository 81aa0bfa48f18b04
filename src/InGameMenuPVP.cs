/*
 * Runs the in-match menus and the round restart. Start calls StartGame, which removes this
 * player's networked objects and has GameManagerPVP spawn a fresh one. Death and Win stop the
 * music, clear the request text, hide the promo children and show the lose or win panel. Replay is
 * a handshake. The first press sends SendReplayRequest to the other client, which arms
 * gotReplayRequest there. When that client presses, it broadcasts ConfirmReplayRequest and every
 * client respawns its own player. NextPlayer leaves the room, and WaitPlayer respawns once the
 * client is in a full room again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InGameMenuPVP : Photon.MonoBehaviour
{
    public GameObject controlPadTap;
    public GameObject startPanel;

    public GameObject pauseMenu;

    public GameObject winMenu;
    public Text requestTextWin;

    public GameObject loseMenu;
    public Text requestTextLose;

    /// <summary>
    /// True once the other player has asked for a replay; the next ReplayRequest press then
    /// confirms instead of asking.
    /// </summary>
    bool gotReplayRequest;


    private void Start()
    {
        StartGame();
        SoundManager.instance.PlayGameBackgroundMusic();
    }

    public void OpenStartMenu()
    {
        startPanel.SetActive(true);
        controlPadTap.SetActive(false);
    }

    public void Disconnect()
    {
        // Acts only in the Joined state; any other state, including mid-connect, is left as it is.
        if (PhotonNetwork.connectionStateDetailed == ClientState.Joined)
            PhotonNetwork.Disconnect();
    }

    public void Reconnect()
    {
        if (PhotonNetwork.connectionStateDetailed == ClientState.PeerCreated)
            PhotonNetwork.Reconnect();
    }

    public void StartGame()
    {
        // Removing this player's networked objects first keeps a respawn from leaving a second
        // tank behind.
        PhotonNetwork.DestroyPlayerObjects(PhotonNetwork.player.ID);
        winMenu.SetActive(false);
        loseMenu.SetActive(false);
        controlPadTap.SetActive(true);
        GameManagerPVP.instance.SpawnPlayer();
    }

    public void Death()
    {
        if (SoundManager.instance)
        {

            SoundManager.instance.StopBackgroundMusic();
            SoundManager.instance.PlayGameOver();
        }
        requestTextLose.text = string.Empty;
        for (int i = 0; i < loseMenu.transform.childCount; i++)
        {
            Transform t = loseMenu.transform.GetChild(i);
            // Children with these names are always hidden before the panel opens.
            if (t.name == "PromoMech" || t.name == "PromoLoony")
            {
                t.gameObject.SetActive(false);
            }
        }
        loseMenu.SetActive(true);
    }

    public void Win()
    {
        if (SoundManager.instance)
        {
            SoundManager.instance.StopBackgroundMusic();
            SoundManager.instance.PlayWin();
        }
        requestTextWin.text = string.Empty;
        for (int i = 0; i < winMenu.transform.childCount; i++)
        {
            Transform t = winMenu.transform.GetChild(i);
            if (t.name == "PromoMech" || t.name == "PromoLoony")
            {
                t.gameObject.SetActive(false);
            }
        }
        winMenu.SetActive(true);
    }

    public void Pause()
    {
        // activeInHierarchy is false while a parent is inactive, so in that case the menu is
        // switched on.
        pauseMenu.SetActive(!pauseMenu.activeInHierarchy);
    }

    public IEnumerator WaitPlayer()
    {
        // Checks each frame until the client is in a room, then every 0.1 s until the room holds
        // MaxPlayers; with a two-player room the respawn waits for an opponent.
        while (PhotonNetwork.connectionStateDetailed != ClientState.Joined)
        {
            yield return null;
        }

        while (PhotonNetwork.playerList.Length < PhotonNetwork.room.MaxPlayers)
        {
            yield return new WaitForSeconds(0.1f);
        }

        PhotonNetwork.DestroyPlayerObjects(PhotonNetwork.player.ID);
        winMenu.SetActive(false);
        loseMenu.SetActive(false);
        controlPadTap.SetActive(true);
        GameManagerPVP.instance.SpawnPlayer();

        yield break;
    }

    public void ReplayRequest()
    {
        if (gotReplayRequest)
        {
            gotReplayRequest = false;
            // PhotonTargets.All includes this client, so both sides reset and respawn together.
            photonView.RPC("ConfirmReplayRequest", PhotonTargets.All);
        }
        else
        {
            // Only the other client is told, so this side's flag stays false and its next press
            // asks again.
            photonView.RPC("SendReplayRequest", PhotonTargets.Others, PhotonNetwork.player.ID);
            if (winMenu.activeInHierarchy)
            {
                requestTextWin.text = "Waiting for a response";
            }
            else
            {
                // The text goes to whichever result panel is open; if neither is, the lose panel's
                // text is set.
                requestTextLose.text = "Waiting for a response";
            }
        }
    }
    [PunRPC]
    private void SendReplayRequest(int playerID)
    {
        // Any incoming request arms confirmation, whoever sent it.
        gotReplayRequest = true;
        if (PhotonNetwork.player.ID == playerID)
        {
            if (winMenu.activeInHierarchy)
            {
                requestTextWin.text = "Waiting for a response";
            }
            else
            {
                requestTextLose.text = "Waiting for a response";
            }
        }
        else
        {
            if (winMenu.activeInHierarchy)
            {
                requestTextWin.text = "Other Player Send Replay Request";
            }
            else
            {
                requestTextLose.text = "Other Player Send Replay Request";
            }
        }
    }

    [PunRPC]
    private void ConfirmReplayRequest()
    {
        // Runs on every client; each destroys and respawns only its own player's objects.
        winMenu.SetActive(false);
        loseMenu.SetActive(false);
        controlPadTap.SetActive(true);
        PhotonNetwork.DestroyPlayerObjects(PhotonNetwork.player.ID);
        GameManagerPVP.instance.SpawnPlayer();
    }

    public void ExitToMainMenu()
    {
        // Disconnects before the main menu scene loads.
        PhotonNetwork.Disconnect();
        LoadingScreenManager.LoadScene("MainMenu", Color.black);
    }

    public void NextPlayer()
    {
        Debug.Log("NextPlayer Button");
        winMenu.SetActive(false);
        PhotonNetwork.DestroyPlayerObjects(PhotonNetwork.player.ID);
        PhotonNetwork.LeaveRoom(true);
        // After leaving the room, WaitPlayer handles the wait for a full room and the respawn.
        StartCoroutine(WaitPlayer());
    }

    public void OpenPromoApp()
    {
    }

    public void OpenPromoApp2()
    {
    }
}
