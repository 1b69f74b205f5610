/*
 * Sells two kinds of in-app products, ruby packs and timed VIP cards, whose labels, prices and
 * rewards come from parallel inspector arrays indexed by slot. Start fills each slot's labels and
 * wires its button to Buy. It then queries all pending purchases through VELMENEX.IAP, grants each
 * one and consumes it. Buy either grants at once in development run mode or builds a TJIap product
 * and grants from its reward callback. Grants from Buy and from the query go through SendGifts,
 * which updates saveData and saves it, and the VIP gift window reads the current card's daily
 * reward from GetVipReward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameD;
using VELMENEX;
using UnityEngine;
using UnityEngine.UI;

public class GameShopWindow : GameWindowBase<GameShopWindow>
{
    /// <summary>
    /// Optional one-shot callback for BackToMenu: when set, it runs instead of the return to the
    /// menu and is cleared after it runs.
    /// </summary>
    public Action spCostClose;
    /// <summary>
    /// Ruby pack slots; index i here lines up with money2EffectPos, money2ItemPrice,
    /// money2ItemReward and money2ItemRewardEx, so Start and SendGifts need those arrays to be at
    /// least as long as this one.
    /// </summary>
    [ArrayEx] public Transform[] money2Items;

    [ArrayEx] public Transform[] money2EffectPos;
    /// <summary>
    /// Besides the price label, this also scales the coin effect in SendGifts: a price of 5 spawns
    /// 10 effect items.
    /// </summary>
    public int[] money2ItemPrice;
    public int[] money2ItemReward;
    /// <summary>
    /// Bonus added on top of the base reward when granting; a value of zero hides the bonus label
    /// and adds nothing.
    /// </summary>
    public int[] money2ItemRewardEx;
    protected override bool MainGroupManaged => true;

    public override void Show ( WindowAniType? effectAni = null )
    {
        base.Show (effectAni);
        
        // Reports a Store event with Info set to Show each time the window opens.
        VELMENEX.TJGsa.Event (new TJGsa.Param ()
                       { id = "Store", dic = { ["Info"] = "Show" } });
    }


    public void BackToMenu ()
    {
        // A pending callback takes priority over the menu; nulling it makes the next back press
        // return to the menu.
        if (spCostClose != null)
        {
            spCostClose ();
            spCostClose = null;
        }
        else
        {
            // Sets the menu's playerNotInitGame flag before showing it, then closes the shop with
            // the same right-to-left fade.
            SingleMono<GameMenuWindow>.Instance.playerNotInitGame = true;
            GameWindowManager.ShowWindowManaged (SingleMono<GameMenuWindow>.Instance, false, WindowAniType.R2LFade,
                                                 WindowAniType.R2LFade);
            Close (WindowAniType.R2LFade);
        }
    }

    #region  VIP
    [Header ("VIP")]
    [ArrayEx] public Transform[] VIPItems;
    [ArrayEx] public Transform[] VIPEffectPos;
    public int[] VIPDays;
    public int[] VIPItemsPrice;
    public int[] VIPItemsRewardMoney2;
    public int[] VIPItemsRewardEnergy;
    public Text vipLeftText;

    /// <summary>
    /// Returns the daily reward of the card stored in saveData.curVIPTypeIndex, so that index must
    /// lie within both reward arrays; the lookup does not check whether the card still has days
    /// left.
    /// </summary>
    internal void GetVipReward ( out int ruby , out int energy )
    {
        var saveData = SingleMono<GameManager>.Instance.saveData;
        ruby = this.VIPItemsRewardMoney2[saveData.curVIPTypeIndex];
        energy = this.VIPItemsRewardEnergy[saveData.curVIPTypeIndex];
    }
    #endregion

    void Start ()
    {
        for (var i = 0 ; i < money2Items.Length ; i++)
        {
            var texts = money2Items[i].GetComponentsInChildren<Text>(true);
            // First throws if a slot has no Text named RewardTextEx, RewardText or Price; the true
            // argument also searches inactive children.
            var textEx = texts.First (q => q.name == "RewardTextEx");
            if (money2ItemRewardEx[i] > 0)
            {
                textEx.text = string.Format ("X{0}" , money2ItemRewardEx[i]);
            }
            else
            {
                textEx.enabled = false;
            }
            texts.First (q => q.name == "RewardText").text = string.Format ("钻石X{0}" , money2ItemReward[i]);
            texts.First (q => q.name == "Price").text = string.Format ("¥{0}" , money2ItemPrice[i]);
            // Copies the loop counter so each listener captures its own slot index rather than the
            // final value of i.
            var index = i;
            money2Items[i].GetComponentInChildren<Button>().onClick.AddListener(() => { Buy(true, index); });
        }


        for (var i = 0 ; i < VIPItems.Length ; i++)
        {
            var texts = VIPItems[i].GetComponentsInChildren<Text>(true);
            texts.First (q => q.name == "RewardTextEx").text = string.Format ("X{0}" , VIPItemsRewardEnergy[i]);
            texts.First (q => q.name == "RewardText").text = string.Format ("X{0}" , VIPItemsRewardMoney2[i]);
            texts.First (q => q.name == "Price").text = string.Format ("¥{0}" , VIPItemsPrice[i]);
            var index = i;
            VIPItems[i].GetComponentInChildren<Button>().onClick.AddListener(() => { Buy(false, index); });
        }
        VELMENEX.TJIap.Param param = new TJIap.Param ();
        // On the query's end event, each returned purchase is granted and then passed to Consume.
        param.cbi.Add (VELMENEX.DevKit.EventType.结束 , (List<VELMENEX.IAP.Param> list) => {
            foreach (var query in list)
            {
                Debug.LogError ("Restore = " + query.product.id + "=" + query.product.name);
                // Product names containing day1 go to the menu window's gift routine instead of
                // the shop grant.
                if (query.product.name.Contains("day1"))
                {
                    SingleMono<GameMenuWindow>.Instance.SendGifts ();
                }
                else
                {
                    string name = query.product.name;
                    // Names containing ruby select a ruby pack and all others a VIP card. For
                    // example, vip7 gives rubyElseVIP false and index 1, while a name not listed
                    // keeps index 0.
                    bool rubyElseVIP = name.Contains("ruby");
                    int index = 0;
                    switch (name)
                    {
                        case "ruby3" : index = 0; break;
                        case "ruby5" : index = 1; break;
                        case "ruby10" : index = 2; break;
                        case "ruby20" : index = 3; break;
                        case "vip3" : index = 0; break;
                        case "vip7" : index = 1; break;
                        case "vip30" : index = 2; break;
                    }
                    SendGifts (rubyElseVIP , index);
                }
                VELMENEX.IAP.Api.Consume (query);
            }
        });
        VELMENEX.IAP.Api.QueryAll (param);
        FreshVipInfo ();
    }
    /// <summary>
    /// While VIPLeftDay is positive, shows the current card's name with its remaining days;
    /// otherwise it hides the label. An index outside 0 to 2 leaves the name empty.
    /// </summary>
    private void FreshVipInfo ()
    {
        var saveData = SingleMono<GameManager>.Instance.saveData;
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
            this.vipLeftText.text = string.Format ("{0}剩余天数:{1}" , vipName , saveData.VIPLeftDay);
        }
        else
        {
            this.vipLeftText.enabled = false;
        }
    }
    public void Buy ( bool rubyElseVIP , int index )
    {
        // A VIP card cannot be bought while one still has days left; ruby packs skip this check.
        if (!rubyElseVIP)
        {
            if (SingleMono<GameManager>.Instance.saveData.VIPLeftDay > 0)
            {
                ShowInfo.Instance.Show ("存在已生效的VIP");
                return;
            }
        }

        // Development run mode grants immediately and makes no store call.
        if (SingleMono<GameManager>.Instance.runMode == GameManagerBase<GameManager>.RunMode.Development)
        {
            SendGifts (rubyElseVIP , index);
            return;
        }
        var param = new TJIap.Param ();
        // Id, name and description match the names in Start's restore switch, so both paths map a
        // product to the same slot. An index outside the listed range leaves the product fields as
        // constructed.
        if (rubyElseVIP)
        {
            if (index == 0)
            {
                param.product.id = "ruby3";
                param.product.name = "ruby3";
                param.product.price = 3.00f;
                param.product.description = "ruby3";
            }
            else if (index == 1)
            {
                param.product.id = "ruby5";
                param.product.name = "ruby5";
                param.product.price = 5.00f;
                param.product.description = "ruby5";
            }
            else if (index == 2)
            {
                param.product.id = "ruby10";
                param.product.name = "ruby10";
                param.product.price = 10.00f;
                param.product.description = "ruby10";
            }
            else if (index == 3)
            {
                param.product.id = "ruby20";
                param.product.name = "ruby20";
                param.product.price = 20.00f;
                param.product.description = "ruby20";
            }
        }
        else
        {
            if (index == 0)
            {
                param.product.id = "vip3";
                param.product.name = "vip3";
                param.product.price = 3.00f;
                param.product.description = "vip3";
            }
            else if (index == 1)
            {
                param.product.id = "vip7";
                param.product.name = "vip7";
                param.product.price = 7.00f;
                param.product.description = "vip7";
            }
            else if (index == 2)
            {
                param.product.id = "vip30";
                param.product.name = "vip30";
                param.product.price = 30.00f;
                param.product.description = "vip30";
            }
        }
        // The grant and the ProductBuy event happen only when the reward event fires, not when
        // Purchase is called; the lambda reuses param to report the product name.
        param.cbi.Add (VELMENEX.DevKit.EventType.发放奖励 , () => {
            SendGifts (rubyElseVIP , index);
            VELMENEX.TJGsa.Event (new TJGsa.Param ()
                           { id = "Store", dic = new Dictionary<string, string> { { "ProductBuy", param.product.name } } });
        });
        // The no-reward event only logs; nothing is granted or saved.
        param.cbi.Add (VELMENEX.DevKit.EventType.不发奖励 , () => { Debug.LogError ("支付失败"); });
        TJIap.Purchase (param);
    }

    private void SendGifts ( bool rubyElseVIP , int index )
    {
        // Takes the effect start point from the matching slot array; a null entry yields a null
        // beginPos through the ?. operator.
        Transform effectPostion;
        if (!rubyElseVIP)
        {
            effectPostion = this.VIPEffectPos[index];
        }
        else
        {
            effectPostion = this.money2EffectPos[index];
        }
        var saveData = SingleMono<GameManager>.Instance.saveData;
        if (rubyElseVIP)
        {
            // For example, a reward of 60 with a bonus of 6 adds 66 rubies; the cast to ulong
            // expects the sum to be non-negative.
            var val = money2ItemReward[index] + money2ItemRewardEx[index];
            saveData.Money2AddWithEffect ((ulong) val , GameD.SaveData.MoneyEffect.NormalMoveToRightBottom ,
                                          new SaveData.MoneyChangePara
                                          {
                                              beginPos = effectPostion?.position,
                                              effectCount = money2ItemPrice[index] * 2
                                          });
            ShowInfo.Instance.Show ("获得了钻石");
        }
        else
        {
            // The end day is stored as day of year plus the card length; for example, day 100 with
            // a 7-day card stores 107.
            saveData.VIPEndDay = DateTime.Now.DayOfYear + VIPDays[index];
            saveData.curVIPTypeIndex = index;
            FreshVipInfo ();
            ShowInfo.Instance.Show ("取得了VIP资格");
            SingleMono<GameVIPGiftWindow>.Instance.Show (); //领取VIP礼包
        }
        // A single save after either branch writes the grant to storage before the method returns.
        saveData.Save ();
    }
}
