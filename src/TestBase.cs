using UnityEngine;


/// <summary>
/// A base class that can be used to join a room directly on scene change, start, etc.
/// </summary>
public class TestBase : Photon.MonoBehaviour
{
    public bool AutoConnect;
    public int GuiSpace;

    private bool ConnectInUpdate = true;


    public virtual void Start()
    {
        PhotonNetwork.autoJoinLobby = false;    // we join random but don't need any lobby handling
    }

    void Update()
    {
        if (this.ConnectInUpdate && AutoConnect)
        {
            // Cleared before connecting, so ConnectUsingSettings runs only once.
            this.ConnectInUpdate = false;
            PhotonNetwork.ConnectUsingSettings("1");
        }
    }

    public virtual void OnConnectedToMaster()
    {
        PhotonNetwork.JoinRandomRoom();
    }

    public virtual void OnPhotonRandomJoinFailed()
    {
        // No open room was found, so create an unnamed, visible, open room for up to 4 players.
        PhotonNetwork.CreateRoom(null, true, true, 4);
    }
}
