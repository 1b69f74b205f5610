/*
 * Reward-claim popup that shows the current time-based coin amount and offers a normal claim and a
 * 3X claim. Each button invokes a callback that the caller must assign to claimNormal or claim3X
 * before it is pressed, and then closes the window. The 3X path runs its callback only after a
 * rewarded ad grants the reward, or at once in Development mode.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GameAdsClaimWindow : GameWindowBase<GameAdsClaimWindow>
{

    public System.Action claimNormal, claim3X;
    public Button claimButton;
    public Button claimButton3X;
    [SerializeField] Text coinText;
    /// <summary>
    /// This window is not managed by the base class's main window group.
    /// </summary>
    protected override bool MainGroupManaged => false;
    void Start()
    {

        claimButton.onClick.AddListener(Claim);
        claimButton3X.onClick.AddListener(Claim3X);
    }

    public override void Show(WindowAniType? effectAni = null)
    {
        base.Show(effectAni);

        var manager = SingleMono<GameManager>.Instance;
        coinText.text = NumberT.NumberToShort(manager.TimeMoneyCur, "0.0");
    }

    public void Claim()
    {
        claimNormal();
        Close();
    }

    public void Claim3X()
    {
        // Development mode skips the ad and grants the 3X reward directly.
        if (SingleMono<GameManager>.Instance.runMode == GameD.GameManagerBase<GameManager>.RunMode.Development)
        {
            claim3X();
            Close();
            return;
        }
        TJAds.Param param = new TJAds.Param();
        param.cbi.Add(VELMENEX.DevKit.EventType.发放奖励, () =>
        {
            claim3X();
            Close();
        });
        // A refused reward or a missing ad leaves the window open and only shows a failure
        // message, so the player can try again.
        param.cbi.Add(VELMENEX.DevKit.EventType.不发奖励, () =>
        {
            SingleMono<ShowInfo>.Instance.Show("广告播放失败");
        });

        param.cbi.Add(VELMENEX.DevKit.EventType.没有广告, () =>
        {
            SingleMono<ShowInfo>.Instance.Show("广告播放失败");
        });
        param.extraAd = true;
        TJAds.ShowReward(param);
    }
}
