/*
 * Shows a filling bar while the Landing scene loads: after one second the load starts with
 * activation held, the bar tracks load progress, and a second later activation is released.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

public class LoadScene : MonoBehaviour {

	#region Private_Fields
	private Image fillingImage;
	private AsyncOperation asyn;
	#endregion

	#region Unity_Functions
	void Start () {
		fillingImage = transform.GetChild(1).GetComponent <Image> ();
		asyn = null;
		StartCoroutine (LoadLandingScene ());
	}


	void FixedUpdate () {
		if (asyn != null && !asyn.allowSceneActivation) {
				fillingImage.fillAmount = asyn.progress;

		}
	}
	#endregion
	#region Coroutines_And_Private_Methods
	IEnumerator LoadLandingScene () {
		yield return new WaitForSeconds (1f);
		asyn = SceneManager.LoadSceneAsync ("Landing");
		asyn.allowSceneActivation = false;
		yield return new WaitForSeconds (1f);
		asyn.allowSceneActivation = true;
		// Progress stops short of 1 while activation is held, so the bar is set full here by hand.
		fillingImage.fillAmount = 1f;
		yield return asyn;
	}
	#endregion
}
