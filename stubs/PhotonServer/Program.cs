// Stand-in for the Photon room server: a plain room server relaying between clients over loopback TCP (see README).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;

namespace PhotonServer
{
    // Frames both ways: int32 length, then the payload. Client payload: op byte, fields.
    // Server payload: op byte, int32 server time (ms), fields. Event payloads past their header are relayed untouched.
    public class Server
    {
        class Client
        {
            public TcpClient tcp;
            public Stream stream;
            public string lobby, name = "";
            public Room room;
            public int actor;
        }

        class Room
        {
            public string key, lobby, name;
            public bool visible, open;
            public int max, nextActor = 1;
            public byte[] props = new byte[0];
            public SortedDictionary<int, Client> players = new SortedDictionary<int, Client>();
            public List<(int sender, byte kind, int view, byte[] frame)> buffer = new List<(int, byte, int, byte[])>();
            public int Master { get { return players.Count > 0 ? players.Keys.First() : 0; } }
        }

        readonly TcpListener listener;
        readonly int limit;
        readonly object gate = new object();
        readonly List<Client> clients = new List<Client>();
        readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
        readonly Stopwatch clock = Stopwatch.StartNew();
        readonly Random random = new Random();
        bool stopped;

        public int Port { get; private set; }

        Server(int port, int limit)
        {
            this.limit = limit;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true }.Start();
        }

        // port 0 picks a free port (see Port); limit 0 means no player limit.
        public static Server Start(int port, int limit = 0)
        {
            return new Server(port, limit);
        }

        public void Stop()
        {
            lock (gate)
            {
                stopped = true;
                listener.Stop();
                foreach (Client c in clients.ToArray()) c.tcp.Close();
            }
        }

