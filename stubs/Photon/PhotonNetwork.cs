// Stand-in for PUN Classic's PhotonNetwork client. It talks to the stand-in for Photon's cloud
// (stubs/PhotonServer) at PHOTON_SERVER (host:port, default 127.0.0.1:5055): JSON lines over TCP,
// {"op": …} up, {"ev": …} down. What arrives is dispatched once a frame right after the pending
// Start calls (Engine.Network), as PUN's handler does: callbacks to every active Photon.PunBehaviour,
// events to OnEventCall. A message that loads a scene holds the rest until the new scene has started.
// Values keep their types on the wire: [TypeCode name, value] (an enum goes as its Int32),
// ["A", element type, [items]], ["H", {key as JSON: value}], ["P", actor number].
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using ExitGames.Client.Photon;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Each operation writes one JSON line over TCP. A background thread reads the replies into inbox,
/// and Dispatch (hooked onto Engine.Network by the static constructor) handles them on the frame
/// loop, so callbacks and state changes happen only there. Matchmaking allows one operation at a
/// time, flagged by busy, and only while connected and outside a room; the joined or failed reply
/// clears the flag. Close resets all connection and room state and puts a new queue in inbox, so
/// whatever the old reader thread still enqueues, its drop message included, is never handled.
/// </summary>
public static class PhotonNetwork
{
    public delegate void EventCallback(byte eventCode, object content, int senderId);
    public static EventCallback OnEventCall;
    public static bool autoJoinLobby = true, automaticallySyncScene;
    public static PhotonPlayer player { get; } = new PhotonPlayer();
    public static PhotonPlayer[] playerList => players.Values.ToArray();
    public static Room room { get; private set; }
    public static bool isMasterClient => room != null && masterId == player.ID;
    public static bool connected => connectionState == ConnectionState.Connected;
    public static ConnectionState connectionState { get; private set; }
    /// <summary>The relay's clock in milliseconds.</summary>
    public static int ServerTimestamp => Environment.TickCount + clockOffset;

    const string SceneKey = "curScn";
    static readonly SortedDictionary<int, PhotonPlayer> players = new SortedDictionary<int, PhotonPlayer>();
    static RoomInfo[] roomList = new RoomInfo[0];
    static ConcurrentQueue<JObject> inbox = new ConcurrentQueue<JObject>();
    static TcpClient tcp;
    static StreamWriter writer;
    static int masterId, clockOffset, lastActor;
    static bool inLobby, busy, rejoin;
    static string lastRoom;
    static AsyncOperation loading;

    static PhotonNetwork() { Engine.Network += Dispatch; }

    #region Operations

