/*
 * Runs the mission window, which keeps two configured mission lists: daily missions and all-time
 * missions. In Start it clones one MissionItem row per config entry. It then loops for good,
 * adding one daily online minute every 60 real seconds. It also adds every ruby spent, reported
 * through saveData.Money2Change, to the daily spend. Both counters are saved, and then
 * CheckMissionState runs. That method finds the first unclaimed mission whose progress has reached
 * its target and lights the menu's mission dot and one tab dot. A mission is identified by the
 * string of its type name plus its target value, the same key that MissionItem stores when a
 * reward is claimed.
 */
using DG.Tweening;
using GameD;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
public class GameMissionWindow : GameWindowBase<GameMissionWindow>
{
    /// <summary>
    /// One mission config entry. Its claim key is missionType followed by TargetValue, so two
    /// entries with the same type and target share one claimed state.
    /// </summary>
    [Serializable]
    public class MissionStr
    {
        public enum MissionType
        {
            DayOnlineTime = 1,//在线时长
            DayCostRuby = 2,//消耗钻石
            TotalPassLevel = 20,//通关次数
            DevFireSpeedCount = 21,//射速等级
            DevFireDamageCount = 22,//火力等级
        }
        public enum RewardType
        {
            Money = 0,
            Ruby = 1,
            Energy = 2,
        }
        public MissionType missionType;
        public int TargetValue;
        public RewardType rewardType;
        public int rewardValue;
    }
    protected override bool MainGroupManaged => false;

    /// <summary>
    /// Entries whose rows go into the daily list; entries whose rows go into the all-time list.
    /// </summary>
    public MissionStr[] missionConfigDay;
    public MissionStr[] missionConfigAll;
    public ScrollRect day;
    public ScrollRect all;
    /// <summary>
    /// Template rows. They are hidden in Awake, and each clone is placed under the same parent as
    /// its template.
    /// </summary>
    public MissionItem dayItem;
    public MissionItem allItem;

    /// <summary>
    /// Tab dots. After CheckMissionState at most one of them is active.
    /// </summary>
    [SerializeField] GameObject dayRed;
    [SerializeField] GameObject allRed;

    public override void Show(WindowAniType? effectAni)
    {
        base.Show(effectAni);
        TJGsa.Event(new TJGsa.Param { id = "success" });
        InitScroll();
    }
    public void InitScroll()
    {
        // A normalized position of 1 puts both lists at their top.
        day.verticalNormalizedPosition = all.verticalNormalizedPosition = 1;
    }
    bool isFirest = false;
    protected override bool Awake()
    {
        allItem.gameObject.SetActive(false);
        dayItem.gameObject.SetActive(false);
        // When the handler gets a nonzero argument, it clears the daily minutes, the daily ruby
        // spend and the daily claimed keys. All-time claims are kept.
        SingleMono<GameManager>.Instance.LoginTriggered += ((int c) =>
        {
            if (c != 0)
            {
                var sd = SingleMono<GameManager>.Instance.saveData;
                sd.dayOnlineTime = sd.dayCostRuby = 0;
                sd.claimFinMissionDay.Clear();
            }
        });
        return base.Awake();
    }
    /// <summary>
    /// Builds the rows once, then loops with no exit. Unity stops this coroutine if the GameObject
    /// is deactivated or destroyed.
    /// </summary>
    IEnumerator Start()
    {
        isFirest = false;
        foreach (var item in missionConfigDay)
        {
            CreateMissionItem(item, true);
        }
        foreach (var item in missionConfigAll)
        {
            CreateMissionItem(item, false);
        }
        var sd = SingleMono<GameManager>.Instance.saveData;
        sd.Money2Change += Sd_Money2Change;
        while (true)
        {
            // Realtime waiting ignores Time.timeScale, so minutes keep counting while the game is
            // paused.
            yield return new WaitForSecondsRealtime(60);
            sd.dayOnlineTime++;
            sd.Save();
            CheckMissionState();
        }
    }
    /// <summary>
    /// Only decreases count as spending. The cast truncates toward zero, so a change of -12.7 adds
    /// 12 to dayCostRuby.
    /// </summary>
    private void Sd_Money2Change(float change, SaveData.MoneyEffect arg2, SaveData.MoneyChangePara arg3)
    {
        if (change < 0)
        {
            var sd = SingleMono<GameManager>.Instance.saveData;
            sd.dayCostRuby += (int)(-change);
            sd.Save();
            CheckMissionState();
        }


    }

