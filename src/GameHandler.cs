/*
 * Runs one board-game match in a scene. Awake finds the logic, UI, database, gift and profile
 * components and sets the player count from the game mode. Start spawns four chips per seat under
 * the house transforms and sets up each seat's HUD. After a roll, SetMovesForChips marks which
 * chips may move or ends the turn, and TurnComplete and ChangeTheTurn then advance the shared
 * Globals.isTurn colour locally or send a turn-complete event in multiplayer. In multiplayer,
 * GotMyTurn maps a Photon player ID to a colour through the room's PlayerIDs and PlayerColors
 * arrays and runs the countdown. Power-ups, gifts, bets and win or loss counts change
 * Globals.profileDetails or gift counters, write them through DatabaseManager, and then refresh
 * the profile and shop panels.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Match state such as the colour to move, dice numbers and profile lives in static Globals fields,
/// so these methods depend on those values being set before they run.
/// </summary>
public class GameHandler : MonoBehaviour
{
    #region Public Variables
    /// <summary>
    /// Set in Awake from the Photon player list in multiplayer, or from Globals.numberOfPlayer in
    /// pass-and-play and VS AI. It bounds the seat loops in LoadChipsAndDices, EvaluateTheResult
    /// and SetMyselfTheWinner, and it selects the rotation in ChangeTheTurn.
    /// </summary>
    [HideInInspector]
    public int numberOfPlayer;

    /// <summary>
    /// Parents for each seat's spawned chips. LoadChipsAndDices reads entries 0 to 3 of each array,
    /// so every array needs at least four transforms.
    /// </summary>
    public Transform [] bluePlayerHouses;
    public Transform [] yellowPlayerHouses;
    public Transform [] greenPlayerHouses;
    public Transform [] redPlayerHouses;

    /// <summary>
    /// Prefabs indexed by seat, parallel to playersHUD and the house arrays: seat i instantiates
    /// chipTypes[i] and activates playersHUD[i].
    /// </summary>
    public GameObject [] chipTypes;
    /// <summary>
    /// Each HUD's child at index 1 is read as the seat's RollDice, and bots get their AI_Handler
    /// there. NameLabel, ProfileImage/TimerLabel, GiftBoxButton and TeamIcon are looked up by path.
    /// </summary>
    public GameObject [] playersHUD;
    #endregion

    #region Private & Protected Variables
    /// <summary>
    /// Seat index to house transforms, built in Start: key 0 is blue, 1 yellow, 2 green and 3 red.
    /// </summary>
    Dictionary<int, Transform[]> playerHouses;
    /// <summary>
    /// Set only in multiplayer, where it is used to hook GotMyTurn. It comes from the same
    /// FindObjectOfType lookup as gameLogic below, and gameLogic is the reference used to send
    /// events.
    /// </summary>
    private PTP_GAMELOGIC ptp_GameLogicRef;
    
    /// <summary>
    /// Label of the seat whose turn is running, chosen by StartTimer. SetPlayerTimer writes to it,
    /// so StartTimer has to run before the countdown starts.
    /// </summary>
    private Text timerForPlayer;
    private IEnumerator timerCoroutine;

    private GameUI_Handler gameUI_HandlerRef;
    PTP_GAMELOGIC gameLogic;

    /// <summary>
    /// Number of pending extra turns. A double six and the extra chance power-up each add one, and
    /// each turn change consumes one instead of rotating the colour.
    /// </summary>
    private int turnBonusCounter;

    /// <summary>
    /// Both counters start at 1 and rise by one on each purchase, so the price grows linearly: the
    /// nth double six costs n times doubleSixCost.
    /// </summary>
    private int doubleSixPowerUpConsumedCounter;
    private int extraChancePowerUpConsumedCounter;

    /// <summary>
    /// Base prices, set in Start to 10 for double six and 2 for extra chance.
    /// </summary>
    private int doubleSixCost;
    private int extraChanceCost;

    private DatabaseManager databaseManagerRef;

    /// <summary>
    /// Colour whose four chips were all in full house when its roll passed to the teammate. It is
    /// sent to peers as SharedWith.
    /// </summary>
    private Globals.ChipColorType previousturn;

    private GiftHandler giftHandlerRef;

    private ProfilePlayer profilePlayerRef;

    private InGameGifts inGameGiftsRef;
    #endregion
    #region Public Methods

    /// <summary>
    /// Write-only. It throws if StartTimer has not yet assigned timerForPlayer.
    /// </summary>
    public string SetPlayerTimer {
        set {
            timerForPlayer.text = value;
        }
    }

    /// <summary>
    /// Reading does not use up the bonus; only setting false decrements it. The counter is clamped
    /// at zero, so extra false sets do nothing. Example: a double six followed by extra chance
    /// gives 2, so the next two turn changes keep the same colour and the third rotates.
    /// </summary>
    public bool IsTurnBonus {
        get {
            Debug.Log(" GET => Turn Bonus :: " + turnBonusCounter);
            return (turnBonusCounter == 0) ? false : true;
        }
        set {
            if (value) turnBonusCounter++;
            else {
                turnBonusCounter--;
                if (turnBonusCounter < 0) turnBonusCounter = 0;
            }
            Debug.Log(" SET => Turn Bonus :: " + turnBonusCounter);
        }
    }

    [HideInInspector]
    public bool IsGameOver {
        get {
            if (Globals.multiplayerModeIs.Equals(Globals.MultiplayerModes.TEAM_UP)) {
                var totalOfTeamChips = FindObjectsOfType<ChipHandler>().Where(x => x.teamIs.Equals(Globals.Teams.TEAM_A) && x.IsInFullHouseSlot).ToList().Count;
                if (totalOfTeamChips!= 8) {
                    totalOfTeamChips = FindObjectsOfType<ChipHandler>().Where(x => x.teamIs.Equals(Globals.Teams.TEAM_B) && x.IsInFullHouseSlot).ToList().Count;
                }
                return (totalOfTeamChips == 8) ? true : false;
            }
            var total = FindObjectsOfType<ChipHandler>().Where(x => x.typeIs.Equals(Globals.isTurn) && x.IsInFullHouseSlot).ToList().Count;
            return (total == 4) ? true : false;
        }
    }

    [HideInInspector]
    public int doubleSixPowerUpCost {
        get {
            return doubleSixPowerUpConsumedCounter * doubleSixCost;
        }
    }
    [HideInInspector]
    public int extraChancePowerUpCost {
        get {
            return extraChancePowerUpConsumedCounter * extraChanceCost;
        }
    }

    /// <summary>
    /// Counts the current colour's chips that are either at home or already in full house, so 4
    /// means none of them is on the board path. Example: 2 at home and 2 finished gives 4.
    /// </summary>
    public int ChipsInHome {
        get {
            return FindObjectsOfType<ChipHandler>().Where(x => x.typeIs.Equals(Globals.isTurn) && (x.IsInHome || x.IsInFullHouseSlot)).ToList().Count;
        }
    }

    public int ChipsInFullHouse {
        get {
            return FindObjectsOfType<ChipHandler>().Where(x => x.typeIs.Equals(Globals.isTurn) && x.IsInFullHouseSlot).ToList().Count;
        }
    }
    #endregion

    #region MonoBehaviour Callbacks
    /// <summary>
    /// Runs before Start, so the references and numberOfPlayer are ready when Start spawns chips.
    /// Multiplayer registers GotMyTurn as the turn-start callback; local modes always begin with
    /// blue.
    /// </summary>
    void Awake() {
        gameLogic = FindObjectOfType<PTP_GAMELOGIC>();
        gameUI_HandlerRef = FindObjectOfType<GameUI_Handler>();
        databaseManagerRef = FindObjectOfType<DatabaseManager>();
        giftHandlerRef = FindObjectOfType<GiftHandler>();
        profilePlayerRef = FindObjectOfType<ProfilePlayer>();
        inGameGiftsRef = FindObjectOfType<InGameGifts>();
        if (Globals.gameModeIs == Globals.GameMode.MULTIPLAYER) {
            ptp_GameLogicRef = FindObjectOfType<PTP_GAMELOGIC>();
            ptp_GameLogicRef.myTurnStarted = GotMyTurn;
            numberOfPlayer = PhotonNetwork.playerList.Length;
        }
        else if (Globals.gameModeIs == Globals.GameMode.PASS_AND_PLAY || Globals.gameModeIs == Globals.GameMode.VS_AI) {
            Globals.isTurn = Globals.ChipColorType.BLUE;
            numberOfPlayer = Globals.numberOfPlayer;
            Debug.Log("Game Started... "+ Globals.isTurn + " , " + numberOfPlayer);
        }

    }

    /// <summary>
    /// playerHouses must exist before LoadChipsAndDices indexes it. The HUDs must also be activated
    /// there before DisablePlayerHUD runs, because FindObjectsOfType only returns active objects.
    /// </summary>
    void Start() {
        turnBonusCounter = 0;
        doubleSixPowerUpConsumedCounter = 1;
        extraChancePowerUpConsumedCounter = 1;
        doubleSixCost = 10;
        extraChanceCost = 2;

        gameUI_HandlerRef.SetJemPriceLabelInPowerUpButtons(Globals.PowerUps.DOUBLE_SIX_DICE);
        gameUI_HandlerRef.SetJemPriceLabelInPowerUpButtons(Globals.PowerUps.EXTRA_CHANCE);

        playerHouses = new Dictionary<int, Transform[]>() {
            {0,  bluePlayerHouses},
            {1, yellowPlayerHouses},
            {2,  greenPlayerHouses},
            {3,    redPlayerHouses }
        };
        LoadChipsAndDices();  
        DisablePlayerHUD();

    }

    /// <summary>
    /// Makes only the current colour's dice button clickable. Local modes also refresh the power-up
    /// buttons here; multiplayer does not.
    /// </summary>
    private void SetUI_AfterTurnOver() {
        RollDice[] allRollDice = FindObjectsOfType<RollDice>();
        foreach (RollDice rollDice in allRollDice) {
            if (rollDice.typeIs.Equals(Globals.isTurn)) {
                rollDice.GetComponent<Button>().interactable = true;
            }
            else {
                rollDice.GetComponent<Button>().interactable = false;
            }
        }

        if (!Globals.gameModeIs.Equals(Globals.GameMode.MULTIPLAYER)) {
            SetPowerUpButtons();
        }
    }

    /// <summary>
    /// Power-ups are offered to every seat in pass-and-play, and in VS AI only when the current
    /// seat is human; otherwise the buttons are toggled off. VS AI dereferences the RollDice of the
    /// current colour, so one must exist.
    /// </summary>
    private void SetPowerUpButtons() {
        bool powerUpIsReadyForConsumption = false;
        RollDice rollDice = FindObjectsOfType<RollDice>().ToList().Find(x=>x.typeIs==Globals.isTurn);
        if (Globals.gameModeIs == Globals.GameMode.PASS_AND_PLAY) {
            powerUpIsReadyForConsumption = true;
        }
        else if(Globals.gameModeIs == Globals.GameMode.VS_AI && !rollDice.IsAIPlayer) {
            powerUpIsReadyForConsumption = true;
        }
        if (powerUpIsReadyForConsumption) {
            gameUI_HandlerRef.PlaySoundWhenMyTurn();
        }
        gameUI_HandlerRef.TogglePowerUpButtons(powerUpIsReadyForConsumption,true);
    }

    /// <summary>
    /// Used when another player holds the turn in multiplayer, so the local player cannot roll.
    /// </summary>
    void DisableAllDiceButtons() {
        RollDice[] allRollDice = FindObjectsOfType<RollDice>();
        foreach (RollDice rollDice in allRollDice) {
            rollDice.GetComponent<Button>().interactable = false;
        }
    }

    /// <summary>
    /// Clears every chip of every colour at the start of each multiplayer turn, so no dialog or
    /// dice value carries over from the previous player.
    /// </summary>
    void DisableAllDiceDialogBoxesAndResetChipProperties() {
        ChipHandler [] allChips  = FindObjectsOfType<ChipHandler>();
        foreach (ChipHandler ch in allChips) {
            // Closes all single dialog boxes
            ch.dialogBox.SetActive(false);
            // Closes all  total dialog boxes
            ch.totalDialogBox.SetActive(false);

            // Reset all chips individual dice values
            ch.diceOneNumber = 0;
            ch.diceTwoNumber = 0;
            ch.totalDiceNumber = 0;

            // Restricts all chips moves
            ch.IsValidToMove = false;
        }
    }

    // Load chips from PlayerHouses
    void LoadChipsAndDices() {

        // In multiplayer, seat names come from the room's PlayerList property by seat index, so it
        // must hold at least numberOfPlayer names. Other modes leave the list empty and never
        // index it.
        List<string> playerList = new List<string>();

        if (Globals.gameModeIs == Globals.GameMode.MULTIPLAYER) {
            string [] playerNames = (string [])PhotonNetwork.room.CustomProperties["PlayerList"];
            playerList = new List<string>(playerNames);
            Debug.Log("===================");
            Debug.Log("Connected Player : ");
            Debug.Log("-------------------");
            foreach (var player in playerList) {
                Debug.Log(" > " + player);
            }
            Debug.Log("===================");

        }
        // # get all chips spawned position
        for (int i = 0; i < numberOfPlayer; i++) {
            // Four chips per seat, one per house transform. Each chip's name gets its slot index
            // appended, and EnableChipsTurnIndicatorAtOtherPlayerEnd later sends those names to
            // peers to identify chips.
            for (int j = 0; j < 4; j++) {
                // Instantiate all chips
                GameObject spawnedChip = Instantiate(chipTypes[i], playerHouses[i][j]);
                if (Globals.multiplayerModeIs.Equals(Globals.MultiplayerModes.TEAM_UP)) {
                    // Seats 0 and 1 form team A and seats 2 and 3 team B. The HUD's RollDice gets
                    // the same split below, so chips and dice agree.
                    spawnedChip.GetComponent<ChipHandler>().teamIs = (i <= 1) ? Globals.Teams.TEAM_A : Globals.Teams.TEAM_B;
                }

                spawnedChip.name += (j);
            }

            // Activates Player HUD
            playersHUD[i].SetActive(true);

            // Sets player name labels for pass and play mode
            if (Globals.gameModeIs == Globals.GameMode.PASS_AND_PLAY) {
                playersHUD[i].transform.Find("NameLabel").GetComponent<Text>().text = "Player " + (i + 1);
            }

            // Sets player name labels for VS AI mode
            else if (Globals.gameModeIs == Globals.GameMode.VS_AI) {
                if (i == 0) {
                    playersHUD[i].transform.Find("NameLabel").GetComponent<Text>().text = "You";
                }
                else {
                    playersHUD[i].transform.Find("NameLabel").GetComponent<Text>().text = "Bot " + i;
                    // Every seat except seat 0 is a bot. ChangeTheTurn and SetMovesForChips test
                    // for this AI_Handler to decide whether to drive a turn automatically.
                    playersHUD[i].transform.GetChild(1).gameObject.AddComponent<AI_Handler>();
                }
            }

            // Sets player name labels for multiplayer mode
            else if (Globals.gameModeIs == Globals.GameMode.MULTIPLAYER) {
                // Timer labels are shown only in multiplayer, the only mode that runs the
                // countdown.
                playersHUD[i].transform.Find("ProfileImage/TimerLabel").gameObject.SetActive(true);
                playersHUD[i].transform.Find("NameLabel").GetComponent<Text>().text = playerList[i].ToString();
                EnableGiftBoxButtons(i);
                if (Globals.multiplayerModeIs.Equals(Globals.MultiplayerModes.TEAM_UP)) {
                    playersHUD[i].transform.GetChild(1).GetComponent<RollDice>().teamIs = (i <= 1) ? Globals.Teams.TEAM_A : Globals.Teams.TEAM_B;
                    playersHUD[i].transform.Find("TeamIcon").gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// The gift button appears on each opponent's HUD, but not on the local player's own HUD.
    /// </summary>
    void EnableGiftBoxButtons(int i) {
        if(!playersHUD[i].transform.GetComponentInChildren<RollDice>().ItsMe)
            playersHUD[i].transform.Find("GiftBoxButton").gameObject.SetActive(true);
    }
    
    /// <summary>
    /// Only disables buttons; the buttons of the colour to move keep their prefab state.
    /// </summary>
    void DisablePlayerHUD() {
        RollDice [] allRollDice = FindObjectsOfType<RollDice>();
        foreach (RollDice rollDiceRef in allRollDice) {
            if(!rollDiceRef.typeIs.Equals(Globals.isTurn)) rollDiceRef.GetComponent<Button>().interactable = false;
        }
    }

    /// <summary>
    /// Called by PTP_GAMELOGIC when a turn starts. On the local player's turn it sets isTurn from
    /// the room arrays and enables that colour's controls; otherwise it locks all dice. Both paths
    /// then reset chip state, record the turn owner in Globals.turn and pick its timer label.
    /// Example: PlayerIDs {5, 9}, PlayerColors {BLUE, YELLOW} and turnPlayerId 9 give index 1 and
    /// YELLOW.
    /// </summary>
    void GotMyTurn(int turnPlayerId,bool isMyTurn) {
        if (isMyTurn) {
            List<int> IDs = (PhotonNetwork.room.CustomProperties["PlayerIDs"] as int[]).ToList();
            int myID_LocalIndexFromList = IDs.IndexOf(turnPlayerId); 
            Globals.ChipColorType[] colors = PhotonNetwork.room.CustomProperties["PlayerColors"] as Globals.ChipColorType[];
            Globals.ChipColorType myColorFromList = colors[myID_LocalIndexFromList];
            Globals.isTurn = myColorFromList;
            SetUI_AfterTurnOver();
        }
        else {
            DisableAllDiceButtons();
        }
        DisableAllDiceDialogBoxesAndResetChipProperties();
        // The lookup is repeated so that every peer sets Globals.turn, while isTurn changes only
        // for the player whose turn it is.
        List<int> idList = (PhotonNetwork.room.CustomProperties["PlayerIDs"] as int[]).ToList();
        int turnIndexFromList = idList.IndexOf(turnPlayerId);
        Globals.ChipColorType [] playerColors = PhotonNetwork.room.CustomProperties["PlayerColors"] as Globals.ChipColorType [];
        Globals.turn = playerColors[turnIndexFromList];
        // The countdown runs only while another player moves. StopAllCoroutines first ends any
        // countdown left from the previous turn.
        StartTimer(Globals.turn);
        if (!isMyTurn) {
            StopAllCoroutines();
            StartCoroutine(UpdateTimer());
        }
        else {
            StopAllCoroutines();
        }
    }

    /// <summary>
    /// Counts down from 60 to 1, showing two digits (60, 59, ... 01) one second apart, and ends
    /// after the wait that follows 01.
    /// </summary>
    IEnumerator UpdateTimer() {
        for (int i = 60; i > 0 ;i-- ) {
            if(i == 0) {
                StopAllCoroutines();
                yield break;
            }
            SetPlayerTimer =i.ToString("00");
            yield return new WaitForSeconds(1);
        }
    }

    /// <summary>
    /// Selects the label of the HUD whose dice have the given colour and sets every other label to
    /// 0. If no HUD matches, timerForPlayer keeps its previous label.
    /// </summary>
    void StartTimer(Globals.ChipColorType desiredColor) {
        foreach (var playerHUD in playersHUD) {
            if(playerHUD.transform.GetChild(1).GetComponent<RollDice>().typeIs == desiredColor) {
                timerForPlayer = playerHUD.transform.Find("ProfileImage/TimerLabel").GetComponent<Text>();
            }
            else playerHUD.transform.Find("ProfileImage/TimerLabel").GetComponent<Text>().text = "0";
        }
    }

    /// <summary>
    /// Clears only the current colour's chips, unlike the per-turn multiplayer reset, which clears
    /// all chips and their dialogs.
    /// </summary>
    void ResetDiceNumbersAndChipProperties() {
        // Resets dice values
        Globals.dice_1Number = 0;
        Globals.dice_2Number = 0;

        // Reset chips dice values and flags
        var allChips = FindObjectsOfType<ChipHandler>().Where(X => X.typeIs == Globals.isTurn);
        foreach (var chipHandlerRef in allChips) {
            chipHandlerRef.diceOneNumber = 0;
            chipHandlerRef.diceTwoNumber = 0;
            chipHandlerRef.IsValidToMove = false;
        }
    }
    
    /// <summary>
    /// Peers are told who finished by Photon player ID rather than by colour.
    /// </summary>
    private void SetTurnOverInMultiplayerMode() {
        ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable();
        hash.Add("PlayerId", PhotonNetwork.player.ID);
        // turnComplete carries the bonus state so the receiving peers can tell whether the same
        // player rolls again.
        gameLogic.SendEventToOtherPlayers(hash, PTP_TurnManager.turnComplete, true, IsTurnBonus);
       
    }

    /// <summary>
    /// Moving the current colour's chips to the end of their parents' child lists draws them after,
    /// and so on top of, earlier siblings in the UI.
    /// </summary>
    void SetChipsSibling() {
        foreach (var chipHandlerRef in FindObjectsOfType<ChipHandler>().Where(x => x.typeIs == Globals.isTurn)) {
            chipHandlerRef.transform.SetAsLastSibling();
        }
    }

    /// <summary>
    /// Charges the current price, so callers must deduct before raising the consumed counter, as
    /// UsePowerUp does.
    /// </summary>
    void DeductJemsForConsumedPowerUps(Globals.PowerUps consumedPowerUp) {
        if (consumedPowerUp.Equals(Globals.PowerUps.DOUBLE_SIX_DICE)) Globals.profileDetails.Gems -= (doubleSixPowerUpCost);
        else if(consumedPowerUp.Equals(Globals.PowerUps.EXTRA_CHANCE)) Globals.profileDetails.Gems -= extraChancePowerUpCost;
        databaseManagerRef.UpdateTable<PlayerProfile>(Globals.profileDetails);
        SavePlayerProfileAndSetHUD();
    }

    /// <summary>
    /// Shows the gift locally through GiftHandler with the local player's colour as sender. In
    /// multiplayer the enum values are sent as ints so peers can cast them back. A RollDice flagged
    /// ItsMe must exist.
    /// </summary>
    void SendGiftToOtherPlayer(Gift giftToSend,Globals.ChipColorType playerToSend) {
        Globals.ChipColorType sendingPlayerType = FindObjectsOfType<RollDice>().ToList().Find(x => x.ItsMe).typeIs;
        giftHandlerRef.SendGift(giftToSend.giftType,playerToSend,sendingPlayerType);

        #region Multiplayer Game Mode
        if (Globals.gameModeIs == Globals.GameMode.MULTIPLAYER) {
            ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable();
            hash.Add("giftTypeIndex", (int)giftToSend.giftType);
            hash.Add("playerToSendIndex", (int)playerToSend);
            hash.Add("sendingPlayerIndex", (int)sendingPlayerType);
            hash.Add("PlayerId", PhotonNetwork.player.ID);

            Debug.Log("==========================");
            Debug.Log(" giftTypeIndex :: " + hash["giftTypeIndex"]);
            Debug.Log(" playerToSendIndex :: " + hash["playerToSendIndex"]);
            Debug.Log(" sendingPlayerIndex :: " + hash["sendingPlayerIndex"]);
            Debug.Log("==========================");

            gameLogic.SendEventToOtherPlayers(hash, PTP_TurnManager.sendingGift, false,false);
        }
        #endregion
    }

    void DeductCoinsForBuyingAndSendingGift(int giftCost) {
        Globals.profileDetails.Coins -= (giftCost);
        databaseManagerRef.UpdateTable<PlayerProfile>(Globals.profileDetails);
        SavePlayerProfileAndSetHUD();
    }

    /// <summary>
    /// Finds the stored gift row by the enum's name and decrements its count.
    /// ReceiveGiftFromOtherPlayer is the mirror step that increments it.
    /// </summary>
    void DeductGiftForUsingGifts(GiftHandler.Gifts giftToUse) {
        GiftDetails giftDetails = Globals.giftDetails.Find(x=>x.GiftName.Equals(giftToUse.ToString()));
        giftDetails.GiftCounter--;
        databaseManagerRef.UpdateTable<GiftDetails>(giftDetails);
        inGameGiftsRef.SubmitInGameGift(giftToUse);
    }

    /// <summary>
    /// Runs after each profile change, so the submitted profile and the shop's gift panel show the
    /// new coins, gems or gifts.
    /// </summary>
    void SavePlayerProfileAndSetHUD() {
        profilePlayerRef.SubmitPlayerProfile();
        FindObjectOfType<CommonUI_Handler>().ResetGiftPanelInShop();
    }

    #endregion
    #region Public Fuctions

    /// <summary>
    /// Disconnects from Photon entirely, not just from the room.
    /// </summary>
    public void LeaveGame() {
        Debug.Log(" GamerHandler : LeaveRoom() called.. ");
        PhotonNetwork.Disconnect();
    }

    /// <summary>
    /// Builds the finish order passed to ShowResult. In team mode only the winning team's colours
    /// are listed, in the order their RollDice objects are found; if neither team has 8 chips home,
    /// the list is empty. Otherwise each seat colour is ranked by finished chips, most first.
    /// Example: blue 4, yellow 1 and green 3 give blue, green, yellow.
    /// </summary>
    public void EvaluateTheResult(bool forward = true) {
        Debug.Log("Game Over! Winner is... " + Globals.isTurn);
        var playerPositions = new Dictionary<Globals.ChipColorType,int>();
        if(Globals.multiplayerModeIs.Equals(Globals.MultiplayerModes.TEAM_UP)) {
            var teamChips = FindObjectsOfType<ChipHandler>().Where(x => x.teamIs.Equals(Globals.Teams.TEAM_A) && x.IsInFullHouseSlot).ToList();
            var totalOfTeamChips = teamChips.Count;
            if (totalOfTeamChips != 8) {
                teamChips = FindObjectsOfType<ChipHandler>().Where(x => x.teamIs.Equals(Globals.Teams.TEAM_B) && x.IsInFullHouseSlot).ToList();
                totalOfTeamChips = teamChips.Count;
            }
            if (totalOfTeamChips == 8) {
                foreach(var pr in FindObjectsOfType<RollDice>().Where(x => x.teamIs == teamChips[0].teamIs)) {
                    playerPositions.Add(pr.typeIs,4);
                }

                playerPositions = playerPositions.ToDictionary(x => x.Key, x => x.Value);
                
            }
        }
        else {
            for (int i = 1; i <= numberOfPlayer; i++) {
                // Colour enum values 1 to numberOfPlayer are treated as the seats in play.
                int fullHouseCount = FindObjectsOfType<ChipHandler>().Where(X => (int)X.typeIs == i && X.IsInFullHouseSlot).Count();
                playerPositions.Add((Globals.ChipColorType)i, fullHouseCount);
            }
            playerPositions = playerPositions.OrderByDescending(x => x.Value).ToDictionary(x => x.Key, x => x.Value);
        }

        gameUI_HandlerRef.ShowResult(playerPositions.Keys.ToList());
        if (Globals.gameModeIs == Globals.GameMode.MULTIPLAYER && forward) {
            ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable();
            hash.Add("PlayerId", PhotonNetwork.player.ID);
            // gameover is sent only when forward is true. The receiving side passes false, so the
            // result is not broadcast again.
            gameLogic.SendEventToOtherPlayers(hash, PTP_TurnManager.gameover, false, false);
        }

    }

    /// <summary>
    /// Puts the local player first and the remaining colours in ascending order, then waits two
    /// seconds before showing the result. The local colour is its PlayerIDs index plus one, so the
    /// third ID gives colour value 3. It only runs when started as a coroutine.
    /// </summary>
    public IEnumerator SetMyselfTheWinner() {
        List<int> players = ((int[])PhotonNetwork.room.CustomProperties["PlayerIDs"]).ToList();
        int myIndex = players.FindIndex(X => X == PhotonNetwork.player.ID);
        Globals.ChipColorType myColor = (Globals.ChipColorType)(myIndex+1);
        List<Globals.ChipColorType> playerPositions = new List<Globals.ChipColorType>() { myColor};

        for (int i = 1; i <= numberOfPlayer; i++) {
            if (((int)myColor) != i) playerPositions.Add((Globals.ChipColorType)i);
        }

        yield return new WaitForSeconds(2);
        gameUI_HandlerRef.ShowResult(playerPositions);
    }

    /// <summary>
    /// The reset must come before ChangeTheTurn, because it selects chips by the colour that still
    /// holds the turn.
    /// </summary>
    public void TurnComplete() {
        ResetDiceNumbersAndChipProperties();
        ChangeTheTurn();
    }

    /// <summary>
    /// Locally, the turn rotates blue, yellow, green, red over the seats in play unless a bonus is
    /// pending; then one bonus is used up and the same colour goes again, after which a bot seat
    /// rolls automatically. In multiplayer it only notifies peers and clears one bonus, and isTurn
    /// changes when GotMyTurn arrives.
    /// </summary>
    public void ChangeTheTurn() {
        Debug.Log("GameHandler => ChangeTheTurn() called");
        if (Globals.gameModeIs == Globals.GameMode.PASS_AND_PLAY || Globals.gameModeIs == Globals.GameMode.VS_AI) {
            if (!IsTurnBonus) {
                Debug.Log("No Turn bonus.... ");
                // Example: with three players GREEN passes to BLUE. A colour outside the seats in
                // play is left unchanged.
                if (numberOfPlayer == 2) {
                    if (Globals.isTurn.Equals(Globals.ChipColorType.BLUE)) Globals.isTurn = Globals.ChipColorType.YELLOW;
                    else if (Globals.isTurn.Equals(Globals.ChipColorType.YELLOW)) Globals.isTurn = Globals.ChipColorType.BLUE;
                }
                else if (numberOfPlayer == 3) {
                    if (Globals.isTurn.Equals(Globals.ChipColorType.BLUE)) Globals.isTurn = Globals.ChipColorType.YELLOW;
                    else if (Globals.isTurn.Equals(Globals.ChipColorType.YELLOW)) Globals.isTurn = Globals.ChipColorType.GREEN;
                    else if (Globals.isTurn.Equals(Globals.ChipColorType.GREEN)) Globals.isTurn = Globals.ChipColorType.BLUE;
                }
                else if (numberOfPlayer == 4) {
                    if (Globals.isTurn.Equals(Globals.ChipColorType.BLUE)) Globals.isTurn = Globals.ChipColorType.YELLOW;
                    else if (Globals.isTurn.Equals(Globals.ChipColorType.YELLOW)) Globals.isTurn = Globals.ChipColorType.GREEN;
                    else if (Globals.isTurn.Equals(Globals.ChipColorType.GREEN)) Globals.isTurn = Globals.ChipColorType.RED;
                    else if (Globals.isTurn.Equals(Globals.ChipColorType.RED)) Globals.isTurn = Globals.ChipColorType.BLUE;
                }
                Debug.Log("=================================");
                Debug.Log(" Turn Complted!! \n Turn Is : " + Globals.isTurn);
                Debug.Log("=================================");
            }
            else {
                IsTurnBonus = false;
                Debug.Log("Turn bonus....");
            }
            // The AI roll starts before SetUI_AfterTurnOver updates the buttons for the new
            // colour.
            if (Globals.gameModeIs.Equals(Globals.GameMode.VS_AI)) {
                RollDice rollDice = FindObjectsOfType<RollDice>().ToList().Find(x => x.typeIs.Equals(Globals.isTurn));
                if (rollDice.GetComponent<AI_Handler>() != null) {
                    Debug.Log("@@ AI Player Turn " + rollDice.typeIs);
                    rollDice.GetComponent<AI_Handler>().RollTheDice();
                }
            }
            SetUI_AfterTurnOver();
        }
        else if(Globals.gameModeIs == Globals.GameMode.MULTIPLAYER) {
            SetTurnOverInMultiplayerMode();
            // Runs after the event is sent; clearing first would send false for a bonus earned
            // this turn.
            IsTurnBonus = false;
        }
    }
    

    /// <summary>
    /// Called after a roll, once Globals.dice_1Number and dice_2Number are set. It checks for game
    /// over first; otherwise it clears the current colour's move flags and handles the team
    /// hand-off. It then grants a bonus on a double six and either releases chips from home or
    /// marks movable chips, ending the turn itself when nothing can move.
    /// </summary>
    public void SetMovesForChips() { 
        if (IsGameOver) {
            EvaluateTheResult();
            Globals.isTurn = Globals.ChipColorType.DEFAULT;
        }
        else {
            bool checkForValidMoves = true;
            foreach (ChipHandler ch in FindObjectsOfType<ChipHandler>().Where(X=>X.typeIs.Equals(Globals.isTurn))) {
                ch.IsValidToMove = false;
            }

            if(Globals.multiplayerModeIs.Equals(Globals.MultiplayerModes.TEAM_UP)) SetChipsSibling();

            // After Reverse, element zero is the last chip found, and the release code below
            // always takes element zero.
            IEnumerable<ChipHandler> chipsHavingTurn = FindObjectsOfType<ChipHandler>().Where(x => x.typeIs == Globals.isTurn && !x.IsInFullHouseSlot).Reverse();

            if (Globals.multiplayerModeIs.Equals(Globals.MultiplayerModes.TEAM_UP)) {
                var totalChipsInFullHouseSlots = FindObjectsOfType<ChipHandler>().Where(x => x.typeIs.Equals(Globals.isTurn) && x.IsInFullHouseSlot).ToList().Count;
                // In team mode, once a player's 4 chips are all in full house, the roll moves the
                // teammate's chips. isTurn switches to the teammate's colour, and
                // shareMovesInTeamBased tells peers which colour shared its roll.
                if (totalChipsInFullHouseSlots == 4) {
                    chipsHavingTurn = FindObjectsOfType<ChipHandler>().Where(x => x.typeIs == Globals.isTurn).Reverse();
                    previousturn = Globals.isTurn;
                    // The teammate is the first chip found in the same team with a different
                    // colour. This needs the finished colour's chip list to be non-empty, which
                    // holds because all four are in full house.
                    Globals.isTurn = FindObjectsOfType<ChipHandler>().ToList().Find(x => x.teamIs == chipsHavingTurn.ToArray()[0].teamIs && x.typeIs!=(Globals.isTurn)).typeIs;
                    ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable();
                    hash.Add("PlayerId", PhotonNetwork.player.ID);
                    hash.Add("SharedWith", previousturn);
                    gameLogic.SendEventToOtherPlayers(hash, PTP_TurnManager.shareMovesInTeamBased, false, false);
                    // Queried again with the new isTurn, so the rest of the method works on the
                    // teammate's unfinished chips.
                    chipsHavingTurn = FindObjectsOfType<ChipHandler>().Where(x => x.typeIs == Globals.isTurn && !x.IsInFullHouseSlot).Reverse();
                }
            }

            // The bonus is added here only in local modes; in multiplayer EnableBonusLabel adds it
            // and tells peers, so it is not counted twice.
            if (Globals.dice_1Number == 6 && Globals.dice_2Number == 6) {
                if (!Globals.gameModeIs.Equals(Globals.GameMode.MULTIPLAYER))
                    IsTurnBonus = true;
                EnableBonusLabel(true);
                Debug.Log("TURN BONUS!! => Double Six.");
            }


            // Check chips in home.....
            if (ChipsInHome == 4) {
                Debug.Log(" In Home!! Initial Move... " + chipsHavingTurn.Count() );
                // A double six releases one chip, then marks every unfinished chip of this colour
                // movable for the rest of the roll.
                if (Globals.dice_1Number == 6 && Globals.dice_2Number == 6) {


                    // RELEASE ONE CHIP FORM HOME
                    chipsHavingTurn.ToArray()[0].ReleaseChipFromHome();


                    foreach (ChipHandler chip in chipsHavingTurn) {
                        chip.IsValidToMove = true;
                    }
                }
                else {
                    // With a single six, the release and move happen here, so the final valid-move
                    // check is skipped and does not end the turn. With no six nothing is released,
                    // and that check ends the turn.
                    if (Globals.dice_1Number == 6 || Globals.dice_2Number == 6) {
                        checkForValidMoves = false;
                    }
                    // Example: dice (6, 3) release a chip, move it 3 with false as the second
                    // argument, and zero dice_2Number so the block below does not run.
                    if (Globals.dice_1Number == 6) {
                        // RELEASE ONE CHIP FORM HOME
                        chipsHavingTurn.ToArray()[0].ReleaseChipFromHome();

                        chipsHavingTurn.ToArray()[0].NextMoveAfterReleaseFromJail(Globals.dice_2Number, false);

                        chipsHavingTurn.ToList().RemoveAt(0);
                        Globals.dice_2Number = 0;
                    }
                    // Reached only when the second die is six and the first is not. Example: (2,
                    // 6) moves the released chip 2 and clears dice_1Number.
                    if (Globals.dice_2Number == 6) {
                        // RELEASE ONE CHIP FORM HOME
                        chipsHavingTurn.ToArray()[0].ReleaseChipFromHome();

                        chipsHavingTurn.ToArray()[0].NextMoveAfterReleaseFromJail(Globals.dice_1Number,true);
                        Globals.dice_1Number = 0;
                    }
                }
            }
            else {
                Debug.Log(" Other Moves... ");
                // Home chips need a six on either die, chips on the full-house path work out their
                // own moves, and all others can move while either die still has a value.
                foreach (ChipHandler ch in chipsHavingTurn) {
                    if (ch.IsInHome) {
                        if (Globals.dice_1Number == 6 || Globals.dice_2Number == 6) {
                            ch.IsValidToMove = true;
                        }
                    }
                    else if (ch.IsInFullHousePath) {
                        ch.SetMovesForFullHousePath();
                    }
                    else {
                        ch.IsValidToMove = (Globals.dice_1Number == 0 && Globals.dice_2Number == 0) ? false : true;
                    }
                }


                // In multiplayer, tells peers the names of the chips the current player may move.
                EnableChipsTurnIndicatorAtOtherPlayerEnd();
               
            }
                

            Debug.Log(" ^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^ " );
            Debug.Log("Sets Moves for dice numbers : (" + Globals.dice_1Number + " , " + Globals.dice_2Number + ")");
            Debug.Log(" ^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^ ");
            // If no chip of the turn colour is movable, the turn ends at once; otherwise a bot
            // seat chooses its move.
            if (checkForValidMoves) {
                var valid = FindObjectsOfType<ChipHandler>().Where(x => x.typeIs==Globals.isTurn && x.IsValidToMove == true).Count() == 0 ? false : true;
                if (!valid) {
                    Debug.Log("No Chip have valid to move.....!");
                    TurnComplete();
                }
                else {
                    Debug.Log("Some Chip are valid to move...!");
                    if (Globals.gameModeIs == Globals.GameMode.VS_AI) {
                        RollDice rollDice = FindObjectsOfType<RollDice>().ToList().Find(x => x.typeIs.Equals(Globals.isTurn));
                        if (rollDice.GetComponent<AI_Handler>() != null) {
                            Debug.Log("AI check for moves...");
                            rollDice.GetComponent<AI_Handler>().CheckForMoves();
                        }
                    }
                }
            }
        }
    }

    private void EnableChipsTurnIndicatorAtOtherPlayerEnd() {
        if(Globals.gameModeIs == Globals.GameMode.MULTIPLAYER) {
            ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable();
            string[] chipNames = FindObjectsOfType<ChipHandler>().Where(chipHandler => chipHandler.typeIs == Globals.isTurn && chipHandler.IsValidToMove == true).Select(chipHandler => chipHandler.name).ToArray();
            hash.Add("PlayerId", PhotonNetwork.player.ID);
            hash.Add("ChipsValidToMove", chipNames);
            gameLogic.SendEventToOtherPlayers(hash, PTP_TurnManager.enableChipTurnIndicator, false, false);
        }
    }
    

    /// <summary>
    /// With forward false only the label is shown, in any mode. In local modes it is also only
    /// shown, since SetMovesForChips sets the bonus itself.
    /// </summary>
    public void EnableBonusLabel(bool forward = true) {
        gameUI_HandlerRef.ShowTurnBonus();
        if(Globals.gameModeIs == Globals.GameMode.MULTIPLAYER && forward) {
            IsTurnBonus = true;
            ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable();
            hash.Add("PlayerId", PhotonNetwork.player.ID);
            gameLogic.SendEventToOtherPlayers(hash, PTP_TurnManager.turnBonus, false, false);
        }
    }

    /// <summary>
    /// Same forward rule: the event sent is doubleSixPowerUp for the double six and
    /// extraChancePowerUp otherwise.
    /// </summary>
    public void EnabelePowerUpIndicator(Globals.PowerUps selectedPowerUp,bool forward = true) {
        gameUI_HandlerRef.ShowPowerUpConsumedAnimation(selectedPowerUp);
        if (Globals.gameModeIs == Globals.GameMode.MULTIPLAYER && forward) {
            ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable();
            hash.Add("PlayerId", PhotonNetwork.player.ID);
            gameLogic.SendEventToOtherPlayers(hash, (selectedPowerUp.Equals(Globals.PowerUps.DOUBLE_SIX_DICE)) ? PTP_TurnManager.doubleSixPowerUp : PTP_TurnManager.extraChancePowerUp, false, false);
        }
    }

    /// <summary>
    /// Charges at the current price first, then raises that power-up's counter, so the label
    /// refreshed afterwards shows the next price. Double six toggles the buttons off and rolls for
    /// the current colour. Extra chance adds one pending bonus, so the next ChangeTheTurn keeps the
    /// same colour.
    /// </summary>
    public void UsePowerUp(Globals.PowerUps selectedPowerUp) {
        DeductJemsForConsumedPowerUps(selectedPowerUp);
        if (selectedPowerUp.Equals(Globals.PowerUps.DOUBLE_SIX_DICE)) {
            doubleSixPowerUpConsumedCounter++;
            gameUI_HandlerRef.TogglePowerUpButtons(false,true);
            RollDice rollDice = FindObjectsOfType<RollDice>().ToList().Find(x=>x.typeIs==Globals.isTurn);
            rollDice.RollTheDiceForDoubleSixPowerUp();
        }
        else if(selectedPowerUp.Equals(Globals.PowerUps.EXTRA_CHANCE)) {
            extraChancePowerUpConsumedCounter++;
            gameUI_HandlerRef.TogglePowerUpButtons(false,false);
            IsTurnBonus = true;
        }

        gameUI_HandlerRef.SetJemPriceLabelInPowerUpButtons(selectedPowerUp);
        EnabelePowerUpIndicator(selectedPowerUp);
    }

    /// <summary>
    /// Spends one owned gift of that type, then delivers it.
    /// </summary>
    public void UseGift(Gift giftToUse,Globals.ChipColorType playerType) {
        DeductGiftForUsingGifts(giftToUse.giftType);
        SendGiftToOtherPlayer(giftToUse, playerType);
    }

    /// <summary>
    /// Pays the gift's coin cost instead of using an owned gift; delivery then works the same way
    /// as UseGift.
    /// </summary>
    public void BuyGift(Gift giftToBuy, Globals.ChipColorType playerToSend) {
        DeductCoinsForBuyingAndSendingGift(giftToBuy.giftCost);
        SendGiftToOtherPlayer(giftToBuy, playerToSend);
    }

    /// <summary>
    /// Adds one to the stored count for this gift type, and GiftHandler shows it with the original
    /// sender's colour.
    /// </summary>
    public void ReceiveGiftFromOtherPlayer(GiftHandler.Gifts giftToReceive,Globals.ChipColorType playerToReceive,Globals.ChipColorType sendingPlayerType) {
        GiftDetails giftDetails = Globals.giftDetails.Find(x => x.GiftName.Equals(giftToReceive.ToString()));
        giftDetails.GiftCounter++;
        databaseManagerRef.UpdateTable<GiftDetails>(giftDetails);
        inGameGiftsRef.SubmitInGameGift(giftToReceive);
        giftHandlerRef.SendGift(giftToReceive, playerToReceive, sendingPlayerType);
    }

    /// <summary>
    /// Example: a bet of 100 leaves coins down 100 here, and AddWinningAmount later pays 200 on a
    /// win, so a win nets one bet.
    /// </summary>
    public void DeductBetAmountFromCoins() {
        Debug.Log(" BET AMOUNT DEDUCTED : " + Globals.betAmount);
        Globals.profileDetails.Coins -= Globals.betAmount;
        databaseManagerRef.UpdateTable<PlayerProfile>(Globals.profileDetails);
        SavePlayerProfileAndSetHUD();
    }

    public void AddWinningAmount() {
        Globals.profileDetails.Coins += Globals.betAmount * 2;
        Globals.profileDetails.Wins++;
        databaseManagerRef.UpdateTable<PlayerProfile>(Globals.profileDetails);
        SavePlayerProfileAndSetHUD();
    }

    /// <summary>
    /// A loss only raises the counter; the bet already deducted is not returned.
    /// </summary>
    public void AddInLoseCounter() {
        Globals.profileDetails.Lose++;
        databaseManagerRef.UpdateTable<PlayerProfile>(Globals.profileDetails);
        SavePlayerProfileAndSetHUD();
    }
    #endregion
}
