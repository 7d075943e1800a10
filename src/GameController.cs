/*
 * Sets up a network game scene and reacts to Photon connection callbacks. On Awake it sends an
 * unconnected client back to the main menu; otherwise it spawns the local player over the network
 * with a stored or random skin. Join and leave callbacks become local events through
 * GameFacade.eventController. Two DispatchEvent RPCs rebuild an eEvent on every client, and
 * DispatchNetworkEvent is the sending side.
 */
using UnityEngine;
using System.Collections;

public class GameController : Photon.MonoBehaviour{

	public string playerPrefab;

    //----------------------------------------------
	public void Awake(){

        if (!PhotonNetwork.connected) {
            GameFacade.LoadScene("mainmenu");
            return;
        }

        // Turns the message queue back on; OnLeftRoom switches it off before loading the menu.
        PhotonNetwork.isMessageQueueRunning = true;

        // Random.Range with int bounds excludes the maximum, so a first-time skin is 0 to 5; it is
        // saved at once so later loads keep it.
        int skinId = GameFacade.dataStorage.GetInt("skin", UnityEngine.Random.Range(0,6));
        GameFacade.dataStorage.SetInt("skin", skinId);
        object[] initializationData = new object[]{skinId};

        int modelId = GameFacade.dataStorage.GetInt("model", 0);
        // A model id of 0 selects SpaceWarrior and any other value selects SpaceGirl; the skin id
        // travels as instantiation data to the spawned object.
        if (modelId == 0) {
            // Passing null asks GetRandomSpawnPoint for a purely random spawn, because the new
            // player has no object yet.
            PhotonNetwork.Instantiate("Players/SpaceWarrior", GameFacade.gameLogicManager.GetRandomSpawnPoint(null), Quaternion.identity, 0, initializationData);
        }
        else{
            PhotonNetwork.Instantiate("Players/SpaceGirl", GameFacade.gameLogicManager.GetRandomSpawnPoint(null), Quaternion.identity, 0, initializationData);
        }
	}

    //-------------------------------------------------
    public IEnumerator OnLeftRoom()
    {
        // Waits frame by frame until Photon has finished disconnecting before leaving the scene.
        while (PhotonNetwork.connectionState == ConnectionState.Disconnecting) {
            yield return null;
        }
        PhotonNetwork.isMessageQueueRunning = false;
        GameFacade.LoadScene("mainmenu");
    }

    //------------------------------------------------
    public void OnMasterClientSwitched(PhotonPlayer player)
    {

    }

    //--------------------------------------------
    public void OnDisconnectedFromPhoton()
    {
        GameFacade.LoadScene("mainmenu");
    }

    //--------------------------------------------
    public void OnPhotonPlayerConnected(PhotonPlayer player)
    {
        // The joining PhotonPlayer becomes mData1 of the local event, while the leave event below
        // carries only the player's name.
        GameFacade.eventController.DispatchEvent(new eEvent(eEventType.EVENT_NETWORK_PLAYER_JOIN_ROOM, player));
        if (PhotonNetwork.isMasterClient) {
            // Only the master client sends the chat notice, so it appears once; AllBuffered also
            // delivers it to players who join later.
            MagicChat.SP.SendService(PhotonTargets.AllBuffered, "New player joined the room: " + player.name);
        }
    }

    //----------------------------------------------
    public void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
        GameFacade.eventController.DispatchEvent(new eEvent(eEventType.EVENT_NETWORK_PLAYER_LEFT_ROOM, player.name));
        if (PhotonNetwork.isMasterClient) {
            MagicChat.SP.SendService(PhotonTargets.AllBuffered, "Player disconnected: " + player.name);
        }
    }

    //------------------------------------------------
    [RPC]
    public void DispatchEvent(int eventType, int eventData1, Vector3 eventData2)
    {
        // The int is cast straight back to eEventType, so both ends must share the same enum
        // values.
        eEvent e = new eEvent((eEventType)eventType);
        e.mData1 = eventData1;
        e.mData2 = eventData2;
        GameFacade.eventController.DispatchEvent(e);
    }

    //------------------------------------------------
    [RPC]
    public void DispatchEvent(int eventType, int eventData1, int eventData2)
    {
        eEvent e = new eEvent((eEventType)eventType);
        e.mData1 = eventData1;
        e.mData2 = eventData2;
        GameFacade.eventController.DispatchEvent(e);
    }

    //------------------------------------------------
    public void DispatchNetworkEvent(eEvent e)
    {
        // Sends to All, the sender included, so every client dispatches the event locally; mData1
        // and mData2 go out as their current runtime values.
        photonView.RPC("DispatchEvent", PhotonTargets.All, (int)e.mType, e.mData1, e.mData2);
    }
}
