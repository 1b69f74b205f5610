/*
 * Window that trades a rewarded ad for GiveValue units of the second currency. AdsToMoney2 first
 * checks the menu's readiness flag, then either grants at once in Development mode or shows an ad
 * whose reward callback runs Gift. Gift adds the currency with a flying effect, closes the window,
 * restarts the menu's cooldown for this window and logs an analytics event.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameBuyMoney2Window : GameWindowBase<GameBuyMoney2Window>
{
    /// <summary>
    /// Used both as the amount granted and as the number of flying effect icons.
    /// </summary>
    public int GiveValue = 5;
    public Transform effectBeginPos;

    public void AdsToMoney2()
    {
        // Readiness is owned by GameMenuWindow, so a press while it is false shows a message and
        // neither grants nor plays an ad.
        if (!SingleMono<GameMenuWindow>.Instance.AdsBuyMoney2Ready)
        {
            SingleMono<ShowInfo>.Instance.Show("广告没有准备好");
            return;
        }
        if (SingleMono<GameManager>.Instance.runMode == GameD.GameManagerBase<GameManager>.RunMode.Development)
        {
            Gift();
            return;
        }
        TJAds.Param param = new TJAds.Param();
        param.cbi.Add(VELMENEX.DevKit.EventType.发放奖励, Gift);
        param.cbi.Add(VELMENEX.DevKit.EventType.不发奖励, () =>
        {
            SingleMono<ShowInfo>.Instance.Show("广告播放失败");
        });

        // A refused reward or a missing ad only shows a failure message, and Gift never runs.
        param.cbi.Add(VELMENEX.DevKit.EventType.没有广告, () =>
        {
            SingleMono<ShowInfo>.Instance.Show("广告播放失败");
        });
        param.extraAd = true;
        TJAds.ShowReward(param);
    }

    void Gift()
    {
        var savedata = SingleMono<GameManager>.Instance.saveData;
        savedata.Money2AddWithEffect((ulong)GiveValue, GameD.SaveData.MoneyEffect.FlyMoney,
            new GameD.SaveData.MoneyChangePara() { effectCount = GiveValue, beginPos = effectBeginPos.position });
        Close();
        SingleMono<GameMenuWindow>.Instance.OpenBuyMoney2WindowInCd();
        TJGsa.Event("ADDm");
    }

    public override void Show(WindowAniType? effectAni = null)
    {
        base.Show(effectAni);
        TJGsa.Event("ToDem");//广告窗口弹出
    }
}
