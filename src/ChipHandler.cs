using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using Hashtable = ExitGames.Client.Photon.Hashtable;

public class ChipHandler : MonoBehaviour
{
	private Transform _diceNumberParent;        // Holds child transform for the dice one, dice two and total value
	private Transform _totalDiceNumberDialogBox;

    private int _stepsLeft;                         // Holds the count till the chip move to position..
    private string _parentName;                     // Holds the chip's parent (Slot) name.

    private GameObject turnIndicator;               // Holds the turn indication object.
    private Text chipsCountCircleLabel;

    [SerializeField] private Sprite flipDialogBoxSprite;
    [SerializeField] private Sprite flipTotalDialogBoxSprite;
    private Sprite dialogBoxSprite;
    private Sprite totalDialogBoxSprite;
    private Image dialogBoxImageComponent;
    private Image chipImageComponent;
    private Image totalDialogBoxImageComponent;
    private HorizontalLayoutGroup dialogBoxHorizontalLayoutCompoent;
    private HorizontalLayoutGroup totalDialogBoxHorizontalLayoutCompoent;

    private PTP_GAMELOGIC gameLogic;
    private GameHandler gameHandlerRef;

    private Transform homeSlot;
	private Transform startingSlot;

	private IEnumerator sendOponentChipToHome;
	private IEnumerator moveToPosition;

    private bool isMoving;

    private ChipHandler _opponentChip;

    private Hashtable hashTable =  new Hashtable();

    private GameplaySoundHandler gameplaySoundHandlerRef;

    [HideInInspector] public GameObject dialogBox;       // Holds the dialog box object with two dice numbers underneath the chip.
    [HideInInspector] public GameObject totalDialogBox;  // Holds the total dialog box object which displays the total dice number underneath the chip on the scene hierarchy.
    public Globals.ChipColorType typeIs;

    private bool isValidMove;

    [HideInInspector] public int diceOneNumber, diceTwoNumber, totalDiceNumber;
    public Globals.Teams teamIs;

    private IEnumerator moveToPositionCoroutine;
    private IEnumerator sendOponentChipToHomeCoroutine;

    private bool previousValueOfIsInHome = false;

    bool IsAIChip
    {
        get
        {

            // A chip counts as computer-controlled when the RollDice of the same colour carries an
            // AI_Handler. The lookup scans every RollDice on each read, and Start and OnClicked
            // both read it.
            RollDice aiRollDice = FindObjectsOfType<RollDice>().ToList().Find(x => x.typeIs.Equals(typeIs));

            return (aiRollDice.GetComponent<AI_Handler>() != null) ? true : false;
        }
    }

    [HideInInspector]
    public bool IsValidToMove
    {
        get
        {
            return isValidMove;
        }
        set
        {
            isValidMove = value;

            turnIndicator.SetActive(value);
        }
    }

    [HideInInspector]
    public bool IsInHome
    {
        get
        {
            // Home is detected only by the parent's name, so home slot objects must keep
            // "HomeSlot" in their names.
            return transform.parent.name.Contains("HomeSlot");
        }   
    }

    [HideInInspector]
    public bool IsInFullHousePath
    {
        get
        {
            // The chip is on its own colour's final stretch when its parent slot has the chip's
            // colour or is named as a FullHouseSlot. This throws if the parent has no Slot
            // component.
            return (transform.parent.GetComponent<Slot>().typeIs.Equals(typeIs) || transform.parent.name.Contains("FullHouseSlot"));
        }
    }

    [HideInInspector]
    public bool IsInFullHouseSlot
    {
        get
        {
            return transform.parent.name.Contains("FullHouse");
        }
    }

	private void Awake()
	{
		gameLogic = FindObjectOfType<PTP_GAMELOGIC> ();
        gameHandlerRef = FindObjectOfType<GameHandler>();

        gameplaySoundHandlerRef = FindObjectOfType<GameplaySoundHandler>();
    }

