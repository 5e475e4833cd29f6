/*
 * Runs turn order and move sync for a Photon PUN match. The current turn is a room property;
 * OnPhotonCustomRoomPropertiesChanged turns changes to it into IsMyTurn, listener callbacks, a
 * turn sound and power-up button state. The local player sends moves through SendMove, which
 * raises a cached event to everyone and usually passes the turn. OnEventRecieved replays other
 * players' events onto chips, dice and GameHandler by event code. Update counts down the active
 * player's time and passes the turn when it runs out, and ChangeTurn picks the next id from the
 * room's PlayerIDs list while passing over disconnected players.
 */
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;

public class PTP_TurnManager : Photon.PunBehaviour
{
    [SerializeField]
    float turnDuration = 40; // 40 seconds for a turn.

    /// <summary>
    /// OnPhotonCustomRoomPropertiesChanged calls this listener without a null check, so it must be
    /// assigned before the first turn change arrives.
    /// </summary>
    public IPunTurnManagerCallbacks TurnManagerListener;


    private GameHandler gameHandler;

    #region "Flag Declaration"

    /// <summary>
    /// These bytes are the event codes given to RaiseEvent in SendMove and matched by the switch in
    /// OnEventRecieved.
    /// </summary>
    public const byte moveHalf = 1;
    public const byte moveFull = 2;
    public const byte selectingChip = 3;
    public const byte movingChip = 4;
    public const byte rollingDice = 5;
    public const byte capturingChip = 6;
    public const byte turnComplete = 7;
    public const byte turnBonus = 8;
    public const byte enableChipTurnIndicator = 9;
    public const byte gameover = 10;

    public const byte shareMovesInTeamBased = 11;

    public const byte doubleSixPowerUp = 12;
    public const byte extraChancePowerUp = 13;

    public const byte sendingGift = 14;

    #endregion

    public int Turn
    {
        get
        {
            return PhotonNetwork.room.GetTurn();
        }
        set
        {
            // SetTurn with true also records the server time as the turn start, which
            // ElapsedTimeForTurn reads.
            PhotonNetwork.room.SetTurn(value, true);
        }
    }

    public float ElapsedTimeForTurn
    {
        get
        {
            // Server timestamps are in milliseconds: a server time of 125000 with a turn start of
            // 100000 gives 25 seconds.
            return (PhotonNetwork.ServerTimestamp - PhotonNetwork.room.GetTurnStart()) / 1000.0f;
        }
    }


    public float RemainingTimeForTurn
    {
        get
        {
            // With the default 40-second turn, 25 seconds elapsed leaves 15; 45 elapsed would give
            // -5, clamped to 0.
            return Mathf.Max(0, this.turnDuration - this.ElapsedTimeForTurn);
        }
    }

    public bool IsOver
    {
        get
        {
            return this.RemainingTimeForTurn <= 0;
        }
    }

    /// <summary>
    /// Set only by the room-property callback when the Turn key changes.
    /// </summary>
    public bool IsMyTurn { get; set; }

    void Start()
    {
        // Subscribed here and removed in OnDestroy so a destroyed manager no longer receives
        // events.
        PhotonNetwork.OnEventCall += this.OnEventRecieved;
        gameHandler = GameObject.FindObjectOfType<GameHandler>();
    }

