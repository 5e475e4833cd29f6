/*
 * Marks a board slot with its colour and links to neighbouring slots; slots named FullHouse also
 * show how many chips they hold on a label.
 */
using UnityEngine;
using UnityEngine.UI;

public class Slot : MonoBehaviour
{
	#region Serialized Fields
	public Transform nextSloat, turnSloat, previousSloat;
	#endregion
	#region Private Fields
	Text chipCountLabel;
	#endregion
	#region Public Fields
	public Globals.ChipColorType typeIs;
	#endregion
	#region Unity Methods
	private void Start()
	{
		if (name.Contains("FullHouse"))
		{
			chipCountLabel = transform.Find("ChipCount/Value").GetComponent<Text>();
		}
	}

	private void Update()
	{
		if (name.Contains("FullHouse") && transform.childCount > 1)
		{
			// The ChipCount label is itself a child, so it is left out of the count; e.g. three
			// children show "2". With only the label present, the text is left unchanged.
			SetChildCount = (transform.childCount - 1).ToString();
		}
	}
	#endregion

	#region Properties
	string SetChildCount { set {
			if (chipCountLabel == null) return;
			chipCountLabel.text = value;
			if (!chipCountLabel.transform.parent.gameObject.activeInHierarchy)
			{
				chipCountLabel.transform.parent.gameObject.SetActive(true);
			}
		} }
	#endregion
}
