/*
 * Connecting screen. Showing the window resets it and starts Check, which waits until the
 * connection state is Disconnected or Connected. Update then either starts a connection or, if
 * already connected or in a room, moves on to the match window. A failed connect reveals the
 * reconnect button, which starts the sequence again.
 */
using System.Collections;
using UnityEngine;

class UIConnectingWindow : UIWindow
{
    public UILabel stateLabel;

    public UIButton reconnectButton;

    public const string PREFAB_PATH = "UI/UIConnectingWindow";


    private bool check = false;
    private bool firstTime = true;

    /// <summary>
    /// Returns true when the call did not throw, not when the connection is made; a
    /// SecurityException gives false.
    /// </summary>
    public bool Connect()
    {
        try
        {
            PhotonNetwork.ConnectUsingSettings("1.10");
            return true;
        }
        catch (System.Security.SecurityException)
        {
            Debug.Log("Catched exception!");
        }

        return false;
    }

    public IEnumerator Check()
    {
        while(PhotonNetwork.connectionState != ConnectionState.Disconnected && PhotonNetwork.connectionState != ConnectionState.Connected)
        {
            yield return null;
        }
        check = true;
    }

    public override void OnWindowShow()
    {
        Screen.lockCursor = false;
        Screen.showCursor = true;
        check = false;
        stateLabel.text = "Check connection..";
        reconnectButton.gameObject.SetActive(false);
        PhotonNetwork.logLevel = PhotonLogLevel.Full;
        StartCoroutine(Check());
    }

    /// <summary>
    /// This is also the name of a Photon callback, so it can run when a connection completes as
    /// well as from Update.
    /// </summary>
    void OnConnectedToPhoton()
    {
        GameFacade.dialogManager.HideStatus();
        PhotonNetwork.playerName = GameFacade.GetNickname();
        stateLabel.text = "Connected..";
        GameFacade.windowManager.ShowWindow("UI/UIMatch", true);
        GameObject.Find("ConnectedAsLabel").GetComponent<UILabel>().text = "Connected as " + GameFacade.GetNickname();
    }

    public void OnReconnectButton()
    {
        OnWindowShow();
    }

    public void Update()
    {
        if (check)
        {
            firstTime = false;
            check = false;
            stateLabel.text = "Connecting..";
            if(!PhotonNetwork.connected && PhotonNetwork.room == null)
            {
                if (!Connect())
                    reconnectButton.gameObject.SetActive(true);
            }
            else
            {
                OnConnectedToPhoton();
            }
        }
    }
}