        void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient tcp = listener.AcceptTcpClient();
                    tcp.NoDelay = true;
                    Client c = new Client { tcp = tcp, stream = tcp.GetStream() };
                    lock (gate) { if (stopped) { tcp.Close(); return; } clients.Add(c); }
                    new Thread(() => Read(c)) { IsBackground = true }.Start();
                }
            }
            catch (Exception) { }
        }

        void Read(Client c)
        {
            try
            {
                BinaryReader input = new BinaryReader(c.stream);
                while (true)
                {
                    byte[] payload = input.ReadBytes(input.ReadInt32());
                    lock (gate) Handle(c, new BinaryReader(new MemoryStream(payload)));
                }
            }
            catch (Exception) { }
            lock (gate) Drop(c);
        }

        byte[] Frame(byte op, Action<BinaryWriter> body = null)
        {
            MemoryStream m = new MemoryStream();
            BinaryWriter w = new BinaryWriter(m);
            w.Write(0);
            w.Write(op);
            w.Write((int)clock.ElapsedMilliseconds);
            if (body != null) body(w);
            w.Seek(0, SeekOrigin.Begin);
            w.Write((int)m.Length - 4);
            return m.ToArray();
        }

        void Send(Client c, byte[] frame)
        {
            try { c.stream.Write(frame, 0, frame.Length); }
            catch (Exception) { c.tcp.Close(); }
        }

        void Handle(Client c, BinaryReader r)
        {
            byte op = r.ReadByte();
            if (op != 1 && c.lobby == null) return;
            Room room = c.room;
            switch (op)
            {
                case 1: // hello: app id, game version, player name
                    string lobby = r.ReadString() + "/" + r.ReadString();
                    c.name = r.ReadString();
                    if (limit > 0 && clients.Count(x => x.lobby != null) >= limit)
                    {
                        Send(c, Frame(2, w => w.Write("server full")));
                        c.tcp.Close();
                        return;
                    }
                    c.lobby = lobby;
                    Send(c, Frame(1));
                    Lobby(c.lobby);
                    break;
                case 2: // player name
                    c.name = r.ReadString();
                    break;
                case 3: // create room
                    string name = r.ReadString();
                    if (name == "") name = Guid.NewGuid().ToString("N");
                    Room created = new Room { lobby = c.lobby, name = name, key = c.lobby + "/" + name, visible = r.ReadBoolean(), open = r.ReadBoolean(), max = r.ReadInt32(), props = r.ReadBytes(r.ReadInt32()) };
                    if (rooms.ContainsKey(created.key)) { Send(c, Frame(5, w => w.Write(op))); break; }
                    rooms[created.key] = created;
                    Join(c, created, true);
                    break;
                case 4: // join by name
                    Room found;
                    if (rooms.TryGetValue(c.lobby + "/" + r.ReadString(), out found) && CanJoin(found)) Join(c, found, false);
                    else Send(c, Frame(5, w => w.Write(op)));
                    break;
                case 5: // join random
                    // One open visible room is picked at random, while Photon's default
                    // matchmaking mode, FillRoom, fills the oldest rooms first.
                    Room[] open = rooms.Values.Where(x => x.lobby == c.lobby && x.visible && CanJoin(x)).ToArray();
                    if (open.Length > 0) Join(c, open[random.Next(open.Length)], false);
                    else Send(c, Frame(5, w => w.Write(op)));
                    break;
                case 6: // leave room
                    Leave(c);
                    Send(c, Frame(8));
                    break;
                case 7: // event: kind, view id, target (0 others, 1 others + buffered, 2 master, 3 one actor), actor, bytes
                    if (room == null) break;
                    byte kind = r.ReadByte(), target = r.ReadByte();
                    int view = r.ReadInt32(), actor = r.ReadInt32();
                    byte[] data = r.ReadBytes((int)(r.BaseStream.Length - r.BaseStream.Position));
                    byte[] frame = Frame(9, w => { w.Write(kind); w.Write(view); w.Write(c.actor); w.Write(data); });
                    if (kind == 2) room.buffer.RemoveAll(b => b.view == view);
                    if (kind == 4) room.buffer.RemoveAll(b => (b.kind == 1 && b.sender == view) || b.view / 1000 == view);
                    if (target == 1) room.buffer.Add((c.actor, kind, view, frame));
                    if (target == 2) actor = room.Master;
                    foreach (Client p in room.players.Values.ToArray())
                        if (p != c && (target < 2 || p.actor == actor)) Send(p, frame);
                    break;
                case 8: // room properties (opaque bytes)
                    if (room == null) break;
                    // The bytes sent replace the stored properties whole, while the Photon server
                    // merges the changed keys into the room's existing properties.
                    room.props = r.ReadBytes(r.ReadInt32());
                    byte[] props = Frame(10, w => { w.Write(room.props.Length); w.Write(room.props); });
                    foreach (Client p in room.players.Values.ToArray()) if (p != c) Send(p, props);
                    break;
                case 9: // ping: echoed with the server time
                    int tick = r.ReadInt32();
                    Send(c, Frame(11, w => w.Write(tick)));
                    break;
            }
        }

        static bool CanJoin(Room room)
        {
            return room.open && (room.max <= 0 || room.players.Count < room.max);
        }

        void Join(Client c, Room room, bool created)
        {
            Leave(c);
            c.room = room;
            c.actor = room.nextActor++;
            room.players[c.actor] = c;
            Send(c, Frame(4, w =>
            {
                w.Write(created); w.Write(room.name); w.Write(room.max);
                w.Write(room.props.Length); w.Write(room.props);
                w.Write(c.actor); w.Write(room.Master); w.Write(room.players.Count);
                foreach (Client p in room.players.Values) { w.Write(p.actor); w.Write(p.name); }
            }));
            byte[] joined = Frame(6, w => { w.Write(c.actor); w.Write(c.name); });
            foreach (Client p in room.players.Values.ToArray()) if (p != c) Send(p, joined);
            foreach (var b in room.buffer.ToArray()) Send(c, b.frame);
            Lobby(c.lobby);
        }

        void Leave(Client c)
        {
            Room room = c.room;
            if (room == null) return;
            int actor = c.actor;
            c.room = null;
            c.actor = 0;
            room.players.Remove(actor);
            room.buffer.RemoveAll(b => b.sender == actor || b.view / 1000 == actor);
            if (room.players.Count == 0) rooms.Remove(room.key);
            byte[] left = Frame(7, w => { w.Write(actor); w.Write(room.Master); });
            foreach (Client p in room.players.Values.ToArray()) Send(p, left);
            Lobby(c.lobby);
        }

        void Drop(Client c)
        {
            if (!clients.Remove(c)) return;
            c.tcp.Close();
            Leave(c);
            if (c.lobby != null) Lobby(c.lobby);
        }

        // Every client of a game version gets the counts and the visible rooms whenever they change.
        void Lobby(string lobby)
        {
            // Counts and room lists go to every client of the game version, including those
            // already in a room, while Photon sends room lists only to clients that are in a
            // lobby.
            Client[] those = clients.Where(x => x.lobby == lobby).ToArray();
            Room[] list = rooms.Values.Where(x => x.lobby == lobby).ToArray();
            byte[] frame = Frame(3, w =>
            {
                w.Write(those.Length); w.Write(list.Length);
                Room[] shown = list.Where(x => x.visible).ToArray();
                w.Write(shown.Length);
                foreach (Room x in shown) { w.Write(x.name); w.Write(x.players.Count); w.Write(x.max); }
            });
            foreach (Client c in those) Send(c, frame);
        }
    }

    static class Program
    {
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : SettingsPort();
            int limit = args.Length > 1 ? int.Parse(args[1]) : 0;
            Server server = Server.Start(port, limit);
            Console.WriteLine("Photon server stand-in listening on 127.0.0.1:" + server.Port + (limit > 0 ? ", player limit " + limit : ""));
            Thread.Sleep(Timeout.Infinite);
        }

        static int SettingsPort()
        {
            string env = Environment.GetEnvironmentVariable("PHOTON_PORT");
            if (!string.IsNullOrEmpty(env)) return int.Parse(env);
            string path = Path.Combine(AppContext.BaseDirectory, "settings", "PhotonServerSettings.json");
            if (!File.Exists(path)) return 5055;
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
                return doc.RootElement.GetProperty("ServerPort").GetInt32();
        }
    }
}
