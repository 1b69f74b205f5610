/*
 * Offers a revive during a five-second countdown on unscaled time, paid by a rewarded ad or 3
 * Money2. While countDownPauseWaitAds is set, an ad or purchase window is open and the countdown
 * is frozen. RelivePlayer stops every coroutine so the countdown can no longer end the game. When
 * the countdown expires, the window closes and GameFailReal follows half a real second later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameD;
using VELMENEX.DevKit;
using UnityEngine;
using UnityEngine.UI;
using EventType = VELMENEX.DevKit.EventType;

public class GameReliveWindow : GameWindowBase<GameReliveWindow>
{
    public ParticleSystem particleSystem;
    public Button reliveButton;
    public Button reliveButtonRuby;
    public Image reliveCountDownImg;
    /// <summary>
    /// Set when a failed ruby click opens a purchase window. When that window closes and the click
    /// is replayed, a still-short balance shows the message once without reopening the purchase
    /// flow.
    /// </summary>
    private bool skipAutoBuyRuby = false;
    private bool countDownPauseWaitAds = false;
    private void Start()
    {
        reliveButton.onClick.AddListener(() => Relive());
        reliveButtonRuby.onClick.AddListener(() =>
        {
            var sd = SingleMono<GameManager>.Instance.saveData;
            if (sd.Money2 - 3 < 0)
            {
                SingleMono<ShowInfo>.Instance.Show("钻石不足");

                if (skipAutoBuyRuby)
                {
                    skipAutoBuyRuby = false;
                    return;
                }

                // After the purchase window closes, this resumes the countdown and replays the
                // click, so enough Money2 now completes the revive.
                Action buyFin = () =>
                    {
                        countDownPauseWaitAds = false;
                        reliveButtonRuby.onClick.Invoke();
                    };


                if (SingleMono<GameMenuWindow>.Instance.AdsBuyMoney2Ready)
                {
                    countDownPauseWaitAds = true;
                    skipAutoBuyRuby = true;
                    SingleMono<GameBuyMoney2Window>.Instance.CloseCostActions.Add(buyFin);
                    SingleMono<GameBuyMoney2Window>.Instance.Show();
                }
                else if (SingleMono<GameManager>.Instance.gamePayOn)
                {
                    countDownPauseWaitAds = true;
                    skipAutoBuyRuby = true;
                    SingleMono<GameShopWindow>.Instance.CloseCostActions.Add(buyFin);
                    SingleMono<GameShopWindow>.Instance.spCostClose = () =>
                    {
                        SingleMono<GameShopWindow>.Instance.Close();
                    };
                    SingleMono<GameShopWindow>.Instance.Show(WindowAniType.L2RFade);
                }
            }
            else
            {
                skipAutoBuyRuby = false;
                sd.Money2 -= 3;
                sd.Save();
                RelivePlayer();
            }
        });

    }

    const float countDownDuration = 5;
    public override void Show(WindowAniType? effectAni = null)
    {
        base.Show(effectAni);
        particleSystem.Play();
        countDownPauseWaitAds = false;
        StartCoroutine(CountDownProcess());
        SingleMono<GamePlayingWindow>.Instance.TouchDown();
    }
    public override void Close(WindowAniType? effectAni = null)
    {
        base.Close(effectAni);
        particleSystem.Stop();
    }

    /// <summary>
    /// Fill runs from 1 to 0 over 5 real seconds, so 2 s in it reads 0.6; frames spent paused are
    /// not counted.
    /// </summary>
    IEnumerator CountDownProcess()
    {
        var t = countDownDuration;
        while (t > 0)
        {
            while (countDownPauseWaitAds)
            {
                yield return null;
            }

            yield return null;
            t -= Time.unscaledDeltaTime;
            reliveCountDownImg.fillAmount = t / countDownDuration;
        }
        Close();
        yield return new WaitForSecondsRealtime(0.5f);
        SingleMono<GameManager>.Instance.GameFailReal();
    }
    IEnumerator AdsFailProcess()
    {
        yield return new WaitForSecondsRealtime(2);
        countDownPauseWaitAds = false;
        SingleMono<ShowInfo>.Instance.Show("广告播放失败");
    }
    /// <summary>
    /// Pauses the countdown until an ad callback resumes it; in Development mode the revive happens
    /// at once. The reward callback revives the player. The no-ad callback shows the failure
    /// message, and the close callback shows it only when no reward came first.
    /// </summary>
    public void Relive()
    {
        countDownPauseWaitAds = true;
        if (SingleMono<GameManager>.Instance.runMode == GameManager.RunMode.Development)
        {
            RelivePlayer();
            return;
        }

        var adsFin = false;
        TJAds.Param ap = new TJAds.Param();


        ap.cbi.Add(EventType.发放奖励, () =>
        {
            adsFin = true;
            RelivePlayer();
        });
        ap.cbi.Add(EventType.没有广告, () =>
        {
            countDownPauseWaitAds = false;
            SingleMono<ShowInfo>.Instance.Show("广告播放失败");
        });
        ap.cbi.Add(EventType.关闭, () =>
        {
            countDownPauseWaitAds = false;
            if (!adsFin)
            {
                countDownPauseWaitAds = false;
                SingleMono<ShowInfo>.Instance.Show("广告播放失败");
            }
        });

        ap.extraAd = false;
        TJAds.ShowReward(ap);
    }

    /// <summary>
    /// The player state is set to Game before TouchDown, because TouchDown ignores calls in any
    /// other state. Each revive also uses a relive chance and grants the shield buff.
    /// </summary>
    void RelivePlayer()
    {
        StopAllCoroutines();
        SingleMono<Player>.Instance.DeathReasonShowRelive();
        SingleMono<GameManager>.Instance.leftReliveChance--;
        Close();
        SingleMono<Player>.Instance.activeState = Player.ActiveState.Game;
        SingleMono<GamePlayingWindow>.Instance.TouchDown();
        SingleMono<GamePlayingWindow>.Instance.Buff_shield();
        SingleMono<Player>.Instance.SimulateTouchDown();
        TJGsa.Event("ADRevive");
    }
}
