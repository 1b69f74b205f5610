/*
 * End-of-level window for both won and failed levels. Show switches the win and fail objects,
 * shows how much fruit is left, labels the claim buttons and advances a shared random-gift
 * counter; that counter decides whether this window drives the Claim3X or the ClaimXX control. A
 * press goes through MoneyClaim, which lets only the first press through by way of claimFin.
 * MoneyClaimProcess then pays coins directly, after a rewarded ad, or through the gift wheel.
 * Finally it clears the level's coins, ends the level, returns to the menu and may start
 * level-specific help sequences.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


public class GameFinishWindow : GameWindowBase<GameFinishWindow>
{
    public Image randomGiftProcessImg;
    public GameD.MuteControlActiveState Claim3X, ClaimXX;

    /// <summary>
    /// Only Show calls made while relive chances remain are counted, and the third such call shows
    /// a normal ad and restarts the count.
    /// </summary>
    int adsCountDownMax = 3;
    int adsCountDown;

    public Text leftText;
    public Slider leftSlider;

    [ArrayEx]
    public Text[] textsLevelInfo;
    [ArrayEx]
    public Image[] headsLevelInfo;

    [ArrayEx]
    public GameObject[] FinObjs;
    [ArrayEx]
    public GameObject[] FinAndEnergyGiftObjs;
    [ArrayEx]
    public GameObject[] FailObjs;

    [Header("MoneyClaim")]
    public Button moneyClaimButton;
    public Button moneyClaimButton3X;
    public Button moneyClaimButtonXX;
    public Text moneyClaimButtonText;
    public Text moneyClaimButtonText3X;
    public Transform moneyClaimBeginPos;
    public Transform moneyClaimBeginPos3X;
    /// <summary>
    /// Set by the first claim press so later presses are ignored, and cleared again in Show and
    /// when the reward ad fails.
    /// </summary>
    bool claimFin;
    public Transform energyEffectPosA;
    public int adsInsertEvert = 3;
    /// <summary>
    /// Incremented each time a normal, non-3X claim finishes.
    /// </summary>
    public int enterWindowCount;

    public override void Show(WindowAniType? effectAni = null)
    {
        base.Show(effectAni);
        if (SingleMono<GameManager>.Instance.leftReliveChance > 0)
        {
            adsCountDown++;
            if (adsCountDown >= adsCountDownMax)
            {
                adsCountDown = 0;
                TJAds.ShowNormal();
            }
        }

        FreshLevelInfo();
        moneyClaimButtonText.text = NumberT.NumberToShort(SingleMono<GameManager>.Instance.moneyCurCurLevel);
        moneyClaimButtonText3X.text = NumberT.NumberToShort(SingleMono<GameManager>.Instance.moneyCurCurLevel * 3);
        claimFin = false;
        var fin = SingleMono<GameManager>.Instance.gameFin.Value;
        foreach (var obj in FinObjs)
            obj.SetActive(fin);

        var level = SingleMono<GameManager>.Instance.saveData.curLevel;
        // Takes the last energyLevelInfo entry whose level equals curLevel − 1, and any match
        // shows the energy gift objects; GotEnergyFormEvent uses the same test.
        var data = SingletonConfigInResource<GameConfig>.Instance.energyLevelInfo.LastOrDefault(q => q.level == level - 1);
        foreach (var obj in FinAndEnergyGiftObjs)
            obj.SetActive(data != null);

        foreach (var obj in FailObjs)
            obj.SetActive(!fin);

        Vector2 left = SingleMono<Creater>.Instance.levelLeft;

        // The percentage left is x / y × 100, clamped to 0–100 on a win and to 1–100 on a loss, so
        // a failed level never reads 0%; 3 of 40 left gives 7.5, which formats as "8".
        leftText.text = "剩余水果" + Mathf.Clamp(left.x * 100 / left.y, fin ? 0 : 1, 100).ToString("0") + "%";
        leftSlider.value = Mathf.Clamp01(left.x / left.y);

        StartCoroutine(RandomGiftValueChangeProcess());
    }

    /// <summary>
    /// Counts this visit toward the random gift and picks which claim control this window drives.
    /// After 1.5 s of unscaled time it moves the fill bar from the old fraction to the new one over
    /// 0.5 s; with y = 5 and x going from 2 to 3, the bar goes from 0.4 to 0.6.
    /// </summary>
    IEnumerator RandomGiftValueChangeProcess()
    {
        SingleMono<GameManager>.Instance.RandomGiftProcess.x++;
        var vec = SingleMono<GameManager>.Instance.RandomGiftProcess;
        // Once the count reaches its target, this window stops controlling ClaimXX and controls
        // Claim3X; before that, it is the other way round.
        if (vec.x >= vec.y)
        {
            ClaimXX.control.Remove(this);
            Claim3X.control.Add(this);
        }
        else
        {
            ClaimXX.control.Add(this);
            Claim3X.control.Remove(this);
        }
        yield return new WaitForSecondsRealtime(1.5f);
        var lastValue = (float)(vec.x - 1) / vec.y;
        var value = (float)vec.x / vec.y;
        var t = 0f;
        var during = 0.5f;
        while (t < during)
        {
            yield return null;
            t += Time.unscaledDeltaTime;
            // Lerp clamps its fraction, so the frame where t passes during lands exactly on the
            // new value.
            randomGiftProcessImg.fillAmount = Mathf.Lerp(lastValue, value, t / during);
        }
    }

    void Start()
    {
        moneyClaimButton.onClick.AddListener(() => { MoneyClaim(false); });
        moneyClaimButton3X.onClick.AddListener(() => { MoneyClaim(true); });
        // The XX button also takes the 3X path; MoneyClaimProcess uses the gift counter to decide
        // whether that means triple coins or the gift wheel.
        moneyClaimButtonXX.onClick.AddListener(() => { MoneyClaim(true); });
    }

    public void GotEnergyFormEvent()
    {
        var level = SingleMono<GameManager>.Instance.saveData.curLevel;
        var data = SingletonConfigInResource<GameConfig>.Instance.energyLevelInfo.LastOrDefault(q => q.level == level - 1);
        // Grants 20 energy with 20 flying icons, but only on a won level that has a matching
        // energy entry.
        if (data != null && SingleMono<GameManager>.Instance.gameFin.Value)
        {
            SingleMono<GameManager>.Instance.saveData.EnergyAddWithEffect(20, GameD.SaveData.MoneyEffect.FlyMoney,
                new GameD.SaveData.MoneyChangePara() { beginPos = energyEffectPosA.position, effectCount = 20 });
        }
    }

    public void FreshLevelInfo()
    {
        SingleMono<GameMenuWindow>.Instance.FreshLevelInfoC(textsLevelInfo, headsLevelInfo);
    }


    /// <summary>
    /// Logs analytics for the chosen claim; a 3X press reports a bonus only while the gift counter
    /// is below its target, which is when the press pays triple coins rather than opening the
    /// wheel.
    /// </summary>
    void MoneyClaim(bool claim3X)
    {
        if (claimFin)
            return;
        claimFin = true;
        if (claim3X)
        {
            TJGsa.Event("PassAD3");
            var vec = SingleMono<GameManager>.Instance.RandomGiftProcess;
            if (vec.x < vec.y)
            {
                TJGsa.Bonus(new TJGsa.Param() { source = 3, coin = SingleMono<GameManager>.Instance.moneyCurCurLevel * 3 });
            }
        }
        else
        {
            TJGsa.Event("PassGold");
            TJGsa.Bonus(new TJGsa.Param() { source = 2, coin = SingleMono<GameManager>.Instance.moneyCurCurLevel });
        }
        StartCoroutine(MoneyClaimProcess(claim3X));
    }

    IEnumerator MoneyClaimProcess(bool claim3X)
    {
        // When no coins were earned this level, payment is skipped and the level simply ends.
        if (SingleMono<GameManager>.Instance.moneyCurCurLevel != 0)
        {
            var vec = SingleMono<GameManager>.Instance.RandomGiftProcess;
            bool superFinByAds = false;
            if (!claim3X)
            {
                //直接领取奖励
                SingleMono<GameManager>.Instance.saveData.MoneyAddWithEffect(SingleMono<GameManager>.Instance.moneyCurCurLevel, GameD.SaveData.MoneyEffect.FlyMoney,
                    new GameD.SaveData.MoneyChangePara()
                    {
                        beginPos = moneyClaimBeginPos.position,
                        beginPosIsScreenPos = false,
                        effectCount = 10
                    });
            }
            else
            {
                System.Action success;
                // When the counter has reached its target, success resets the counter's x to 0 and
                // flags the wheel; otherwise success pays triple coins with 30 icons.
                if (vec.x >= vec.y)
                {
                    success = () => { SingleMono<GameManager>.Instance.RandomGiftProcess.x = 0; superFinByAds = true; };
                }
                else
                {
                    //三倍奖励
                    success = () => SingleMono<GameManager>.Instance.saveData.MoneyAddWithEffect(SingleMono<GameManager>.Instance.moneyCurCurLevel * 3, GameD.SaveData.MoneyEffect.FlyMoney,
                        new GameD.SaveData.MoneyChangePara()
                        {
                            beginPos = moneyClaimBeginPos3X.position,
                            beginPosIsScreenPos = false,
                            effectCount = 30
                        });
                }

                if (SingleMono<GameManager>.Instance.runMode == GameD.GameManagerBase<GameManager>.RunMode.Development)
                {
                    success();
                }
                else
                {
                    // adsResult is 0 while waiting, 1 after the reward callback, and −1 when no ad
                    // is available or the ad closes without a reward; the loop below polls it
                    // every frame until it leaves 0.
                    int adsResult = 0;
                    TJAds.Param param = new TJAds.Param();
                    param.cbi.Add(VELMENEX.DevKit.EventType.发放奖励, () =>
                    {
                        success();

                        adsResult = 1;
                    });

                    param.cbi.Add(VELMENEX.DevKit.EventType.没有广告, () =>
                    {
                        adsResult = -1;
                    });

                    param.cbi.Add(VELMENEX.DevKit.EventType.关闭, () =>
                    {
                        // Close can fire after the reward callback, so it must not overwrite a
                        // success.
                        if (adsResult != 1)
                            adsResult = -1;
                    });
                    param.extraAd = true;
                    TJAds.ShowReward(param);

                    while (adsResult == 0)
                    {
                        yield return null;
                    }
                    // On failure the claim is unlocked for another press and the level does not
                    // end.
                    if (adsResult == -1)
                    {
                        SingleMono<ShowInfo>.Instance.Show("播放广告失败");
                        claimFin = false;
                        yield break;
                    }
                }
            }
            // superFinByAds is set only by the wheel's success callback, so the wheel opens only
            // after a granted ad or in Development mode; it runs to completion before the coins
            // are cleared, while the other paths wait 1 s or 2 s of scaled time.
            if (vec.x >= vec.y && claim3X && superFinByAds)
            {
                //转盘
                TJGsa.Event(new TJGsa.Param() { id = "PassLucky" });
                yield return StartCoroutine(SingleMono<GameRandomGiftWindow>.Instance.Process());
            }
            else
                yield return new WaitForSeconds(claim3X ? 2 : 1);
            SingleMono<GameManager>.Instance.moneyCurCurLevel = 0;
        }
        if (!claim3X)
        {
            enterWindowCount++;
        }
        //进入下一关
        SingleMono<Creater>.Instance.LevelEnd();
        SingleMono<GameManager>.Instance.ToMenu();
        yield return new WaitForSecondsRealtime(0.7f);
        SingleMono<GameMenuWindow>.Instance.StartCoroutine(SingleMono<GameMenuWindow>.Instance.NewPlayerHelpProcess());
        if (SingleMono<GameManager>.Instance.gameFin.Value)
        {
            // On a win, curLevel 3 starts the money help, 4 and 5 the simple help, and 6 the third
            // help; other levels get only the general help.
            switch (SingleMono<GameManager>.Instance.saveData.curLevel)
            {
                case 3:
                    SingleMono<GameMenuWindow>.Instance.StartCoroutine(SingleMono<GameMenuWindow>.Instance.NewPlayerHelpProcess_Money());
                    break;
                case 4:
                case 5:
                    SingleMono<GameMenuWindow>.Instance.StartCoroutine(SingleMono<GameMenuWindow>.Instance.NewPlayerHelpProcess_Simple());
                    break;
                case 6:
                    SingleMono<GameMenuWindow>.Instance.StartCoroutine(SingleMono<GameMenuWindow>.Instance.NewPlayerHelpProcess3());
                    break;
            }
        }
    }

}