    void OnDestroy()
    {
        PhotonNetwork.OnEventCall -= this.OnEventRecieved;
    }
    void OnEventRecieved(byte eventCode, object content, int senderId)
    {
        Hashtable eventContent = content as Hashtable;
        // Content that is not a Photon Hashtable is ignored.
        if (eventContent == null)
        {
            return;
        }
        string objectName = string.Empty;
        object senderPlayerId = eventContent["PlayerId"];
        // SendMove raises to ReceiverGroup.All, so the sender gets its own events back; content
        // whose PlayerId matches the local player is skipped so the move is not applied twice.
        if (senderPlayerId is int && PhotonNetwork.player.ID == (int)senderPlayerId) {
            return;
        }
        int diceOne, diceTwo;
        switch (eventCode) {
            case selectingChip:
                // Both dice values must be ints, or the event is dropped before any state changes.
                if (!TryGetInt(eventContent, "DO_Number", out diceOne) || !TryGetInt(eventContent, "DT_Number", out diceTwo))
                {
                    break;
                }
                Globals.dice_1Number = diceOne;
                Globals.dice_2Number = diceTwo;
                objectName = eventContent["Name"] as string;

                // Chips are matched by GameObject name, so a chip must have the same name on every
                // client.
                ChipHandler enableToken = FindObjectsOfType<ChipHandler>().ToList().
                      Find(delegate (ChipHandler X) { return X.gameObject.name == objectName; });

                if (enableToken == null)
                {
                    break;
                }

                    // Marked valid first so the replayed click is accepted.
                    enableToken.IsValidToMove = true;

                enableToken.PerformOtherPlayerOnClickEvent();

                break;

            case movingChip:
                int value = 0;
                objectName = eventContent["Name"] as string;

                ChipHandler movingToken = FindObjectsOfType<ChipHandler>().ToList().
                      Find(delegate (ChipHandler X) { return X.gameObject.name == objectName; });

                // Without a matching chip or a bool ReleaseChip flag, the move is dropped.
                if (movingToken == null || !(eventContent["ReleaseChip"] is bool))
                {
                    break;
                }

                GameObject chipObject = movingToken.gameObject;

                GameObject diceNumberButton = null;
                // DO_Number wins when both keys are present; with neither, value stays 0 and
                // diceNumberButton stays null.
                if (TryGetInt(eventContent, "DO_Number", out diceOne))
                {
                    diceNumberButton = chipObject.transform.Find("DiceNumberDialog/Dice_1_Number").gameObject;
                    Globals.dice_1Number = diceOne;
                    value = Globals.dice_1Number;
                }
                else if (TryGetInt(eventContent, "DT_Number", out diceTwo))
                {
                    diceNumberButton = chipObject.transform.Find("DiceNumberDialog/Dice_2_Number").gameObject;
                    Globals.dice_2Number = diceTwo;
                    value = Globals.dice_2Number;
                }

                bool release = (bool)eventContent["ReleaseChip"];

                chipObject.GetComponent<ChipHandler>().PerformOtherPlayerMove(value, diceNumberButton, release);

                break;

            case rollingDice:
                if (!TryGetInt(eventContent, "DO_Number", out diceOne) || !TryGetInt(eventContent, "DT_Number", out diceTwo))
                {
                    break;
                }
                // Dice globals are set before the roll is replayed so the animation lands on the
                // sender's numbers.
                Globals.dice_1Number = diceOne;
                Globals.dice_2Number = diceTwo;

                objectName = eventContent["DiceName"] as string;


                RollDice rollingDiceComp = FindObjectsOfType<RollDice>().ToList().
                      Find(delegate (RollDice X) { return X.gameObject.name == objectName; });
                if (rollingDiceComp != null)
                {
                    rollingDiceComp.RollTheOtherPlayerDice();
                }
                break;

            case capturingChip:
                objectName = eventContent["Name"] as string;
                ChipHandler capturedToken = FindObjectsOfType<ChipHandler>().ToList().
                      Find(delegate (ChipHandler X) { return X.gameObject.name == objectName; });
                if (capturedToken != null)
                {
                    capturedToken.PerformOtherPlayerCaptureMove();
                }
                break;

            case turnBonus:
                // Remote bonus and power-up events pass false, which hides the matching indicator
                // on this client.
                FindObjectOfType<GameHandler>().EnableBonusLabel(false);
                break;

            case doubleSixPowerUp:
                FindObjectOfType<GameHandler>().EnabelePowerUpIndicator(Globals.PowerUps.DOUBLE_SIX_DICE,false);
                break;

            case extraChancePowerUp:
                FindObjectOfType<GameHandler>().EnabelePowerUpIndicator(Globals.PowerUps.EXTRA_CHANCE,false);
                break;

            case enableChipTurnIndicator:
                // Expects an array of chip names; a missing or non-array value drops the event,
                // and names with no matching chip are skipped.
                string[] chipList = eventContent["ChipsValidToMove"] as string[];
                if (chipList == null)
                {
                    break;
                }
                foreach (string chip in chipList)
                {
                    ChipHandler validToken = FindObjectsOfType<ChipHandler>().ToList().
                      Find(delegate (ChipHandler X) { return X.gameObject.name == chip; });
                    if (validToken != null)
                    {
                        validToken.IsValidToMove = true ;
                    }
                }
                break;
            case gameover:
                Debug.Log(" Game Over ................ ");
                // The false argument comes from a remote game-over event, as opposed to one
                // detected locally.
                FindObjectOfType<GameHandler>().EvaluateTheResult(false);
                break;
            case shareMovesInTeamBased:
                int sharedWith;
                if (!TryGetInt(eventContent, "SharedWith", out sharedWith))
                {
                    break;
                }
                // The shared int is cast straight to a chip colour with no range check.
                Globals.isTurn = (Globals.ChipColorType)sharedWith;
                Debug.Log(" Shared with @@@ "+ Globals.isTurn);
                break;
            case sendingGift:
                int giftTypeIndex, playerToSendIndex, sendingPlayerIndex;
                if (!TryGetInt(eventContent, "giftTypeIndex", out giftTypeIndex) ||
                    !TryGetInt(eventContent, "playerToSendIndex", out playerToSendIndex) ||
                    !TryGetInt(eventContent, "sendingPlayerIndex", out sendingPlayerIndex) ||
                    !System.Enum.IsDefined(typeof(GiftHandler.Gifts), giftTypeIndex))
                {
                    break;
                }
                GiftHandler.Gifts receivedGiftIs = (GiftHandler.Gifts)giftTypeIndex;
                Globals.ChipColorType clrOfPlayerToSendGift = (Globals.ChipColorType)playerToSendIndex;
                Globals.ChipColorType clrOfSendingPlayer = (Globals.ChipColorType)sendingPlayerIndex;

                // Uses the GameHandler cached in Start, unlike the other cases, which look it up
                // on each event.
                gameHandler.ReceiveGiftFromOtherPlayer(receivedGiftIs, clrOfPlayerToSendGift, clrOfSendingPlayer);
                break;
        }
    }

