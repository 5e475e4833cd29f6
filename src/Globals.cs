/*
 * Holds the game's shared static state: the loaded profile, game and gift records, the chosen
 * mode, team, difficulty and table settings, dice results and whose turn it is, plus the enums
 * these values use. Nothing is instance-based, and every class reads and writes these fields
 * directly, so values persist across scenes until overwritten. GetNextColor walks the colour list
 * in a fixed cycle using a private counter, and the connectivity and guest checks are computed on
 * each read.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Not a MonoBehaviour, and every member is static, so the values live for the whole application
/// run rather than with a scene.
/// </summary>
public class Globals
{
    /// <summary>
    /// In this variable we stores the path we have to move the chip
    /// </summary>
    public static Transform captureMoveTempSlot;

    /// <summary>
    /// In this variable we stores the player's profile data
    /// </summary>
    public static PlayerProfile profileDetails = null;
    /// <summary>
    /// In this variable we stores the game data
    /// </summary>
    public static GameDetails gameDetails = null;

    /// <summary>
    /// In this variable the gift data will be saved
    /// </summary>
    public static List<GiftDetails> giftDetails = null;

    // After the game started players have to keep Internet connection on, If the player Internet connection goes off then the game will terminate with the following message
    public static string connectionLostMessage = "Connection Lost!\nPlease check your Internet connection.";

    /// <summary>
    /// Player will enter this six digits code to play with the opponent in private mode
    /// </summary>
    public static string privateRoomCode = "NONE";

    /// <summary>
    /// This variable stores the very first roll number of one of the dices
    /// Actually the game starts rolling the dices and the player who have the bigger dicenumber will start the game
    /// </summary>
    public static int dice_1Number;

    /// <summary>
    /// Right after first dice roll (dice_1Number), The 2nd dice will be rolled and the result will be stored in this variable
    /// </summary>
    public static int dice_2Number;

    /// <summary>
    /// The player can start the match with 2 player or 4 players
    /// this variable keeps track that how many player will play the game with host
    /// </summary>
    public static int numberOfPlayer = 4;

    /// <summary>
    /// If the game is created for real money then host have to specify the betting amount
    /// </summary>
    public static int betAmount = 50;

    // There are 4 different colors chips which one has the highest dice number tells the game to decides who will start the game and each color has a different turn
    public static List<Globals.ChipColorType> listOfColors = new List<Globals.ChipColorType>()
    {
        Globals.ChipColorType.BLUE,
        Globals.ChipColorType.YELLOW,
        Globals.ChipColorType.GREEN,
        Globals.ChipColorType.RED
    };

    /// <summary>
    /// This variable will make moves from index to index base on green, red, yellow or blue turns.
    /// </summary>
    static int index = 0;

    /// <summary>
    /// We store the dice turn is there or not in this variable
    /// </summary>
    public static ChipColorType isTurn = ChipColorType.DEFAULT;

    /// <summary>
    /// While the game is started we have to store the current turn of the dice in this variable
    /// </summary>
    public static ChipColorType turn = ChipColorType.DEFAULT;

    /// <summary>
    /// The mode the current game is played in
    /// </summary>
    public static GameMode gameModeIs = GameMode.PASS_AND_PLAY;

    /// <summary>
    /// In team up we have two teams (Green and Red, Yellow and Blue)
    /// </summary>
    public static Teams teamIs = Teams.DEFAULT;

    /// <summary>
    /// If gameModeIs is VS_AI, The player can chose three difficulty.
    /// </summary>
    public static AI_DifficultyLevels AI_DifficultyLevelIs;

    /// <summary>
    /// The player can choose which multi player mode he/she wants to host.
    /// </summary>
    public static MultiplayerModes multiplayerModeIs;

    /// <summary>
    /// Yes No confirmation message box while the player trying to quit from game or trying to make a purchase
    /// </summary>
    public static YesNo_MessageBox_Confirmation confirmationType;

    // private game mode (Create and Join)
    public static Globals.PrivateTableModes privateTableModesIs;


    // Audio clips
    public enum AudioClips
    {
        /// <summary>
        /// All enums here except PrivateTableModes and AI_DifficultyLevels begin with DEFAULT at
        /// value zero, so an unset field of those types holds DEFAULT.
        /// </summary>
        DEFAULT,
        CHIP_MOVEMENT,
        DICE_ROLL,
        USE_DOUBLE_SIX_POWERUP,
        USE_EXTRA_TURN_POWERUP,
        GO_TO_JAIL,
        FREE_FROM_JAIL,
        WIN,
        LOSE,
        ENTER_IN_FULL_HOUSE,
        WHEN_MY_TURN
    }

    // In this game player can play with 4 different chips colors
    public enum ChipColorType
    {
        /// <summary>
        /// turn and isTurn both start at DEFAULT, so they hold no colour until assigned.
        /// </summary>
        DEFAULT,
        BLUE,
        YELLOW,
        GREEN,
        /// <summary>
        /// listOfColors holds BLUE, YELLOW, GREEN, RED in this same order, which is the order
        /// GetNextColor hands them out.
        /// </summary>
        RED
    }

    // The player can chose among 3 modes
    public enum GameMode
    {
        DEFAULT,
        PASS_AND_PLAY,
        VS_AI,
        MULTIPLAYER
    }

    public enum GiftShopMode
    {
        DEFAULT,
        ONLY_BUYING,
        BOTH_SENDING_AND_BUYING
    }

    // Multiplayer mode has 3 sub mode
    public enum MultiplayerModes
    {
        /// <summary>
        /// multiplayerModeIs has no initializer, so it reads DEFAULT until a mode is assigned.
        /// </summary>
        DEFAULT,
        RANDOM_PLAYERS,
        TEAM_UP,
        PRIVATE_TABLE
    }

    // PowerUps
    public enum PowerUps
    {
        DEFAULT,
        DOUBLE_SIX_DICE,
        EXTRA_CHANCE
    }

    // Private table has two mode (one is creating and the second one is joining theat game)
    public enum PrivateTableModes
    {
        /// <summary>
        /// CREATING is value zero, so privateTableModesIs reads as CREATING until something assigns
        /// it.
        /// </summary>
        CREATING,
        JOINING
    }

    // The player can select either team A or team B if teamUp mode is selected
    public enum Teams
    {
        DEFAULT,
        TEAM_A,
        TEAM_B
    }

    // In game Yes-No message box
    public enum YesNo_MessageBox_Confirmation
    {
        /// <summary>
        /// confirmationType likewise starts at DEFAULT until assigned.
        /// </summary>
        DEFAULT,
        GO_TO_HOME,
        BUY_GIFT,
        SEND_GIFT,
        ALREADY_LOGGED_IN,
        LOGOUT,
        BUY_COINS
    }

    // if the player select the difficulty
    public enum AI_DifficultyLevels
    {
        /// <summary>
        /// EASY is value zero, so AI_DifficultyLevelIs is EASY until set.
        /// </summary>
        EASY,
        MEDIUM, HARD
    }

    // the method return the next color for chip
    public static ChipColorType GetNextColor
    {
        // Every read advances the shared counter, so reading the property has a side effect:
        // successive reads give BLUE, YELLOW, GREEN, RED, then BLUE again, and a read from any
        // caller moves the cycle for all.
        get
        {
            // After the fourth colour the next game starts again from the first.
            if (index == listOfColors.Count)
                index = 0;

            // The reset happens before indexing, so index equals Count only between reads, and the
            // post-increment returns the current slot and then moves on.
            return listOfColors[index++];
        }
    }

    // the flow if the player has the internet connection or not
    public static bool IsConnectedToInternet
    {
        get
        {
            // Only NotReachable counts as offline, so reachability through carrier data or a local
            // network both read as connected.
            return !(Application.internetReachability == NetworkReachability.NotReachable);
        }
    }

    // This flow checks if the player has played as a guest player or not
    public static bool IsGuestPlayer
    {
        get
        {
            // Needs profileDetails loaded first, and any username containing Guest, matched
            // case-sensitively anywhere in the name, counts as a guest.
            return (profileDetails.Username.Contains("Guest"));
        }
    }
}