	// Use this for initialization
	private void Start ()
	{
        chipImageComponent = GetComponent<Image>();

        // Start must run while the chip still sits in its home slot. The home slot and the slot
        // after it are cached here, and capture uses them later to walk back home.
        homeSlot = transform.parent;
		startingSlot = homeSlot.GetComponent<Slot>().nextSloat;

        // Child order is fixed: 0 is the turn indicator, 2 is the two-dice dialog box and 3 is the
        // total dialog box.
        turnIndicator = transform.GetChild(0).gameObject;
        chipsCountCircleLabel = transform.Find("ChipCount/Value").GetComponent<Text>();

        dialogBox = transform.GetChild(2).gameObject;
        dialogBoxImageComponent = dialogBox.GetComponent<Image>();
        dialogBoxSprite = dialogBoxImageComponent.sprite;
        dialogBoxHorizontalLayoutCompoent = dialogBox.GetComponent<HorizontalLayoutGroup>();
        _diceNumberParent = dialogBox.transform;

        totalDialogBox = transform.GetChild(3).gameObject;
        _totalDiceNumberDialogBox = transform.GetChild(3);
        totalDialogBoxImageComponent = _totalDiceNumberDialogBox.GetComponent<Image>();
        totalDialogBoxSprite = totalDialogBoxImageComponent.sprite;
        totalDialogBoxHorizontalLayoutCompoent = _totalDiceNumberDialogBox.GetComponent<HorizontalLayoutGroup>();

        // Only human chips get click listeners. Computer chips are driven through ClickOnAI_Chip
        // and ClickOnTheAI_ChipDiceNumber.
        if (!IsAIChip)
        {
            // OnClick event for Chip
            GetComponent<Button>().onClick.AddListener(() =>
            {
                // A chip click does nothing unless this chip's colour has the turn.
                if (typeIs.Equals(Globals.isTurn))
                {
                    OnClicked();
                }
            });

            // OnClick event for First dice number button under the chip
            _diceNumberParent.GetChild(0).GetComponent<Button>().onClick.AddListener(() =>
            {
                OnDiceNumberClicked(diceOneNumber, _diceNumberParent.GetChild(0).gameObject);
            });

            // OnClick event for Second dice number button under the chip
            _diceNumberParent.GetChild(1).GetComponent<Button>().onClick.AddListener(() =>
            {
                OnDiceNumberClicked(diceTwoNumber, _diceNumberParent.GetChild(1).gameObject);
            });

            // OnClick event for Total at dice number button under the chip
            _totalDiceNumberDialogBox.GetChild(0).GetComponent<Button>().onClick.AddListener(() =>
            {
                OnDiceNumberClicked(totalDiceNumber, _totalDiceNumberDialogBox.GetChild(0).gameObject);
            });
        }
    }

	// Update is called once per frame
	private void Update ()
    {
        // Each frame the slot name decides which way the dialog boxes face. Each flip runs only
        // when the sprite differs, so the negated positions swap back and forth, never drift.
        _parentName = transform.parent.name;

		if (IsInFullHouseSlot)
		{
            if (chipsCountCircleLabel.transform.parent.gameObject.activeInHierarchy)
            {
                chipsCountCircleLabel.transform.parent.gameObject.SetActive(false);
            }

            if (chipImageComponent.enabled)
            {
                chipImageComponent.enabled = false;
            }

            if (IsValidToMove)
            {
                DisableDialogBoxes();
                IsValidToMove = false;
            }
        }
		else
		{
			// The numeric check parses the text after the first underscore. A name such as "X_30"
			// gives 30, which is inside 26..47, so the box flips. Any name containing "_" must
			// have an integer there or int.Parse throws.
			if(_parentName.Equals("YellowStartSlot") ||
				_parentName.Equals("GreenSecureSlot") ||
				_parentName.Equals("GreenStartSlot") ||
				_parentName.Contains("ChipsContainerUp") ||
				_parentName.Contains("Green_1") ||
				(_parentName.Contains("_") && int.Parse(_parentName.Split('_')[1]) > 25 && int.Parse(_parentName.Split('_')[1]) < 48))
			{
                
                if(dialogBoxImageComponent.sprite != flipDialogBoxSprite)
                {
                    dialogBox.transform.localPosition = new Vector2(0, -dialogBox.transform.localPosition.y);
                    dialogBoxImageComponent.sprite = flipDialogBoxSprite;
                    dialogBoxHorizontalLayoutCompoent.padding.top = 18;
                    dialogBoxHorizontalLayoutCompoent.padding.bottom = 0;
                    _totalDiceNumberDialogBox.transform.localPosition = new Vector2(_totalDiceNumberDialogBox.transform.localPosition.x, -_totalDiceNumberDialogBox.transform.localPosition.y);
                }

			}
			else
			{
                if (dialogBoxImageComponent.sprite != dialogBoxSprite)
                {
                    dialogBox.transform.localPosition = new Vector2(0, -dialogBox.transform.localPosition.y);
                    dialogBoxImageComponent.sprite = dialogBoxSprite;
                    dialogBoxHorizontalLayoutCompoent.padding.top = 0;
                    dialogBoxHorizontalLayoutCompoent.padding.bottom = 18;
                    _totalDiceNumberDialogBox.transform.localPosition = new Vector2(_totalDiceNumberDialogBox.transform.localPosition.x, -_totalDiceNumberDialogBox.transform.localPosition.y);
                }
			}

			// Same parsing as above, but for the horizontal flip of the total box: numbers 43..66
			// flip it.
			if(_parentName.Equals("GreenStartSlot") ||
				_parentName.Equals("RedSecureSlot") ||
				_parentName.Equals("RedStartSlot") ||
				_parentName.Contains("Red_1") ||
				_parentName.Contains("Red_2") ||
				_parentName.Contains("Red_3") ||
				(_parentName.Contains("_") && int.Parse(_parentName.Split('_')[1]) > 42 && int.Parse(_parentName.Split('_')[1]) < 67))
			{
                if (totalDialogBoxImageComponent.sprite != flipTotalDialogBoxSprite)
                {
                    _totalDiceNumberDialogBox.transform.localPosition = new Vector2(-_totalDiceNumberDialogBox.transform.localPosition.x, _totalDiceNumberDialogBox.transform.localPosition.y);
                    totalDialogBoxImageComponent.sprite = flipTotalDialogBoxSprite;
                    totalDialogBoxHorizontalLayoutCompoent.padding.left = 12;
                    totalDialogBoxHorizontalLayoutCompoent.padding.right = 0;
                }
            }
			else
			{
                if (totalDialogBoxImageComponent.sprite != totalDialogBoxSprite)
                {
                    _totalDiceNumberDialogBox.transform.localPosition = new Vector2(-_totalDiceNumberDialogBox.transform.localPosition.x, _totalDiceNumberDialogBox.transform.localPosition.y);
                    totalDialogBoxImageComponent.sprite = totalDialogBoxSprite;
                    totalDialogBoxHorizontalLayoutCompoent.padding.left = 0;
                    totalDialogBoxHorizontalLayoutCompoent.padding.right = 12;
                }
            }

			ToggleChipCountLabel();
		}

	}

