// Stand-in for PUN's PhotonNetwork, its settings and enums (PUN replacement talking to stubs/PhotonServer; see README).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine;

public enum PhotonTargets { All, Others, MasterClient, AllBuffered }

public enum ConnectionState { Disconnected, Connecting, Connected, Disconnecting }

public enum DisconnectCause { ExceptionOnConnect, DisconnectByServer, DisconnectByServerUserLimit }

public enum PhotonLogLevel { ErrorsOnly, Full }

public class ServerSettings
{
    public string ServerAddress { get; set; } = "127.0.0.1";
    public int ServerPort { get; set; } = 5055;
    public string AppID { get; set; } = "local";
}

public class NetworkingPeer
{
    public int ServerTimeInMilliSeconds { get { return Environment.TickCount + PhotonNetwork.timeOffset; } }
}

// Callbacks are sent to every active object from EngineHost.OnFrame, where the incoming messages are handled.
public static class PhotonNetwork
{
    internal static readonly Dictionary<int, PhotonPlayer> players = new Dictionary<int, PhotonPlayer>();
    internal static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
    internal static int timeOffset;
    static readonly HashSet<int> allocated = new HashSet<int>();
    static readonly PhotonPlayer local = new PhotonPlayer(-1, "", true);
    static Link link;
    static ServerSettings settings;
    static string version;
    static int masterId, pingSent, lastSerialize, roundTrip;
    static RoomInfo[] roomList = new RoomInfo[0];

    public static bool autoJoinLobby = true;
    public static bool isMessageQueueRunning = true;
    public static PhotonLogLevel logLevel;
    public static readonly NetworkingPeer networkingPeer = new NetworkingPeer();

    public static ConnectionState connectionState { get; private set; }
    public static bool connected { get { return connectionState == ConnectionState.Connected; } }
    public static PhotonPlayer player { get { return local; } }
    public static Room room { get; private set; }
    public static PhotonPlayer masterClient { get { return room == null ? null : Player(masterId); } }
    public static bool isMasterClient { get { return room != null && masterId == local.ID; } }
    public static double time { get { return networkingPeer.ServerTimeInMilliSeconds / 1000.0; } }
    public static int countOfPlayers { get; private set; }
    public static int countOfRooms { get; private set; }

    public static ServerSettings PhotonServerSettings
    {
        get { return settings ?? (settings = LoadSettings()); }
    }

    public static string playerName
    {
        get { return local.name; }
        set
        {
            if (value == local.name) return;
            local.name = value;
            Send(2, w => w.Write(value ?? ""));
        }
    }

    /// <summary>
    /// Settings come from a PhotonServerSettings.json file found through EngineHost.SettingsPath,
    /// and PHOTON_PORT overrides the port. PUN instead loads a PhotonServerSettings asset through
    /// Resources.
    /// </summary>
    static ServerSettings LoadSettings()
    {
        string path = EngineHost.SettingsPath("PhotonServerSettings.json");
        ServerSettings s = File.Exists(path) ? JsonSerializer.Deserialize<ServerSettings>(File.ReadAllText(path)) : new ServerSettings();
        string port = Environment.GetEnvironmentVariable("PHOTON_PORT");
        if (!string.IsNullOrEmpty(port)) s.ServerPort = int.Parse(port);
        return s;
    }

    public static void ConnectUsingSettings(string gameVersion)
    {
        if (link != null) return;
        version = gameVersion;
        settings = LoadSettings();
        connectionState = ConnectionState.Connecting;
        link = new Link(settings.ServerAddress, settings.ServerPort);
        EngineHost.OnFrame -= Pump;
        EngineHost.OnFrame += Pump;
    }

    public static void Disconnect()
    {
        if (link == null) return;
        Close();
        Call("OnDisconnectedFromPhoton");
    }

