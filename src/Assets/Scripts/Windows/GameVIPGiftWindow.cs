/*
 * Shows the active VIP card's daily reward and lets the player claim it once per day of year. Show
 * refreshes the labels, and the amounts come from GameShopWindow.GetVipReward. Claiming records
 * today in saveData.VIPClaimLastDay, adds rubies and energy with effects and saves. With no days
 * left, the button becomes a route to the shop window.
 */
using GameD;
using System;
using UnityEngine;
using UnityEngine.UI;

public class GameVIPGiftWindow : GameWindowBase<GameVIPGiftWindow>
{
    public Text RubyText, EnergyText , ClaimText , vipLeftText;
    public Button ClaimButton;
    public Transform rubyEffectPos, energyEffectPos;
    public override void Show ( WindowAniType? effectAni = null )
    {
        base.Show (effectAni);
        FreshInfo ();
    }
    private void FreshInfo ()
    {
        var saveData = SingleMono<GameManager>.Instance.saveData;
        var today = DateTime.Now.DayOfYear;
        // The claimed state compares only the day of year with the last claim day.
        if (saveData.VIPClaimLastDay == today)
        {
            ClaimText.text = "已领取";
        }
        else
        {
            ClaimText.text = "领取";
        }
        int ruby , energy;
        SingleMono<GameShopWindow>.Instance.GetVipReward (out ruby , out energy);
        RubyText.text = string.Format ("X{0}" , ruby);
        EnergyText.text = string.Format ("X{0}" , energy);
        string vipName = "";
        if (saveData.curVIPTypeIndex == 0)
        {
            vipName = "VIP三日卡";
        }
        else if (saveData.curVIPTypeIndex == 1)
        {
            vipName = "VIP七日卡";
        }
        else if (saveData.curVIPTypeIndex == 2)
        {
            vipName = "VIP月卡";
        }
        if (saveData.VIPLeftDay > 0)
        {
            this.vipLeftText.enabled = true;
            this.vipLeftText.text = string.Format ("{0}剩余天数:{1}", vipName, saveData.VIPLeftDay);
        }
        else
        {
            this.vipLeftText.enabled = false;
            // With no days left, the claim label is overridden by the buy prompt, which matches
            // Claim's redirect to the shop.
            ClaimText.text = "购买VIP";
        }
    }
    void Start ()
    {
        ClaimButton.onClick.AddListener (Claim);
    }
    private void Claim ()
    {
        var saveData = SingleMono<GameManager>.Instance.saveData;
        var today = DateTime.Now.DayOfYear;
        // The order of checks is: no active card opens the shop, an earlier claim today shows a
        // notice, and only then is the reward granted.
        if (saveData.VIPLeftDay <= 0)
        {
            Close ();
            GameWindowManager.ShowWindowManaged (SingleMono<GameShopWindow>.Instance);
            return;
        }
        if (saveData.VIPClaimLastDay == today)
        {
            ShowInfo.Instance.Show ("今日已领取");
            return;
        }

        // The claim day is written before the grants. Everything is saved before FreshInfo redraws
        // the claimed label and the window closes.
        saveData.VIPClaimLastDay = today;
        int ruby , energy;
        SingleMono<GameShopWindow>.Instance.GetVipReward (out ruby , out energy);
        saveData.Money2AddWithEffect ((ulong) ruby , GameD.SaveData.MoneyEffect.NormalMoveToRightBottom ,
                                      new SaveData.MoneyChangePara
                                      {
                                          beginPos = rubyEffectPos?.position ,
                                      });
        // Energy is granted in the same way as rubies, starting its effect from energyEffectPos,
        // or from no position if that field is null.
        saveData.EnergyAddWithEffect ((ulong) energy , GameD.SaveData.MoneyEffect.NormalMoveToRightBottom ,
                                      new SaveData.MoneyChangePara
                                      {
                                          beginPos = energyEffectPos?.position ,
                                      });
        saveData.Save ();
        FreshInfo ();
        Close ();
    }
}
