/*
 * Drives the in-match screen: Awake looks up the game, sound and shared UI handlers once, Update
 * refreshes the gem and coin labels every frame, and the pause, home, gift and power-up buttons
 * hand off to the game handler or a shared message box. The gem checks also run every frame, so a
 * power-up button whose cost is above the current gems is turned off whatever a toggle call set.
 * ShowResult fills the result panel once per match, records a win or a loss with the game handler,
 * plays a sound and stops the game handler's coroutines. Once that panel is active, no more
 * turn-bonus or message labels appear. Player names are read from the text label beside each
 * colour's dice, found by searching the scene.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameUI_Handler : MonoBehaviour
{
    [SerializeField]
    private GameObject pausePanel, winningPanel, turnBonusLabel, messageBoxPanel, messageLabel, HUD_Panel, doubleSixPowerUpIndicator, extraChancePowerUpIndicator, shopPanel, loadingPanel;
    [SerializeField]
    private Transform inGameEffectsParent;
    [SerializeField]
    private Sprite[] playerIconBG;
    /// <summary>
    /// Built in Start from playerIconBG in the order blue, yellow, green, red, so the array needs
    /// at least four sprites; the result panel looks up each finishing colour here.
    /// </summary>
    private Dictionary<Globals.ChipColorType, Sprite> playerIconBGs_Dic;

    private GameHandler gameHandlerRef;
    private SoundHandler soundHandlerRef;

    private IEnumerator animatePowerUpCoroutine;
    private GameplaySoundHandler gameplaySoundHandlerRef;
    private Gift giftToSend;
    private Globals.ChipColorType playerToSend ;
    private int jemAmount, coinsAmount;
    CommonUI_Handler commonUI_HandlerRef;


    /// <summary>
    /// Hidden from the Inspector because Awake finds both buttons by path under the HUD panel's
    /// BlockSecond child; if those children are renamed, Find returns null and the GetComponent
    /// call throws.
    /// </summary>
    [HideInInspector]
    public Button doubleSixDiceButton, extraChanceButton;
    /// <summary>
    /// Awake runs before any Start in the scene, so other objects can use the two power-up button
    /// references from their own Start.
    /// </summary>
    private void Awake()
    {
        gameHandlerRef = FindObjectOfType<GameHandler>();
        soundHandlerRef = FindObjectOfType<SoundHandler>();
        gameplaySoundHandlerRef = FindObjectOfType<GameplaySoundHandler>();
        commonUI_HandlerRef = FindObjectOfType<CommonUI_Handler>();

        doubleSixDiceButton = HUD_Panel.transform.Find("BlockSecond/DoubleSixButton").GetComponent<Button>();
        extraChanceButton = HUD_Panel.transform.Find("BlockSecond/ExtraChanceButton").GetComponent<Button>();
    }
    private void Start()
    {
        soundHandlerRef.ToggleMusic();
        SetPausePanelValues();
        playerIconBGs_Dic = new Dictionary<Globals.ChipColorType, Sprite>(){
            {Globals.ChipColorType.BLUE, playerIconBG[0]},
            {Globals.ChipColorType.YELLOW, playerIconBG[1]},
            {Globals.ChipColorType.GREEN, playerIconBG[2]},
            {Globals.ChipColorType.RED, playerIconBG[3]}
        };
    }
    /// <summary>
    /// Polls every frame instead of reacting to changes, so gem and coin counts changed anywhere
    /// show up within one frame.
    /// </summary>
    private void Update()
    {
        SetHUD_PanelValues();
    }
    public void OnPauseButtonClicked()
    {
        pausePanel.SetActive(true);
        // Opening both activates the panel and clears IsHidden; resume only sets IsHidden back to
        // true and does not deactivate the panel here.
        pausePanel.transform.Find("PopUp").GetComponent<Animator>().SetBool("IsHidden", false);
    }
    public void OnResumeButtonClicked()
    {
        pausePanel.transform.Find("PopUp").GetComponent<Animator>().SetBool("IsHidden", true);
    }
    public void OnHomeButtonClicked()
    {
        // The global confirmation type is set before the Yes/No box opens; the box itself only
        // sets text and button visibility.
        Globals.confirmationType = Globals.YesNo_MessageBox_Confirmation.GO_TO_HOME;
        ShowMessageBox("are you sure?", true);
    }
    public void ShowResult(List<Globals.ChipColorType> playerPositions)
    {
        // Guard so that a second call after the panel is shown doesn't count another win or loss.
        if (!winningPanel.activeInHierarchy)
        {
            winningPanel.transform.Find("WinningPopUp/PlayersListPanel/FirstPosition/UsernameText").GetComponent<Text>().text = GetPlayerName(playerPositions[0]);
            winningPanel.transform.Find("WinningPopUp/PlayersListPanel/FirstPosition/ProfileImageBG").GetComponent<Image>().sprite = playerIconBGs_Dic[playerPositions[0]];
            // This device's player ("You" against the bots, else the profile username, ignoring
            // case) wins when listed first; in team up every listed colour is on the winning team.
            string myName = Globals.gameModeIs == Globals.GameMode.VS_AI ? "You" : Globals.profileDetails.Username;
            // Take uses the whole list in team up and only the first entry otherwise; e.g. with
            // positions [RED, BLUE] outside team up, only RED's label is compared, so a local
            // player on BLUE loses.
            bool isWinner = playerPositions.Take(Globals.multiplayerModeIs.Equals(Globals.MultiplayerModes.TEAM_UP) ? playerPositions.Count : 1).Any(x => GetPlayerName(x).ToLower().Equals(myName.ToLower()));
            if (isWinner)
            {
                Debug.Log("I am the WINNER!");
                gameHandlerRef.AddWinningAmount();
            }
            else
            {
                Debug.Log("I am the LOSER!");
                gameHandlerRef.AddInLoseCounter();
            }
            // Starts from the popup's current height; two entries set it to 250 and three to 350,
            // and any other count keeps the height as it is.
            float savedYResizeValue = winningPanel.transform.Find("WinningPopUp").GetComponent<RectTransform>().sizeDelta.y;
            if (playerPositions.Count == 2)
            {
                savedYResizeValue = 250;
            }
            else if (playerPositions.Count == 3)
            {
                savedYResizeValue = 350;
            }
            Vector2 targetSize = new Vector2(winningPanel.transform.Find("WinningPopUp").GetComponent<RectTransform>().sizeDelta.x, savedYResizeValue);
            winningPanel.transform.Find("WinningPopUp").GetComponent<RectTransform>().sizeDelta = targetSize;
            // Row 0 is first place, filled above; rows from index 1 are switched on only up to the
            // number of positions, so leftover rows keep their earlier state. Places show as i +
            // 1, e.g. row 2 reads "3."; in team up the position text is left untouched.
            for (int i = 1; i < playerPositions.Count; i++)
            {
                winningPanel.transform.Find("WinningPopUp/PlayersListPanel").GetChild(i).gameObject.SetActive(true);
                winningPanel.transform.Find("WinningPopUp/PlayersListPanel").GetChild(i).Find("ProfileImageBG").GetComponent<Image>().sprite = playerIconBGs_Dic[playerPositions[i]];
                if (!Globals.multiplayerModeIs.Equals(Globals.MultiplayerModes.TEAM_UP))
                {
                    winningPanel.transform.Find("WinningPopUp/PlayersListPanel").GetChild(i).Find("PositionText").gameObject.SetActive(true);
                    winningPanel.transform.Find("WinningPopUp/PlayersListPanel").GetChild(i).Find("PositionText").GetComponent<Text>().text = (i + 1) + ".";                    
                }
                winningPanel.transform.Find("WinningPopUp/PlayersListPanel").GetChild(i).Find("UsernameText").GetComponent<Text>().text = GetPlayerName(playerPositions[i]);
            }


            // Outside multiplayer the win clip plays whether or not the local player won.
            if (Globals.gameModeIs == Globals.GameMode.MULTIPLAYER)
            {
                if(isWinner)
                {
                    gameplaySoundHandlerRef.PlayAudioClip(Globals.AudioClips.WIN);
                }else
                {
                    gameplaySoundHandlerRef.PlayAudioClip(Globals.AudioClips.LOSE);
                }
            }else
            {
                gameplaySoundHandlerRef.PlayAudioClip(Globals.AudioClips.WIN);
            }

            // Stops every coroutine started on the game handler before the panel appears.
            gameHandlerRef.StopAllCoroutines();
            winningPanel.SetActive(true);            
        }
    }
    /// <summary>
    /// Leaving a multiplayer match before its result also counts as a loss; the result panel has
    /// counted it already.
    /// </summary>
    public void LoadLandingScene()
    {
        if(Globals.gameModeIs == Globals.GameMode.MULTIPLAYER)
        {
            gameHandlerRef.LeaveGame();
            if (!winningPanel.activeInHierarchy) gameHandlerRef.AddInLoseCounter();
        }
        // The loading panel shows at once, while the scene load starts only after the coroutine's
        // two-second wait.
        loadingPanel.SetActive(true);
        StartCoroutine(LoadLandingSceneCoroutine());
    }
    public void ShowTurnBonus()
    {
        // Effects spawn under inGameEffectsParent only while the result panel is hidden; after the
        // match ends they are dropped.
        if (!winningPanel.activeInHierarchy)
        {
            Instantiate(turnBonusLabel, inGameEffectsParent);
        }
    }
    public void ShowMessageLabel(string message)
    {
        if (!winningPanel.activeInHierarchy)
        {
            GameObject labelText = Instantiate(messageLabel, inGameEffectsParent);
            labelText.GetComponent<Text>().text = message;
        }
    }
    public void ShowAlertMessageBox(string message, bool isHomeButton)
    {
        // isHomeButton only changes the Ok label to "Home"; what the button does is not set here.
        ShowMessageBox(message, false, isHomeButton ? "Home" : "Ok");
    }
    public void DisableDiceNumbersDialogBoxes()
    {
        // Searches the whole scene for chips on every call and hides both dice-number dialogs on
        // each one.
        foreach (ChipHandler item in FindObjectsOfType<ChipHandler>())
        {
            item.dialogBox.SetActive(false);
            item.totalDialogBox.SetActive(false);
        }
    }
    public void OnExtraChanceButtonClicked()
    {
        Debug.Log(" Give Extra chance to player..! ");
        gameHandlerRef.UsePowerUp(Globals.PowerUps.EXTRA_CHANCE);

    }
    public void OnDoubleSixButtonClicked()
    {
        Debug.Log(" Show double six on players dice..! ");
        gameHandlerRef.UsePowerUp(Globals.PowerUps.DOUBLE_SIX_DICE);
    }

    /// <summary>
    /// Sets both buttons together and shows the DisableImage overlay whenever a button is not
    /// interactable; it runs no gem check itself, but the next Update applies one.
    /// </summary>
    public void TogglePowerUpButtonsInMultiplayerMode(bool isInteractable)
    {            
        doubleSixDiceButton.interactable = isInteractable;
        doubleSixDiceButton.transform.Find("DisableImage").gameObject.SetActive(!isInteractable);
        extraChanceButton.interactable = isInteractable;
        extraChanceButton.transform.Find("DisableImage").gameObject.SetActive(!isInteractable);

    }

    public void TogglePowerUpButtons(bool isInteractable, bool isBoth)
    {      
        // With isBoth false only the extra-chance button changes; the double-six button keeps its
        // state.
        if(isBoth)  
        {
            doubleSixDiceButton.interactable = isInteractable;
            doubleSixDiceButton.transform.Find("DisableImage").gameObject.SetActive(!isInteractable);
            extraChanceButton.interactable = isInteractable;
            extraChanceButton.transform.Find("DisableImage").gameObject.SetActive(!isInteractable);
        }else
        {
            extraChanceButton.interactable = isInteractable;
            extraChanceButton.transform.Find("DisableImage").gameObject.SetActive(!isInteractable);
        }


        // The gem checks run last so that enabling can't leave an unaffordable button clickable;
        // their return values are ignored.
        IsGemSufficientToConsumePowerUp(Globals.PowerUps.DOUBLE_SIX_DICE);
        IsGemSufficientToConsumePowerUp(Globals.PowerUps.EXTRA_CHANCE);
    }

    /// <summary>
    /// Whatever power-up is passed, both buttons are checked and turned off when unaffordable, and
    /// neither is ever turned back on here. Only the return value depends on the argument: e.g.
    /// with 5 gems, double six costing 10 and extra chance costing 3, only double six is disabled,
    /// and EXTRA_CHANCE returns true.
    /// </summary>
    public bool IsGemSufficientToConsumePowerUp(Globals.PowerUps selectedPowerUp)
    {       
        if (Globals.profileDetails.Gems < gameHandlerRef.doubleSixPowerUpCost)
        {
            doubleSixDiceButton.interactable = false;
            doubleSixDiceButton.transform.Find("DisableImage").gameObject.SetActive(true);
        }
        if (Globals.profileDetails.Gems < gameHandlerRef.extraChancePowerUpCost)
        {
            extraChanceButton.interactable = false;
            extraChanceButton.transform.Find("DisableImage").gameObject.SetActive(true);
        }
        
        return Globals.profileDetails.Gems >= (selectedPowerUp.Equals(Globals.PowerUps.DOUBLE_SIX_DICE)?gameHandlerRef.doubleSixPowerUpCost : gameHandlerRef.extraChancePowerUpCost);
    }

    public void SetJemPriceLabelInPowerUpButtons(Globals.PowerUps consumedPowerUp)
    {
        // Writes the game handler's current cost into the matching button's gem label; any other
        // power-up value changes nothing.
        if (consumedPowerUp.Equals(Globals.PowerUps.DOUBLE_SIX_DICE))
        {      
        Debug.Log(" DOUBLE_SIX_DICE :: "+ gameHandlerRef.doubleSixPowerUpCost);  
            doubleSixDiceButton.transform.Find("Contents/BottomBar/JemBlock/GemLabel/Text").GetComponent<Text>().text = gameHandlerRef.doubleSixPowerUpCost.ToString();
        }
        else if (consumedPowerUp.Equals(Globals.PowerUps.EXTRA_CHANCE))
        {
        Debug.Log(" EXTRA_CHANCE :: "+ gameHandlerRef.extraChancePowerUpCost);  
            extraChanceButton.transform.Find("Contents/BottomBar/JemBlock/GemLabel/Text").GetComponent<Text>().text = gameHandlerRef.extraChancePowerUpCost.ToString();
        }
    }
    public void ShowPowerUpConsumedAnimation(Globals.PowerUps consumedPowerUp)
    {
        GameObject powerUp = null;
        Globals.AudioClips clipToPlay = Globals.AudioClips.DEFAULT;
        // Picks the dice whose colour matches the global turn in multiplayer, or the global isTurn
        // otherwise; the indicator spawns at that dice and is then moved toward the effects
        // parent's origin.
        Transform primaryDiceTransform = FindObjectsOfType<RollDice>().ToList().Find(x => x.typeIs.Equals(Globals.gameModeIs == Globals.GameMode.MULTIPLAYER ? Globals.turn : Globals.isTurn)).transform;

        if (consumedPowerUp.Equals(Globals.PowerUps.DOUBLE_SIX_DICE))
        {
            powerUp = Instantiate(doubleSixPowerUpIndicator, primaryDiceTransform.position, primaryDiceTransform.rotation, inGameEffectsParent);
            clipToPlay = Globals.AudioClips.USE_DOUBLE_SIX_POWERUP;
        }
        else if (consumedPowerUp.Equals(Globals.PowerUps.EXTRA_CHANCE))
        {
            powerUp = Instantiate(extraChancePowerUpIndicator, primaryDiceTransform.position, primaryDiceTransform.rotation, inGameEffectsParent);
            clipToPlay = Globals.AudioClips.USE_EXTRA_TURN_POWERUP;
        }
        PlaySoundClip(clipToPlay);
        // The field is kept so the coroutine can take its own reference and stop itself; starting
        // another overwrites it.
        animatePowerUpCoroutine = AnimatePowerUp(1, powerUp.transform);
        StartCoroutine(animatePowerUpCoroutine);
    }
    private void PlaySoundClip(Globals.AudioClips audioClipName)
    {
        gameplaySoundHandlerRef.PlayAudioClip(audioClipName);
    }
    /// <summary>
    /// Each text lookup by path runs every frame, since Update calls this.
    /// </summary>
    private void SetHUD_PanelValues()
    {
        HUD_Panel.transform.Find("BlockFirst/GemsLabel/Label").GetComponent<Text>().text = Globals.profileDetails.Gems.ToString();
        HUD_Panel.transform.Find("BlockFirst/CoinsLabel/Label").GetComponent<Text>().text = Globals.profileDetails.Coins.ToString();
        IsGemSufficientToConsumePowerUp(Globals.PowerUps.DOUBLE_SIX_DICE);
        IsGemSufficientToConsumePowerUp(Globals.PowerUps.EXTRA_CHANCE);
    }

    public void PlaySoundWhenMyTurn()
    {
        PlaySoundClip(Globals.AudioClips.WHEN_MY_TURN);
    }

    /// <summary>
    /// Stores the chosen colour on the shared UI handler before opening its shop through the
    /// GiftToggle tab.
    /// </summary>
    public void OnGiftBoxButtonClicked(Globals.ChipColorType playerType)
    {
        Globals.confirmationType = Globals.YesNo_MessageBox_Confirmation.SEND_GIFT;
        commonUI_HandlerRef.playerToSendGift = playerType;
        commonUI_HandlerRef.OnShopPanelTogglesClicked("GiftToggle");
    }

    /// <summary>
    /// Yes and No show only for yes/no boxes, Ok only otherwise; the message and the Ok label are
    /// upper-cased, so "are you sure?" shows as "ARE YOU SURE?".
    /// </summary>
    private void ShowMessageBox(string messageString, bool isYesNo, string okButtonLabel = "Ok")
    {
        Transform box = messageBoxPanel.transform.Find("Box");
        box.Find("YesButton").gameObject.SetActive(isYesNo);
        box.Find("NoButton").gameObject.SetActive(isYesNo);
        box.Find("OkButton").gameObject.SetActive(!isYesNo);
        box.Find("OkButton").Find("Text").GetComponent<Text>().text = okButtonLabel.ToUpper();
        box.Find("MessageText").GetComponent<Text>().text = messageString.ToUpper();
        messageBoxPanel.SetActive(true);
    }
    private string GetPlayerName(Globals.ChipColorType color)
    {
        // The first dice found with that colour is used; its parent's NameLabel text is the
        // displayed name, which is what ShowResult compares against "You" or the username.
        RollDice playerDice = FindObjectsOfType<RollDice>().ToList().Find(x => x.typeIs.Equals(color));

        return playerDice.transform.parent.Find("NameLabel").GetComponent<Text>().text;
    }
    private void SetPausePanelValues()
    {
        // Skipped when no game details are loaded, which leaves the toggles at their scene
        // defaults.
        if (Globals.gameDetails != null)
        {
            pausePanel.transform.Find("PopUp/MusicToggleButton").GetComponent<Toggle>().isOn = Globals.gameDetails.IsMusic;
            pausePanel.transform.Find("PopUp/SoundToggleButton").GetComponent<Toggle>().isOn = Globals.gameDetails.IsSFX;
        }
    }
    private IEnumerator AnimatePowerUp(float time, Transform powerUpToAnimate)
    {
        // The field holds this coroutine while it starts; a later power-up overwrites it.
        IEnumerator thisCoroutine = animatePowerUpCoroutine;
        // i is the fraction of time elapsed and also the Lerp factor from the current position, so
        // the motion eases out and lands exactly on zero once i reaches 1; with time 1 at 60
        // frames per second, i grows by about 0.0167 each frame.
        float i = 0f;
        while (i < 1f)
        {
            i += Time.deltaTime / time;
            powerUpToAnimate.localPosition = Vector2.Lerp(powerUpToAnimate.localPosition, Vector2.zero, i);
            yield return null;
        }
        // Waits another time seconds after arriving before stopping.
        yield return new WaitForSeconds(time);
        StopCoroutine(thisCoroutine);
    }
    private IEnumerator LoadLandingSceneCoroutine()
    {
        yield return new WaitForSeconds(2f);
        // The scene is loaded by name, so "Landing" must be in the build settings; the load is
        // started and not awaited.
        SceneManager.LoadSceneAsync("Landing");
    }
}
