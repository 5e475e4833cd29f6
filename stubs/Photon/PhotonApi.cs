// Stand-in for the PUN Classic client API types the scripts use: Hashtable, PunBehaviour and its
// callbacks, the option and enum types, PhotonPlayer, RoomInfo/Room and PUN's TurnExtensions.
// The client itself (PhotonNetwork) is in PhotonNetwork.cs.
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

    /// <summary>PhotonNetwork calls these on every active PunBehaviour when its messages are dispatched.</summary>
    public class PunBehaviour : MonoBehaviour
    {
        public virtual void OnConnectedToPhoton() { }
        public virtual void OnConnectedToMaster() { }
        public virtual void OnFailedToConnectToPhoton(DisconnectCause cause) { }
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

/// <summary>A player in the room; equal by actor number, as in PUN.</summary>
public class PhotonPlayer
{
    public int ID { get; internal set; } = -1;
    public string NickName { get; set; } = "";
    public override bool Equals(object p) => p is PhotonPlayer o && o.ID == ID;
    public override int GetHashCode() => ID;
    public override string ToString() => "#" + ID.ToString("00") + " '" + NickName + "'";
}

public class RoomInfo
{
    public string Name { get; internal set; }
    public byte MaxPlayers { get; internal set; }
    public int PlayerCount { get; internal set; }
    public bool IsOpen { get; internal set; } = true;
    public bool IsVisible { get; internal set; } = true;
    public ExitGames.Client.Photon.Hashtable CustomProperties { get; internal set; } = new ExitGames.Client.Photon.Hashtable();
}

public class Room : RoomInfo
{
    /// <summary>Merged here at once (null removes a key); every client in the room, this one included,
    /// then gets OnPhotonCustomRoomPropertiesChanged.</summary>
    public void SetCustomProperties(ExitGames.Client.Photon.Hashtable propertiesToSet)
    {
        if (propertiesToSet == null) return;
        PhotonNetwork.Merge(CustomProperties, propertiesToSet);
        if (this == PhotonNetwork.room) PhotonNetwork.SetRoomProperties(propertiesToSet);
    }

    /// <summary>A closed room takes no newcomers (a rejoin still gets in) and leaves the lobby list.</summary>
    public new bool IsOpen
    {
        get => base.IsOpen;
        set { base.IsOpen = value; if (this == PhotonNetwork.room) PhotonNetwork.SetRoomOpen(value); }
    }
}

public class PhotonStream { }
public class PhotonMessageInfo { }

/// <summary>PUN's TurnExtensions: the turn and its start (server time, ms) live in room properties.</summary>
public static class TurnExtensions
{
    public static readonly string TurnPropKey = "Turn", TurnStartPropKey = "TStart";

    public static int GetTurn(this RoomInfo room) => room?.CustomProperties[TurnPropKey] is int t ? t : 0;
    public static int GetTurnStart(this RoomInfo room) => room?.CustomProperties[TurnStartPropKey] is int t ? t : 0;

    public static void SetTurn(this Room room, int turn, bool setStartTime = false)
    {
        if (room == null) return;
        var props = new ExitGames.Client.Photon.Hashtable { [TurnPropKey] = turn };
        if (setStartTime) props[TurnStartPropKey] = PhotonNetwork.ServerTimestamp;
        room.SetCustomProperties(props);
    }
}
