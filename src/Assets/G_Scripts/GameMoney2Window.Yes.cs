/*
 * Spends Money2 equal to the slider's value, then either pays coins with a flying-money effect or
 * adds energy, and finally saves and closes. Nothing is spent when Money2 is short.
 */
using UnityEngine;

public partial class GameMoney2Window<T>
{
    public void Yes()
    {
        var sd = SingleMono<GameManager>.Instance.saveData;
        var price = (int)slider.value;
        if (sd.Money2 < price)
        {
            SingleMono<ShowInfo>.Instance.Show("钻石不足");
            return;
        }
        sd.Money2 -= price;
        var paras = new GameD.SaveData.MoneyChangePara() { beginPos = effectBeginPos.position, effectCount = 15 };
        if (transMoneyElseEnergy)
        {
            var coinValue = SingletonConfigInResource<GameConfig>.Instance.developDataSet[sd.dLv_coinValue - 1].coinValue;
            // For example, a price of 3 with coinValue 2 pays 3 × 500 × 2 = 3000 coins. The energy
            // branch below gives 5 energy per unit spent, so the same price gives 15.
            sd.MoneyAddWithEffect((ulong)price * 500ul * coinValue, GameD.SaveData.MoneyEffect.FlyMoney, paras);
        }
        else
        {
            sd.Energy += 5 * price;
        }
        sd.Save();
        Close();
    }
}
