/*
 * Shows "Connected as" with the Photon player name on start; UpdateName refreshes it.
 */
using UnityEngine;

class UINicknameLabel : MonoBehaviour {

    public void Start() {
        UpdateName();
    }

    public void UpdateName() {
        GetComponent<UILabel>().text = "Connected as " + PhotonNetwork.playerName;
    }
}