    /// <summary>
    /// propsToListInLobby is ignored here, and the room list carries no properties. In PUN it names
    /// the custom room properties that the lobby's room list shows.
    /// </summary>
    public static void CreateRoom(string roomName, bool isVisible = true, bool isOpen = true, int maxPlayers = 0, Hashtable customRoomProperties = null, string[] propsToListInLobby = null)
    {
        if (Ready("CreateRoom"))
            Send(3, w => { w.Write(roomName ?? ""); w.Write(isVisible); w.Write(isOpen); w.Write(maxPlayers); Blob(w, Wire.Bytes(customRoomProperties ?? new Hashtable())); });
    }

    public static void JoinRoom(string roomName)
    {
        if (Ready("JoinRoom")) Send(4, w => w.Write(roomName ?? ""));
    }

    public static void JoinRandomRoom()
    {
        if (Ready("JoinRandomRoom")) Send(5, null);
    }

    static bool Ready(string what)
    {
        if (connected && room == null) return true;
        Debug.LogError(what + " needs a connection and no room");
        return false;
    }

    public static void LeaveRoom()
    {
        if (room != null) Send(6, null);
    }

    public static RoomInfo[] GetRoomList()
    {
        return roomList;
    }

    public static int GetPing()
    {
        return roundTrip;
    }

    public static void FetchServerTimestamp()
    {
        Ping();
    }

    public static void LoadLevel(string levelName)
    {
        Application.LoadLevel(levelName);
    }

    public static int AllocateViewID()
    {
        // Ids here keep counting past this actor's block of 1000 with no limit. PUN's
        // AllocateViewID throws once an actor's ids run out.
        int id = local.ID * 1000 + 1;
        while (allocated.Contains(id)) id++;
        allocated.Add(id);
        return id;
    }