    /// <summary>
    /// The ExitGames Hashtable indexer returns null for a missing key, so a missing key or a
    /// non-int value such as a long both give false and 0.
    /// </summary>
    private static bool TryGetInt(Hashtable table, string key, out int value)
    {
        object raw = table[key];
        if (raw is int)
        {
            value = (int)raw;
            return true;
        }
        value = 0;
        return false;
    }

    #region Unity Functions

    void Update()
    {
        // Only the player holding the turn runs the countdown and can pass the turn on timeout.
        if (!IsMyTurn)
        {
            return;
        }

        if (IsOver)
        {
            ChangeTurn();
        }
        else
        {
            // Only Until Time Finish!
            gameHandler.SetPlayerTimer = RemainingTimeForTurn.ToString("00");
        }
    }

    #endregion

    #region Custom Functions

    public void BeginGame(int turnFor)
    {
        // Sets the first turn holder and, through SetTurn, starts that turn's clock.
        Turn = turnFor;
    }

    public void ChangeTurn(bool isBonusTurn = false)
    {
        if(isBonusTurn)
        {
            // A bonus turn writes the local id again, which also restarts the turn timer.
            Turn = PhotonNetwork.player.ID;
        } else
        {
            List<int> playerIdsList = new List<int>();
            if (PhotonNetwork.room != null && PhotonNetwork.room.CustomProperties["PlayerIDs"] != null)
            {
                // PlayerIDs must be stored as an int[] room property; if it is missing the list
                // stays empty and the turn does not change.
                playerIdsList = ((int[])PhotonNetwork.room.CustomProperties["PlayerIDs"]).ToList();
            }
            Debug.Log(" $$ Change Turn :: Player Count == " + playerIdsList.Count);
            if (playerIdsList.Count > 0)
            {
                // With ids [1,2,3] and local id 2, currentIndex is 1, so the turn goes to 3; if
                // the local id is absent, FindIndex gives -1 and the turn goes to the first id.
                var currentIndex = playerIdsList.FindIndex(X => X == PhotonNetwork.player.ID);

                int index = currentIndex + 1;
                // Past the end the indexer throws and the catch wraps to the first id: with
                // [1,2,3] and local id 3, index 3 fails and the turn goes to 1.
                try
                {
                    Turn = playerIdsList[index];
                }
                catch
                {
                     Turn = playerIdsList.First();
                }

                bool limit = false;
                // Passes over disconnected players: a disconnected id that holds the turn moves it
                // to the id after it, and the loop stops at the first live player found after one.
                // For example, with ids [1,2,3] and 2 disconnected, the turn ends up on 3.
                foreach (int playerId in playerIdsList)
                {
                    // Player ids are cast to chip colours, so each id must equal a ChipColorType
                    // value that a RollDice carries.
                    Globals.ChipColorType playerColor = (Globals.ChipColorType)playerId;
                    RollDice diceComp = FindObjectsOfType<RollDice>().ToList().
                          Find(delegate (RollDice x) { return x.typeIs == playerColor; });

                    if (diceComp!=null && diceComp.IsDisconnectedFromServer && playerId == Turn) {
                        limit = true;
                        Debug.Log(" $$ This player is disconnected. == " + diceComp.typeIs);
                        currentIndex = playerIdsList.FindIndex(X => X == playerId);
                        Debug.Log(" $$ Change Turn at :: " + PhotonNetwork.player.ID);
                        index = currentIndex + 1;
                        try
                        {
                            Turn = playerIdsList[index];
                        }
                        catch
                        {
                            Turn = playerIdsList.First();
                        }
                        Debug.Log(" $$ Player Turn : "+Turn);
                    } else
                    {
                        Debug.Log(" $$ Next player is live. "+ playerId);
                        if (limit)
                        {
                            break;
                        }
                    }                    
                }
            }
        }
    }

