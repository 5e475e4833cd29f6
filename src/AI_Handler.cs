/*
 * Drives a computer-controlled player for one chip color, taken from the RollDice component on the
 * same object. Each turn step runs as a coroutine delayed by one second. RollTheDice rolls,
 * CheckForMoves gathers this color's movable chips and picks one, and ClickOnTheDiceNumber picks
 * which die value that chip uses. chipsValidToMove is kept between CheckForMoves and
 * ClickOnTheDiceNumber, so the latter reads the list built by the last check. The difficulty is
 * read once, in Awake, from Globals.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AI_Handler : MonoBehaviour
{
    Globals.AI_DifficultyLevels difficultyLevel;

    RollDice rollDiceRef;

    /// <summary>
    /// Each handle is kept so that its coroutine can stop itself by reference once its delayed
    /// action has run.
    /// </summary>
    IEnumerator clickOnChipCoroutine, rollTheDiceCoroutine, clickOnChipDiceNmberCoroutine;

    ChipHandler[] chipsValidToMove;

    [HideInInspector]
    public enum DiceNumberOptions
    {
        DICE_ONE,
        DICE_TWO,
        DICE_TOTAL
    }
    [HideInInspector]
    public DiceNumberOptions selectedDiceNumberOption;

    /// <summary>
    /// Reads RollDice.typeIs on every access, so chips are always matched against its current
    /// value.
    /// </summary>
    Globals.ChipColorType typeIs
    {
        get
        {
            return GetComponent<RollDice>().typeIs;
        }
    }

    void Awake()
    {
        // Globals.AI_DifficultyLevelIs is sampled only here, so a later change does not reach this
        // instance.
        difficultyLevel = Globals.AI_DifficultyLevelIs;
        rollDiceRef = GetComponent<RollDice>();
    }

    public void RollTheDice()
    {
        rollTheDiceCoroutine = RollDice();
        StartCoroutine(rollTheDiceCoroutine);
        switch (difficultyLevel)
        {
            case Globals.AI_DifficultyLevels.EASY: break;
            case Globals.AI_DifficultyLevels.MEDIUM: break;
            case Globals.AI_DifficultyLevels.HARD: break;
        }
    }

    public void CheckForMoves()
    {
        Debug.Log("Checking moves for AI Chip .. " + name);
        // Filters every ChipHandler in the scene down to movable chips of this player's color,
        // then reverses the order in which they were found.
        chipsValidToMove =
          FindObjectsOfType<ChipHandler>().Where(x => x.IsValidToMove && x.typeIs.Equals(typeIs)).Reverse().ToArray();
        
        // ToArray to use the chips time to time.. 
        // It will re-execute every time when we call it.

        if (chipsValidToMove.Count() > 1)
        {
            Debug.Log("AI More than one chip .... ");

            SelectMoveAccordingToDifficultyLevel();
        }
        else
        {
            Debug.Log("AI only one chip .... ");
            ClickOnTheChip(chipsValidToMove[0]);
        }
    }

    IEnumerator RollDice()
    {
        yield return new WaitForSeconds(1f);
        rollDiceRef.RollTheAIDice();
        StopCoroutine(rollTheDiceCoroutine);
    }

    void SelectMoveAccordingToDifficultyLevel()
    {
        switch (difficultyLevel)
        {
            case Globals.AI_DifficultyLevels.EASY:
                // EASY starts from a uniformly random movable chip. Random.Range with ints
                // excludes the upper bound, so with 3 chips _random is 0, 1 or 2.
                int _random = Random.Range(0, chipsValidToMove.Count());
                ChipHandler toMove = chipsValidToMove[_random];
                // Chips in the full-house path take priority: if any exist, the random pick is
                // replaced by one of them. For example, with 4 movable chips of which 1 is in that
                // path, that one is always moved.
                ChipHandler[] chipsInFullHousePath = chipsValidToMove.Where(x => x.IsInFullHousePath)
                .Reverse().ToArray();
                int chipsInFullHouseCount = chipsInFullHousePath.Count();
                if (chipsInFullHouseCount != 0)
                {
                    Debug.Log(" **** Chips in Full House Path... **** " + chipsInFullHouseCount);
                    _random = chipsInFullHouseCount > 1 ? Random.Range(0, chipsInFullHousePath.Count()) : 0;
                    toMove = chipsInFullHousePath[_random];
                }
                Debug.Log("AI chip seleted to move : " + toMove.name);
                ClickOnTheChip(toMove);
                break;
            case Globals.AI_DifficultyLevels.MEDIUM:
                break;
            case Globals.AI_DifficultyLevels.HARD:
                break;
        }
    }

    void ClickOnTheChip(ChipHandler _chip)
    {
        clickOnChipCoroutine = ChipOnClick(_chip);
        StartCoroutine(clickOnChipCoroutine);
    }

    IEnumerator ChipOnClick(ChipHandler _chip)
    {
        yield return new WaitForSeconds(1f);
        _chip.ClickOnAI_Chip();
        StopCoroutine(clickOnChipCoroutine);
    }

    public void ClickOnTheDiceNumber(ChipHandler _chip)
    {
        List<DiceNumberOptions> afterClick = new List<DiceNumberOptions>();
        // Collects the dice options whose value on the chip is non-zero; a zero value counts as
        // not available.
        if (_chip.diceOneNumber != 0)
            afterClick.Add(DiceNumberOptions.DICE_ONE);
        if (_chip.diceTwoNumber != 0)
            afterClick.Add(DiceNumberOptions.DICE_TWO);
        if (_chip.totalDiceNumber != 0)
            afterClick.Add(DiceNumberOptions.DICE_TOTAL);

        // Picks uniformly among the available options. For example, with DICE_ONE and DICE_TOTAL
        // available, each has a one-in-two chance.
        int _random = afterClick.Count > 1 ? Random.Range(0, afterClick.Count) : 0;
        selectedDiceNumberOption = afterClick[_random];

        // The random choice is overridden with the total when the total is available and either
        // only one chip could move at the last check or this chip is in the full-house path.
        if (afterClick.Contains(DiceNumberOptions.DICE_TOTAL))
        {
            if (chipsValidToMove.Count() == 1 || _chip.IsInFullHousePath)
                selectedDiceNumberOption = DiceNumberOptions.DICE_TOTAL;
        }

        clickOnChipDiceNmberCoroutine = ChipOnDiceNumberClick(_chip);
        StartCoroutine(clickOnChipDiceNmberCoroutine);
    }

    IEnumerator ChipOnDiceNumberClick(ChipHandler _chip)
    {
        // selectedDiceNumberOption is already set and public during this one-second wait; it is
        // passed to the chip only afterwards.
        yield return new WaitForSeconds(1f);
        Debug.Log("Selected Dice Number : " + selectedDiceNumberOption);
        _chip.ClickOnTheAI_ChipDiceNumber(selectedDiceNumberOption);
    }
}
