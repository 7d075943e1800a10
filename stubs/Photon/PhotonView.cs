// Stand-in for PUN's PhotonView, Photon.MonoBehaviour, [RPC], PhotonPlayer, RoomInfo/Room, PhotonStream, PhotonMessageInfo (PUN replacement; see README).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
    }
}

[AttributeUsage(AttributeTargets.Method)]
public class RPCAttribute : Attribute
{
}

public static class PhotonExtensions
{
    public static PhotonView GetPhotonView(this GameObject go)
    {
        return go.GetComponent<PhotonView>();
    }
}

// View ids: below 1000 scene views (owned by the master client), else creator actor * 1000 + n.
public class PhotonView : Photon.MonoBehaviour
{
    [SerializeField] int id;
    [SerializeField] int instId;
    [SerializeField] object[] data;
    public Component observed;

    public int viewID
    {
        get { return id; }
        set { id = value; Register(); }
    }
    public int instantiationId { get { return instId; } }
    public object[] instantiationData { get { return data; } }
    public int prefix { get { return 0; } }
    public bool isSceneView { get { return id / 1000 == 0; } }
    public PhotonPlayer owner { get { return isSceneView ? PhotonNetwork.masterClient : PhotonNetwork.Player(id / 1000); } }
    public bool isMine { get { return isSceneView ? PhotonNetwork.isMasterClient : id / 1000 == PhotonNetwork.player.ID; } }

    public static PhotonView Find(int viewID)
    {
        PhotonView v;
        return PhotonNetwork.views.TryGetValue(viewID, out v) && v != null ? v : null;
    }

    internal void Prepare(int viewId, int instantiation, object[] instantiationData)
    {
        id = viewId;
        instId = instantiation;
        data = instantiationData;
    }

    internal void Register()
    {
        if (id != 0) PhotonNetwork.views[id] = this;
    }

    void Awake()
    {
        Register();
    }

    void OnDestroy()
    {
        PhotonView v;
        if (PhotonNetwork.views.TryGetValue(id, out v) && ReferenceEquals(v, this)) PhotonNetwork.views.Remove(id);
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (PhotonNetwork.room == null)
        {
            Debug.LogError("RPC " + methodName + " not sent: not in a room");
            return;
        }
        bool local = target != PhotonTargets.Others && (target != PhotonTargets.MasterClient || PhotonNetwork.isMasterClient);
        if (target != PhotonTargets.MasterClient || !local)
            PhotonNetwork.SendRpc(this, methodName, (byte)(target == PhotonTargets.AllBuffered ? 1 : target == PhotonTargets.MasterClient ? 2 : 0), 0, parameters);
        if (local) PhotonNetwork.Invoke(this, methodName, parameters, new PhotonMessageInfo(PhotonNetwork.player, PhotonNetwork.time, this));
    }

    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        if (PhotonNetwork.room == null || targetPlayer == null)
        {
            Debug.LogError("RPC " + methodName + " not sent: not in a room or no target");
            return;
        }
        if (targetPlayer.isLocal) PhotonNetwork.Invoke(this, methodName, parameters, new PhotonMessageInfo(PhotonNetwork.player, PhotonNetwork.time, this));
        else PhotonNetwork.SendRpc(this, methodName, 3, targetPlayer.ID, parameters);
    }
}

public class PhotonPlayer
{
    public int ID { get; internal set; }
    public string name;
    public readonly bool isLocal;

    public PhotonPlayer(int id, string name, bool isLocal)
    {
        ID = id;
        this.name = name;
        this.isLocal = isLocal;
    }

    public override string ToString()
    {
        return name;
    }
}

public class RoomInfo
{
    public string name { get; internal set; }
    public int maxPlayers { get; internal set; }
    public virtual int playerCount { get; internal set; }
}

public class Room : RoomInfo
{
    public Hashtable customProperties { get; internal set; }

    public override int playerCount { get { return PhotonNetwork.players.Count; } }

    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        // Keys are merged here and a null value is stored as null, while PUN removes a key whose
        // new value is null.
        if (!ReferenceEquals(propertiesToSet, customProperties))
            foreach (DictionaryEntry e in propertiesToSet) customProperties[e.Key] = e.Value;
        PhotonNetwork.SendProperties(customProperties);
    }
}

public class PhotonStream
{
    internal readonly List<object> data;
    int next;

    internal PhotonStream(bool write, List<object> values)
    {
        isWriting = write;
        data = values ?? new List<object>();
    }

    public bool isWriting { get; private set; }

    /// <summary>
    /// A stream that is being read ignores this call silently, while PUN logs an error and sends
    /// nothing.
    /// </summary>
    public void SendNext(object obj)
    {
        if (isWriting) data.Add(obj);
    }

    /// <summary>
    /// A writing stream gives null here with no message, while PUN logs an error first.
    /// </summary>
    public object ReceiveNext()
    {
        return !isWriting && next < data.Count ? data[next++] : null;
    }
}

public class PhotonMessageInfo
{
    public readonly PhotonPlayer sender;
    public readonly double timestamp;
    public PhotonView photonView;

    public PhotonMessageInfo(PhotonPlayer sender, double timestamp, PhotonView view)
    {
        this.sender = sender;
        this.timestamp = timestamp;
        photonView = view;
    }
}
