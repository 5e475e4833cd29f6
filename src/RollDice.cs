/*
 * Drives one player's pair of dice: it shows whose turn it is, greys the dice when they cannot be
 * clicked, and runs the roll animation. Human dice roll on click, while AI and power-up rolls come
 * through public calls. Each forward roll picks numbers into Globals, sends them to other players
 * in multiplayer, then hands off to GameHandler to set chip moves. Other players' rolls replay
 * with the numbers already in Globals and skip sending and move setup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RollDice : MonoBehaviour
{
	#region Serialized Fields
	[SerializeField]
	private Sprite[] diceSet;
	[SerializeField]
	private Color
	diceDisableColor,
	diceEnableColor,
	_color;
	#endregion
	#region Private Fields
	private Image dice_1, dice_2;
	private GameObject animatedDice, turnIndicator;
	private PTP_GAMELOGIC gameLogic;
	private Button buttonComponent;
	private IEnumerator rollingDiceCoroutine;
	private GameHandler gameHandlerRef;
	private GameUI_Handler gameUI_HandlerRef;
	private bool isDoubleSixPowerUpUsed; GameplaySoundHandler gameplaySoundHandlerRef;
	private bool isDisconnected;
	#endregion

	#region Public Fields
	public Globals.ChipColorType typeIs;
	public Globals.Teams teamIs;
	[Space]
	[Header("Enable this property for Custom Dice Numbers")]
	public bool isCustomDiceNumber;
	/// <summary>
	/// Reads true only in multiplayer, so a flag left set has no effect in other modes.
	/// </summary>
	public bool IsDisconnectedFromServer {
		get {
			return isDisconnected && Globals.gameModeIs == Globals.GameMode.MULTIPLAYER;
		} set {
			isDisconnected = value;
		}
	}
	public DiceNumbers
	customDice_1,
	customDice_2;
	[HideInInspector]
	public bool IsAIPlayer { get { return GetComponent <AI_Handler> () != null; } }
	/// <summary>
	/// True when this seat's NameLabel matches the profile username, ignoring case, and only in
	/// multiplayer.
	/// </summary>
	public bool ItsMe { get { return (transform.parent.Find("NameLabel").GetComponent<Text>().text.ToLower().Equals(Globals.profileDetails.Username.ToLower()) && Globals.gameModeIs.Equals(Globals.GameMode.MULTIPLAYER)); } }
	#endregion

	#region Unity Methods
	void Awake()
	{
		gameLogic = FindObjectOfType <PTP_GAMELOGIC>();
		gameHandlerRef = FindObjectOfType <GameHandler>();
		gameUI_HandlerRef = FindObjectOfType<GameUI_Handler>();
		gameplaySoundHandlerRef = FindObjectOfType<GameplaySoundHandler>();
	}
	void Start()
	{
		dice_1 = transform.GetChild(0).GetComponent<Image>();
		dice_2 = transform.GetChild(1).GetComponent<Image>();
		animatedDice = transform.parent.Find("AnimatedDice").gameObject;
		turnIndicator = transform.parent.Find("ProfileImage/TurnIndicator").gameObject;
		buttonComponent = GetComponent<Button>();
		// AI dice get no click listener; they roll through RollTheAIDice.
		if (!IsAIPlayer)
		{
			buttonComponent.onClick.AddListener(() =>
			{
				// A click only rolls when the turn (Globals.turn in multiplayer, Globals.isTurn
				// otherwise) matches this dice's colour, so clicks on other seats do nothing.
				if (typeIs.Equals(Globals.gameModeIs == Globals.GameMode.MULTIPLAYER ? Globals.turn : Globals.isTurn))
				{
					rollingDiceCoroutine = RollTheDice();
					StartCoroutine(rollingDiceCoroutine);
				}
			});
		}
	}

	// Update is called once per frame
	void Update()
	{
		if (Globals.gameModeIs == Globals.GameMode.PASS_AND_PLAY || Globals.gameModeIs == Globals.GameMode.VS_AI)
		{
			turnIndicator.SetActive(Globals.isTurn == typeIs);
		}
		else if(Globals.gameModeIs == Globals.GameMode.MULTIPLAYER)
		{
			turnIndicator.SetActive(Globals.turn == typeIs);
		}

		// Once disconnected, the colour refresh stops so the disable colour set by
		// DisconnectPlayerAtOtherPlayerSite stays.
		if (IsDisconnectedFromServer) return;
		_color = buttonComponent.interactable ? diceEnableColor : diceDisableColor;
		dice_1.color = _color;
		dice_2.color = _color;
	}

	#endregion
	#region Public Methods
	/// <summary>
	/// Values start at ONE = 0, so a die number is the enum value plus one.
	/// </summary>
	public enum DiceNumbers
	{
		ONE, TWO, THREE, FOUR, FIVE, SIX
	}

	public void RollTheOtherPlayerDice()
	{
		// Replays the animation without rolling: forward false keeps the numbers already in
		// Globals and skips the event and move setup.
		rollingDiceCoroutine = RollTheDice(false);
		StartCoroutine(rollingDiceCoroutine);
	}

	public void DisconnectPlayerAtOtherPlayerSite()
	{
		IsDisconnectedFromServer = true;
		buttonComponent.interactable = false;
		dice_1.color = diceDisableColor;
		dice_2.color = diceDisableColor;
	}

	public void RollTheAIDice()
	{
		rollingDiceCoroutine = RollTheDice();
		StartCoroutine(rollingDiceCoroutine);
	}

	public void RollTheDiceForDoubleSixPowerUp()
	{
		// The flag makes the next forward roll a double six; RollTheDice clears it after use.
		isDoubleSixPowerUpUsed = true;
		rollingDiceCoroutine = RollTheDice();
		StartCoroutine(rollingDiceCoroutine);
	}
	#endregion

	#region Coroutines & Private Methods
	IEnumerator RollTheDice(bool forward = true)
	{
		dice_1.gameObject.SetActive(false);
		dice_2.gameObject.SetActive(false);
		animatedDice.SetActive(true);
		if (forward)
		{
			if (isDoubleSixPowerUpUsed)
			{
				Globals.dice_1Number = 6;
				Globals.dice_2Number = 6;
				isDoubleSixPowerUpUsed = false;
			}
			else
			{
				gameUI_HandlerRef.TogglePowerUpButtons(false, true);
				// Random.Range with integer bounds excludes the maximum, so each die is 1 to 6.
				Globals.dice_1Number = Random.Range(1, 7);
				Globals.dice_2Number = Random.Range(1, 7);
			}

			// Custom numbers override both the random and the double-six result; e.g. customDice_1
			// FOUR (3) gives 4.
			if (isCustomDiceNumber)
			{
				Globals.dice_1Number = (int)customDice_1 + 1;
				Globals.dice_2Number = (int)customDice_2 + 1;
			}
		}

		if (Globals.gameModeIs == Globals.GameMode.MULTIPLAYER && forward)
		{
			ExitGames.Client.Photon.Hashtable hashTable = new ExitGames.Client.Photon.Hashtable();
			hashTable.Add("DO_Number", Globals.dice_1Number);
			hashTable.Add("DT_Number", Globals.dice_2Number);
			hashTable.Add("DiceName", this.gameObject.name);
			hashTable.Add("PlayerId", PhotonNetwork.player.ID);
			// Other players receive both numbers, this dice's object name and the sender's player
			// ID.
			gameLogic.SendEventToOtherPlayers(hashTable, PTP_TurnManager.rollingDice, false,false);
		}

		// The faces shown are the numbers of this roll: a move received meanwhile may already have
		// used a die and set it to 0 in Globals.
		int diceNumber_1 = Globals.dice_1Number, diceNumber_2 = Globals.dice_2Number;
		PlayDiceSound();
		yield return new WaitForSeconds(.65f);
		animatedDice.SetActive(false);
		dice_1.gameObject.SetActive(true);
		dice_2.gameObject.SetActive(true);
		// Sprites are indexed from zero, so a 6 shows diceSet[5].
		dice_1.sprite = diceSet[diceNumber_1 - 1];
		dice_2.sprite = diceSet[diceNumber_2 - 1];
		// The button is made non-interactable after every roll, so Update turns the dice to the
		// disable colour.
		buttonComponent.interactable = false;
		StopCoroutine(rollingDiceCoroutine);
		if (forward)
		{
			gameHandlerRef.SetMovesForChips();
		}
	} 
	#endregion
	#region Sound calls
	void PlayDiceSound()
	{
		gameplaySoundHandlerRef.PlayAudioClip(Globals.AudioClips.DICE_ROLL);
	}
	#endregion
}
