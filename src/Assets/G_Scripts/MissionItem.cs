/*
 * One mission row. On Start it shows the icon for the reward type, the reward amount and the
 * progress text. It then wires a direct claim button and an ad claim button that grants the reward
 * only from the rewarded-ad callback. FinishMission stores the mission key in the daily or
 * all-time claimed set, grants the reward and refreshes the row. After each claim,
 * GameMissionWindow.CheckMissionState recomputes the dots. FreshInfo works out progress the same
 * way the window does. It sets the button state and moves ready rows to the top of the list and
 * claimed rows to the bottom.
 */
using GameD;
using System;
using UnityEngine;
using UnityEngine.UI;

public class MissionItem : MonoBehaviour
{
    /// <summary>
    /// Set by GameMissionWindow.CreateMissionItem before the row is activated; Start and FreshInfo
    /// read it without a null check.
    /// </summary>
    internal GameMissionWindow.MissionStr config;
    [ArrayEx] public Image[] itemIcons;
    public Text rewardCountText;
    public Text info;
    public Button claim;
    public Button adsClaim;
    public GameD.MuteControlActiveState adsCntrol;
    /// <summary>
    /// Set in Start, so OnEnable runs FreshInfo only after the buttons and config have been set up.
    /// </summary>
    bool startFin;
    void Start()
    {
        startFin = true;
        for (int i = 0; i < itemIcons.Length; i++)
        {
            // The icon index matches the RewardType value. For example, Ruby (1) turns on
            // itemIcons[1] only.
            itemIcons[i].enabled = ((int)config.rewardType) == i;
        }
        rewardCountText.text = NumberT.NumberToShort(config.rewardValue, "0.0");
        // Only non-daily mission types add their config to adsCntrol.control here.
        if (config.missionType != GameMissionWindow.MissionStr.MissionType.DayCostRuby && config.missionType != GameMissionWindow.MissionStr.MissionType.DayOnlineTime)
        {
            adsCntrol.control.Add(config);
        }
        FreshInfo();
        claim.onClick.AddListener(() =>
        {
            var sd = SingleMono<GameManager>.Instance.saveData;
            var key = MissionKey;
            // Checks the same two sets as ClaimFin, so an already claimed key shows a message and
            // grants nothing.
            if (sd.claimFinMissionDay.Contains(key) || sd.claimFinMissionAll.Contains(key))
            {
                SingleMono<ShowInfo>.Instance.Show("任务已完成");
            }
            else
            {
                FinishMission(sd, key);
                // Logs the claimed key. Daily types then send a second event carrying their target
                // value.
                TJGsa.Event(new TJGsa.Param { id = "new_everyday", dic = { { "everydaytask", key } } });
                TJGsa.Param param = new TJGsa.Param();
                if (config.missionType == GameMissionWindow.MissionStr.MissionType.DayOnlineTime)
                {
                    param.id = "new_evetaskZX";
                    param.dic.Add("zx", config.TargetValue.ToString());
                    TJGsa.Event(param);
                }
                else if (config.missionType == GameMissionWindow.MissionStr.MissionType.DayCostRuby)
                {
                    param.id = "new_evetaskZS";
                    param.dic.Add("ZS", (config.TargetValue).ToString());
                    TJGsa.Event(param);
                }
                // Refreshes the window's dots now that this key counts as claimed.
                SingleMono<GameMissionWindow>.Instance.CheckMissionState();
            }
        });
        adsClaim.onClick.AddListener(() =>
        {
            var sd = SingleMono<GameManager>.Instance.saveData;
            var key = MissionKey;
            Debug.Log("MissionKey : " + MissionKey);
            TJAds.Param param = new TJAds.Param();
            // The reward is granted only in this callback. sd and key are captured at click time.
            // Both failure callbacks only show a message.
            param.cbi.Add(VELMENEX.DevKit.EventType.发放奖励, () =>
            {
                FinishMission(sd, key);
                TJGsa.Event(new TJGsa.Param { id = "new_everyday", dic = { { "advevetask", key } } });
                TJGsa.Param eventParam = new TJGsa.Param();
                if (config.missionType == GameMissionWindow.MissionStr.MissionType.DayOnlineTime)
                {
                    eventParam.id = "new_evetaskZXad";
                    eventParam.dic.Add("zx", config.TargetValue.ToString());
                    TJGsa.Event(eventParam);
                }
                else if (config.missionType == GameMissionWindow.MissionStr.MissionType.DayCostRuby)
                {
                    eventParam.id = "new_evetaskZS";
                    eventParam.dic.Add("ZS", (config.TargetValue).ToString());
                    TJGsa.Event(eventParam);
                }
                SingleMono<GameMissionWindow>.Instance.CheckMissionState();
            });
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

        });
        // Daily ruby-spend missions hide the ad button, so they can only be claimed directly.
        if (config.missionType == GameMissionWindow.MissionStr.MissionType.DayCostRuby)
        {
            adsClaim.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Daily types go into claimFinMissionDay, which the login reset clears. Other types go into
    /// claimFinMissionAll, which is kept. The reward amount is cast to ulong and granted with an
    /// effect count of 5.
    /// </summary>
    void FinishMission(SaveData2 sd, string key)
    {
        if (config.missionType == GameMissionWindow.MissionStr.MissionType.DayCostRuby || config.missionType == GameMissionWindow.MissionStr.MissionType.DayOnlineTime)
        {
            sd.claimFinMissionDay.Add(key);
        }
        else
        {
            sd.claimFinMissionAll.Add(key);
        }
        switch (config.rewardType)
        {
            case GameMissionWindow.MissionStr.RewardType.Money:
                sd.MoneyAddWithEffect((ulong)config.rewardValue, SaveData.MoneyEffect.ByItem, new SaveData.MoneyChangePara { effectCount = 5 });
                break;
            case GameMissionWindow.MissionStr.RewardType.Ruby:
                sd.Money2AddWithEffect((ulong)config.rewardValue, SaveData.MoneyEffect.ByItem, new SaveData.MoneyChangePara { effectCount = 5 });
                break;
            case GameMissionWindow.MissionStr.RewardType.Energy:
                sd.EnergyAddWithEffect((ulong)config.rewardValue, SaveData.MoneyEffect.ByItem, new SaveData.MoneyChangePara { effectCount = 5 });
                break;
            default:
                break;
        }
        FreshInfo();
    }
    /// <summary>
    /// For example, DayOnlineTime with TargetValue 30 gives the key "DayOnlineTime30", the same
    /// format GameMissionWindow builds.
    /// </summary>
    string MissionKey => $"{config.missionType}{config.TargetValue}";
    bool ClaimFin
    {
        get
        {
            var sd = SingleMono<GameManager>.Instance.saveData;
            var key = MissionKey;
            return sd.claimFinMissionDay.Contains(key) || sd.claimFinMissionAll.Contains(key);
        }
    }
    private void OnEnable()
    {
        if (startFin)
        {
            FreshInfo();
        }
    }
    void FreshInfo()
    {
        string start = "";
        int cur = 0;
        var sd = SingleMono<GameManager>.Instance.saveData;
        switch (config.missionType)
        {
            case GameMissionWindow.MissionStr.MissionType.DayOnlineTime:
                start = $"每日在线{config.TargetValue}分钟";
                cur = sd.dayOnlineTime;
                break;
            case GameMissionWindow.MissionStr.MissionType.DayCostRuby:
                start = $"每日消耗{config.TargetValue}钻石";
                cur = sd.dayCostRuby;
                break;
            case GameMissionWindow.MissionStr.MissionType.TotalPassLevel:
                start = $"成功通关{config.TargetValue}次";
                cur = sd.curLevel - 1;
                break;
            case GameMissionWindow.MissionStr.MissionType.DevFireSpeedCount:
                start = $"主武器射速等级达到{config.TargetValue}";
                cur = sd.dLv_fireSpeed;
                break;
            case GameMissionWindow.MissionStr.MissionType.DevFireDamageCount:
                start = $"主武器火力等级达到{config.TargetValue}";
                cur = sd.dLv_fireDamage;
                break;
            default:
                break;
        }
        // Progress is capped at the target; cur 45 with target 30 shows (30/30).
        info.text = $"{start}\r\n({(cur > config.TargetValue ? config.TargetValue : cur)}/{config.TargetValue})";
        var claimed = ClaimFin;
        // Claimable only when progress has reached the target and the key is not yet claimed.
        claim.interactable = cur >= config.TargetValue && !claimed;
        if (claimed)
        {
            claim.GetComponentInChildren<Text>().text = "已领取";
            // Claimed rows move to the end of their list.
            transform.SetAsLastSibling();
            adsCntrol.control.Add(this);
        }
        else
        {
            claim.GetComponentInChildren<Text>().text = "领取";
            if (claim.interactable)
            {
                // A claimable row scrolls both lists to the top and moves itself first, so it is
                // in view.
                SingleMono<GameMissionWindow>.Instance.InitScroll();
                transform.SetAsFirstSibling();
                adsCntrol.control.Add(this);
            }
            else
            {
                // A row that is neither claimed nor claimable is removed from adsCntrol.control;
                // claimed and claimable rows are added to it.
                adsCntrol.control.Remove(this);
            }
        }
    }
}
