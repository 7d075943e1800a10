/*
 * Menu scene start-up: Awake resumes the Photon message queue, initialises and applies game
 * settings, opens the connecting window and generates a surname as the player name when none is
 * set. The failure callbacks choose the message text; on disconnect the current window closes and
 * a reconnect dialog shows that text, and its callback reopens the connecting window.
 */
using UnityEngine;

class MenuInitializer : Photon.MonoBehaviour {
    private string defaultDisconnectionCause = "Can't connect to the server or server is full! Check your internet connection and try again later!";
    private string disconnectionCause = "Can't connect to the server or server is full! Check your internet connection and try again later!";
    private void Awake()
    {
        // The queue may have been paused before a level load, as LobbyGUI does, and messages are
        // not dispatched until it is back on.
        PhotonNetwork.isMessageQueueRunning = true;
       
        GameFacade.Init();
        GameFacade.ApplySettings();

        GameFacade.windowManager.ShowWindow("UI/UIConnectingWindow", true);

        if (string.IsNullOrEmpty(PhotonNetwork.playerName) && string.IsNullOrEmpty(GameFacade.username))
        {
            GameFacade.username = Utils.GenerateSurname();
            PhotonNetwork.playerName = GameFacade.username;
        }
    }

    private void OnDisconnectedFromPhoton()
    {
        GameFacade.windowManager.CloseCurrentWindow(false);
        GameFacade.dialogManager.HideStatus();
        GameFacade.dialogManager.ShowMessageReconnect(disconnectionCause, OnReconnectCallback);
    }

    private void OnConnectionFail(DisconnectCause cause)
    {
        if (cause == DisconnectCause.DisconnectByServerUserLimit)
        {
            disconnectionCause = "Server is full! Try again later.";
        }
        else
        {
            disconnectionCause = defaultDisconnectionCause;
        }
    }

    private void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        if (cause == DisconnectCause.DisconnectByServerUserLimit)
        {
            disconnectionCause = "Server is full! Try again later.";
        }
        else
        {
            disconnectionCause = defaultDisconnectionCause;
        }
    }

    private void OnReconnectCallback(bool result)
    {
        GameFacade.windowManager.ShowWindow("UI/UIConnectingWindow", true);
    }
}