    /// <summary>
    /// Scans daily configs first and returns on the first ready one. So a ready daily mission shows
    /// only the daily dot, even if an all-time mission is also ready. A key found in either claimed
    /// set is skipped.
    /// </summary>
    public void CheckMissionState()
    {
        for (int i = 0; i < missionConfigDay.Length; i++)
        {
            var sd = SingleMono<GameManager>.Instance.saveData;
            var key = $"{missionConfigDay[i].missionType}{missionConfigDay[i].TargetValue}";
            if (sd.claimFinMissionDay.Contains(key) || sd.claimFinMissionAll.Contains(key)) continue;
            int cur = 0;
            switch (missionConfigDay[i].missionType)
            {
                case MissionStr.MissionType.DayOnlineTime:
                    cur = sd.dayOnlineTime;
                    break;
                case MissionStr.MissionType.DayCostRuby:
                    cur = sd.dayCostRuby;
                    break;
                case MissionStr.MissionType.TotalPassLevel:
                    // Counts passed levels as one less than the current level; curLevel 5 means 4
                    // passes.
                    cur = sd.curLevel - 1;
                    break;
                case MissionStr.MissionType.DevFireSpeedCount:
                    cur = sd.dLv_fireSpeed;
                    break;
                case MissionStr.MissionType.DevFireDamageCount:
                    cur = sd.dLv_fireDamage;
                    break;
                // A type not listed leaves cur at 0, so it counts as reached only when TargetValue
                // is 0 or less.
                default:
                    break;
            }
            if (cur >= missionConfigDay[i].TargetValue)
            {
                MissionCom = true;
                SingleMono<GameMenuWindow>.Instance.ShowMissionRed();
                dayRed.SetActive(true);
                allRed.SetActive(false);
                return;
            }
        }
        for (int i = 0; i < missionConfigAll.Length; i++)
        {
            var sd = SingleMono<GameManager>.Instance.saveData;
            var key = $"{missionConfigAll[i].missionType}{missionConfigAll[i].TargetValue}";
            if (sd.claimFinMissionDay.Contains(key) || sd.claimFinMissionAll.Contains(key)) continue;
            int cur = 0;
            switch (missionConfigAll[i].missionType)
            {
                case MissionStr.MissionType.DayOnlineTime:
                    cur = sd.dayOnlineTime;
                    break;
                case MissionStr.MissionType.DayCostRuby:
                    cur = sd.dayCostRuby;
                    break;
                case MissionStr.MissionType.TotalPassLevel:
                    cur = sd.curLevel - 1;
                    break;
                case MissionStr.MissionType.DevFireSpeedCount:
                    cur = sd.dLv_fireSpeed;
                    break;
                case MissionStr.MissionType.DevFireDamageCount:
                    cur = sd.dLv_fireDamage;
                    break;
                default:
                    break;
            }
            if (cur >= missionConfigAll[i].TargetValue)
            {
                MissionCom = true;
                SingleMono<GameMenuWindow>.Instance.ShowMissionRed();
                dayRed.SetActive(false); allRed.SetActive(true);
                return;
            }
        }
        // Reached only when no unclaimed mission in either list is ready, so all dots are cleared.
        MissionCom = false;
        SingleMono<GameMenuWindow>.Instance.CloseMissionRed();
        dayRed.SetActive(false);
        allRed.SetActive(false);
    }

    /// <summary>
    /// When dayElseAll is true, clones the daily template into the daily list; otherwise it clones
    /// the all-time template. config is assigned before SetActive(true), because activation runs
    /// OnEnable on the row.
    /// </summary>
    MissionItem CreateMissionItem(MissionStr config, bool dayElseAll)
    {
        var item = Instantiate(dayElseAll ? dayItem : allItem, dayElseAll ? dayItem.transform.parent : allItem.transform.parent);
        item.config = config;
        item.gameObject.SetActive(true);
        return item;
    }

    /// <summary>
    /// True when the last CheckMissionState found a ready, unclaimed mission.
    /// </summary>
    public bool MissionCom;
}
