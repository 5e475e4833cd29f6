/*
 * Every frame, rebuilds the chip count of each container under MultipleChipsSlotDialogBox, hides
 * empty containers, and shows the back image and indicator only while some container holds chips.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class MultipleChipHandler : MonoBehaviour
{
	#region Private Fields
	Transform multipleChipsDialogBox,
	multipleChipsIndicator,
	dialogBoxBackImage;
	Dictionary<string, int> multipleChipsContainers;
	int childCount;
	#endregion

	#region Unity Methods
	void Start()
	{
		multipleChipsDialogBox = this.transform.Find("MultipleChipsSlotDialogBox");
		dialogBoxBackImage = this.transform.Find("DialogBoxImg");
		multipleChipsIndicator = this.transform.Find("MultipleChipIndicator");
		multipleChipsContainers = new Dictionary<string, int>();
	}

	#endregion

	#region Private Methods
	void Update()
	{
		EnableDialogBox();
	}

	void EnableDialogBox()
	{
		for (int i = 0; i < multipleChipsDialogBox.childCount; i++)
		{
			childCount = multipleChipsDialogBox.GetChild(i).childCount;
			multipleChipsContainers.Add(multipleChipsDialogBox.GetChild(i).name, childCount);
			multipleChipsDialogBox.GetChild(i).gameObject.SetActive(childCount == 0 ? false : true);
		}
		
		bool hideBubbleTexts = multipleChipsContainers.Values.ToList().TrueForAll(x => x.Equals(0));
		dialogBoxBackImage.gameObject.SetActive(!hideBubbleTexts);
		multipleChipsIndicator.gameObject.SetActive(!hideBubbleTexts);

		foreach (var item in multipleChipsContainers)
		{
			bool hasChips = item.Value > 0;
			// Indicator children are matched to containers by position: the entry's index in the
			// dictionary's enumeration picks the indicator child, so both are expected in the same
			// order.
			multipleChipsIndicator.GetChild(multipleChipsContainers.ToList().IndexOf(item)).gameObject.SetActive(hasChips);
		}

		// Cleared so the next frame's rebuild starts empty.
		multipleChipsContainers.Clear();
	}
	#endregion
}