    public static void UnAllocateViewID(int viewID)
    {
        allocated.Remove(viewID);
    }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
    {
        return Instantiate(prefabName, position, rotation, group, null);
    }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data)
    {
        GameObject prefab = Resources.Load(prefabName) as GameObject;
        if (room == null || prefab == null || prefab.GetComponentsInChildren<PhotonView>(true).Length == 0)
        {
            Debug.LogError("PhotonNetwork.Instantiate " + prefabName + ": needs a room and a prefab with a PhotonView");
            return null;
        }
        int[] ids = prefab.GetComponentsInChildren<PhotonView>(true).Select(v => AllocateViewID()).ToArray();
        // Sent first: the copy's Awake may already send RPCs to its views.
        Event(1, ids[0], 1, 0, w =>
        {
            w.Write(prefabName); Wire.Write(w, position); Wire.Write(w, rotation); Wire.Write(w, data); Wire.Write(w, ids);
        });
        return Spawn(prefab, position, rotation, ids, data, local, time);
    }

    // The views get their ids and data before the copy wakes (Instantiate copies their serialized fields).
    static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation, int[] ids, object[] data, PhotonPlayer sender, double stamp)
    {
        PhotonView[] marks = prefab.GetComponentsInChildren<PhotonView>(true);
        for (int i = 0; i < marks.Length && i < ids.Length; i++) marks[i].Prepare(ids[i], ids[0], data);
        GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation);
        foreach (PhotonView v in marks) v.Prepare(0, 0, null);
        PhotonView[] made = go.GetComponentsInChildren<PhotonView>(true);
        for (int i = 0; i < made.Length && i < ids.Length; i++)
        {
            made[i].Prepare(ids[i], ids[0], data);
            made[i].Register();
        }
        go.SendMessage("OnPhotonInstantiate", new PhotonMessageInfo(sender, stamp, made[0]), SendMessageOptions.DontRequireReceiver);
        return go;
    }

    public static void Destroy(GameObject go)
    {
        PhotonView v = go == null ? null : go.GetComponent<PhotonView>();
        if (v == null || !(v.isMine || isMasterClient))
        {
            Debug.LogError("PhotonNetwork.Destroy needs an object with a PhotonView of this client");
            return;
        }
        int key = v.instantiationId != 0 ? v.instantiationId : v.viewID;
        Remove(go);
        if (room != null) Event(2, key, 0, 0, null);
    }

    public static void DestroyPlayerObjects(PhotonPlayer target)
    {
        if (target == null) return;
        RemoveOwned(target.ID);
        if (room != null && (target.isLocal || isMasterClient)) Event(4, target.ID, 0, 0, null);
    }

    static void Remove(GameObject go)
    {
        foreach (PhotonView v in go.GetComponentsInChildren<PhotonView>(true))
        {
            allocated.Remove(v.viewID);
            PhotonView known;
            if (views.TryGetValue(v.viewID, out known) && ReferenceEquals(known, v)) views.Remove(v.viewID);
        }
        UnityEngine.Object.Destroy(go);
    }

    static void RemoveOwned(int actor)
    {
        foreach (PhotonView v in views.Values.ToArray())
            if (v != null && v.instantiationId != 0 && v.viewID / 1000 == actor) Remove(v.gameObject);
    }

    internal static PhotonPlayer Player(int actor)
    {
        PhotonPlayer p;
        return players.TryGetValue(actor, out p) ? p : null;
    }

    internal static void SendRpc(PhotonView view, string method, byte target, int actor, object[] args)
    {
        Event(0, view.viewID, target, actor, w => { w.Write(method); Wire.Write(w, args ?? new object[0]); });
    }

    internal static void SendProperties(Hashtable props)
    {
        Send(8, w => Blob(w, Wire.Bytes(props)));
    }

    // Runs the [RPC] method of each component on the view's object whose parameters fit the arguments.
    internal static void Invoke(PhotonView view, string method, object[] args, PhotonMessageInfo info)
    {
        args = args ?? new object[0];
        bool found = false;
        foreach (UnityEngine.MonoBehaviour c in view.GetComponents<UnityEngine.MonoBehaviour>())
        {
            List<MethodInfo> candidates = new List<MethodInfo>();
            for (Type t = c.GetType(); t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
                candidates.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == method && m.IsDefined(typeof(RPCAttribute), true)));
            foreach (bool exact in new[] { true, false })
            {
                object[] call = null;
                MethodInfo chosen = candidates.FirstOrDefault(m => (call = Fit(m, args, info, exact)) != null);
                if (chosen == null) continue;
                found = true;
                Run(chosen, c, call);
                break;
            }
        }
        if (!found) Debug.LogError("PhotonView " + view.viewID + " has no [RPC] " + method + " taking " + args.Length + " argument(s)");
    }

    // Script exceptions are logged, as the engine does, and don't reach the caller or stop the message queue.
    static void Run(MethodInfo m, object target, object[] args)
    {
        try { m.Invoke(target, args); }
        catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
    }

    static object[] Fit(MethodInfo m, object[] args, PhotonMessageInfo info, bool exact)
    {
        ParameterInfo[] ps = m.GetParameters();
        int n = ps.Length;
        bool withInfo = n > 0 && ps[n - 1].ParameterType == typeof(PhotonMessageInfo);
        if (withInfo) n--;
        if (n != args.Length) return null;
        object[] call = new object[ps.Length];
        for (int i = 0; i < n; i++)
        {
            Type t = ps[i].ParameterType;
            object a = args[i];
            if (a == null ? !t.IsValueType : t.IsInstanceOfType(a)) call[i] = a;
            else if (!exact && a is IConvertible && (t.IsPrimitive || t.IsEnum))
            {
                try { call[i] = t.IsEnum ? Enum.ToObject(t, a) : Convert.ChangeType(a, t); }
                catch (Exception) { return null; }
            }
            else return null;
        }
        if (withInfo) call[n] = info;
        return call;
    }

    static void Call(string method, object arg = null)
    {
        EngineHost.SendToAll(method, arg);
    }

    static void Send(byte op, Action<BinaryWriter> body)
    {
        if (link == null) return;
        MemoryStream m = new MemoryStream();
        BinaryWriter w = new BinaryWriter(m);
        w.Write(0);
        w.Write(op);
        if (body != null) body(w);
        w.Seek(0, SeekOrigin.Begin);
        w.Write((int)m.Length - 4);
        link.Send(m.ToArray());
    }

    // target: 0 others, 1 others + buffered for later joiners, 2 master client, 3 the actor given.
    static void Event(byte kind, int view, byte target, int actor, Action<BinaryWriter> body)
    {
        Send(7, w => { w.Write(kind); w.Write(target); w.Write(view); w.Write(actor); if (body != null) body(w); });
    }

    static void Blob(BinaryWriter w, byte[] b)
    {
        w.Write(b.Length);
        w.Write(b);
    }

    static void Ping()
    {
        pingSent = Environment.TickCount;
        Send(9, w => w.Write(pingSent));
    }

    static void Close()
    {
        link.Close();
        link = null;
        connectionState = ConnectionState.Disconnected;
        LeftRoom();
        countOfPlayers = countOfRooms = 0;
        roomList = new RoomInfo[0];
    }

    static void LeftRoom()
    {
        foreach (PhotonView v in views.Values.ToArray())
            if (v != null && v.instantiationId != 0) Remove(v.gameObject);
        room = null;
        players.Clear();
        allocated.Clear();
        local.ID = -1;
        masterId = 0;
    }

    static void Lost(DisconnectCause cause, bool whileConnecting)
    {
        Close();
        Call(whileConnecting ? "OnFailedToConnectToPhoton" : "OnConnectionFail", cause);
        Call("OnDisconnectedFromPhoton");
    }

    static void Pump()
    {
        Link current;
        byte[] message;
        while ((current = link) != null && isMessageQueueRunning && current.inbox.TryDequeue(out message)) Handle(message);
        if (!connected) return;
        int now = Environment.TickCount;
        if (now - pingSent > 2000) Ping();
        if (room != null && isMessageQueueRunning && now - lastSerialize >= 100)
        {
            lastSerialize = now;
            SerializeViews();
        }
    }

    // The owner of each observed view writes its state about ten times a second.
    static void SerializeViews()
    {
        foreach (PhotonView v in views.Values.ToArray())
        {
            MethodInfo m = v == null || !v.isMine || v.observed == null ? null : SerializeMethod(v.observed);
            if (m == null) continue;
            PhotonStream stream = new PhotonStream(true, null);
            Run(m, v.observed, new object[] { stream, new PhotonMessageInfo(local, time, v) });
            if (stream.data.Count > 0) Event(3, v.viewID, 0, 0, w => Wire.Write(w, stream.data.ToArray()));
        }
    }

    static MethodInfo SerializeMethod(Component observed)
    {
        for (Type t = observed.GetType(); t != null; t = t.BaseType)
        {
            MethodInfo m = t.GetMethod("OnPhotonSerializeView", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, new[] { typeof(PhotonStream), typeof(PhotonMessageInfo) }, null);
            if (m != null) return m;
        }
        return null;
    }

    static void Handle(byte[] message)
    {
        if (message == Link.Opened)
        {
            Send(1, w => { w.Write(settings.AppID ?? ""); w.Write(version ?? ""); w.Write(local.name ?? ""); });
            return;
        }
        if (message == Link.Failed || message == Link.Closed)
        {
            Lost(connected ? DisconnectCause.DisconnectByServer : DisconnectCause.ExceptionOnConnect, !connected);
            return;
        }
        BinaryReader r = new BinaryReader(new MemoryStream(message));
        byte op = r.ReadByte();
        int stamp = r.ReadInt32();
        switch (op)
        {
            case 1: // welcome
                connectionState = ConnectionState.Connected;
                timeOffset = stamp - Environment.TickCount;
                Ping();
                Call("OnConnectedToPhoton");
                Call(autoJoinLobby ? "OnJoinedLobby" : "OnConnectedToMaster");
                break;
            case 2: // refused: server full
                Lost(DisconnectCause.DisconnectByServerUserLimit, true);
                break;
            case 3: // lobby: counts and visible rooms of this game version
                countOfPlayers = r.ReadInt32();
                countOfRooms = r.ReadInt32();
                roomList = new RoomInfo[r.ReadInt32()];
                for (int i = 0; i < roomList.Length; i++)
                    roomList[i] = new RoomInfo { name = r.ReadString(), playerCount = r.ReadInt32(), maxPlayers = r.ReadInt32() };
                if (autoJoinLobby && room == null) Call("OnReceivedRoomListUpdate");
                break;
            case 4: // joined
                bool created = r.ReadBoolean();
                Room joined = new Room { name = r.ReadString(), maxPlayers = r.ReadInt32() };
                joined.customProperties = Wire.FromBytes(r.ReadBytes(r.ReadInt32())) as Hashtable ?? new Hashtable();
                local.ID = r.ReadInt32();
                masterId = r.ReadInt32();
                players.Clear();
                for (int n = r.ReadInt32(); n > 0; n--)
                {
                    int actor = r.ReadInt32();
                    string name = r.ReadString();
                    players[actor] = actor == local.ID ? local : new PhotonPlayer(actor, name, false);
                }
                room = joined;
                if (created) Call("OnCreatedRoom");
                Call("OnJoinedRoom");
                break;
            case 5: // operation failed
                byte failed = r.ReadByte();
                Call(failed == 3 ? "OnPhotonCreateRoomFailed" : failed == 4 ? "OnPhotonJoinRoomFailed" : "OnPhotonRandomJoinFailed");
                break;
            case 6: // player joined
                PhotonPlayer joiner = new PhotonPlayer(r.ReadInt32(), r.ReadString(), false);
                players[joiner.ID] = joiner;
                Call("OnPhotonPlayerConnected", joiner);
                break;
            case 7: // player left: its objects go, the master may switch
                PhotonPlayer leaver = Player(r.ReadInt32());
                int master = r.ReadInt32();
                if (leaver == null) break;
                players.Remove(leaver.ID);
                RemoveOwned(leaver.ID);
                if (master != masterId)
                {
                    masterId = master;
                    Call("OnMasterClientSwitched", Player(master));
                }
                Call("OnPhotonPlayerDisconnected", leaver);
                break;
            case 8: // left room
                LeftRoom();
                Call("OnLeftRoom");
                Call(autoJoinLobby ? "OnJoinedLobby" : "OnConnectedToMaster");
                break;
            case 9: // room event
                Received(r.ReadByte(), r.ReadInt32(), r.ReadInt32(), r, stamp / 1000.0);
                break;
            case 10: // room properties
                if (room != null) room.customProperties = Wire.FromBytes(r.ReadBytes(r.ReadInt32())) as Hashtable ?? new Hashtable();
                break;
            case 11: // pong
                int now = Environment.TickCount;
                roundTrip = now - r.ReadInt32();
                timeOffset = stamp + roundTrip / 2 - now;
                break;
        }
    }

    static void Received(byte kind, int viewId, int actor, BinaryReader r, double stamp)
    {
        if (room == null) return;
        PhotonPlayer sender = Player(actor) ?? new PhotonPlayer(actor, "", false);
        PhotonView view = PhotonView.Find(viewId);
        switch (kind)
        {
            case 0: // RPC
                string method = r.ReadString();
                object[] args = (object[])Wire.Read(r);
                if (view == null) Debug.LogError("RPC " + method + " for a missing PhotonView " + viewId);
                else Invoke(view, method, args, new PhotonMessageInfo(sender, stamp, view));
                break;
            case 1: // instantiation
                string path = r.ReadString();
                Vector3 position = (Vector3)Wire.Read(r);
                Quaternion rotation = (Quaternion)Wire.Read(r);
                object[] data = (object[])Wire.Read(r);
                int[] ids = (int[])Wire.Read(r);
                GameObject prefab = Resources.Load(path) as GameObject;
                if (view == null && prefab != null) Spawn(prefab, position, rotation, ids, data, sender, stamp);
                break;
            case 2: // destroy
                if (view != null) Remove(view.gameObject);
                break;
            case 3: // observed state
                MethodInfo m = view == null || view.observed == null ? null : SerializeMethod(view.observed);
                PhotonStream stream = new PhotonStream(false, new List<object>((object[])Wire.Read(r)));
                if (m != null) Run(m, view.observed, new object[] { stream, new PhotonMessageInfo(sender, stamp, view) });
                break;
            case 4: // a player's objects destroyed
                RemoveOwned(viewId);
                break;
        }
    }
}