    #region Callback Functions 

    public override void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged)
    {
        base.OnPhotonCustomRoomPropertiesChanged(propertiesThatChanged);
        if (propertiesThatChanged.ContainsKey("Turn"))
        {
            // The new turn value is read as an int id and compared with the local player's id.
            if ((int)propertiesThatChanged["Turn"] == PhotonNetwork.player.ID)
            {
                IsMyTurn = true;
                this.TurnManagerListener.OnTurnBegins(this.Turn);
            }
            else
            {
                IsMyTurn = false;
                this.TurnManagerListener.OnTurnBegins((int)propertiesThatChanged["Turn"]);
            }

            if (IsMyTurn)
            {
                FindObjectOfType<GameUI_Handler>().PlaySoundWhenMyTurn();
            }

            // Power-up buttons are toggled on every turn change, enabled only for the player whose
            // turn it is.
            FindObjectOfType<GameUI_Handler>().TogglePowerUpButtons(IsMyTurn, true);
        }

        Debug.Log("PTP_TurnManager => OnPhotonCustomRoomPropertiesChanged() called." + IsMyTurn);
    }

    #endregion

    public void SendMove(Hashtable content, byte flag, bool isFinished = true, bool isBonusTurn = false)
    {
        RaiseEventOptions eventOptions = new RaiseEventOptions();
        eventOptions.Receivers = ReceiverGroup.All;
        // AddToRoomCache keeps the event in the room cache, so players who join later also receive
        // it; the true passed to RaiseEvent makes delivery reliable.
        eventOptions.CachingOption = EventCaching.AddToRoomCache;
        PhotonNetwork.RaiseEvent(flag, content, true, eventOptions);


        // Passing false keeps the turn with the sender, for example while it still has moves to
        // make.
        if (isFinished)
        {
            this.ChangeTurn(isBonusTurn);
        }
    }

    #endregion


}
