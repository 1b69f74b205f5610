/*
 * Shows one message at a time in a single Text for showTime seconds. Each Show logs the message,
 * reveals the text and restarts the hide coroutine, so a newer message always gets the full
 * showTime.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ShowInfo : SingleMono<ShowInfo>
{
    public Text text;
    public float showTime = 2;
    Coroutine hideProcess;

    public override SingleMode singleMode => SingleMode.Replace_Old2New;

    protected override bool Awake()
    {
        if (!base.Awake())
            return false;
        text.enabled = false;
        return true;
    }

    public void Show(string info)
    {
        Debug.Log("[ShowInfo] " + info);
        text.text = info;
        text.enabled = true;
        if (hideProcess != null)
            StopCoroutine(hideProcess);
        hideProcess = StartCoroutine(HideProcess());
    }

    IEnumerator HideProcess()
    {
        // Uses real time, so the message still hides while Time.timeScale is 0.
        yield return new WaitForSecondsRealtime(showTime);
        text.enabled = false;
    }
}
