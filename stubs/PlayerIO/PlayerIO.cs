// Stand-in for the PlayerIO client (PlayerIOClient): accounts and BigDB over a local JSON data file (see README).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using UnityEngine;

namespace PlayerIOClient
{
    public delegate void Callback<T>(T value);

    public class PlayerIOError : Exception
    {
        public PlayerIOError(string message) : base(message) { }
    }

    public class PlayerIORegistrationError : PlayerIOError
    {
        public string UsernameError, PasswordError, EmailError;
        public PlayerIORegistrationError(string u, string p, string e)
            : base(string.Join(" ", new[] { u, p, e }.Where(s => s != null))) { UsernameError = u; PasswordError = p; EmailError = e; }
    }

    public static class PlayerIO
    {
        static readonly Queue<Action> pending = new Queue<Action>();
        public static readonly QuickConnect QuickConnect = new QuickConnect();

        public static void UnityInit(MonoBehaviour behaviour) { Hook(); }

        public static void Connect(string gameId, string connectionId, string userId, string auth, string partnerId,
            Callback<Client> successCallback, Callback<PlayerIOError> errorCallback)
        {
            // Any non-empty user id connects here and the game id, connection id, auth and partner
            // id are not checked, unlike PlayerIO, which authenticates the user for the game's
            // connection.
            if (string.IsNullOrEmpty(userId)) Fail(errorCallback, new PlayerIOError("A user id is required."));
            else Later(() => successCallback?.Invoke(new Client(userId)));
        }

        // Callbacks run from the frame loop (EngineHost.OnFrame), never inside the call that asked.
        internal static void Later(Action a) { Hook(); lock (pending) pending.Enqueue(a); }
        internal static void Fail<E>(Callback<E> cb, E error) { Later(() => cb?.Invoke(error)); }
        static void Hook() { EngineHost.OnFrame -= Pump; EngineHost.OnFrame += Pump; }
        static void Pump()
        {
            Action[] run;
            lock (pending) { run = pending.ToArray(); pending.Clear(); }
            foreach (Action a in run) a();
        }
    }

    public class QuickConnect
    {
        public void SimpleConnect(string gameId, string usernameOrEmail, string password,
            Callback<Client> successCallback, Callback<PlayerIOError> errorCallback)
        {
            // Only usernames are looked up, so an email address finds no user here, while PlayerIO
            // accepts either.
            JsonObject user = DataFile.Load()["users"][DataFile.SimpleId(usernameOrEmail)] as JsonObject;
            if (user == null) PlayerIO.Fail(errorCallback, new PlayerIOError("Unknown user: " + usernameOrEmail));
            else if ((string)user["password"] != password) PlayerIO.Fail(errorCallback, new PlayerIOError("Wrong password."));
            else PlayerIO.Later(() => successCallback?.Invoke(new Client(DataFile.SimpleId(usernameOrEmail))));
        }

        public void SimpleRegister(string gameId, string username, string password, string email, string captchaKey,
            string captchaValue, Dictionary<string, string> extraData, string partnerId,
            Callback<Client> successCallback, Callback<PlayerIORegistrationError> errorCallback)
        {
            JsonObject data = DataFile.Load(), users = (JsonObject)data["users"];
            string id = DataFile.SimpleId(username);
            string u = string.IsNullOrEmpty(username) ? "Username is required." : users.ContainsKey(id) ? "Username is already taken." : null;
            string p = string.IsNullOrEmpty(password) ? "Password is required." : null;
            string e = Regex.IsMatch(email ?? "", @"^[^@\s]+@[^@\s]+\.[^@\s]+$") ? null : "Email is not a valid address.";
            if (u != null || p != null || e != null) { PlayerIO.Fail(errorCallback, new PlayerIORegistrationError(u, p, e)); return; }
            users[id] = new JsonObject { ["password"] = password, ["email"] = email };
            DataFile.Save(data);
            PlayerIO.Later(() => successCallback?.Invoke(new Client(id)));
        }
    }

    public class Client
    {
        public string ConnectUserId { get; private set; }
        public BigDB BigDB { get; private set; }
        internal Client(string userId) { ConnectUserId = userId; BigDB = new BigDB(); }
    }