    /// <summary>
    /// Handles the OnClick event for the chip UI button.
    /// </summary>
    /// <param name="forward">True when the event should also be sent to the other players.</param>
    private void OnClicked(bool forward = true)
    {
        // Boxes on every chip of the turn colour are hidden first, so only the chip just clicked
        // shows choices.
        DisableDialogBoxes();
        SetChipParentToLastSibling();

        if (IsInHome && IsValidToMove)
        {
            Debug.Log("Chip is in Home.. Release the chip.");

            // A valid chip in home has only one action, release, so no dice choices are shown.
            ReleaseChipFromHome();
            return;
        }
        else
        {
            if (IsValidToMove && !IsInFullHousePath)
            {
                Debug.Log("Chips on the other slots.. Set both dice number and total dice number.");

                // A die value of 0 means that die has already been used this turn.
                diceOneNumber = Globals.dice_1Number;
                diceTwoNumber = Globals.dice_2Number;

                if(diceOneNumber != 0 || diceTwoNumber != 0)
                {
                    dialogBox.SetActive(true);
                }

                // The total is offered only while both dice are unused. For example, 3 and 5 show
                // 8; 3 and 0 show no total.
                if (diceOneNumber != 0 && diceTwoNumber != 0)
                {
                    totalDiceNumber = diceOneNumber + diceTwoNumber;
                    _totalDiceNumberDialogBox.gameObject.SetActive(true);
                }
                else
                {
                    totalDiceNumber = 0;
                    _totalDiceNumberDialogBox.gameObject.SetActive(false);
                }
            }
            else
            {
                // Chips on the final stretch keep the values already set by
                // SetMovesForFullHousePath, while they are valid to move. Nothing is read from
                // Globals here.
                if (IsInFullHousePath && IsValidToMove)
                {
                    Debug.Log("Chip is on FULL HOUSE SLOT.");
                }
                else
                {
                    Debug.Log("Chip is not valid to move or not having turn.");
                    return;
                }
            }
        }

        if (diceOneNumber != 0)
        {
            _diceNumberParent.GetChild(0).gameObject.SetActive(true);
            _diceNumberParent.GetChild(0).GetChild(0).GetComponent<Text>().text = diceOneNumber.ToString();

            if (!dialogBox.activeInHierarchy)
            {
                dialogBox.SetActive(true);
            }
        }
        else
        {
            _diceNumberParent.GetChild(0).gameObject.SetActive(false);
        }

        if (diceTwoNumber != 0)
        {
            _diceNumberParent.GetChild(1).gameObject.SetActive(true);
            _diceNumberParent.GetChild(1).GetChild(0).GetComponent<Text>().text = diceTwoNumber.ToString();

            if (!dialogBox.activeInHierarchy)
            {
                dialogBox.SetActive(true);
            }
        }
        else
        {
            _diceNumberParent.GetChild(1).gameObject.SetActive(false);
        }

        if (totalDiceNumber != 0)
        {
            _totalDiceNumberDialogBox.GetChild(0).gameObject.SetActive(true);
            _totalDiceNumberDialogBox.GetChild(0).GetChild(0).GetComponent<Text>().text = totalDiceNumber.ToString();

            _totalDiceNumberDialogBox.gameObject.SetActive(true);
        }
        else
        {
            _totalDiceNumberDialogBox.gameObject.SetActive(false);
        }


        // Sends selectingChip so other players open the same dialog. Replays arrive with forward
        // false, so they are not sent back.
        if (Globals.gameModeIs == Globals.GameMode.MULTIPLAYER && forward)
        {
            Hashtable hashTable = new Hashtable();
            hashTable.Add("DO_Number", diceOneNumber);
            hashTable.Add("DT_Number", diceTwoNumber);

            hashTable.Add("Name", gameObject.name);
            hashTable.Add("PlayerId", PhotonNetwork.player.ID);

            gameLogic.SendEventToOtherPlayers(hashTable, PTP_TurnManager.selectingChip);
        }

        // A computer chip hands itself to its AI_Handler, which then picks one of the shown
        // numbers.
        if (IsAIChip)
        {
            RollDice aiRollDice = FindObjectsOfType<RollDice>().ToList().Find(x => x.typeIs.Equals(typeIs));

            aiRollDice.gameObject.GetComponent<AI_Handler>().ClickOnTheDiceNumber(this);
        }

    }

