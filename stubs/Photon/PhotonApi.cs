// Stand-in for the PUN Classic client API (compile-level for now; see issue 6).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ExitGames.Client.Photon
{
    /// <summary>PUN's Hashtable: a missing key reads as null.</summary>
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { TryGetValue(key, out var v); return v; }
            set { base[key] = value; }
        }
    }
}

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour { }

    public class PunBehaviour : MonoBehaviour
    {
        public virtual void OnConnectedToPhoton() { }
        public virtual void OnConnectedToMaster() { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnLeftLobby() { }
        public virtual void OnReceivedRoomListUpdate() { }
        public virtual void OnCreatedRoom() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnLeftRoom() { }
        public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }
        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
        public virtual void OnMasterClientSwitched(PhotonPlayer newMasterClient) { }
        public virtual void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged) { }
        public virtual void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps) { }
        public virtual void OnDisconnectedFromPhoton() { }
        public virtual void OnConnectionFail(DisconnectCause cause) { }
    }
}

public interface IPunTurnManagerCallbacks
{
    void OnTurnBegins(int turn);
    void OnTurnCompleted(int turn);
    void OnPlayerMove(PhotonPlayer player, int turn, object move);
    void OnPlayerFinished(PhotonPlayer player, int turn, object move);
    void OnTurnTimeEnds(int turn);
}

public enum DisconnectCause { DisconnectByServerUserLimit, ExceptionOnConnect, DisconnectByServerTimeout, DisconnectByServerLogic, Exception, InvalidAuthentication, MaxCcuReached, InvalidRegion, SecurityExceptionOnConnect, DisconnectByClientTimeout, InternalReceiveException, AuthenticationTicketExpired }
public enum ReceiverGroup : byte { Others = 0, All = 1, MasterClient = 2 }
public enum EventCaching : byte { DoNotCache = 0, MergeCache = 1, ReplaceCache = 2, RemoveCache = 3, AddToRoomCache = 4, AddToRoomCacheGlobal = 5, RemoveFromRoomCache = 6, RemoveFromRoomCacheForActorsLeft = 7 }
public enum LobbyType : byte { Default = 0 }

public class RaiseEventOptions
{
    public ReceiverGroup Receivers;
    public EventCaching CachingOption;
}

public class TypedLobby
{
    public string Name;
    public LobbyType Type;
}

public class RoomOptions
{
    public bool IsVisible = true, IsOpen = true;
    public byte MaxPlayers;
    public int PlayerTtl;
    public ExitGames.Client.Photon.Hashtable CustomRoomProperties;
    public string[] CustomRoomPropertiesForLobby;
}

public class PhotonPlayer
{
    public int ID { get; internal set; }
    public string NickName { get; set; }
}

public class RoomInfo
{
    public string Name { get; internal set; }
    public byte MaxPlayers { get; internal set; }
    public ExitGames.Client.Photon.Hashtable CustomProperties { get; internal set; } = new ExitGames.Client.Photon.Hashtable();
}

public class Room : RoomInfo
{
    public void SetCustomProperties(ExitGames.Client.Photon.Hashtable propertiesToSet) { }
}

public class PhotonStream { }
public class PhotonMessageInfo { }

public static class TurnExtensions
{
    public static int GetTurn(this RoomInfo room) => 0;
    public static int GetTurnStart(this RoomInfo room) => 0;
    public static void SetTurn(this Room room, int turn, bool setStartTime = false) { }
}

public static class PhotonNetwork
{
    public delegate void EventCallback(byte eventCode, object content, int senderId);
    public static EventCallback OnEventCall;
    public static bool autoJoinLobby, automaticallySyncScene;
    public static PhotonPlayer player { get; } = new PhotonPlayer();
    public static PhotonPlayer[] playerList => new PhotonPlayer[0];
    public static Room room => null;
    public static bool isMasterClient => false;
    public static bool connected => false;
    public static ConnectionState connectionState => ConnectionState.Disconnected;
    public static int ServerTimestamp => 0;
    public static bool ConnectUsingSettings(string gameVersion) => false;
    public static void Disconnect() { }
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) => false;
    public static bool JoinRoom(string roomName) => false;
    public static bool JoinRandomRoom(ExitGames.Client.Photon.Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers) => false;
    public static bool ReJoinRoom(string roomName) => false;
    public static bool ReconnectAndRejoin() => false;
    public static RoomInfo[] GetRoomList() => new RoomInfo[0];
    public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options) => false;
    public static void LoadLevelAsync(string levelName) { }
}
