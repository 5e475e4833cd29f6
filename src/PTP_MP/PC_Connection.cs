/*
 * Handles connecting and matchmaking for the online modes. It connects with the project settings,
 * then joins a room whose lobby properties match the chosen mode, bet and private code, or creates
 * one when none matches. The object survives scene loads and keeps master-side lists of names, IDs
 * and colours, where index i of each list is the same player. On a lost connection it retries
 * rejoining every 2 seconds. Two cached room events link the clients: WaitForOthers makes every
 * client spawn a fresh lobby timer, and playerAdded sends the master's player array so the other
 * clients can update their status display.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace PTP_MP
{
    public class PC_Connection : Photon.PunBehaviour
    {
        /// <summary>
        /// Event codes raised through PhotonNetwork.RaiseEvent and compared in
        /// OnEventRecievedInLobby, so the sender and the receivers read the same constants.
        /// </summary>
        public const byte WaitForOthers = 1;
        public const byte playerAdded = 2;
        /// <summary>
        /// Passed to ConnectUsingSettings; Photon groups clients by game version, so only clients
        /// with the same string find each other's rooms.
        /// </summary>
        string gameVersion = "1";
        private UI_Handler uiHandlerRef;
        private PTP_GAMEHANDLER.GameHandler gameHndlr;
        /// <summary>
        /// True only in the Connected state, not while still connecting.
        /// </summary>
        public bool CheckConnectivity
        {
            get { return PhotonNetwork.connectionState == ConnectionState.Connected; }
        }
        List<PhotonPlayer> listofPlayer = new List<PhotonPlayer>();
        float timeToReconnect = 50f;
        private int maxPlayers;
        bool reconnect;
        float disconnectionTime;
        IEnumerator disconnectFromServerCoroutine;

        /// <summary>
        /// Filled only on the master in OnPhotonPlayerConnected and trimmed in
        /// OnPhotonPlayerDisconnected; the three lists must grow and shrink together to stay
        /// aligned.
        /// </summary>
        public List<string> playerNames = new List<string>();
        public List<int> playerID = new List<int>();
        public List<Globals.ChipColorType> playerColors = new List<Globals.ChipColorType>();

        private void Awake()
        {
            uiHandlerRef = FindObjectOfType<UI_Handler>();
        }

        // Use this for initialization
        void Start()
        {
            // Subscribed once here and removed in OnDestroy, so this handler receives events for
            // as long as the object lives.
            PhotonNetwork.OnEventCall += this.OnEventRecievedInLobby;
            // Keeps the connection and its callbacks alive across scene loads;
            // OnDisconnectedFromPhoton destroys it explicitly.
            DontDestroyOnLoad(gameObject);

            gameHndlr = FindObjectOfType<PTP_GAMEHANDLER.GameHandler>();

            PhotonNetwork.autoJoinLobby = true;
            // With automatic scene sync, clients in the room follow the level the master loads.
            PhotonNetwork.automaticallySyncScene = true;

            Connect();
        }

        void OnDestroy()
        {
            PhotonNetwork.OnEventCall -= this.OnEventRecievedInLobby;
        }

        private void Connect()
        {
            // On the first call this only connects, and the join happens later in the callbacks;
            // when already connected it joins straight away.
            if (!PhotonNetwork.connected)
            {
                uiHandlerRef.ShowMultiplayerConnectionStatus("Connecting to server ...");
                PhotonNetwork.ConnectUsingSettings(gameVersion);
            }
            else
            {
                Debug.Log("Trying to Join a toom");

                ExitGames.Client.Photon.Hashtable custom_Properties = new ExitGames.Client.Photon.Hashtable();
                custom_Properties.Add("RoomType", Globals.multiplayerModeIs.ToString());
                // TEAM_UP rooms always list bet "0", so team matches ignore the chosen bet. For
                // example, a bet of 500 in a mode that is neither team nor private gives BetAmount
                // "500" and PrivateTableCode "NONE".
                custom_Properties.Add("BetAmount", Globals.multiplayerModeIs.Equals(Globals.MultiplayerModes.TEAM_UP) ? "0" : Globals.betAmount.ToString());
                custom_Properties.Add("PrivateTableCode", Globals.multiplayerModeIs.Equals(Globals.MultiplayerModes.PRIVATE_TABLE) ? Globals.privateRoomCode : "NONE");

                // Joins only a room whose lobby properties equal these values and whose limit is 4
                // players; on failure OnPhotonRandomJoinFailed creates a room.
                PhotonNetwork.JoinRandomRoom(custom_Properties, 4);
                
            }
        }

        public override void OnPhotonCreateRoomFailed(object[] codeAndMsg)
        {
            uiHandlerRef.ShowMultiplayerConnectionStatus("Room creation failed!");
            base.OnPhotonCreateRoomFailed(codeAndMsg);
        }

        public override void OnDisconnectedFromPhoton()
        {
            base.OnDisconnectedFromPhoton();
            Debug.Log("You are Disconnected from photon!");
            Debug.Log(" Disconnected (1.) Player Count == " + PhotonNetwork.playerList.Count());
            Debug.Log(" Disconnected (2.) Player Count == " + gameHndlr.GetPlayerInRoom.Count);

            // Any exception from the UI calls is ignored, so the teardown below still runs.
            try
            {
                uiHandlerRef.HandleUI_AfterDisconnected();
                uiHandlerRef.ShowMultiplayerConnectionStatus("You are dissconnected from server!");
            }
            catch
            {

            }
            Destroy(GameObject.FindGameObjectWithTag("Timer"));
            Destroy(GameObject.FindGameObjectWithTag("GameHandler"));
            // Destroying this object also runs OnDestroy, which removes the event subscription.
            Destroy(this.gameObject);
        }


        public override void OnConnectionFail(DisconnectCause cause)
        {
            base.OnConnectionFail(cause);
            // Records when the connection was lost and retries every 2 seconds until the invoke is
            // cancelled by joining a room or by an empty room list.
            reconnect = true;
            disconnectionTime = Time.time;
            // Cancelled first so that repeated failures leave one repeating invoke, not several.
            CancelInvoke("TryReconnecting");
            InvokeRepeating("TryReconnecting", 2f, 2f);
        }
        /// <summary>
        /// If still connected to the server, it rejoins only when the stored room name appears in
        /// the room list; otherwise ReconnectAndRejoin reconnects and rejoins in one call.
        /// Exceptions are logged and not rethrown.
        /// </summary>
        void TryReconnecting()
        {
            Debug.Log("Reconnecting => " + gameHndlr.RoomName);
            String status = String.Empty;
            try
            {
                if (PhotonNetwork.connected)
                {
                    // gameHndlr.RoomName is set in OnReceivedRoomListUpdate when a listed room is
                    // joined.
                    var matchingRooms = PhotonNetwork.GetRoomList().Where(room => room.Name == gameHndlr.RoomName);
                    if (matchingRooms.Count() > 0)
                    {
                        if (!PhotonNetwork.ReJoinRoom(gameHndlr.RoomName))
                        {
                            Debug.Log("Problematic" + status);
                        }
                    }
                    else
                    {
                        Debug.Log("Room Doesn't exists");
                    }
                }
                else
                {
                    if (!PhotonNetwork.ReconnectAndRejoin())
                    {
                        Debug.Log("Cannot reconnect and join");
                    }

                }
            }
            catch (Exception e)
            {
                Debug.Log("Problem" + e.Message);
            }
        }
        #region overriding

        public override void OnPhotonRandomJoinFailed(object[] codeAndMsg)
        {
            uiHandlerRef.ShowMultiplayerConnectionStatus(Globals.multiplayerModeIs.Equals(Globals.MultiplayerModes.PRIVATE_TABLE) ? "Failed to join Private Room! Please try again." : "Couldn't join a random room!");
            // CreateRoom either makes a new room or, for a player joining a private table,
            // disconnects instead.
            CreateRoom();
            base.OnPhotonRandomJoinFailed(codeAndMsg);
        }

        IEnumerator DisconnectFromServer()
        {
            // The failure message stays on screen for 5 seconds before the disconnect and the UI's
            // join handler run.
            yield return new WaitForSeconds(5f);
            PhotonNetwork.Disconnect();
            uiHandlerRef.OnJoinRoomButtonClicked();
            StopCoroutine(disconnectFromServerCoroutine);
        }

        private void CreateRoom()
        {
            // A player who is joining a private table never creates one; only the creating side
            // makes a room with the code.
            if (Globals.multiplayerModeIs.Equals(Globals.MultiplayerModes.PRIVATE_TABLE) && Globals.privateTableModesIs.Equals(Globals.PrivateTableModes.JOINING))
            {
                uiHandlerRef.ShowMultiplayerConnectionStatus("Failed to join Private Room! Please try after sometime ...");
                disconnectFromServerCoroutine = DisconnectFromServer();
                StartCoroutine(disconnectFromServerCoroutine);
                return;
            }
            else
            {
                uiHandlerRef.ShowMultiplayerConnectionStatus(Globals.multiplayerModeIs.Equals(Globals.MultiplayerModes.PRIVATE_TABLE) ? "Creating a Private Room ..." : "No suitable room found! Creating a new Room ...");
            }


            // The nickname is set before the room is created so that other clients see the
            // username.
            PhotonNetwork.player.NickName = Globals.profileDetails.Username;

            ExitGames.Client.Photon.Hashtable custom_Properties = new ExitGames.Client.Photon.Hashtable();
            custom_Properties.Add("RoomType", Globals.multiplayerModeIs.ToString());
            custom_Properties.Add("BetAmount", Globals.multiplayerModeIs.Equals(Globals.MultiplayerModes.TEAM_UP) ? "0" : Globals.betAmount.ToString());
            custom_Properties.Add("PrivateTableCode", Globals.multiplayerModeIs.Equals(Globals.MultiplayerModes.PRIVATE_TABLE) ? Globals.privateRoomCode: "NONE");



            Debug.Log(" Creating Room with : "+ custom_Properties["RoomType"] + " : " + custom_Properties["BetAmount"] + " : " + custom_Properties["PrivateTableCode"]);

            // Only these keys are sent with the room list, which is what JoinRandomRoom and
            // OnReceivedRoomListUpdate filter on.
            String[] stringsToPropagateInRoom = new String[] { "RoomType", "BetAmount", "PrivateTableCode" };


           // The name comes from local time, to the tick.
           string RoomName = "Room~" + DateTime.Now.Ticks; ;
            // PlayerTtl of 5000 ms keeps a dropped player's slot for 5 seconds, the time in which
            // ReJoinRoom or ReconnectAndRejoin can bring them back.
            RoomOptions roomOp = new RoomOptions()
            {
                CustomRoomPropertiesForLobby = stringsToPropagateInRoom,
                CustomRoomProperties = custom_Properties,
                PlayerTtl = 5000,
                IsVisible = true,
                IsOpen = true,
                MaxPlayers = 4
            };

            // The default lobby type makes the room appear in lobby room lists.
            PhotonNetwork.CreateRoom(RoomName, roomOp, new TypedLobby() { Type = LobbyType.Default, });
        }

        public override void OnConnectedToMaster()
        {
            ExitGames.Client.Photon.Hashtable custom_Properties = new ExitGames.Client.Photon.Hashtable();
            custom_Properties.Add("RoomType", Globals.multiplayerModeIs.ToString());
            custom_Properties.Add("BetAmount", Globals.multiplayerModeIs.Equals(Globals.MultiplayerModes.TEAM_UP) ? "0" : Globals.betAmount.ToString());
            custom_Properties.Add("PrivateTableCode", Globals.multiplayerModeIs.Equals(Globals.MultiplayerModes.PRIVATE_TABLE) ? Globals.privateRoomCode : "NONE");

            Debug.Log("Trying to Join a room");
            // Uses the same filter as the connected branch of Connect; the status text is shown
            // after the join request goes out.
            PhotonNetwork.JoinRandomRoom(custom_Properties , 4);
            uiHandlerRef.ShowMultiplayerConnectionStatus("Connected To Master!");
        }


        public override void OnJoinedRoom()
        {
            Debug.Log("OnRoom Joined");
            // A successful join, including a rejoin, stops the reconnect retries.
            CancelInvoke("TryReconnecting");
            gameHndlr.AddPlayer = PhotonNetwork.player;
            SetRoomStatusLabelInUI();
            String currentStatus = String.Empty;
            if (Globals.multiplayerModeIs.Equals(Globals.MultiplayerModes.TEAM_UP))
            {
                // The parity of the player count picks the team text: 3 players is odd and gives
                // "another team player", 2 gives "opponent team", and 4 gives the start message.
                String teamStatus = (PhotonNetwork.playerList.Count() % 2) == 0 ? "Waiting for opponent team players to join ..." : "Waiting for another team player to join ...";
                currentStatus = PhotonNetwork.playerList.Count() == 4 ? "Players of both teams are connected! Starting Game ..." : teamStatus;
            }
            else
            {
                currentStatus = PhotonNetwork.playerList.Count() == 4 ? "All players are connected! Starting Game ..." : "Waiting for other players to join ...";
            }

            uiHandlerRef.ShowMultiplayerConnectionStatus("Room joined! " + currentStatus);
            base.OnJoinedRoom();


            
        }

        public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
        {
            uiHandlerRef.ShowMultiplayerConnectionStatus("Couldn't join the room!");
            base.OnPhotonJoinRoomFailed(codeAndMsg);
        }

        public override void OnCreatedRoom()
        {
            uiHandlerRef.ShowMultiplayerConnectionStatus("New Room is created!");
            base.OnCreatedRoom();
        }

        public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
        {
            // Runs on every client already in the room; the status text uses the same count rules
            // as OnJoinedRoom.
            uiHandlerRef.ResetTextFields();
            gameHndlr.AddPlayer = newPlayer;

            String currentStatus = String.Empty;
            if (Globals.multiplayerModeIs.Equals(Globals.MultiplayerModes.TEAM_UP))
            {
                String teamStatus = (PhotonNetwork.playerList.Count() % 2) == 0 ? "Waiting for opponent team players to join ..." : "Waiting for another team player to join ...";
                currentStatus = PhotonNetwork.playerList.Count() == 4 ? "Players of both teams are connected! Starting Game ..." : teamStatus;
            }
            else
            {
                currentStatus = PhotonNetwork.playerList.Count() == 4 ? "All players are connected! Starting Game ..." : "Waiting for other players to join ...";
            }
            uiHandlerRef.ShowMultiplayerConnectionStatus("'" + newPlayer.NickName + "' Connected. " + currentStatus);

            if (PhotonNetwork.isMasterClient)
            {

                // The master adds itself the first time anyone joins, then the newcomer. For
                // example, a master alone followed by one joiner gives index 0 with
                // listOfColors[0] for the master and index 1 with listOfColors[1] for the joiner.
                if (!playerNames.Contains(Globals.profileDetails.Username))
                {
                    playerNames.Add(Globals.profileDetails.Username);
                    playerID.Add(PhotonNetwork.player.ID);
                    // Each entry takes the colour of its seat in join order, so colours depend on
                    // the order of connections as the master saw them.
                    playerColors.Add(Globals.listOfColors[playerColors.Count]);
                }
                playerID.Add(newPlayer.ID);
                playerNames.Add(newPlayer.NickName);
                playerColors.Add(Globals.listOfColors[playerColors.Count]);
            }
            // Any client for which the game handler reports CanStart raises WaitForOthers, and
            // ReceiverGroup.All includes the sender, so its own timer starts as well.
            if (gameHndlr.CanStart)
            {
                Debug.Log("Event is raised :: WaitForOthers");
                byte eventCode = WaitForOthers;
                bool reliability = true;

                RaiseEventOptions raiseEvent = new RaiseEventOptions();
                // Cached events are also delivered to players who join the room later.
                raiseEvent.CachingOption = EventCaching.AddToRoomCache;
                raiseEvent.Receivers = ReceiverGroup.All;

                PhotonNetwork.RaiseEvent(eventCode, null, reliability, raiseEvent);
            }
            SetRoomStatusLabelInUI();
            base.OnPhotonPlayerConnected(newPlayer);
        }

        public override void OnPhotonPlayerDisconnected(PhotonPlayer disconnectedPlayer)
        {
            // MissingReference fix start for timer
                gameHndlr.RemovePlayer=disconnectedPlayer;
            // The master's lists drop the leaver; the last colour goes, so colours stay in seat order.
            if (PhotonNetwork.isMasterClient && playerID.Contains(disconnectedPlayer.ID))
            {
                // The name is removed at the leaver's ID index before the ID itself. For example,
                // IDs [1,2,3] and names [a,b,c] become [1,3] and [a,c] when ID 2 leaves.
                playerNames.RemoveAt(playerID.IndexOf(disconnectedPlayer.ID));
                playerID.Remove(disconnectedPlayer.ID);
                playerColors.RemoveAt(playerColors.Count - 1);
            }
            // The countdown is cleared on every leave; a new one appears only after another
            // WaitForOthers event.
            Destroy(GameObject.FindGameObjectWithTag("Timer"));

            // MissingReference fix end

            try
            {
                // The in-game handling in catch runs only when an exception leaves this block, and
                // then only in the Gameplay scene.
                uiHandlerRef.ResetTextFields();
                SetRoomStatusLabelInUI();
                String currentStatus = String.Empty;

                if (Globals.multiplayerModeIs.Equals(Globals.MultiplayerModes.TEAM_UP))
                {
                    currentStatus = (PhotonNetwork.playerList.Count() % 2) == 0 ? "Waiting for opponent team players to join ..." : "Waiting for other team player to join ...";
                }
                else
                {
                    // Outside team mode, two or more remaining players keep waiting; a player left
                    // alone sees a search message, with the friend wording only for a private
                    // table.
                    currentStatus = (PhotonNetwork.playerList.Count()) >= 2 ? "Waiting for other players to join ..." : Globals.multiplayerModeIs.Equals(Globals.MultiplayerModes.PRIVATE_TABLE) ? "Searching for your friend ..." : "Searching for a new opponent ...";
                }

                uiHandlerRef.ShowMultiplayerConnectionStatus("'" + disconnectedPlayer.NickName + "' Disconnected. " + currentStatus);

                // TEAM_UP rooms never restart the countdown here; other modes restart it while at
                // least two players remain.
                if (!Globals.multiplayerModeIs.Equals(Globals.MultiplayerModes.TEAM_UP) && PhotonNetwork.playerList.Count() >= 2)
                {
                    Debug.Log("Event is raised :: WaitForOthers");
                    byte eventCode = WaitForOthers;
                    bool reliability = true;

                    RaiseEventOptions raiseEvent = new RaiseEventOptions();
                    raiseEvent.CachingOption = EventCaching.AddToRoomCache;
                    raiseEvent.Receivers = ReceiverGroup.All;

                    PhotonNetwork.RaiseEvent(eventCode, null, reliability, raiseEvent);

                }
            }
            catch
            {
                if (SceneManager.GetActiveScene().name.Equals("Gameplay"))
                {
                    // A player left alone wins if GameplayDuration is 10 or more, and otherwise
                    // sees an alert; with more players left, the team or standard disconnection
                    // handler decides.
                    if (PhotonNetwork.playerList.Length <= 1)
                    {
                        if (gameHndlr.GameplayDuration >= 10)
                        {
                            FindObjectOfType<GameHandler>().StartCoroutine(FindObjectOfType<GameHandler>().SetMyselfTheWinner());
                            FindObjectOfType<GameUI_Handler>().ShowMessageLabel(disconnectedPlayer.NickName + " Disconnected!\nYou are the winner.");
                        }
                        else
                        {
                            FindObjectOfType<GameUI_Handler>().ShowAlertMessageBox("Opps!\nGame Cannot be started because a player never connected!", true);
                        }
                    }
                    else
                    {
                        if (Globals.multiplayerModeIs.Equals(Globals.MultiplayerModes.TEAM_UP))
                        {
                            gameHndlr.HandlingPlayerDisconnectionInTeamBasedGame(disconnectedPlayer);
                        }
                        else
                        {
                            gameHndlr.HandlingPlayerDisconnection(disconnectedPlayer);
                        }
                    }
                    // The player count is refreshed after the disconnection has been handled.
                    FindObjectOfType<GameHandler>().numberOfPlayer = PhotonNetwork.playerList.Length;
                }
            }

           

            base.OnPhotonPlayerDisconnected(disconnectedPlayer);
        }

        public override void OnMasterClientSwitched(PhotonPlayer newMasterClient)
        {
            Debug.Log("Master Client Changed " + newMasterClient.NickName);
            if (PhotonNetwork.isMasterClient)
            {
                //Send event to update the player name Photon is setting all default name for new master every time
                SetAllPlayerInTheRoom(gameHndlr.playersInTheGame);
            }
            base.OnMasterClientSwitched(newMasterClient);
        }

        public override void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
        {
            foreach (var x in playerAndUpdatedProps)
            {
                Debug.Log(x.ToString());
            }
        }

        public override void OnReceivedRoomListUpdate()
        {
            Debug.Log("In Here");

            // An empty room list stops any reconnect retries and creates a room.
            if (PhotonNetwork.GetRoomList().Length == 0)
            {
                if (IsInvoking("TryReconnecting"))
                {
                    CancelInvoke("TryReconnecting");
                }
                CreateRoom();
            }
            else
            {
                bool joinRoom = false;
                foreach (var room in PhotonNetwork.GetRoomList())
                {
                    foreach (var key in room.CustomProperties.Keys)
                    {
                        Debug.Log("Room CUSTOM :: " + key);
                    }
                    Debug.Log(" Joining Room with : " + room.CustomProperties["RoomType"] + " : " + room.CustomProperties["BetAmount"]+ " : " + room.CustomProperties["PrivateTableCode"]);
                    // A room matches only when mode, bet and code all match; the code comparison
                    // ignores case. Only the first matching room is joined.
                    if (room.CustomProperties["RoomType"].ToString() == Globals.multiplayerModeIs.ToString() && room.CustomProperties["BetAmount"].ToString() == (Globals.multiplayerModeIs.Equals(Globals.MultiplayerModes.TEAM_UP) ? "0" : Globals.betAmount.ToString()) && room.CustomProperties["PrivateTableCode"].ToString().ToLower() == (Globals.multiplayerModeIs.Equals(Globals.MultiplayerModes.PRIVATE_TABLE) ? Globals.privateRoomCode : "NONE").ToLower())
                    {
                        gameHndlr.RoomName = room.Name;
                        // The stored name is what TryReconnecting later searches for and rejoins.
                        gameHndlr.MaxPlayers = room.MaxPlayers;

                        PhotonNetwork.player.NickName = Globals.profileDetails.Username;

                        PhotonNetwork.JoinRoom(gameHndlr.RoomName);
                        joinRoom = true;
                        break;
                    }
                }

                // With no matching room in a non-empty list, this client creates its own.
                if (!joinRoom)
                {
                    CreateRoom();
                }
            }
            base.OnReceivedRoomListUpdate();
        }




        public override void OnJoinedLobby()
        {
            uiHandlerRef.ShowMultiplayerConnectionStatus("I'm in lobby!");
            base.OnJoinedLobby();
        }

        public override void OnLeftRoom()
        {

            Debug.Log("Player Left room!!!");
            base.OnLeftRoom();
        }

        public override void OnLeftLobby()
        {
            Debug.Log("Player Left Lobby!!!");
            base.OnLeftLobby();
        }

        private void OnApplicationQuit()
        {
            Debug.Log("Leaving Game");
            if (FindObjectOfType<GameHandler>() != null)
            {
                // The game handler is asked to leave the game when the application quits, if one
                // exists in the scene.
                FindObjectOfType<GameHandler>().LeaveGame();
            }
        }
        #endregion
        #region Pun Custom behaviours

        /// <summary>
        /// Receives every event raised in the room for as long as this object lives, whatever the
        /// scene.
        /// </summary>
        void OnEventRecievedInLobby(byte eventCode, System.Object content, int senderId)
        {
            Debug.Log("Lobby Event Getting called==="+ eventCode);
            if (eventCode == WaitForOthers)
            {
                Debug.Log("Start waiting for other players for 30 seconds then Load game with ");

                // Objects tagged Timer are destroyed before a LobbyTimer prefab is loaded from
                // Resources and spawned.
                foreach (GameObject gm in GameObject.FindGameObjectsWithTag("Timer"))
                {
                    Destroy(gm);
                }
                Instantiate(Resources.Load("Prefabs/Multiplayer/LobbyTimer"));
            }
            else if (eventCode == playerAdded)
            {
                ExitGames.Client.Photon.Hashtable hashT = content as ExitGames.Client.Photon.Hashtable;
                // The master skips this because SetAllPlayerInTheRoom already updated its display
                // before raising the event.
                if (!PhotonNetwork.isMasterClient)
                {
                    Debug.Log(" ######### @@@@@@@@@ ");
                    var players = ((PhotonPlayer[])hashT["AllPlayerInTheRoom"]);
                    if (players != null)
                    {
                        Debug.Log(" COUNT : " + players.Count());
                        foreach (PhotonPlayer pl in players)
                        {
                            try
                            {
                                Debug.Log(pl.ID + " :: " + pl.NickName);
                            }
                            catch
                            {
                                Debug.Log("DBMS..");
                                // If reading any player throws, the handler returns without
                                // updating the display.
                                return;
                            }
                        }
                    }

                    Debug.Log(" ######### @@@@@@@@@ ");
                    if (players != null)
                    {
                        uiHandlerRef.ShowMultiplayerGameStatus(players);
                    }
                }
            }
            else
            {
                Debug.Log("Others in the lobby!!!");
            }
        }
        
        #endregion
        #region For Lobby

        /// <summary>
        /// Builds one label per player and writes it to the log, numbered from 1 by list position;
        /// for example, the local player second in the list with ID 5 gives "2. You ( 5 )".
        /// </summary>
        void SetRoomStatusLabelInUI()
        {
            var players = PhotonNetwork.playerList;
            foreach(var p in players)
            {
                string roomStatusLabel = p.ID.Equals(PhotonNetwork.player.ID) ?  "You" : p.NickName;
                sbyte playerNumber = (sbyte) (players.ToList().IndexOf(p) + 1);
                roomStatusLabel = roomStatusLabel + " ( " + p.ID + " )";

                Debug.Log(" :: " + playerNumber + ". " + roomStatusLabel + "\n");
            }
        }



        /// <summary>
        /// Master only: updates its own display, then sends the player array to everyone with room
        /// caching, so players who join later get it too.
        /// </summary>
        public void SetAllPlayerInTheRoom(List<PhotonPlayer> playersInTheGame)
        {
            if (PhotonNetwork.isMasterClient)
            {
                ExitGames.Client.Photon.Hashtable _SendMessage = new ExitGames.Client.Photon.Hashtable();
                _SendMessage.Add("AllPlayerInTheRoom", playersInTheGame.ToArray());
               
                Debug.Log(" ######### @@@@@@@@@ ");
                var players = playersInTheGame.ToArray();
                if (players != null)
                {
                    Debug.Log(" COUNT : " + players.Count());
                    foreach (var pl in players)
                    {
                        Debug.Log(pl.ID + " :: " + pl.NickName);
                    }
                }

                Debug.Log(" ######### @@@@@@@@@ ");
                uiHandlerRef.ShowMultiplayerGameStatus(players);

                PhotonNetwork.RaiseEvent(playerAdded, _SendMessage, true, new RaiseEventOptions { Receivers = ReceiverGroup.All, CachingOption = EventCaching.AddToRoomCache });
            }
        }
        #endregion
    }

}
