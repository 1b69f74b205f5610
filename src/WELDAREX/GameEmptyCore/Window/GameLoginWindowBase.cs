/*
 * Base class for login-reward windows. Awake hooks the subclass's handler onto
 * GameManager.LoginTriggered. Claim pays at most one reward per local calendar day, recorded in
 * PlayerPrefs as yyyyMMdd, then saves and closes. These windows stay out of GameWindowManager's
 * main group.
 */
using System;
using UnityEngine;

[Serializable]
public class LoginReward
{
}

public abstract class GameLoginWindowBase<T> : GameWindowBase<T> where T : GameLoginWindowBase<T>
{
    public abstract LoginReward[] LoginRewards { get; }

    protected override bool MainGroupManaged => false;

    protected abstract void LoginTriggered_Ins(int change);

    protected override bool Awake()
    {
        if (!base.Awake())
            return false;
        SingleMono<GameManager>.Instance.LoginTriggered += LoginTriggered_Ins;
        return true;
    }

    public void Claim()
    {
        var today = DateTime.Today.ToString("yyyyMMdd");
        if (PlayerPrefs.GetString("LoginRewardDay") == today)
        {
            SingleMono<ShowInfo>.Instance.Show("今日已领取");
            return;
        }
        PlayerPrefs.SetString("LoginRewardDay", today);
        var sd = SingleMono<GameManager>.Instance.saveData;
        // The reward index cycles with the login streak: with 7 rewards, day 1 takes index 0 and
        // day 8 wraps back to (8 − 1) % 7 = 0. A reward that is not a LoginReward2 pays nothing,
        // but the day is still marked as claimed.
        if (LoginRewards[(sd.ContiueLoginDay - 1) % LoginRewards.Length] is GameLoginWindow.LoginReward2 reward)
        {
            var coinValue = SingletonConfigInResource<GameConfig>.Instance.developDataSet[sd.dLv_coinValue - 1].coinValue;
            sd.MoneyAddWithEffect((ulong)reward.rewardMoneyCount * coinValue, GameD.SaveData.MoneyEffect.FlyMoney,
                new GameD.SaveData.MoneyChangePara { effectCount = 15 });
            if (reward.rewardMoney2 > 0)
                sd.Money2AddWithEffect((ulong)reward.rewardMoney2, GameD.SaveData.MoneyEffect.FlyMoney,
                    new GameD.SaveData.MoneyChangePara { effectCount = reward.rewardMoney2 });
        }
        sd.Save();
        Close();
    }
}