	/// <summary>
	/// This function disable the dialog box and total dialog box of the chips for the team turn.
	/// </summary>
	private void DisableDialogBoxes()
	{
		foreach(ChipHandler t in FindObjectsOfType<ChipHandler>())
		{
			if(t.typeIs.Equals(Globals.isTurn))
			{
				t.dialogBox.SetActive(false);
                t._totalDiceNumberDialogBox.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// This function setups the chip's parent as last sibling.
	/// The multipleChipsSlotDialogBox contains four child object, one for each team's chip. 
	/// If there is only one chip in the secure slot then el'se there would be a glitch in the UI.
	/// This function fixes the problem.
	/// ** Only indicates the last sibling. No parenting takes place at all.. **
	/// </summary>
	private void SetChipParentToLastSibling()
	{
        if (transform.parent.name.Contains("ChipsContainer"))
        {
            transform.parent.parent.parent.SetAsLastSibling();
        }
        else
        {
            transform.parent.SetAsLastSibling();
        }

		transform.SetAsLastSibling();
	}

    /// <summary>
    /// This function handle the on click event for the dice under the chip.
    /// </summary>
    private void OnDiceNumberClicked(int diceNumber, GameObject buttonObj, bool forward = true)
    {
        // In multiplayer a local press is ignored unless this chip's colour has the turn. Replayed
        // presses pass forward false and skip this check.
        if (Globals.gameModeIs == Globals.GameMode.MULTIPLAYER && Globals.isTurn != this.typeIs && forward)
        {
            return;
        }

        // Every chip of the turn colour is locked before moving, so no second choice can start
        // while this one runs.
        ChipHandler[] chips = FindObjectsOfType<ChipHandler>().Where(X => X.typeIs.Equals(Globals.isTurn)).ToArray();
        foreach (var chip in chips)
        {
            chip.IsValidToMove = false;
        }
        buttonObj.SetActive(false);

        if (Globals.gameModeIs == Globals.GameMode.MULTIPLAYER && forward)
        {
            // This field table is completed and sent by MoveChip, which adds Name and PlayerId and
            // sends movingChip. It must be filled before MoveChip is called.
            hashTable = new Hashtable();

            hashTable.Add("ReleaseChip", false);
        }

        // First dice number was clicked by the user....
        if (_diceNumberParent.GetChild(0).name.Equals(buttonObj.name))
        {
            // Using one die also voids the total, because the sum of both dice is no longer
            // available.
            diceOneNumber = 0;
            totalDiceNumber = 0;
            _totalDiceNumberDialogBox.gameObject.SetActive(false);

            Globals.dice_1Number = 0;

            if (Globals.gameModeIs == Globals.GameMode.MULTIPLAYER && forward)
            {
                hashTable.Add("DO_Number", diceNumber);
            }
        }
        // Second dice number was clicked by the user....
        else if (_diceNumberParent.GetChild(1).name.Equals(buttonObj.name))
        {
            diceTwoNumber = 0;
            totalDiceNumber = 0;
            _totalDiceNumberDialogBox.gameObject.SetActive(false);

            Globals.dice_2Number = 0;

            if (Globals.gameModeIs == Globals.GameMode.MULTIPLAYER && forward)
            {
                hashTable.Add("DT_Number", diceNumber);
            }
        }
        // Total dice number was clicked by the user....
        else if (_totalDiceNumberDialogBox.GetChild(0).name.Equals(buttonObj.name))
        {
            totalDiceNumber = 0;
            _diceNumberParent.GetChild(0).gameObject.SetActive(false);
            _diceNumberParent.GetChild(1).gameObject.SetActive(false);

            Globals.dice_1Number = 0;
            Globals.dice_2Number = 0;

            if (Globals.gameModeIs == Globals.GameMode.MULTIPLAYER && forward)
            {
                // A total choice is sent under the DT_Number key.
                hashTable.Add("DT_Number", diceNumber);
            }
        }

        dialogBox.SetActive(false);
        _totalDiceNumberDialogBox.gameObject.SetActive(false);
        MoveChip(diceNumber, forward);

        if (IsInFullHousePath)
        {
            dialogBox.SetActive(false);
        }
    }

    /// <summary>
    /// This function logic to move the chip toward the valid slot on the game grid.
    /// There is no dependency on the getting or selecting the next position foreach dice number....
    /// </summary>
    /// <param name="diceNumber"></param>
    private void MoveChip(int diceNumber, bool forward = true)
    {
        // _stepsLeft holds the steps still to take. MoveToPosition uses one step per run.
        _stepsLeft = diceNumber;

        if (Globals.gameModeIs == Globals.GameMode.MULTIPLAYER && forward)
        {
            if (!hashTable.ContainsKey("Name"))
            {
                hashTable.Add("Name", gameObject.name);
                hashTable.Add("PlayerId", PhotonNetwork.player.ID);
            }

            gameLogic.SendEventToOtherPlayers(hashTable, PTP_TurnManager.movingChip);
        }

        isMoving = true;

        // Each step lasts about 0.1 s of sliding plus a 0.1 s pause. Each following step starts as
        // a new coroutine.
        moveToPositionCoroutine = MoveToPosition(0.1f, forward);
        StartCoroutine(moveToPositionCoroutine);
    }

	/// <summary>
	/// This function handles the logic of moving chip step by step on the grid.
	/// This function moves the chip forwardly in orientation to the _diceNumberParent's pressed button value.
	/// </summary>
	/// <param name="timeToMove">Time to move.</param>
	/// <param name="forward">True when the capture check and the next moves follow the completed move.</param>
	private IEnumerator MoveToPosition(float timeToMove, bool forward)
	{
		// The step is counted before moving, so a diceNumber of 3 gives exactly three slot
		// changes.
		_stepsLeft--;

        PlaySoundClip(Globals.AudioClips.CHIP_MOVEMENT);

        previousValueOfIsInHome = IsInHome;

        SetChipParent();

        Vector3 currentPos = transform.localPosition;

		float t = 0f;

        while (t < 1)
		{
			t += Time.deltaTime / timeToMove;

			// Lerping to zero places the chip at the centre of its new parent slot.
			transform.localPosition = Vector2.Lerp(currentPos, Vector2.zero, t);

			yield return null;
		}

		yield return new WaitForSeconds(timeToMove);

        if (_stepsLeft > 0)
        {
            StopCoroutine(moveToPositionCoroutine);
            moveToPositionCoroutine = MoveToPosition(0.1f, forward);
            StartCoroutine(moveToPositionCoroutine);
        }
        else
        {
            Debug.Log("--------------------------------------||\nMOVEMENT COMPLETE!\n--------------------------------------|| ");
            isMoving = false;
            StopCoroutine(moveToPositionCoroutine);

            // Only for moves made on this device....
            if (forward)
            {
                if (transform.parent.name.Contains("FullHouse"))
                {
                    Debug.Log("TURN BONUS!! => Reached at Full House slot.");
                    PlaySoundClip(Globals.AudioClips.ENTER_IN_FULL_HOUSE);

                    // Reaching a FullHouse slot grants an extra turn.
                    gameHandlerRef.IsTurnBonus = true;
                    gameHandlerRef.EnableBonusLabel(true);
                }

                // When a capture happens, the first captured chip calls SetMovesForChips once it
                // reaches home, so it is not called here.
                if (!CheckForCapturingMove())
                {
                    gameHandlerRef.SetMovesForChips();
                }
            }
        }
    }

    /// <summary>
    /// This function changes the parent slot of the chip after the perticular slot movement.
    /// </summary>
    private void SetChipParent()
    {
        Transform nextSlot = GetNextSlot();

        if (nextSlot != null)
        {
            if (nextSlot.name.Contains("Secure") || nextSlot.name.Contains("Start"))
            {
                // The child index is typeIs - 1, so colour values start at 1 and match the order
                // of the four containers. Toggling the layout group off and on forces it to lay
                // the children out again.
                Transform parentTransform = nextSlot.Find("MultipleChipsSlotDialogBox").GetChild((int)typeIs - 1);

                parentTransform.gameObject.SetActive(true);
                parentTransform.parent.GetComponent<HorizontalLayoutGroup>().enabled = false;
                parentTransform.parent.GetComponent<HorizontalLayoutGroup>().enabled = true;

                transform.SetParent(parentTransform);
            }
            else
            {
                transform.SetParent(nextSlot);
            }

            SetChipParentToLastSibling();
        }
    }

    private bool CheckForCapturingMove()
    {
        List<ChipHandler> opponentChipInSlot = new List<ChipHandler>();

        // Chips on Secure or Start slots are never captured. Every child of the slot is expected
        // to carry a ChipHandler.
        if (transform.parent.childCount >= 2 && !IsInFullHouseSlot)
        {
            for (int i = 0; i < transform.parent.childCount; i++)
            {
                _opponentChip = transform.parent.GetChild(i).GetComponent<ChipHandler>();

                // In TEAM_UP mode, teammates of another colour are spared. Otherwise any other
                // colour is captured.
                if (Globals.multiplayerModeIs.Equals(Globals.MultiplayerModes.TEAM_UP))
                {
                    if (!transform.parent.name.Contains("Secure") && !transform.parent.name.Contains("Start") && _opponentChip.teamIs != this.teamIs)
                    {
                        opponentChipInSlot.Add(_opponentChip);
                    }
                }
                else
                {
                    if (!transform.parent.name.Contains("Secure") && !transform.parent.name.Contains("Start") && _opponentChip.typeIs != this.typeIs)
                    {
                        opponentChipInSlot.Add(_opponentChip);
                    }
                }
            }
        }

        foreach (var opponent in opponentChipInSlot)
        {
            Debug.Log(" Capturing the chip : " + opponent.name);

            // Only the first captured chip gets setNextMoves, so SetMovesForChips runs once even
            // when several chips are sent home.
            opponent.CaptureMove(opponentChipInSlot.IndexOf(opponent) == 0);
        }

        if (opponentChipInSlot.Count > 0)
        {
            PlaySoundClip(Globals.AudioClips.GO_TO_JAIL);
        }

        return opponentChipInSlot.Count > 0;
    }

    /// <summary>
    /// This function handle the logic of displaing the chip number count circle label.
    /// Display only when the chip is last.
    /// </summary>
    private void ToggleChipCountLabel()
    {
        if (!IsInFullHouseSlot)
        {
            // This counts the chips of this colour in the same slot. The label on the chip at
            // index count - 1 is shown only for the colour whose turn it is: Globals.turn in
            // multiplayer, Globals.isTurn otherwise.
            sbyte count = 0;

            if (transform.parent.childCount >= 2)
            {
                for (int i = 0; i < transform.parent.childCount; i++)
                {
                    ChipHandler c = transform.parent.GetChild(i).GetComponent<ChipHandler>();

                    if (c != null)
                    {
                        if (c.typeIs == this.typeIs)
                        {
                            count++;
                        }
                    }
                }

                chipsCountCircleLabel.text = count.ToString();

                if (!isMoving)
                {
                    if (typeIs.Equals((Globals.gameModeIs == Globals.GameMode.MULTIPLAYER ? Globals.turn : Globals.isTurn)) && transform.parent.GetChild(count - 1).GetComponent<ChipHandler>() != null)
                    {
                        transform.parent.GetChild(count - 1).GetComponent<ChipHandler>().chipsCountCircleLabel.transform.parent.gameObject.SetActive(true);
                    }
                }
            }
            else
            {
                chipsCountCircleLabel.transform.parent.gameObject.SetActive(false);
            }
        }
    }


    /// <summary>
    /// This function capture the oponent chip of the current team....
    /// </summary>
    private void CaptureMove(bool setNextMoves, bool forward = true)
    {
        // The walk home starts locally. In multiplayer, capturingChip then tells others to replay
        // it.
        sendOponentChipToHomeCoroutine = SendOponentChipToHome(forward, setNextMoves);
        StartCoroutine(sendOponentChipToHomeCoroutine);

        Hashtable hashTable = new Hashtable();

        if (Globals.gameModeIs == Globals.GameMode.MULTIPLAYER && forward)
        {
            hashTable.Add("Name", gameObject.name);
            hashTable.Add("PlayerId", PhotonNetwork.player.ID);

            gameLogic.SendEventToOtherPlayers(hashTable, PTP_TurnManager.capturingChip);
        }

    }

    /// <summary>
    /// This function send the oponent chip to home.
    /// It move the chip in backward orientaion to the slots.
    /// </summary>
    /// <returns></returns>
    private IEnumerator SendOponentChipToHome(bool forward, bool setNextMoves)
	{
        float timeToMove = 0.02f;

        // The captured chip walks backwards one slot per step, at 0.02 s each, until it reaches
        // home.
        Transform _previousSlot = transform.parent.GetComponent<Slot>().previousSloat;

        transform.SetParent(_previousSlot);
        SetChipParentToLastSibling();

        Vector3 currentPos = transform.localPosition;

		float t = 0f;

		while (t < 1)
		{
            t += Time.deltaTime / timeToMove;

            transform.localPosition = Vector2.Lerp(currentPos, Vector2.zero, t);

			yield return null;
		}

		yield return new WaitForSeconds(timeToMove);

		// The starting slot's back link normally leads onto the board. It is pointed at homeSlot
		// for this walk, with the original kept in Globals.captureMoveTempSlot. The null check
		// keeps the first saved link when two chips pass here.
		if (_previousSlot.name.Equals(startingSlot.name))
		{
            if (Globals.captureMoveTempSlot == null)
            {
                Globals.captureMoveTempSlot = startingSlot.GetComponent<Slot>().previousSloat;
            }

            startingSlot.GetComponent<Slot>().previousSloat = homeSlot;

            sendOponentChipToHomeCoroutine = SendOponentChipToHome(forward, setNextMoves);
            StartCoroutine(sendOponentChipToHomeCoroutine);
        }
        else if(_previousSlot.name.Equals(homeSlot.name))
        {
            // On arrival the original back link is restored and the shared holder is cleared for
            // the next capture.
            if (Globals.captureMoveTempSlot != null)
            {
                startingSlot.GetComponent<Slot>().previousSloat = Globals.captureMoveTempSlot;
            }

            if (forward && setNextMoves)
            {
                gameHandlerRef.SetMovesForChips();
            }

            Globals.captureMoveTempSlot = null;

            StopCoroutine(sendOponentChipToHomeCoroutine);
        }
        else
        {
            StopCoroutine(sendOponentChipToHomeCoroutine);
            sendOponentChipToHomeCoroutine = SendOponentChipToHome(forward, setNextMoves);
            StartCoroutine(sendOponentChipToHomeCoroutine);
        }
	}

	/// <summary>
	/// This function return the next slot foreach dice number.
	/// </summary>
	/// <returns>The next slot.</returns>
	private Transform GetNextSlot()
	{
		Slot _curSlot = transform.parent.GetComponent<Slot>();
        
        // A branching slot sends the chip into the turn slot only when that slot is of the chip's
        // own colour; otherwise the chip keeps to the main path.
        if(_curSlot.turnSloat != null && typeIs.Equals(_curSlot.turnSloat.GetComponent<Slot>().typeIs))
        {
            return _curSlot.turnSloat;
        }

		return _curSlot.nextSloat;
	}

    /// <summary>
    /// Returns the valid dice number with respect to the grid.
    /// </summary>
    /// <param name="checkFor"></param>
    /// <returns></returns>
    private int ValidDiceNumber(string checkFor)
    {
        Transform t = transform.parent;
        bool valid = false;

        int valueIs = 0;
        switch (checkFor)
        {
            case "First":
                valueIs = Globals.dice_1Number;
                break;
            case "Second":
                valueIs = Globals.dice_2Number;
                break;
            case "Total":
                if (Globals.dice_1Number != 0 && Globals.dice_2Number != 0)
                {
                    valueIs = (Globals.dice_1Number + Globals.dice_2Number);
                }
                else
                {
                    valueIs = 0;
                }
                break;
            default:
                break;
        }

        // The path is walked without moving, to see whether a die fits the final stretch. Reaching
        // the last slot exactly on the final step is valid; reaching it earlier gives 0. A value
        // of 0 gives 0.
        for (int i = 0; i < valueIs; i++)
        {
            valid = (t.GetComponent<Slot>().nextSloat != null) ? true : false;

            if (t.GetComponent<Slot>().turnSloat != null)
            {
                Transform turnT = t.GetComponent<Slot>().turnSloat;

                // The branch is chosen by Globals.isTurn, not by this chip's colour.
                t = turnT.GetComponent<Slot>().typeIs.Equals(Globals.isTurn) ? t.GetComponent<Slot>().turnSloat : t.GetComponent<Slot>().nextSloat;
            }
            else
            {
                t = t.GetComponent<Slot>().nextSloat;
            }

            if (t.GetComponent<Slot>().nextSloat == null)
            {
                valid = (i + 1 == valueIs) ? true : false;
                break;
            }

            Debug.Log("Valid dice number.. " + valueIs);
        }

        return valid ? valueIs : 0;
    }

    /// <summary>
    /// Log the valid move with respect to the grid positions for the chip.s
    /// </summary>
    private void ValidMove()
    {
        Transform t = transform.parent;

        for (int i = 0; i < Globals.dice_1Number; i++)
        {
            t = t.GetComponent<Slot>().nextSloat;
        }
        Debug.Log("Dice 1. Landing Slot : " + t.name);

        t = transform.parent;
        for (int i = 0; i < Globals.dice_2Number; i++)
        {
            t = t.GetComponent<Slot>().nextSloat;
        }
        Debug.Log("Dice 2. Landing Slot : " + t.name);
    }

    /// <summary>
    /// Ask for playing the audio clip.
    /// </summary>
    /// <param name="audioClipName"></param>
    private void PlaySoundClip(Globals.AudioClips audioClipName)
    {
        gameplaySoundHandlerRef.PlayAudioClip(audioClipName);
    }

    /// <summary>
    /// Asks the chip to perform the another move other than the home slot. Perform move on the grid.
    /// Also used for multiplay.
    /// </summary>
    /// <param name="diceNumber"></param>
    /// <param name="isFirstDice"></param>
    public void NextMoveAfterReleaseFromJail(int diceNumber, bool isFirstDice)
    {
        Debug.Log(" NextMoveAfterReleaseFromJail called with : " + diceNumber);

        // A die already used this turn (0) leaves the released chip on its start square; a move
        // of 0 would still take one step.
        if (diceNumber == 0)
        {
            return;
        }

        // The move runs with forward false, so MoveChip sends nothing and no capture check
        // follows. movingChip is then sent here with the die key chosen by isFirstDice.
        MoveChip(diceNumber, false);

        if (Globals.gameModeIs == Globals.GameMode.MULTIPLAYER)
        {
            hashTable = new Hashtable();

            hashTable.Add("ReleaseChip", false);

            hashTable.Add((isFirstDice ? "DO_Number" : "DT_Number"), diceNumber);

            hashTable.Add("Name", gameObject.name);
            hashTable.Add("PlayerId", PhotonNetwork.player.ID);

            gameLogic.SendEventToOtherPlayers(hashTable, PTP_TurnManager.movingChip);
        }
    }

    /// <summary>
    /// Moves the chip one step out of the home slot and uses up the rolled six.
    /// </summary>
    public void ReleaseChipFromHome()
    {
        // When both dice are six, the first one is used up.
        if (Globals.dice_1Number == 6)
        {
            Globals.dice_1Number = 0;
        }
        else if(Globals.dice_2Number == 6)
        {
            Globals.dice_2Number = 0;
        }

        if (Globals.gameModeIs == Globals.GameMode.MULTIPLAYER)
        {
            hashTable = new Hashtable();

            hashTable.Add("ReleaseChip", true);
        }

        gameplaySoundHandlerRef.PlayAudioClip(Globals.AudioClips.FREE_FROM_JAIL);

        // Release is one step. In multiplayer the table set above, with ReleaseChip true, is sent
        // by MoveChip as movingChip.
        MoveChip(1, true);
    }

    /// <summary>
    /// Set the number of next moves foreach chip in the full house slot path for one full roll.
    /// </summary>
    public void SetMovesForFullHousePath()
    {
        diceOneNumber = ValidDiceNumber("First");
        diceTwoNumber = ValidDiceNumber("Second");
        totalDiceNumber = ValidDiceNumber("Total");

        // The chip is selectable when either single die fits; the total alone does not enable it.
        if (diceOneNumber != 0 ||  diceTwoNumber != 0)
        {
            IsValidToMove = true;
        }
        else
        {
            IsValidToMove = false;
        }

        IEnumerable<ChipHandler> chipsInFullHousePath = FindObjectsOfType<ChipHandler>().Where(x => x.typeIs == Globals.isTurn && x.IsValidToMove && !x.IsInHome);
       
        Debug.Log("Chips in full house path are valid to move : " + chipsInFullHousePath.Count());
    }

    /// <summary>
    /// Performs the OnClicked event from the oponents player - Used mulyiplayer game mode.
    /// </summary>
    public void PerformOtherPlayerOnClickEvent()
    {
        OnClicked(false);
    }

    /// <summary>
    /// Performs the opponent player's dialog button press,
    /// or Performs the opponent player's chip's release move press event.
    /// </summary>
    /// <param name="diceNumber">Valid dice number</param>
    /// <param name="buttonObj">Relevant button to which the event have been happened.</param>
    /// <param name="isReleaseMove">True when event is for release move, else false.</param>
    public void PerformOtherPlayerMove(int diceNumber, GameObject buttonObj, bool isReleaseMove)
    {
        if (isReleaseMove)
        {
            // A replayed release is always one step and is not sent again.
            MoveChip(1, false);
        }
        else
        {
            OnDiceNumberClicked(diceNumber, buttonObj, false);
        }
    }

    /// <summary>
    /// Performs the opponent player's chip's capture event.
    /// </summary>
    public void PerformOtherPlayerCaptureMove()
    {
        // A replayed capture neither sets next moves nor sends again.
        CaptureMove(false, false);
    }

    /// <summary>
    /// Go to the chip click event function.
    /// </summary>
    public void ClickOnAI_Chip()
    {
        OnClicked();
    }

    /// <summary>
    /// Asks the chip to perform move when ai chip available.
    /// </summary>
    /// <param name="selectedDiceNumber"></param>
    public void ClickOnTheAI_ChipDiceNumber(AI_Handler.DiceNumberOptions selectedDiceNumber)
    {
        int diceNumber = 0;
        GameObject buttonObj = null;

        if (selectedDiceNumber == AI_Handler.DiceNumberOptions.DICE_ONE)
        {
            diceNumber = diceOneNumber;
            buttonObj = _diceNumberParent.GetChild(0).gameObject;
        }
        else if (selectedDiceNumber == AI_Handler.DiceNumberOptions.DICE_TWO)
        {
            diceNumber = diceTwoNumber;
            buttonObj = _diceNumberParent.GetChild(1).gameObject;
        }
        else if (selectedDiceNumber == AI_Handler.DiceNumberOptions.DICE_TOTAL)
        {
            diceNumber = totalDiceNumber;
            buttonObj = _totalDiceNumberDialogBox.GetChild(0).gameObject;
        }

        // The press goes out with forward left true, so a computer move is sent to other players
        // like a human one.
        OnDiceNumberClicked(diceNumber, buttonObj);
    }

}
