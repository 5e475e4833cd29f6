/*
 * Keeps the list of players in an online room and moves them from lobby to gameplay. Adding or
 * removing a player pushes the whole list to PC_Connection; StartGame records the start time, and
 * on the master client also closes the room and publishes player and table details as room
 * properties before the Gameplay level is loaded after a five-second delay. The object survives
 * scene loads, so the list and start time carry into gameplay, where the disconnection handlers
 * remove a leaving player's dice and chips or, in team games, award the win to the other team.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace PTP_GAMEHANDLER
{
    public class GameHandler : Photon.PunBehaviour
    {
        #region Public Fields
        #region Public Properties
        public List<PhotonPlayer> playersInTheGame;
        public short MaxPlayers { get; set; }
		public string RoomName { get; set; }
		/// <summary>
		/// Each assignment appends the player and re-sends the full list to PC_Connection, so its
		/// view of the room is replaced rather than patched.
		/// </summary>
		public PhotonPlayer AddPlayer { set {
				Debug.Log(" Player Added : "+value);
				playersInTheGame.Add(value);
				FindObjectOfType<PTP_MP.PC_Connection>().SetAllPlayerInTheRoom(playersInTheGame);
			} }
		public PhotonPlayer RemovePlayer { set { playersInTheGame.Remove(value); FindObjectOfType<PTP_MP.PC_Connection>().SetAllPlayerInTheRoom(playersInTheGame); } }
		public List<PhotonPlayer> GetPlayerInRoom { get { return playersInTheGame; } }
		/// <summary>
		/// Team-up rooms need at least four players, other modes two; e.g. three players in TEAM_UP
		/// gives false.
		/// </summary>
		public bool CanStart { get { Debug.Log(" CanStart have :: "+playersInTheGame.Count); return playersInTheGame.Count >= ((Globals.multiplayerModeIs.Equals(Globals.MultiplayerModes.TEAM_UP))?4:2); } }
		/// <summary>
		/// Seconds since StartGame, counted from the full date and time.
		/// </summary>
		public double GameplayDuration { get { return TimeSpan.FromTicks(DateTime.Now.Ticks).TotalSeconds - startingTime; } }
		#endregion
		#endregion

		#region Private Fields
		/// <summary>
		/// Seconds of local date and time taken at StartGame, the base that GameplayDuration
		/// subtracts.
		/// </summary>
		private double startingTime;
		/// <summary>
		/// Held so LoadGameplayScene can stop itself and StartloadGameplaySceneCoroutine can start
		/// the same enumerator again.
		/// </summary>
		private IEnumerator loadGameplaySceneCoroutine;
		AdMobAdsHandler adMobAdsHandlerRef;
		#endregion
		#region Unity Methods
		void Awake()
		{
			DontDestroyOnLoad(this.gameObject);
			playersInTheGame = new List<PhotonPlayer>();
			adMobAdsHandlerRef = FindObjectOfType<AdMobAdsHandler>();
		}
		#endregion
		#region Public Methods
		public void StartGame()
		{
			startingTime = TimeSpan.FromTicks(DateTime.Now.Ticks).TotalSeconds;
			// Only the master client closes the room to newcomers, writes the room properties and
			// loads the level; other clients follow through PhotonNetwork.
			if (PhotonNetwork.isMasterClient)
			{
				PhotonNetwork.room.IsOpen = false;
				ExitGames.Client.Photon.Hashtable hashtable = new ExitGames.Client.Photon.Hashtable();
				hashtable.Add("PlayerList", FindObjectOfType<PTP_MP.PC_Connection>().playerNames.ToArray());
				hashtable.Add("PlayerIDs", FindObjectOfType<PTP_MP.PC_Connection>().playerID.ToArray());
				hashtable.Add("PlayerColors", FindObjectOfType<PTP_MP.PC_Connection>().playerColors.ToArray());
				hashtable.Add("RoomType", Globals.multiplayerModeIs.ToString());
				// Team-up games store a bet of "0"; private tables store their code, other modes
				// "NONE".
				hashtable.Add("BetAmount", Globals.multiplayerModeIs.Equals(Globals.MultiplayerModes.TEAM_UP) ? "0" : Globals.betAmount.ToString());
				hashtable.Add("PrivateTableCode", Globals.multiplayerModeIs.Equals(Globals.MultiplayerModes.PRIVATE_TABLE) ? Globals.privateRoomCode : "NONE");
				PhotonNetwork.room.SetCustomProperties(hashtable);
				loadGameplaySceneCoroutine = LoadGameplayScene(true);
				StartCoroutine(loadGameplaySceneCoroutine);
				Debug.Log("All Set... start the game now.");
			}
			else
			{
				Debug.Log("This isn't the master client!!!");
				loadGameplaySceneCoroutine = LoadGameplayScene(false);
				StartCoroutine(loadGameplaySceneCoroutine);
			}
		} 
		#endregion
		#region Private Methods & Callbacks
		/// <summary>
		/// Logs the error and shows the connection-lost message through UI_Handler; where no
		/// UI_Handler is found the call throws, and the catch logs instead of letting the exception
		/// escape.
		/// </summary>
		public static void HandlingError(string errorMsg)
		{
			Debug.Log(" ERROR : " + errorMsg);
			try
			{
				FindObjectOfType<UI_Handler>().ShowMultiplayerConnectionStatus(Globals.connectionLostMessage);
			}
			catch
			{
				Debug.Log(" While...... Gameplay !!");
			}
		}

		public void HandlingPlayerDisconnection(PhotonPlayer disconnectedPlayer)
		{
			FindObjectOfType<GameUI_Handler>().ShowMessageLabel(disconnectedPlayer.NickName + " Disconnected!");
			Debug.Log(" Disconnected Player Name : " + disconnectedPlayer.NickName);
			// The leaving player's dice is found by comparing the NameLabel text beside each dice
			// with the nickname, ignoring case.
			RollDice diceOfDisconnectedPlayer = FindObjectsOfType<RollDice>().ToList().Find(x => x.transform.parent.Find("NameLabel").GetComponent<Text>().text.ToLower() == disconnectedPlayer.NickName.ToLower());
			Globals.ChipColorType disconnectedPlayerColor = diceOfDisconnectedPlayer.typeIs;
			Debug.Log(" Disconnected Player Dice Name : " + diceOfDisconnectedPlayer.name);
			// Every chip whose colour matches that dice is destroyed, clearing the player's pieces
			// from the board before the dice is disabled.
			foreach (var chip in FindObjectsOfType<ChipHandler>().Where(x => x.typeIs == disconnectedPlayerColor))
			{
				Debug.Log(" Disconnected Player chip Name : " + chip.name);
				Destroy(chip.gameObject);
			}
			diceOfDisconnectedPlayer.DisconnectPlayerAtOtherPlayerSite();
		}

		public void HandlingPlayerDisconnectionInTeamBasedGame(PhotonPlayer disconnectedPlayer)
		{
			Debug.Log(" Disconnected Player Name : " + disconnectedPlayer.NickName);
			RollDice diceOfDisconnectedPlayer = FindObjectsOfType<RollDice>().ToList().Find(x => x.transform.parent.Find("NameLabel").GetComponent<Text>().text.ToLower() == disconnectedPlayer.NickName.ToLower());
			Globals.Teams team = diceOfDisconnectedPlayer.teamIs;
			Debug.Log(" Disconnected Player Dice Name : " + diceOfDisconnectedPlayer.name);
			Debug.Log(" Disconnected Player Team : " + team);
			// The opposing team wins; e.g. a TEAM_A player leaving makes TEAM_B the winner.
			Globals.Teams winningteam = team.Equals(Globals.Teams.TEAM_A) ? Globals.Teams.TEAM_B : Globals.Teams.TEAM_A;


			FindObjectOfType<GameUI_Handler>().ShowMessageLabel(disconnectedPlayer.NickName + " player of "+diceOfDisconnectedPlayer.teamIs+" Disconnected!\n So "+winningteam+" wins.");

			Dictionary<Globals.ChipColorType, int> resultDetails = new Dictionary<Globals.ChipColorType, int>();
			// Each dice of the winning team adds its colour with the fixed score 4; only the
			// colours reach ShowResult, after a two-second wait.
			foreach (var dice in FindObjectsOfType<RollDice>().Where(x => x.teamIs == winningteam))
			{
				resultDetails.Add(dice.typeIs, 4); // 4 is static score for this situation only
			}
			resultDetails = resultDetails.ToDictionary(x => x.Key, x=>x.Value);
			StartCoroutine(ShowResultOfTeamBasedGame(resultDetails));
			diceOfDisconnectedPlayer.DisconnectPlayerAtOtherPlayerSite();
		}

		IEnumerator ShowResultOfTeamBasedGame(Dictionary<Globals.ChipColorType, int> resultDetails)
		{
			yield return new WaitForSeconds(2f);
			
			FindObjectOfType<GameUI_Handler>().ShowResult(resultDetails.Keys.ToList());

		}

		IEnumerator LoadGameplayScene(bool isLoadLevel)
		{
			FindObjectOfType<UI_Handler>().HandleUI_WhenOnlineGameIsStarted();
			// Master and other clients alike show the started-game UI and wait five seconds; only
			// the master issues the level load.
			yield return new WaitForSeconds(5f);
			if (isLoadLevel)
			{
				PhotonNetwork.LoadLevelAsync("Gameplay");
			}
			StopCoroutine(loadGameplaySceneCoroutine);
		}

		public void StartloadGameplaySceneCoroutine()
		{
			StartCoroutine(loadGameplaySceneCoroutine); 
		}
		#endregion
	}
}
