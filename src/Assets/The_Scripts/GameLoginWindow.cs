/*
 * Daily login reward window built on GameLoginWindowBase. Show plays a particle effect and fills
 * in, for each reward day, the coin amount scaled by the current development level's coin value
 * and the second-currency amount. Closing stops emission and opens the VIP gift window while VIP
 * days remain. LoginTriggered_Ins shows the window on a non-zero login change, but on the first
 * login day it defers until the finish window closes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using GameD;

public class GameLoginWindow : GameLoginWindowBase<GameLoginWindow>
{
    public ParticleSystem ps;
    /// <summary>
    /// Indexed in step with showMoneyInfoTexts and showMoney2InfoTexts, which must be at least as
    /// long.
    /// </summary>
    public LoginReward2[] loginReward2s;

    public override LoginReward[] LoginRewards => loginReward2s;//必须按天排序

    [ArrayEx]
    public Text[] showMoneyInfoTexts;
    [ArrayEx]
    public Text[] showMoney2InfoTexts;

    [Serializable]
    public class LoginReward2 : LoginReward
    {
        public int rewardMoneyCount;
        public int rewardMoney2;
    }

    public override void Show(WindowAniType? effectAni = null)
    {
        base.Show(effectAni);
        ps.Play();
        for (int i = 0; i < loginReward2s.Length; i++)
        {
            var item = SingletonConfigInResource<GameConfig>.Instance.developDataSet[SingleMono<GameManager>.Instance.saveData.dLv_coinValue - 1];
            // A rewardMoneyCount of 100 × a coinValue of 50 shows 5000, shortened by
            // NumberToShort.
            showMoneyInfoTexts[i].text = NumberT.NumberToShort((ulong)loginReward2s[i].rewardMoneyCount * item.coinValue);
            if (loginReward2s[i].rewardMoney2 > 0)
            {
                showMoney2InfoTexts[i].text = $"x{loginReward2s[i].rewardMoney2}";
                // Toggling the text's parent shows or hides the whole second-currency slot, which
                // is hidden when the amount is zero.
                showMoney2InfoTexts[i].transform.parent.gameObject.SetActive(true);
            }
            else
            {
                showMoney2InfoTexts[i].transform.parent.gameObject.SetActive(false);
            }
        }
    }

    public override void Close(WindowAniType? effectAni = null)
    {
        base.Close(effectAni);
        // StopEmitting lets particles already alive finish, and passing true stops child systems
        // as well.
        ps.Stop(true, ParticleSystemStopBehavior.StopEmitting);
        if(SingleMono<GameManager>.Instance.saveData.VIPLeftDay>0)
        {
            SingleMono<GameVIPGiftWindow>.Instance.Show();
        }
    }

    protected override void LoginTriggered_Ins(int change)
    {
        // A change of zero shows nothing.
        if (change == 0)
            return;
        //第一次进入游戏，等待打完一关再弹窗
        if (SingleMono<GameManager>.Instance.saveData.ContiueLoginDay != 1)
        {
            Show();
        }
        else
        {
            //第一次登入
            SingleMono<GameFinishWindow>.Instance.CloseCostActions.Add(() =>
            {
                Invoke(nameof(Show), 0.5f);
            });
        }
    }
}
