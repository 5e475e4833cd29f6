using System.Security.Cryptography;
using UnityEngine;

/// <summary>Container for enum EncryptionMode. See PhotonPeer.EncryptionMode.</summary>
public enum EncryptionMode
{
    PayloadEncryption = 0,
    DatagramEncryption = 10
}

/// <summary>
/// Available authentication modes on Photon instances.
/// </summary>
public enum AuthModeOption
{
    /// <summary>
    /// Using AuthValues, non signed authentication, can be simple DeviceID
    /// </summary>
    Auth,
    /// <summary>
    /// Using AuthValues with secret, receiving one time token (and important data) in AuthResponse event in OnOperationResponse
    /// </summary>
    AuthOnce,
    /// <summary>
    /// Using AuthValues and deterministic encryption with callback to receive token, receiving one time token (and important data) in AuthResponse event in OnOperationResponse
    /// </summary>
    AuthOnceWss
}

/// <summary>
/// Provides access to common parameter-names for encryption management via EX_Encrytion_Data event.
/// </summary>
public static class EncryptionDataParameters
{
    public const byte Mode = 0;
    public const byte Secret1 = 1;
    public const byte Secret2 = 2;
}

/// <summary>
/// Available modes for joining (or creating) a room. Used in op JoinGame only.
/// </summary>
public enum JoinMode : byte
{
    /// <summary>
    /// Regular join and create room logic. Default.
    /// If the room does not exist, it get's created. If the room exists and there's no password, it get's joined.
    /// </summary>
    Default = 0,

    /// <summary>If the room does not exist, it get's created. If the room exists and there's a password, it has to match.</summary>
    CreateIfNotExists = 1,

    JoinOrRejoin = 2,

    /// <summary>
    /// If no matching room is existing, the op "join" fails. (Not typically used for matchmaking.)
    /// </summary>
    RejoinOnly = 3
}

/// <summary>
/// Available states for a connection. Note that PhotonNetwork is more detailed than this.
/// </summary>
public enum ConnectionState
{
    Disconnected,
    Connecting,
    Connected,
    Disconnecting,
    InitializingApplication,
}

/// <summary>
/// Records which room operation was requested.
/// </summary>
internal enum JoinType{CreateRoom, JoinRoom, JoinRandomRoom, JoinOrCreateRoom}
