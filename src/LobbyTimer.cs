/*
 * Counts down from timerValue seconds, measured from Awake, and shows the remaining time each
 * frame; when time runs out it starts the game through GameHandler and destroys its own object, so
 * StartGame is reached once.
 */
using UnityEngine;
using UnityEngine.UI;
using PTP_GAMEHANDLER;

public class LobbyTimer : MonoBehaviour
{
	#region Serialized Fields
	[SerializeField]
	private float timerValue;
	[SerializeField]
	private Purpose purpose;
	#endregion
	#region Private Fields
	private float startTime;
	private PTP_GAMEHANDLER.GameHandler gameHandlerRef;
	private UI_Handler uiHandlerRef;
	#endregion
	#region Public Fields
	#region Public Enum
	public enum Purpose
	{
		COUNTDOWN_GAMESTART
	}
	#endregion
	#endregion
	#region Unity Methods
	void Awake () {
		startTime = Time.time;
	}

	void Start()
	{
		uiHandlerRef = FindObjectOfType<UI_Handler>();
		gameHandlerRef = FindObjectOfType<PTP_GAMEHANDLER.GameHandler>();
	}
	void Update () {
		if (Time.time - startTime >= timerValue) {
			gameHandlerRef.StartGame();
			Destroy(this.gameObject);
		}else PerformTask();
	}
	#endregion

	#region Private Methods
	void PerformTask()
	{
		switch (purpose)
		{
			case Purpose.COUNTDOWN_GAMESTART:
			// Remaining time as two-digit seconds and hundredths, e.g. timerValue 10 and 3.25 s
			// elapsed gives "06.75".
			uiHandlerRef.ShowTimerText((timerValue - (Time.time - startTime)).ToString("00.00"));
			break;
		}
	} 
	#endregion
}
