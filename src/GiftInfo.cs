/*
 * Rolls a 3–10 multiplier on each enable (Random.Range excludes 11) and shows it.
 */
using UnityEngine;
using UnityEngine.UI;


public class GiftInfo : MonoBehaviour
{
    Text text;
    internal int gift;
    private void Awake()
    {
        text = GetComponent<Text>();
    }

    private void OnEnable()
    {
        gift = Random.Range(3, 11);
        text.text = "X" + gift;
    }
}
