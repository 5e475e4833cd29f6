/*
 * Shows connection and game status text and, on the first click of the start button, instantiates
 * the connection and game prefabs. Later clicks do nothing while both instances exist.
 * SetGameStatus and SetConnectionStatus append to their labels rather than replace them, and
 * ResetTextFields clears both.
 */
using PTP_GAMEHANDLER;
using UnityEngine;
using UnityEngine.UI;

namespace PTP_UI
{
    public class UIHandler : MonoBehaviour
    {
        #region Getter Setter Functions

        public string SetGameStatus
        {
            set
            {
                // Text is appended only when the label is assigned; otherwise the value is
                // dropped.
                if (gameInformation == null) { return; }
                gameInformation.text += value;
            }
        }
        public string SetConnectionStatus
        {
            set
            {
                if (connectionStatus == null) { return; }
                connectionStatus.text += value;
            }
        }
        #endregion

        [SerializeField]
        Text connectionStatus;
        [SerializeField]
        Text gameInformation;
        [SerializeField]
        Button startGame;
        [SerializeField]
        GameObject connection, game;

        GameObject connectionRef, gameRef;

        private void Start()
        {
            startGame.onClick.AddListener(delegate
            {
                // Creating both prefabs only when neither reference is set keeps repeated clicks
                // from making duplicates.
                if (connectionRef == null && gameRef == null)
                {
                    connectionRef = Instantiate(connection);
                    gameRef = Instantiate(game);
                }
            });
        }

        public void ResetTextFields()
        {
            // Both labels must be assigned here, since this method has no null checks.
            connectionStatus.text = string.Empty;
            gameInformation.text = string.Empty;
        }
    }
}
