/*
 * Spawns the local player's networked tank at this point. The master client's tank gets the Hero
 * layer, and the other client gets inverted control. It then wires the camera, joystick and attack
 * button to the HeroTankPVP and sets a random nickname.
 */
using UnityEngine;

public class SpawnPointPVP : MonoBehaviour
{
    public void CreatePlayer()
    {
        bool invertedControl = false;
        GameObject newPlayer = PhotonNetwork.Instantiate(GameManagerPVP.instance.playerPrefab.name, transform.position, Quaternion.identity, 0);
        //назначение параметров игроку
        if (PhotonNetwork.isMasterClient)
        {
            newPlayer.layer = LayerMask.NameToLayer("Hero");
        }
        else
        {
            // The inverted flag goes to both the camera and the tank.
            invertedControl = true;
        }
        FindObjectOfType<Camera>().GetComponent<CameraFollow>().SetTarget(newPlayer.GetComponentInChildren<HeroTankPVP>().gameObject, invertedControl);
        HeroTankPVP hero = newPlayer.GetComponentInChildren<HeroTankPVP>();
        JoystickPVP joystick = FindObjectOfType<JoystickPVP>();
        AttackButtonPVP button = FindObjectOfType<AttackButtonPVP>();

        // Both must exist, or neither gets the hero.
        if (joystick != null && button != null)
        {
            joystick.heroTank = hero;
            button.heroTank = hero;
        }
        hero.invertedControl = invertedControl;

        //назначение уникального ника
        PhotonNetwork.player.NickName = "player" + Random.Range(0, 100);
    }
}
