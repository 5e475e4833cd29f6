/*
 * Each frame, stores the attached slider's value, truncated, as the global player count and
 * displays it.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderText : MonoBehaviour
{
    [SerializeField]
    private Text _text;

    void Update()
    {
        Globals.numberOfPlayer = (int)(GetComponent<Slider>().value);
        _text.text = Globals.numberOfPlayer.ToString();
    }
}
