/*
 * Starts a multiplayer match and relays turn events between the turn manager and the rest of the
 * game. In multiplayer mode, Start deducts the bet, registers this object as the turn manager's
 * listener and, on the master client only, begins the game with blue to move. A turn ends through
 * MP_TurnOver or a turn timeout, and each turn start goes to myTurnStarted with whether the local
 * player moves. Start must run first, since turnManager is assigned only there.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PTP_GAMELOGIC : Photon.PunBehaviour , IPunTurnManagerCallbacks {

    [SerializeField]
    private Button playYourMove;
    PTP_TurnManager turnManager;
   
    private void Start()
    {
        if (Globals.gameModeIs.Equals(Globals.GameMode.MULTIPLAYER))
        {
            Debug.Log(" Multiplayer GameLogic Start");
            Debug.Log("Deduct the bet amount..... ##");
            FindObjectOfType<GameHandler>().DeductBetAmountFromCoins();
            turnManager = GetComponent<PTP_TurnManager>();
            turnManager.TurnManagerListener = this;
            if (PhotonNetwork.isMasterClient)
            {
                // Only the master starts the game, using its own player ID; the other clients
                // learn of turns through OnTurnBegins.
                turnManager.BeginGame(PhotonNetwork.player.ID);
                Globals.isTurn = Globals.ChipColorType.BLUE;
            }
        }
    }
  
    public void MP_TurnOver()
    {
        if (turnManager.IsMyTurn)
        {
            // A turn ends only when it belongs to this client; otherwise the request is only
            // logged.
            turnManager.ChangeTurn(false);
        }
        else
        {
            Debug.Log("Wait for your turn Dude!!!");
        }
    }
    public System.Action<int, bool> myTurnStarted;
    /// <summary>
    /// Subscribers get the turn number plus true when this client is the one to move, false
    /// otherwise.
    /// </summary>
    public void OnTurnBegins(int turn)
    {
        if (turnManager.IsMyTurn)
        {
           myTurnStarted(turn,true);
        }
        else
        {
            myTurnStarted(turn, false);
        }
    }

    public void OnTurnCompleted(int turn)
    {
        Debug.Log("Turn Complemented");
    }

    public void OnPlayerMove(PhotonPlayer player, int turn, object move)
    { 
        Debug.Log("Player Move");
    }

    public void OnPlayerFinished(PhotonPlayer player, int turn, object move)
    {
        Debug.Log("Player Finishedv");
    }

    public void OnTurnTimeEnds(int turn)
    {
        Debug.Log("Turn Ends by time running down changing turn now !!!");
        // A timed-out turn is passed on the same way as a finished one in MP_TurnOver.
        turnManager.ChangeTurn(false);
    }

    public void SendEventToOtherPlayers(ExitGames.Client.Photon.Hashtable hashTable, byte flag, bool isFinished = false, bool isBonusTurn = false)
    {
        // Hands the move, event flag and finished and bonus-turn flags to the turn manager.
        turnManager.SendMove(hashTable, flag, isFinished, isBonusTurn);
    }
}
