/*
 * Shows a debug label with the server time minus the local Environment.TickCount in milliseconds,
 * and a button that asks Photon for a fresh server timestamp.
 */
using System;
using UnityEngine;


/// <summary>
/// Debugging class to check server timestamps.
/// </summary>
public class ServerTime : MonoBehaviour
{
    void OnGUI()
    {
        GUILayout.BeginArea(new Rect(Screen.width / 2 - 100, 0, 200, 30));
        GUILayout.Label(string.Format("Time Offset: {0}", PhotonNetwork.networkingPeer.ServerTimeInMilliSeconds - Environment.TickCount));
        if (GUILayout.Button("fetch"))
        {
            PhotonNetwork.FetchServerTimestamp();
        }
        GUILayout.EndArea(); 
    }
}