    /// <summary>
    /// gameVersion is ignored and the address comes from PHOTON_SERVER, whereas PUN uses the game
    /// version to keep clients of different versions apart and takes the server from its
    /// PhotonServerSettings.
    /// </summary>
    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (connectionState != ConnectionState.Disconnected) return false;
        var queue = inbox = new ConcurrentQueue<JObject>();
        var at = (Environment.GetEnvironmentVariable("PHOTON_SERVER") ?? "127.0.0.1:5055").Split(':');
        try
        {
            tcp = new TcpClient { NoDelay = true };
            tcp.Connect(at[0], int.Parse(at[1]));
            writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true };
            var reader = new StreamReader(tcp.GetStream());
            new Thread(() =>
            {
                try { for (string line; (line = reader.ReadLine()) != null;) queue.Enqueue(JObject.Parse(line)); }
                catch (Exception) { }
                queue.Enqueue(new JObject { ["ev"] = "drop" });
            }) { IsBackground = true }.Start();
            connectionState = ConnectionState.Connecting;
        }
        catch (Exception)
        {
            tcp = null;
            queue.Enqueue(new JObject { ["ev"] = "nohost" });
        }
        return true;
    }

    public static void Disconnect()
    {
        if (tcp == null) return;
        Close();
        inbox.Enqueue(new JObject { ["ev"] = "bye" });
    }

    /// <summary>
    /// typedLobby is not sent, unlike PUN, which lists the new room in the lobby given.
    /// </summary>
    public static bool CreateRoom(string roomName, RoomOptions options, TypedLobby typedLobby)
    {
        options = options ?? new RoomOptions();
        return Matchmaking("create", new JObject
        {
            ["name"] = roomName, ["max"] = options.MaxPlayers, ["open"] = options.IsOpen, ["visible"] = options.IsVisible,
            ["ttl"] = options.PlayerTtl, ["props"] = Wire(options.CustomRoomProperties),
            ["lobby"] = new JArray((options.CustomRoomPropertiesForLobby ?? new string[0]).Select(k => Encode(k).ToString(Formatting.None))),
        });
    }

    public static bool JoinRoom(string roomName) => Matchmaking("join", new JObject { ["name"] = roomName });

    /// <summary>Joins an open room with every given property equal (and that maximum, unless 0).</summary>
    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers) =>
        Matchmaking("random", new JObject { ["props"] = Wire(expectedCustomRoomProperties), ["max"] = expectedMaxPlayers });

    /// <summary>Comes back into a room as the same actor, within the room's PlayerTtl.</summary>
    public static bool ReJoinRoom(string roomName) => Matchmaking("join", new JObject { ["name"] = roomName, ["actor"] = lastActor });

    public static bool ReconnectAndRejoin()
    {
        if (lastRoom == null || !ConnectUsingSettings(null)) return false;
        return rejoin = true;
    }

    public static RoomInfo[] GetRoomList() => roomList;

    /// <summary>
    /// sendReliable is ignored because every line goes over TCP, and of RaiseEventOptions only
    /// Receivers and CachingOption are sent; PUN also honours TargetActors and interest groups and
    /// can send an event unreliably.
    /// </summary>
    public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options)
    {
        if (room == null) return false;
        options = options ?? new RaiseEventOptions();
        return Send("raise", new JObject { ["code"] = eventCode, ["content"] = Encode(eventContent), ["to"] = (int)options.Receivers, ["cache"] = (int)options.CachingOption });
    }

    /// <summary>With automaticallySyncScene the master's call makes every client in the room load the scene.</summary>
    public static AsyncOperation LoadLevelAsync(string levelName)
    {
        if (automaticallySyncScene && isMasterClient) room.SetCustomProperties(new Hashtable { [SceneKey] = levelName });
        return loading = SceneManager.LoadSceneAsync(levelName);
    }

    internal static void SetRoomProperties(Hashtable props) => Send("props", new JObject { ["props"] = Wire(props) });
    internal static void SetRoomOpen(bool open) => Send("open", new JObject { ["open"] = open });

    internal static void Merge(Hashtable into, Hashtable props)
    {
        foreach (var pair in props)
            if (pair.Value == null) into.Remove(pair.Key); else into[pair.Key] = pair.Value;
    }

    static bool Matchmaking(string op, JObject args)
    {
        if (!connected || busy || room != null)
        {
            Debug.LogError(op + " failed: the client is not ready for matchmaking (not connected, in a room, or an operation is running).");
            return false;
        }
        return busy = Send(op, args);
    }

    static bool Send(string op, JObject args)
    {
        if (writer == null) return false;
        args["op"] = op;
        args["nick"] = player.NickName;
        try { writer.WriteLine(args.ToString(Formatting.None)); return true; }
        catch (Exception) { return false; }
    }

    static void Close()
    {
        tcp?.Close();
        tcp = null;
        writer = null;
        inbox = new ConcurrentQueue<JObject>();
        connectionState = ConnectionState.Disconnected;
        inLobby = busy = false;
        room = null;
        players.Clear();
        player.ID = -1;
        roomList = new RoomInfo[0];
    }

    #endregion

    #region Dispatch

    static void Dispatch()
    {
        while ((loading == null || loading.isDone) && inbox.TryDequeue(out var message))
        {
            loading = null;
            Handle(message);
        }
    }

    static void Handle(JObject m)
    {
        switch ((string)m["ev"])
        {
            case "connected":
                connectionState = ConnectionState.Connected;
                clockOffset = (int)m["tick"] - Environment.TickCount;
                Call(b => b.OnConnectedToPhoton());
                if (rejoin) { rejoin = false; ReJoinRoom(lastRoom); }
                else if (autoJoinLobby) Send("lobby", new JObject());
                else Call(b => b.OnConnectedToMaster());
                break;
            case "lobby":
                inLobby = true;
                Call(b => b.OnJoinedLobby());
                break;
            case "list":
                roomList = m["rooms"].Select(r => new RoomInfo { Name = (string)r["name"], MaxPlayers = (byte)r["max"], PlayerCount = (int)r["count"], IsOpen = (bool)r["open"], CustomProperties = Table(r["props"]) }).ToArray();
                if (inLobby && !busy) Call(b => b.OnReceivedRoomListUpdate());
                break;
            case "joined":
                busy = inLobby = false;
                roomList = new RoomInfo[0];
                room = new Room { Name = lastRoom = (string)m["name"], MaxPlayers = (byte)m["max"], CustomProperties = Table(m["props"]) };
                player.ID = lastActor = (int)m["actor"];
                masterId = (int)m["master"];
                players.Clear();
                foreach (var p in m["players"]) players[(int)p[0]] = (int)p[0] == player.ID ? player : new PhotonPlayer { ID = (int)p[0], NickName = (string)p[1] };
                if ((bool)m["created"]) Call(b => b.OnCreatedRoom());
                Call(b => b.OnJoinedRoom());
                SyncScene();
                break;
            case "failed":
                busy = false;
                var codeAndMsg = new object[] { (short)(int)m["code"], (string)m["msg"] };
                string op = (string)m["op"];
                Call(b => { if (op == "create") b.OnPhotonCreateRoomFailed(codeAndMsg); else if (op == "random") b.OnPhotonRandomJoinFailed(codeAndMsg); else b.OnPhotonJoinRoomFailed(codeAndMsg); });
                break;
            case "enter":
                var newPlayer = players[(int)m["id"]] = new PhotonPlayer { ID = (int)m["id"], NickName = (string)m["nick"] };
                Call(b => b.OnPhotonPlayerConnected(newPlayer));
                break;
            case "leave":
                if (!players.TryGetValue((int)m["id"], out var gone)) break;
                players.Remove(gone.ID);
                if ((int)m["master"] != masterId && players.TryGetValue((int)m["master"], out var master))
                {
                    masterId = master.ID;
                    Call(b => b.OnMasterClientSwitched(master));
                }
                Call(b => b.OnPhotonPlayerDisconnected(gone));
                break;
            case "props":
                if (room == null) break;
                var changed = Table(m["props"]);
                Merge(room.CustomProperties, changed);
                Call(b => b.OnPhotonCustomRoomPropertiesChanged(changed));
                if (changed.ContainsKey(SceneKey)) SyncScene();
                break;
            case "event":
                byte code = (byte)m["code"];
                int sender = (int)m["sender"];
                object content = Decode(m["content"]);
                if (OnEventCall != null)
                    foreach (EventCallback handler in OnEventCall.GetInvocationList()) Engine.Guard(() => handler(code, content, sender));
                break;
            case "drop":
                Close();
                Call(b => b.OnConnectionFail(DisconnectCause.DisconnectByServerTimeout));
                Call(b => b.OnDisconnectedFromPhoton());
                break;
            case "nohost":
                Call(b => b.OnFailedToConnectToPhoton(DisconnectCause.ExceptionOnConnect));
                Call(b => b.OnDisconnectedFromPhoton());
                break;
            case "bye":
                Call(b => b.OnDisconnectedFromPhoton());
                break;
        }
    }

    static void SyncScene()
    {
        if (automaticallySyncScene && !isMasterClient && room.CustomProperties[SceneKey] is string scene && scene != SceneManager.GetActiveScene().name)
            loading = SceneManager.LoadSceneAsync(scene);
    }

    /// <summary>
    /// Only subclasses of Photon.PunBehaviour are reached here, while PUN Classic sends these
    /// callbacks by name to every MonoBehaviour, so a plain MonoBehaviour with OnJoinedRoom gets it
    /// there but not here.
    /// </summary>
    static void Call(Action<Photon.PunBehaviour> callback)
    {
        foreach (var behaviour in UnityEngine.Object.FindObjectsOfType<Photon.PunBehaviour>()) Engine.Guard(() => callback(behaviour));
    }

    #endregion

    #region Wire format

    static JToken Encode(object value)
    {
        switch (value)
        {
            case null: return JValue.CreateNull();
            case Hashtable table: return new JArray("H", Wire(table));
            case PhotonPlayer p: return new JArray("P", p.ID);
            case Array array: return new JArray("A", array.GetType().GetElementType().FullName, new JArray(array.Cast<object>().Select(Encode)));
            case Enum e: return new JArray("Int32", Convert.ToInt32(e));
            default: return new JArray(Type.GetTypeCode(value.GetType()).ToString(), value);
        }
    }

    static JObject Wire(Hashtable table)
    {
        var o = new JObject();
        if (table != null) foreach (var pair in table) o[Encode(pair.Key).ToString(Formatting.None)] = Encode(pair.Value);
        return o;
    }

    static Hashtable Table(JToken o)
    {
        var table = new Hashtable();
        foreach (var p in ((JObject)o).Properties()) table[Decode(JToken.Parse(p.Name))] = Decode(p.Value);
        return table;
    }

    static object Decode(JToken t)
    {
        if (t.Type == JTokenType.Null) return null;
        switch ((string)t[0])
        {
            case "H": return Table(t[1]);
            case "P": return players.TryGetValue((int)t[1], out var p) ? p : null;
            case "A":
                var type = Type.GetType((string)t[1]) ?? typeof(PhotonNetwork).Assembly.GetType((string)t[1]);
                var items = t[2].Select(Decode).ToArray();
                var array = Array.CreateInstance(type, items.Length);
                for (int i = 0; i < items.Length; i++) array.SetValue(type.IsEnum ? Enum.ToObject(type, items[i]) : items[i], i);
                return array;
            default: return Convert.ChangeType(((JValue)t[1]).Value, Enum.Parse<TypeCode>((string)t[0]), CultureInfo.InvariantCulture);
        }
    }

    #endregion
}
