/*
 * Popup that describes the fruit group for the current level, chosen from virusConfigStrs and
 * wrapping around the list. Show fills in the name, info and image, then counts down ten seconds
 * of unscaled time and asks GamePlayingWindow to close it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameFruitInfoWindow : GameWindowBase<GameFruitInfoWindow>
{
    protected override bool MainGroupManaged => false;
    public Text head;
    public Text info;
    public Text countDown;
    public Image img;

    public override void Show(WindowAniType? effectAni = null)
    {
        base.Show(effectAni);
        // Integer division groups levels 0–4 as 0 and 5–9 as 1; with three entries, level 17 gives
        // 3, and 3 % 3 = 0.
        var levelGroup = SingleMono<GameManager>.Instance.saveData.curLevel / 5;
        var strs = SingletonConfigInResource<GameConfig>.Instance.virusConfigStrs;
        var s = strs[levelGroup % strs.Length];
        head.text = s.showName ?? "";
        info.text = s.showInfo ?? "";
        img.sprite = s.img;
        StartCoroutine(Process());
    }

    IEnumerator Process()
    {
        // Shows 10 down to 1, one real second apart, so the countdown is unaffected by time scale.
        int t = 10;
        while (t > 0)
        {
            countDown.text = t.ToString();
            yield return new WaitForSecondsRealtime(1);
            t--;
        }
        SingleMono<GamePlayingWindow>.Instance.CloseFruitInfo();
    }
}
