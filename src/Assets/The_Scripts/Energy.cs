/*
 * Shows the saved energy once at Start, as a bar filled to energy over the fixed cap of 100 and as
 * a whole-number label.
 */
using UnityEngine;
using UnityEngine.UI;

public class Energy : MonoBehaviour
{
    public Image processImg;
    public Text processText;
    const int energyMax = 100;
    public void Start()
    {
        FreshShow();
    }
    void FreshShow()
    {
        var save = SingleMono<GameManager>.Instance.saveData;
        // The cast to float keeps the division fractional, so an energy of 45 fills the image to
        // 0.45 rather than 0.
        processImg.fillAmount = save.Energy / (float)energyMax;
        processText.text = save.Energy.ToString("0");
    }
}
