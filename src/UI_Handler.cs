/*
 * Runs the menu scene's UI by switching panels on and off and finding their child widgets by
 * hierarchy path. Shared state lives in Globals: the profile, the game and multiplayer modes, the
 * bet and the private room code. Awake resolves the other managers, and Start caches the labels
 * that Update and the betting handlers depend on. Online play goes play button, then
 * SetBettingPanelDetails, then a Play, Create or Join handler, then ConnectToMutiplayerMode, which
 * spawns the networking prefabs. Results from the profile, gift and leaderboard requests come back
 * through the public HandleUI and Set methods.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Newtonsoft.Json.Linq;

public class UI_Handler : MonoBehaviour
{
    /// <summary>
    /// Assigned in the Inspector. Child widgets are reached with transform.Find paths, so renaming
    /// or moving a child object in a panel breaks every lookup that uses that path.
    /// </summary>
    [SerializeField] GameObject messageBoxPanel;
    [SerializeField] GameObject landingPanel;
    [SerializeField] GameObject loginPanel;
    [SerializeField] GameObject registrationPanel;
    [SerializeField] GameObject mainMenuPanel;
    [SerializeField] GameObject profilePanel;
    [SerializeField] GameObject loadingPanel;
    [SerializeField] GameObject leaderboardPanel;
    [SerializeField] GameObject leaderboardLabelPrefab;
    [SerializeField] GameObject multiplayerStatusPanel;
    [SerializeField] GameObject playerNumberSelectionPanel;
    [SerializeField] GameObject bettingPanel;
    [SerializeField] GameObject shopPanel;
    [SerializeField] GameObject privateTableCodeSharePanel;
    [SerializeField] GameObject privateTableCodeEnterPanel;
    
    /// <summary>
    /// Prefabs copied on each ConnectToMutiplayerMode call that passes the internet check, to start
    /// an online session.
    /// </summary>
    [SerializeField] GameObject mp_connectionHandler;
    [SerializeField] GameObject mp_gamehandler;

    /// <summary>
    /// Set in Start and rewritten every frame by Update from Globals.profileDetails.
    /// </summary>
    private Text coinsLabel;
    private Text gemsLabel;

    // Animator ReferenceS
    private AnimatorManager animManagerRef;

    // Database Manager Reference
    private DatabaseManager databaseManagerRef;

    // SoundHandler Reference
    private SoundHandler soundHandlerRef;

    // Profile Player Reference
    private ProfilePlayer profilePlayerRef;

    // Ads Handler Reference
    private AdMobAdsHandler adMobAdsHandlerRef;

    // Betting Amount Variables
    [SerializeField] int minimumBetAmount;
    /// <summary>
    /// Set to the player's current coin count each time the betting panel is prepared, and used as
    /// the upper bound for the bet stepper.
    /// </summary>
    private int maximumBetAmount;
    
    // Private table Variables
    private int jemAmount;
    private int coinsAmount;

    /// <summary>
    /// Resolves the other managers in Awake so they are already set when Start calls
    /// soundHandlerRef. FindObjectOfType returns the first active instance it finds, or null when
    /// the scene has none.
    /// </summary>
    private void Awake() {

        // Animator Reference
        animManagerRef = FindObjectOfType<AnimatorManager>();

        // Database Manager Reference
        databaseManagerRef = FindObjectOfType<DatabaseManager>();

        // SoundHandler Reference
        soundHandlerRef = FindObjectOfType<SoundHandler>();

        // Profile Player Reference
        profilePlayerRef = FindObjectOfType<ProfilePlayer>();

        // Ads Handler Reference
        adMobAdsHandlerRef = FindObjectOfType<AdMobAdsHandler>();
    }

    /// <summary>
    /// Syncs the username and the settings toggles from Globals and caches the label references.
    /// Update needs coinsLabel and gemsLabel, and every betting handler needs bettingAmountLabel,
    /// so all three must be set here first.
    /// </summary>
    void Start() {

        // Call To send Sound Details Back By Music Setting...
        soundHandlerRef.ToggleMusic();

        coinsLabel = mainMenuPanel.transform.Find("ProfileBlock/HUD/CoinsLabel/Label").GetComponent<Text>();
        gemsLabel = mainMenuPanel.transform.Find("ProfileBlock/HUD/GemsLabel/Label").GetComponent<Text>();
        mainMenuPanel.transform.Find("ProfileBlock/ProfileButton/Label").GetComponent<Text>().text = Globals.profileDetails.Username;
        // Assigning isOn fires the toggle's onValueChanged listeners when the value differs, so
        // any handlers wired to these toggles also run at startup.
        mainMenuPanel.transform.Find("OtherButtonsOptions/SettingsButton/Pnl_Mask/Pnl_Content/MusicToggleButton").GetComponent<Toggle>().isOn = Globals.gameDetails.IsMusic;
        mainMenuPanel.transform.Find("OtherButtonsOptions/SettingsButton/Pnl_Mask/Pnl_Content/SoundToggleButton").GetComponent<Toggle>().isOn = Globals.gameDetails.IsSFX;
        // bettingAmountLabel is declared further down the class, beside the betting methods.
        bettingAmountLabel = bettingPanel.transform.Find("PopUp/Content/SetAmountBlock/AmountLabel").GetComponent<Text>();

        // Resets the mode to DEFAULT each time this component starts; the menu buttons set the
        // real mode before it is read.
        Globals.multiplayerModeIs = Globals.MultiplayerModes.DEFAULT;
    }

    /// <summary>
    /// Polls every frame instead of reacting to changes, so any code that writes
    /// Globals.profileDetails shows up on the next frame.
    /// </summary>
    void Update()
    {
        SetCoinsAndGemsLabels();
    }

    void SetCoinsAndGemsLabels() {

        coinsLabel.text = Globals.profileDetails.Coins.ToString();
        gemsLabel.text = Globals.profileDetails.Gems.ToString();
    }

    /// <summary>
    /// Copies the cached profile into the popup. It runs before the popup opens and again after
    /// HandleUI_AfterGetProfile replaces the cached data.
    /// </summary>
    void SetProfileDetails() {

        var popupDetails = profilePanel.transform.Find("PopUp/PlayerDetails");

        popupDetails.Find("UsernameField/ValueText").GetComponent<Text>().text = Globals.profileDetails.Username;
        popupDetails.Find("EmailField/ValueText").GetComponent<Text>().text = Globals.profileDetails.Email;
        popupDetails.Find("WinsField/ValueText").GetComponent<Text>().text = Globals.profileDetails.Wins.ToString();
        popupDetails.Find("LoseField/ValueText").GetComponent<Text>().text = Globals.profileDetails.Lose.ToString();
        popupDetails.Find("RankField/ValueText").GetComponent<Text>().text = Globals.profileDetails.Rank;

        // Exactly one of these two is active: guests see the login prompt and signed-in players
        // see the logout button.
        profilePanel.transform.Find("PopUp/LogoutButton").gameObject.SetActive(!Globals.IsGuestPlayer);
        profilePanel.transform.Find("PopUp/GetLoggedIn").gameObject.SetActive(Globals.IsGuestPlayer);
    }

    /// <summary>
    /// Delays enabling the Animator on the current player's leaderboard row by one second.
    /// </summary>
    IEnumerator EnableLeaderboardFieldAnimator(Animator _animatorComponent) {
        
        yield return new WaitForSeconds(1.0f);
        _animatorComponent.GetComponent<Animator>().enabled = true;
    }

    /// <summary>
    /// Builds a new guest named from a three-digit suffix, for example Guest417, starting with 1000
    /// coins and 1000 gems, and writes it to the local table.
    /// </summary>
    void CreateGuestUser() {

        string randomName = GetRandomString(3);

        Globals.profileDetails = new PlayerProfile {
            
            Username = "Guest" + randomName,
            UserId = "-",
            Email = "-",
            Rank = "Beginner",
            AccessToken = string.Empty,
            Coins = 1000,
            Gems = 1000,
            Wins = 0,
            Lose = 0
        };

        FindObjectOfType<DatabaseManager>().UpdateTable(Globals.profileDetails);
    }

    /// <summary>
    /// Resets the bet to the minimum and caps it at the player's coins. For example, with a minimum
    /// of 100 and 250 coins, Plus is enabled because 250 is not below 200; with 150 coins it is
    /// disabled. If the player has fewer coins than the minimum, only a message box appears.
    /// </summary>
    void SetBettingPanelDetails() {

        maximumBetAmount = Globals.profileDetails.Coins;
        // This label text is also the stored bet. The other handlers parse the number before the
        // space, so the "N GOLD" format must stay the same.
        bettingAmountLabel.text = minimumBetAmount + " GOLD";

        if(maximumBetAmount >= minimumBetAmount) {

            SetBettingPanelButtons();
            bettingPanel.transform.Find("PopUp/Heading/Text").GetComponent<Text>().text = "Play With " + (Globals.multiplayerModeIs.Equals(Globals.MultiplayerModes.RANDOM_PLAYERS) ? "Random Players" : "Friends");
            // Minus starts disabled because the amount starts at the minimum.
            bettingPanel.transform.Find("PopUp/Content/SetAmountBlock/MinusButton").GetComponent<Button>().interactable = false;
            bettingPanel.transform.Find("PopUp/Content/SetAmountBlock/PlusButton").GetComponent<Button>().interactable = true;

            if (maximumBetAmount < minimumBetAmount * 2) {
                bettingPanel.transform.Find("PopUp/Content/SetAmountBlock/PlusButton").GetComponent<Button>().interactable = false;
            }
            bettingPanel.SetActive(true);
        }
        else {

            ShowMessageBox("In-sufficient gold coins!\nBuy more coins to play.", false);
        }
    }

    /// <summary>
    /// Random mode shows only Play; private table mode shows Join and Create. Any other mode leaves
    /// the buttons as they were.
    /// </summary>
    void SetBettingPanelButtons() {

        if(Globals.multiplayerModeIs.Equals(Globals.MultiplayerModes.RANDOM_PLAYERS)) {
            bettingPanel.transform.Find("PopUp/Content/Buttons_Container/JoinRoomButton").gameObject.SetActive(false);
            bettingPanel.transform.Find("PopUp/Content/Buttons_Container/PlayButton").gameObject.SetActive(true);
            bettingPanel.transform.Find("PopUp/Content/Buttons_Container/CreateRoomButton").gameObject.SetActive(false);
        }
        else if(Globals.multiplayerModeIs.Equals(Globals.MultiplayerModes.PRIVATE_TABLE)) {
            bettingPanel.transform.Find("PopUp/Content/Buttons_Container/JoinRoomButton").gameObject.SetActive(true);
            bettingPanel.transform.Find("PopUp/Content/Buttons_Container/PlayButton").gameObject.SetActive(false);
            bettingPanel.transform.Find("PopUp/Content/Buttons_Container/CreateRoomButton").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Shared by the team-up, play, join-table and start-table handlers. When Globals reports a
    /// connection, it switches to multiplayer, spawns the handler prefabs, clears the player slots
    /// and opens the status popup. Otherwise it only shows the connection-lost message.
    /// </summary>
    void ConnectToMutiplayerMode() {

        if(Globals.IsConnectedToInternet) {

            Globals.gameModeIs = Globals.GameMode.MULTIPLAYER;

            Instantiate(mp_connectionHandler);
            Instantiate(mp_gamehandler);
            ResetTextFields();

            // The popup has four slots, which are the first four children of ConnectedPlayersPop.
            // Each slot is blanked and hidden until ShowMultiplayerGameStatus fills it.
            for(int i = 0; i < 4; i ++) {
                multiplayerStatusPanel.transform.Find("PopUp/ConnectedPlayersPop").GetChild(i).transform.Find("Player/NameLabel").GetComponent<Text>().text = string.Empty;
                multiplayerStatusPanel.transform.Find("PopUp/ConnectedPlayersPop").GetChild(i).transform.Find("Player").gameObject.SetActive(false);
            }
            
            multiplayerStatusPanel.transform.Find("PopUp/ConnectedPlayersPop/AnimatedDice").gameObject.SetActive(true);
            multiplayerStatusPanel.SetActive(true);
        }
        else {
            
            ShowMessageBox(Globals.connectionLostMessage, false);
        }
    }

    /// <summary>
    /// Takes the seconds since the Unix epoch as a digit string with the decimal point removed,
    /// then deletes one random digit per loop pass until length digits remain. For example, a
    /// 12-digit string with length 6 takes six passes. This produces both the guest suffix and the
    /// private room code.
    /// </summary>
    string GetRandomString(int length) {

        var ts = System.DateTime.UtcNow - new System.DateTime(1970, 1, 1);
        string uniqueId = ts.TotalSeconds.ToString().Replace(".", string.Empty);

        int indexTodelete = 0;

        while(uniqueId.Length > length) {
            // Random.Range with ints never returns its upper bound, and the lower bound is 1. So
            // index 0 is never removed, and the result always starts with the timestamp's leading
            // digit.
            indexTodelete = Random.Range(1, uniqueId.Length - length);
            uniqueId = uniqueId.Remove(indexTodelete, 1);
        }

        return uniqueId;
    }

    /// <summary>
    /// Waits two seconds, then starts loading the Gameplay scene asynchronously without waiting for
    /// it to finish.
    /// </summary>
    IEnumerator LoadGameplaySceneCoroutine() {

        yield return new WaitForSeconds(2);
        SceneManager.LoadSceneAsync("Gameplay");
    }

    /// <summary>
    /// Called by name through Invoke in OnPlayAsGuestButtonClicked, so the string there must match
    /// this method name.
    /// </summary>
    void DisableLadingPanelAndEnableMainPanel() {
        
        DisableLoadingPanel();

        landingPanel.SetActive(false);
        mainMenuPanel.SetActive(true);
    }

    // ============================ PUBLIC METHODS ============================ //

    public void ShowMessageBox(string messageString, bool isYesNo) {

        // When isYesNo is true, the Yes and No pair is shown; otherwise only OK is shown. Every
        // caller in this class passes false.
        var popBox = messageBoxPanel.transform.Find("Box");
        popBox.Find("YesButton").gameObject.SetActive(isYesNo);
        popBox.Find("NoButton").gameObject.SetActive(isYesNo);
        popBox.Find("OkButton").gameObject.SetActive(!isYesNo);
        popBox.Find("MessageText").GetComponent<Text>().text = messageString.ToUpper();

        messageBoxPanel.SetActive(true);
    }

    /// <summary>
    /// Hides login and shows the main menu with the cached username, after asking ProfilePlayer and
    /// InGameGifts to fetch fresh data.
    /// </summary>
    public void HandleUI_AfterLoggedIn () {

        loginPanel.SetActive(false);

        profilePlayerRef.GetPlayerProfile();
        
        FindObjectOfType<InGameGifts>().GetInGameGifts();
        mainMenuPanel.transform.Find("ProfileBlock/ProfileButton/Label").GetComponent<Text>().text = Globals.profileDetails.Username;
        mainMenuPanel.SetActive(true);
    }

    public void HandleUI_AfterRegistered () {

        registrationPanel.SetActive(false);
        loginPanel.SetActive(true);
    }

    /// <summary>
    /// A simple logout returns to the landing panel; otherwise the main menu is shown again right
    /// after being hidden.
    /// </summary>
    public void HandleUI_AfterLoggedOut (bool isSimpleLogout) {

        profilePanel.SetActive(false);
        mainMenuPanel.SetActive(false);

        var _panel = isSimpleLogout ? landingPanel : mainMenuPanel;
        _panel.SetActive(true);
    }

    /// <summary>
    /// Requires the keys rank, win, lose, coins and gems. A missing key or a non-numeric value
    /// throws before the new profile is assigned, so Globals.profileDetails stays unchanged.
    /// </summary>
    public void HandleUI_AfterGetProfile (Dictionary<string, object> playerDetails) {

        Debug.Log(string.Format("[ Rank : {0}, Win : {1}, Lose : {2}, Coins : {3}, Gems : {4} ]", playerDetails["rank"], playerDetails["win"], playerDetails["lose"], playerDetails["coins"], playerDetails["gems"]));

        // Keeps the name, id, email and token from the current profile and takes rank and
        // statistics from the server dictionary.
        Globals.profileDetails = new PlayerProfile {
        
            Username = Globals.profileDetails.Username,
            UserId = Globals.profileDetails.UserId,
            Email = Globals.profileDetails.Email,
            AccessToken = Globals.profileDetails.AccessToken,
            Coins = int.Parse(playerDetails["coins"].ToString()),
            Gems = int.Parse(playerDetails["gems"].ToString()),
            Wins = int.Parse(playerDetails["win"].ToString()),
            Lose = int.Parse(playerDetails["lose"].ToString()),
            Rank = playerDetails["rank"].ToString()
        };

        // Saves the new profile locally, fetches gifts again and refreshes the popup text.
        databaseManagerRef.UpdateTable<PlayerProfile>(Globals.profileDetails);
        FindObjectOfType<InGameGifts>().GetInGameGifts();
        SetProfileDetails();
    }

    public void EnableLoadingPanel() {
        
        loadingPanel.SetActive(true);
    }

    public void DisableLoadingPanel() {

        loadingPanel.SetActive(false);
    }

    /// <summary>
    /// Fills the popup from cached data right away, then asks ProfilePlayer for the latest profile.
    /// </summary>
    public void ShowPlayerProfilePanel () {

        SetProfileDetails();
        profilePanel.SetActive(true);

        profilePlayerRef.GetPlayerProfile();
    }

    public void ShowLeaderboardPanel() {

        var fetchedPlayerDetailsPanel = leaderboardPanel.transform.Find("PopUpParent/PopUp/PlayersListPanel");
        // Starts at 1 so child 0 is kept. Destroy is deferred to the end of the frame, so
        // childCount stays the same while the loop runs.
        for (int i = 1; i < fetchedPlayerDetailsPanel.childCount; i ++) {
            Destroy(fetchedPlayerDetailsPanel.GetChild(i).gameObject);
        }
        FindObjectOfType<Leaderboard>().GetLeaderboard();
    }

    /// <summary>
    /// Each call adds one row, so one JObject describes one player. The panel is activated on the
    /// first row.
    /// </summary>
    public void SetLeaderboard(JObject playerDetails) {

        leaderboardPanel.SetActive(true);

        var fetchedPlayerDetailsPanel = leaderboardPanel.transform.Find("PopUpParent/PopUp/PlayersListPanel");
        var leaderboardLabel = Instantiate(leaderboardLabelPrefab, fetchedPlayerDetailsPanel);

        foreach (var detail in playerDetails) {

            // Keys are matched by substring, so any key containing userName fills column 0 and any
            // key containing rankedValue fills column 1.
            if (detail.Key.Contains("userName")) {
                
                leaderboardLabel.transform.GetChild(0).GetComponent<Text>().text = detail.Value.ToString();

                // A case-insensitive name match marks the current player's row: it is painted
                // black and its Animator starts after the delay.
                if (detail.Value.ToString().ToLower().Equals(Globals.profileDetails.Username.ToLower())) {
                    leaderboardLabel.GetComponent<Image>().color = new Color(0,0,0);
                    StartCoroutine(EnableLeaderboardFieldAnimator(leaderboardLabel.GetComponent<Animator>()));
                }
            }
            
            if (detail.Key.Contains("rankedValue")) {
                leaderboardLabel.transform.GetChild(1).GetComponent<Text>().text = detail.Value.ToString();
            }
        }
    }

    public void OnPlayOnlineButtonClicked() {

        Globals.multiplayerModeIs = Globals.MultiplayerModes.RANDOM_PLAYERS;
        SetBettingPanelDetails();
    }

    /// <summary>
    /// Team-up skips the betting panel, so Globals.betAmount keeps whatever value it already held.
    /// </summary>
    public void OnTeamUpButtonClicked() {

        Globals.multiplayerModeIs = Globals.MultiplayerModes.TEAM_UP;
        ConnectToMutiplayerMode();
    }

    public void ShowMultiplayerConnectionStatus(string msg) {

        multiplayerStatusPanel.transform.Find("PopUp/FotterBlock/ConnectionStatusLabel").GetComponent<Text>().text = msg;
    }

    /// <summary>
    /// Redraws all slots from scratch on each call, then fills one slot per player in list order.
    /// With more than four players, GetChild runs past the slots and throws. The null check uses
    /// Unity's overloaded equality, so it also skips updates after the panel object has been
    /// destroyed.
    /// </summary>
    public void ShowMultiplayerGameStatus(PhotonPlayer[] playerList) {
        
        if(multiplayerStatusPanel != null) {

            DisableLoadingPanel();

            for(int i = 0; i < 4; i++) {
                multiplayerStatusPanel.transform.Find("PopUp/ConnectedPlayersPop").GetChild(i).transform.Find("Player/NameLabel").GetComponent<Text>().text = string.Empty;
                multiplayerStatusPanel.transform.Find("PopUp/ConnectedPlayersPop").GetChild(i).transform.Find("Player").gameObject.SetActive(false);
            }

            for(int i = 0; i < playerList.Length; i++) {
                // The local player is found by comparing Photon IDs and is labelled "You" instead
                // of by nickname.
                multiplayerStatusPanel.transform.Find("PopUp/ConnectedPlayersPop").GetChild(i).transform.Find("Player/NameLabel").GetComponent<Text>().text = playerList[i].ID.Equals(PhotonNetwork.player.ID) ? "You" : playerList[i].NickName;
                multiplayerStatusPanel.transform.Find("PopUp/ConnectedPlayersPop").GetChild(i).transform.Find("Player").gameObject.SetActive(true);
            }
        }
    }

    public void ResetTextFields() {

        ShowMultiplayerConnectionStatus(string.Empty);
        ShowTimerText(string.Empty);
    }

    /// <summary>
    /// Does not load a scene here. It hides the banner and requests a rewarded video tagged
    /// TO_PLAY_GAME, while the loading panel stays up.
    /// </summary>
    public void OnPassAndPlayButtonAndAI_ButtonClicked(bool IsAI_Mode) {

        Globals.gameModeIs = IsAI_Mode ? Globals.GameMode.VS_AI : Globals.GameMode.PASS_AND_PLAY;
        EnableLoadingPanel();
        adMobAdsHandlerRef.DestroyBannerAd();
        adMobAdsHandlerRef.REQ_RewardBasedVideoAd(AdMobAdsHandler.RewardedAdRequestMode.TO_PLAY_GAME);
    }

    public void StartLoadGameplaySceneCoroutine() {
        StartCoroutine(LoadGameplaySceneCoroutine());
    }

    public void ShowTimerText(string txt) {
        multiplayerStatusPanel.transform.Find("PopUp/FotterBlock/TimerLabel").GetComponent<Text>().text = txt;
    }

    public void OnSettingsButtonClicked() {
        animManagerRef.ToggleSettingsMenu();
    }

    /// <summary>
    /// Only requests the Photon disconnect; HandleUI_AfterDisconnected clears and closes the status
    /// popup.
    /// </summary>
    public void OnDissconnectButtonClicked() {

        Debug.Log("Disconnect called......");
        PhotonNetwork.Disconnect();
    }

    public void HandleUI_AfterDisconnected() {
        ResetTextFields();
        multiplayerStatusPanel.SetActive(false);
    }

    /// <summary>
    /// Reuses the stored profile when its username contains "Guest", and creates a new guest
    /// otherwise. The main menu appears one second later through Invoke.
    /// </summary>
    public void OnPlayAsGuestButtonClicked() {

        EnableLoadingPanel();

        if(!Globals.profileDetails.Username.Contains("Guest")) {
            CreateGuestUser();
        }

        mainMenuPanel.transform.Find("ProfileBlock/ProfileButton/Label").GetComponent<Text>().text = Globals.profileDetails.Username;

        Invoke("DisableLadingPanelAndEnableMainPanel", 1);
    }

    public void OnPrivateTableButtonClicked() {

        Globals.multiplayerModeIs = Globals.MultiplayerModes.PRIVATE_TABLE;
        SetBettingPanelDetails();
    }

    // Betting Amount METHODS
    Text bettingAmountLabel;

    /// <summary>
    /// Moves the bet by one minimum step within the coin limit. For example, with minimum 100 and
    /// 350 coins: 100, then Plus gives 200, then Plus gives 300 and disables Plus, because 400 is
    /// more than 350.
    /// </summary>
    public void OnBettingAmountButtonsClicked(bool isIncrement) {

        // The current amount is read back from the label text rather than kept in a field.
        int amountValue = int.Parse(bettingAmountLabel.text.Split(' ')[0]);

        if(isIncrement) {

            if((amountValue + minimumBetAmount) <= maximumBetAmount) {
                amountValue += minimumBetAmount;
            }
        }
        else {

            if(amountValue >= minimumBetAmount) {
                amountValue -= minimumBetAmount;
            }
        }

        // Button states are recomputed from the new value. Plus stays usable only if one more step
        // fits the coins, and Minus only while the amount is above the minimum.
        bettingPanel.transform.Find("PopUp/Content/SetAmountBlock/PlusButton").GetComponent<Button>().interactable = (amountValue + minimumBetAmount) <= maximumBetAmount;
        bettingPanel.transform.Find("PopUp/Content/SetAmountBlock/MinusButton").GetComponent<Button>().interactable = amountValue > minimumBetAmount;

        bettingAmountLabel.text = amountValue + " GOLD";
    }

    public void OnPlayButtonClicked() {

        bettingPanel.SetActive(false);
        // Commits the displayed amount as the bet before connecting.
        Globals.betAmount = int.Parse(bettingAmountLabel.text.Split(' ')[0]);
        ConnectToMutiplayerMode();
    }

    // Betting Amount METHODS - ENDS //
    // Private Table METHODS

    Gift giftToAdd;
    /// <summary>
    /// Only switches panels; the entered code is read later in OnJoinPrivateTableButtonClicked.
    /// </summary>
    public void OnJoinRoomButtonClicked() {
        Globals.privateTableModesIs = Globals.PrivateTableModes.JOINING;
        bettingPanel.SetActive(false);
        privateTableCodeEnterPanel.SetActive(true);
    }

    /// <summary>
    /// Stores the bet and a new six-digit room code, and shows them as a shareable string such as
    /// 123456_B500, which OnJoinPrivateTableButtonClicked parses back.
    /// </summary>
    public void OnCreateRoomButtonClicked() {
        Globals.privateTableModesIs = Globals.PrivateTableModes.CREATING;
        Globals.betAmount = int.Parse(bettingAmountLabel.text.Split(' ')[0]);
        Globals.privateRoomCode = GetRandomString(6);
        privateTableCodeSharePanel.transform.Find("PopUp/Content/LabelBox/Label").GetComponent<Text>().text = Globals.privateRoomCode + "_B" + Globals.betAmount;
        privateTableCodeSharePanel.SetActive(true);
        bettingPanel.SetActive(false);
    }

    /// <summary>
    /// Replaces the gift list with one entry for each object in the array, reading gift_name and
    /// gift_counter. It then writes every entry between BeginTransaction and Commit on the local
    /// connection.
    /// </summary>
    public void HandleUI_AfterGetInGameGifts(JArray giftDetails) {
        Globals.giftDetails = new List<GiftDetails>();

        foreach(var t in giftDetails) {
            var detailsObject = t as JObject;

            Globals.giftDetails.Add( new GiftDetails(detailsObject["gift_name"].ToString(), int.Parse(detailsObject["gift_counter"].ToString())));
        }
        databaseManagerRef.dataServiceHandler.connection.BeginTransaction();
        foreach(var detail in Globals.giftDetails) {
            databaseManagerRef.UpdateTable<GiftDetails>(detail);
        }
        databaseManagerRef.dataServiceHandler.connection.Commit();
    }

    public void OnTableCodeShareButtonClicked() {
        
        // Shares the same code_B-bet format that the create handler displays.
        new NativeShare().SetText(Globals.privateRoomCode + "_B" + Globals.betAmount).SetTitle("Share code with your freinds").Share();
    }

    /// <summary>
    /// Parses CODE_B-bet. The room code is the text before the first underscore, and the bet is the
    /// second segment with every B removed. For example, "123456_B500" gives code 123456 and bet
    /// 500. On a parse error, the message box shows and the entry panel stays open.
    /// </summary>
    public void OnJoinPrivateTableButtonClicked() {

        string codeString = privateTableCodeEnterPanel.transform.Find("PopUp/Content/CodeInputField").GetComponent<InputField>().text;

        if(codeString != string.Empty) {

            // CODE FORMAT : CODE_B1000
            if(codeString.Contains("_B")) {

                try {
                    Globals.privateRoomCode = codeString.Split('_')[0];
                    Globals.betAmount = int.Parse(codeString.Split('_')[1].Replace("B", string.Empty));    
                }
                catch {
                    ShowMessageBox("invalid table code.", false);
                    return;
                }

                Debug.Log(" Go JOIN the game with ===> BET : " + Globals.betAmount + " CODE : " + Globals.privateRoomCode);
                privateTableCodeEnterPanel.SetActive(false);
                
                ConnectToMutiplayerMode();                
            }
            else {
                ShowMessageBox("invalid table code.", false);
            }
        }
        else {
            ShowMessageBox("Please enter table code.", false);
        }
    }

    /// <summary>
    /// Uses the code and bet stored by OnCreateRoomButtonClicked.
    /// </summary>
    public void OnStartPrivateTableButtonClicked() {
                
        Debug.Log(" create table with ===> BET : " + Globals.betAmount + " CODE : " + Globals.privateRoomCode);

        privateTableCodeSharePanel.SetActive(false);
        ConnectToMutiplayerMode();
    }

    /// <summary>
    /// Closing either private-table popup reopens the betting panel. That recomputes the limits and
    /// resets the amount to the minimum, or shows the coins message if the player can no longer
    /// afford it.
    /// </summary>
    public void OnPrivateModeCloseButtonClicked() {

        if(privateTableCodeSharePanel.activeInHierarchy) {
            privateTableCodeSharePanel.SetActive(false);
        }

        if(privateTableCodeEnterPanel.activeInHierarchy) {
            privateTableCodeEnterPanel.SetActive(false);
        }

        SetBettingPanelDetails();
    }

    // Private Table METHODS - ENDS

    public void HandleUI_WhenOnlineGameIsStarted() {
        
        // Marks the lobby as complete: hides the banner, covers the screen with the loading panel
        // and stops the dice animation.
        adMobAdsHandlerRef.DestroyBannerAd();
        EnableLoadingPanel();
        multiplayerStatusPanel.transform.Find("PopUp/ConnectedPlayersPop/AnimatedDice").gameObject.SetActive(false);
        ShowMultiplayerConnectionStatus("All Players are conneted! Starting game...");
    }

    public void OnResetDatabaseButtonClicked() {
        databaseManagerRef.ResetLocalDB();
    }

    /// <summary>
    /// Rewarded ads for coins are requested only when Globals reports a connection.
    /// </summary>
    public void OnRewardedVideoAdButtonClicked() {

        if(Globals.IsConnectedToInternet) {
            adMobAdsHandlerRef.REQ_RewardBasedVideoAd(AdMobAdsHandler.RewardedAdRequestMode.TO_GET_COINS);
        }
        else {
            ShowMessageBox(Globals.connectionLostMessage, false);
        }
    }
}