    public class BigDB
    {
        public void LoadRange(string table, string index, object[] indexPath, object start, object stop, int limit,
            Callback<DatabaseObject[]> successCallback, Callback<PlayerIOError> errorCallback)
        {
            JsonObject t = DataFile.Load()["tables"][table] as JsonObject;
            JsonArray props = t?["indexes"]?[index] as JsonArray;
            if (props == null) { PlayerIO.Fail(errorCallback, new PlayerIOError("Unknown index '" + index + "' on table '" + table + "'.")); return; }
            // The index path and the start and stop values are ignored, so every object that holds
            // all the index properties is returned up to the limit, while PlayerIO returns only
            // the objects in the given range.
            var objs = Objects(t).Where(o => props.All(p => o.Data[(string)p["property"]] != null));
            IOrderedEnumerable<DatabaseObject> sorted = null;
            foreach (JsonNode p in props)
            {
                string name = (string)p["property"];
                bool desc = p["descending"] != null && (bool)p["descending"];
                Func<DatabaseObject, JsonNode> key = o => o.Data[name];
                sorted = sorted == null ? (desc ? objs.OrderByDescending(key, Order) : objs.OrderBy(key, Order))
                    : (desc ? sorted.ThenByDescending(key, Order) : sorted.ThenBy(key, Order));
            }
            DatabaseObject[] result = (sorted ?? objs).Take(Math.Max(0, limit)).ToArray();
            PlayerIO.Later(() => successCallback?.Invoke(result));
        }

        public void LoadKeys(string table, string[] keys, Callback<DatabaseObject[]> successCallback, Callback<PlayerIOError> errorCallback)
        {
            JsonObject t = DataFile.Load()["tables"][table] as JsonObject;
            // An unknown table gives a null for every key here, while PlayerIO reports an error.
            var all = Objects(t).ToDictionary(o => o.Key);
            DatabaseObject[] result = keys.Select(k => all.TryGetValue(k, out DatabaseObject o) ? o : null).ToArray();
            PlayerIO.Later(() => successCallback?.Invoke(result));
        }

        static IEnumerable<DatabaseObject> Objects(JsonObject table)
        {
            if (table?["objects"] is JsonObject objs)
                foreach (var kv in objs) yield return new DatabaseObject(kv.Key, kv.Value as JsonObject ?? new JsonObject());
        }

        static readonly Comparer<JsonNode> Order = Comparer<JsonNode>.Create((a, b) =>
        {
            JsonValue x = a as JsonValue, y = b as JsonValue;
            if (x != null && y != null && x.TryGetValue(out double dx) && y.TryGetValue(out double dy)) return dx.CompareTo(dy);
            return string.CompareOrdinal(a?.ToString(), b?.ToString());
        });
    }

    public class DatabaseObject
    {
        internal readonly JsonObject Data;
        public string Key { get; private set; }
        internal DatabaseObject(string key, JsonObject data) { Key = key; Data = data; }
        public int GetInt(string property) { return Data[property] is JsonValue v && v.TryGetValue(out double d) ? (int)d : 0; }
    }

    // The data file: {"users":{"simple<name>":{"password":..,"email":..}},
    //   "tables":{"<table>":{"indexes":{"<index>":[{"property":"kills","descending":true}]},"objects":{"<key>":{..}}}}}
    static class DataFile
    {
        internal static string SimpleId(string username) { return "simple" + username; }

        internal static string Path() { return EngineHost.SettingsFile("PLAYERIO_DATA", "PlayerIODataFile", "PlayerIO.json"); }

        internal static JsonObject Load()
        {
            string path = Path();
            string text = File.Exists(path) ? File.ReadAllText(path) : "";
            JsonObject data = text.Trim().Length > 0 ? JsonNode.Parse(text) as JsonObject : null;
            bool missing = data == null;
            data = data ?? new JsonObject();
            if (!(data["users"] is JsonObject)) data["users"] = new JsonObject();
            if (!(data["tables"] is JsonObject)) data["tables"] = new JsonObject();
            if (missing) Save(data, path);
            return data;
        }

        internal static void Save(JsonObject data, string path = null)
        {
            path = path ?? Path();
            string dir = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(path));
            Directory.CreateDirectory(dir);
            File.WriteAllText(path, data.ToJsonString(new System.Text.Json.JsonSerializerOptions { WriteIndented = true }));
        }
    }
}
