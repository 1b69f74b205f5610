/*
 * Daily gift pack sold by in-app purchase. Buy starts a purchase of product day1, or calls
 * SendGifts directly in Development mode. SendGifts grants rubyCount of the second currency and
 * moneyValue coins, each with a flying effect, records the gift as owned through
 * PriceGiftHasAndSave, and then closes the window.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameDayGiftWindow : GameWindowBase<GameDayGiftWindow>
{
    public Transform money2Pos;
    public Transform moneyPos;
    public Text rubyText;
    public Text moneyText;
    public int rubyCount=10;
    public int moneyCount=2500;
    /// <summary>
    /// Coins scale with the coin value of the current development level; dLv_coinValue is 1-based,
    /// so level 1 reads entry 0, and 2500 × a coinValue of 4 gives 10000.
    /// </summary>
    public ulong moneyValue => (ulong)moneyCount * SingletonConfigInResource<GameConfig>.Instance.developDataSet[SingleMono<GameManager>.Instance.saveData.dLv_coinValue - 1].coinValue;
    ulong moneyGift;
    public override void Show(WindowAniType? effectAni = null)
    {
        base.Show(effectAni);
        rubyText.text = string.Format("钻石X{0}", rubyCount);
        moneyText.text = string.Format("X{0}", moneyValue);
        TJGsa.Event("DayGift_Show");
    }

    public void Buy()
    {
        // Development mode skips the store and grants the gifts at once.
        if (SingleMono<GameManager>.Instance.runMode == GameD.GameManagerBase<GameManager>.RunMode.Development)
        {
            SendGifts();
            return;
        }
        TJIap.Param param = new TJIap.Param();
        param.product.id = "day1";
        param.product.name = "day1";
        param.product.price = 1f;
        param.product.description = "day1";

        param.cbi.Add(VELMENEX.DevKit.EventType.发放奖励, () =>
        {
            TJGsa.Event("DayGift_BuySuccess");
            SendGifts();
        });
        param.cbi.Add(VELMENEX.DevKit.EventType.不发奖励, () =>
        {
            // A failed payment only logs an error; nothing is granted and the window stays open.
            Debug.LogError("支付失败");
        });

        TJIap.Purchase(param);
    }

    public void SendGifts()
    {
        var save = SingleMono<GameManager>.Instance.saveData;
        save.Money2AddWithEffect((ulong)rubyCount, GameD.SaveData.MoneyEffect.FlyMoney,
    new GameD.SaveData.MoneyChangePara()
    {
        beginPos = money2Pos?.position,
        effectCount = rubyCount
    });
        // The coin effect always uses 25 icons, whatever the amount.
        save.MoneyAddWithEffect(moneyValue, GameD.SaveData.MoneyEffect.FlyMoney,
            new GameD.SaveData.MoneyChangePara()
            {
                beginPos = moneyPos?.position,
                effectCount = 25
            });
        save.PriceGiftHasAndSave(Names.Day1);
        Close();
    }
}
