// PhotonServer: a small stand-in for Photon's cloud (name, master and game servers in one), which
// cannot be had here. It keeps the lobby, the rooms with their players, properties and event cache,
// and relays between the clients of stubs/Photon (PUN's stand-in).
//
// Start:  dotnet run --project stubs/PhotonServer -- [--port N]
//   --port N   port on 127.0.0.1 (default 5055; 0 picks a free one); prints "listening on 127.0.0.1:N"
// Players reach it through PHOTON_SERVER=127.0.0.1:N.
//
// Protocol: one JSON object a line over TCP. Up {"op": lobby|create|join|random|props|raise, "nick", …},
// down {"ev": connected|lobby|list|joined|failed|enter|leave|props|event, …}. Property keys and values
// arrive already encoded by the client; the relay compares them as JSON and never looks inside.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

int port = 5055;
if (args.Length == 2 && args[0] == "--port" && int.TryParse(args[1], out int p) && p >= 0 && p < 65536) port = p;
else if (args.Length != 0) { Console.Error.WriteLine("usage: PhotonServer [--port N]"); return 2; }

var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine("PhotonServer listening on 127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
while (true)
{
    var client = listener.AcceptTcpClient();
    new Thread(() => Relay.Serve(client)) { IsBackground = true }.Start();
}

class Peer
{
    public StreamWriter Writer;
    public string Nick = "";
    public bool InLobby;
    public Room Room;
    public int Actor;

    public void Send(JObject message)
    {
        try { Writer.WriteLine(message.ToString(Formatting.None)); } catch (Exception) { }
    }
}

class Room
{
    public string Name;
    public int Max, Ttl, NextActor = 1, Master;
    public bool Open, Visible;
    public JObject Props;
    public string[] Lobby;
    public readonly SortedDictionary<int, Peer> Players = new SortedDictionary<int, Peer>();
    public readonly List<(int actor, JObject ev)> Cache = new List<(int, JObject)>();
    public readonly Dictionary<int, DateTime> Left = new Dictionary<int, DateTime>();

    /// <summary>A newcomer can join it: visible, open, not full (Photon's lobby lists no others).</summary>
    public bool Joinable => Visible && Open && (Max == 0 || Players.Count < Max);
}

static class Relay
{
    static readonly object gate = new object();
    static readonly List<Peer> peers = new List<Peer>();
    static readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();

    public static void Serve(TcpClient client)
    {
        client.NoDelay = true;
        var peer = new Peer { Writer = new StreamWriter(client.GetStream()) { AutoFlush = true } };
        var reader = new StreamReader(client.GetStream());
        lock (gate)
        {
            peers.Add(peer);
            peer.Send(new JObject { ["ev"] = "connected", ["tick"] = Environment.TickCount });
        }
        try
        {
            for (string line; (line = reader.ReadLine()) != null;)
                lock (gate) Handle(peer, JObject.Parse(line));
        }
        catch (Exception e) when (e is IOException || e is JsonException) { }
        lock (gate)
        {
            Leave(peer);
            peers.Remove(peer);
        }
        client.Close();
    }

    static void Handle(Peer peer, JObject m)
    {
        string op = (string)m["op"];
        peer.Nick = (string)m["nick"] ?? peer.Nick;
        var room = peer.Room;
        switch (op)
        {
            case "lobby":
                peer.InLobby = true;
                peer.Send(new JObject { ["ev"] = "lobby" });
                peer.Send(List());
                break;
            case "create":
                string name = (string)m["name"] ?? Guid.NewGuid().ToString();
                if (room != null || rooms.ContainsKey(name)) { Fail(peer, op, 32766, "A game with the specified id already exist."); break; }
                rooms[name] = room = new Room
                {
                    Name = name, Max = (int)m["max"], Ttl = (int)m["ttl"], Open = (bool)m["open"], Visible = (bool)m["visible"],
                    Props = (JObject)m["props"], Lobby = m["lobby"].Select(k => (string)k).ToArray(),
                };
                Join(peer, room, 0, true);
                break;
            case "join":
                int actor = (int?)m["actor"] ?? 0;
                if (room != null || !rooms.TryGetValue((string)m["name"], out room)) Fail(peer, op, 32758, "Game does not exist");
                else if (actor > 0 && !(room.Left.TryGetValue(actor, out var left) && (DateTime.UtcNow - left).TotalMilliseconds <= room.Ttl)) Fail(peer, op, 32748, "Found no inactive actor to rejoin");
                else if (actor == 0 && !room.Open) Fail(peer, op, 32764, "Game closed");
                else if (actor == 0 && room.Max > 0 && room.Players.Count >= room.Max) Fail(peer, op, 32765, "Game full");
                else Join(peer, room, actor, false);
                break;
            case "random":
                int max = (int)m["max"];
                var filter = (JObject)m["props"];
                room = room != null ? null : rooms.Values.FirstOrDefault(r => r.Joinable && (max == 0 || r.Max == max)
                    && filter.Properties().All(f => JToken.DeepEquals(r.Props[f.Name], f.Value)));
                if (room == null) Fail(peer, op, 32760, "No match found");
                else Join(peer, room, 0, false);
                break;
            case "props":
                if (room == null) break;
                var changed = (JObject)m["props"];
                foreach (var pr in changed.Properties())
                    if (pr.Value.Type == JTokenType.Null) room.Props.Remove(pr.Name); else room.Props[pr.Name] = pr.Value;
                foreach (var other in room.Players.Values) other.Send(new JObject { ["ev"] = "props", ["props"] = changed });
                if (changed.Properties().Any(pr => room.Lobby.Contains(pr.Name))) Lists();
                break;
            case "open":
                if (room == null) break;
                room.Open = (bool)m["open"];
                Lists();
                break;
            case "raise":
                if (room == null) break;
                var ev = new JObject { ["ev"] = "event", ["code"] = m["code"], ["content"] = m["content"], ["sender"] = peer.Actor };
                int to = (int)m["to"], cache = (int)m["cache"];
                foreach (var other in room.Players.Values)
                    if (to == 1 || to == 0 && other != peer || to == 2 && other.Actor == room.Master) other.Send(ev);
                if (cache == 4 || cache == 5) room.Cache.Add((cache == 5 ? 0 : peer.Actor, ev));
                break;
        }
    }

    static void Fail(Peer peer, string op, int code, string message) =>
        peer.Send(new JObject { ["ev"] = "failed", ["op"] = op, ["code"] = code, ["msg"] = message });

    /// <summary>Actor numbers from 1 in join order (a rejoin keeps its own); the first is master.
    /// The joiner gets the room, then the cached events; the others get "enter".</summary>
    static void Join(Peer peer, Room room, int actor, bool created)
    {
        peer.InLobby = false;
        peer.Room = room;
        peer.Actor = actor > 0 ? actor : room.NextActor++;
        room.Left.Remove(peer.Actor);
        room.Players[peer.Actor] = peer;
        if (room.Master == 0) room.Master = peer.Actor;
        peer.Send(new JObject
        {
            ["ev"] = "joined", ["created"] = created, ["name"] = room.Name, ["max"] = room.Max, ["props"] = room.Props,
            ["actor"] = peer.Actor, ["master"] = room.Master,
            ["players"] = new JArray(room.Players.Values.Select(o => new JArray(o.Actor, o.Nick))),
        });
        foreach (var (_, ev) in room.Cache) peer.Send(ev);
        foreach (var other in room.Players.Values.Where(o => o != peer))
            other.Send(new JObject { ["ev"] = "enter", ["id"] = peer.Actor, ["nick"] = peer.Nick });
        Lists();
    }

    /// <summary>A player gone: its cached events go too (PUN's CleanupCacheOnLeave); the lowest
    /// remaining actor becomes master; an empty room is closed.</summary>
    static void Leave(Peer peer)
    {
        var room = peer.Room;
        peer.InLobby = false;
        if (room == null) return;
        peer.Room = null;
        room.Players.Remove(peer.Actor);
        room.Cache.RemoveAll(c => c.actor == peer.Actor);
        if (room.Ttl > 0) room.Left[peer.Actor] = DateTime.UtcNow;
        if (room.Players.Count == 0) rooms.Remove(room.Name);
        else
        {
            if (room.Master == peer.Actor) room.Master = room.Players.Keys.First();
            foreach (var other in room.Players.Values) other.Send(new JObject { ["ev"] = "leave", ["id"] = peer.Actor, ["master"] = room.Master });
        }
        Lists();
    }

    /// <summary>The joinable rooms with their lobby-listed properties, to every client in the lobby.</summary>
    static JObject List() => new JObject
    {
        ["ev"] = "list",
        ["rooms"] = new JArray(rooms.Values.Where(r => r.Joinable).Select(r => new JObject
        {
            ["name"] = r.Name, ["max"] = r.Max, ["count"] = r.Players.Count, ["open"] = r.Open,
            ["props"] = new JObject(r.Props.Properties().Where(pr => r.Lobby.Contains(pr.Name))),
        })),
    };

    static void Lists()
    {
        var list = List();
        foreach (var peer in peers.Where(o => o.InLobby)) peer.Send(list);
    }
}
