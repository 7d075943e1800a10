/*
 * List entry for one lobby room: SetRoom fills the labels and stores the name that OnConnect later
 * joins.
 */
using UnityEngine;

class UIRoom:MonoBehaviour{
    public UILabel labelName;
    public UILabel labelCount;
    public UIButton connectButton;

    public string roomName;

    public void SetRoom(RoomInfo room)
    {
        roomName = room.name;
        labelName.text = roomName;
        labelCount.text = room.playerCount + "/" + room.maxPlayers;
    }

	public void OnConnect () {
		PhotonNetwork.JoinRoom(roomName);
	}

}
