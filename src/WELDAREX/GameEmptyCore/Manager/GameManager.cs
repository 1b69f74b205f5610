/*
 * Game-wide controller that owns the save data and audio sources, drives each level from GameBegin
 * to GamePass or a fail path ending in GameEnd, and runs energy regeneration. Start shows the
 * menu, syncs background music to the voice setting, restores the idle-money claim time and starts
 * the energy loop and a delayed idle-money prompt. A level's money is tracked in
 * moneyTotalCurLevel and moneyCurCurLevel and reported through levelMoneyChange. Results feed back
 * into the save: a pass raises curLevel and the difficulty offset, a final fail lowers the offset,
 * and analytics events mark level start, pass and fail.
 */
using GameD;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;




/// <summary>
/// 游戏线程
/// </summary>
public class GameManager : GameD.GameManagerBase<GameManager>
{
    public SaveData2 saveData;

    internal Vector2Int RandomGiftProcess = new Vector2Int(0, 5);

    public DateTime lastClaimTimeMoney;

    internal ulong TimeMoneyCur;

    /// <summary>
    /// Holds the Time.time at which each cooldown-listed clip last played, keyed by clip.
    /// </summary>
    public Dictionary<AudioClip, float> audioPlayCdDic = new Dictionary<AudioClip, float>();

    protected override GameD.SaveData SaveData => saveData;


    [ContextMenu("FreshTimeMoneyClaimTimeFromSave")]
    public void FreshTimeMoneyClaimTimeFromSave()
    {
        // An empty string means no claim has been recorded: now is used and written back in
        // invariant culture, matching the format the Parse below expects.
        if (string.IsNullOrEmpty(saveData.lastClaimTimeMoney))
        {
            lastClaimTimeMoney = DateTime.Now;
            saveData.lastClaimTimeMoney = DateTime.Now.ToString(CultureInfo.InvariantCulture);
        }
        else
        {
            lastClaimTimeMoney = DateTime.Parse(saveData.lastClaimTimeMoney, CultureInfo.InvariantCulture);
        }
    }

    public override void Start()
    {
        base.Start();
        //显示菜单
        GameWindowManager.ShowWindowManaged(SingleMono<GameMenuWindow>.Instance, true, null, WindowAniType.None);
        //背景音乐同步
        saveData.VoiceChange += SaveData_VoiceChange;
        saveData.VoiceOn = saveData.VoiceOn;
        FreshTimeMoneyClaimTimeFromSave();
        StartCoroutine(EnergyBeat());
        StartCoroutine(ShowTimeCoin());
    }

    IEnumerator ShowTimeCoin()
    {
        yield return new WaitForSecondsRealtime(1);
        SingleMono<GameMenuWindow>.Instance.TimeMoneyClaim();
    }

    IEnumerator EnergyBeat()
    {
        yield return null;
        yield return null;
        yield return null;
        // Offline regeneration adds elapsed minutes times minuteRecover, so 30 minutes at 0.2 adds
        // 6 energy; a negative span, when the clock reads earlier than the last online time, adds
        // 1000 instead.
        if (lastOnlineTime != null)
        {
            var timeSpan = DateTime.Now - lastOnlineTime.Value;
            var add = (float)timeSpan.TotalMinutes * SingletonConfigInResource<GameConfig>.Instance.minuteRecover;
            if(add<0)
            {
                add = 1000;
            }
            saveData.Energy += add;
        }
        // After that it loops forever, adding one energy and saving after each full interval; this
        // loop applies no cap.
        while(true)
        {
            yield return StartCoroutine(TickCountDown());
            saveData.Energy += 1;
            saveData.Save();
        }
    }

    /// <summary>
    /// 要等较长时间
    /// </summary>
    /// <returns></returns>
    IEnumerator TickCountDown()
    {
        // Interval length from minuteRecover: 0.2 gives 5:00, while 0.3 gives 3.333 minutes, so 3
        // whole minutes plus 19 seconds, since 0.333 * 60 = 19.99 is truncated.
        var minutes = 1f / SingletonConfigInResource<GameConfig>.Instance.minuteRecover;
        int wholeMinutes = (int)minutes;
        int seconds = (int)(minutes % 1 * 60);
        var all = new TimeSpan(0, wholeMinutes, seconds);
        var reduce = new TimeSpan(0, 0, 1);
        while (all.TotalSeconds>0)
        {
            // The countdown text is shown only while energy is at least one below MaxEnergy;
            // WaitForSecondsRealtime keeps counting even when Time.timeScale is zero.
            SingleMono<GameMenuWindow>.Instance.energyNextText.enabled = saveData.Energy <= SingletonConfigInResource<GameConfig>.Instance.MaxEnergy - 1;
            yield return new WaitForSecondsRealtime(1);
            all -= reduce;
            // Shows the remaining time as minutes and seconds, for example 04:59 after the first
            // second of a 5-minute interval.
            SingleMono<GameMenuWindow>.Instance.energyNextText.text = all.ToString(@"mm\:ss");
        }
    }

    protected override bool Awake()
    {
        if (!base.Awake())
            return false;
        return true;
    }

    public void PlayAudioClipOneShot(AudioClip clip, float volume)
    {
        if (clip == null)
            return;
        if (saveData.VoiceOn)
        {
            //根据cd播放
            var cd = SingletonConfigInResource<GameConfig>.Instance.Voice_cdSet.FirstOrDefault((q) => q.clip == clip);
            if (cd != null)
            {
                if (!audioPlayCdDic.ContainsKey(cd.clip))
                    audioPlayCdDic[cd.clip] = 0;
                if (Time.time - audioPlayCdDic[cd.clip] < cd.cdTime)
                    return;
                else
                    audioPlayCdDic[cd.clip] = Time.time;
            }
            // Unlisted clips skip the cooldown check; nothing plays while VoiceOn is false.
            audioSource.PlayOneShot(clip, volume);
        }
    }

    private void SaveData_VoiceChange()
    {
        if (saveData.VoiceOn)
        {
            audioSourceBgm.Play();
        }
        else
        {
            audioSourceBgm.Stop();
        }
    }

    public event Action<float, SaveData.MoneyEffect, GameD.SaveData.MoneyChangePara> levelMoneyChange;
    public void LevelMoneyAddWithEffect(ulong v, SaveData.MoneyEffect effect= SaveData.MoneyEffect.Default,SaveData.MoneyChangePara paras = null)
    {
        moneyCurCurLevel += v;

        // The ulong amount converts implicitly to float for the event, and a new MoneyChangePara
        // is passed when none is given.
        levelMoneyChange?.Invoke(v, effect,paras != null ? paras : new SaveData.MoneyChangePara());
    }




    public AudioSource audioSource;

    public AudioSource audioSourceBgm;

    /// <summary>
    /// 游戏开始
    /// </summary>
    public void GameBegin()
    {
        // Index of the selected secondary weapon, or -1 when no name matches, sent as a string
        // with the analytics event.
        var star = SingletonConfigInResource<GameConfigWeapon2>.Instance.devStars.FindIndex((q) => q.weaponName == saveData.curSelectWeapon2);
        TJGsa.Event(new TJGsa.Param
        {
            id = "Weapon2",
            dic = { ["PlayGame"] = star.ToString() }
        });
        TJGsa.Event("GameStart");
        Debug.Log("开始游戏 : level" + SingleMono<GameManager>.Instance.saveData.curLevel);
        TJGsa.LevelStart(new TJGsa.Param
        {
            id = "level" + SingleMono<GameManager>.Instance.saveData.curLevel
        });
        // Per-level resets: one relive chance and the tool item drop budget from
        // toolItem_maxLevelDrop.
        leftReliveChance = 1;
        toolItemDropLeft = SingletonConfigInResource<GameConfig>.Instance.toolItem_maxLevelDrop;
        GameWindowManager.ShowWindowManaged(SingleMono<GamePlayingWindow>.Instance);
        SingleMono<Player>.Instance.LevelBegin();
        SingleMono<Creater>.Instance.LevelBegin();
        SingleMono<GamePlayingWindow>.Instance.FreshLevelInfo();
        SingleMono<GamePlayingWindow>.Instance.FreshLevelProcess(1);
        var saveData2 = SingleMono<GameManager>.Instance.saveData;
        // Level money total is the coin drops for curLevel times the current coin value, so 20
        // drops at 5 give 100; both reads use level minus one and need indexes inside their
        // arrays.
        var paraDrop = SingletonConfigInResource<GameConfig>.Instance.levelDataSet[saveData2.curLevel - 1].coinDropCount;
        var paraValue = SingletonConfigInResource<GameConfig>.Instance.developDataSet[saveData2.dLv_coinValue - 1].coinValue;
        moneyTotalCurLevel = (ulong)paraDrop * paraValue;

        moneyCurCurLevel = 0;
        // Reports zero so listeners start the level from an empty count.
        LevelMoneyAddWithEffect(0);
    }
    internal ulong moneyTotalCurLevel;

    internal ulong moneyCurCurLevel;

    internal int toolItemDropLeft;

    #region Game


    /// <summary>
    /// 回收 标记删除是否进入游戏
    /// </summary>
    internal bool? gameFin;

    internal int gameFailCount;

    internal int gamePassCount;

    internal bool dayGiftShow;

    public void GameEnd()
    {
        TimeEx.RemoveTimeScale(gamePauseControl);

        SingleMono<Player>.Instance.LevelEnd();
        saveData.Save();
        // gameFin must be set before this call because .Value throws on null; a pass is logged for
        // curLevel - 1 because GamePass has already incremented curLevel.
        if (gameFin.Value == true)
        {
            gamePassCount++;
            Debug.Log("游戏通关 : level" + (SingleMono<GameManager>.Instance.saveData.curLevel - 1));
            TJGsa.LevelFinish(new TJGsa.Param
            {
                id = "level" + (SingleMono<GameManager>.Instance.saveData.curLevel - 1)
            });
        }
        else
        {
            gameFailCount++;
            Debug.Log("游戏失败 : level" + (SingleMono<GameManager>.Instance.saveData.curLevel));
            TJGsa.LevelFail(new TJGsa.Param
            {
                id = "level" + (SingleMono<GameManager>.Instance.saveData.curLevel)
            });
        }
    }
    /// <summary>
    /// Key object passed to TimeEx.RemoveTimeScale in GameEnd.
    /// </summary>
    public object gamePauseControl = new object();

    /// <summary>
    /// 角色死亡
    /// </summary>
    public void GameFail()
    {
        StartCoroutine(GameFailProcess());
    }
    IEnumerator GameFailProcess()
    {
        SingleMono<GamePlayingWindow>.Instance.pauseMask.enabled = false;
        yield return StartCoroutine(SingleMono<Player>.Instance.DeathReasonShow());
        //死亡复活？
        if(leftReliveChance>0)
        {
            SingleMono<GameReliveWindow>.Instance.Show();
            yield break;
        }
        GameFailReal();
    }
    internal int leftReliveChance = 1;
    public void GameFailReal()
    {
        StartCoroutine(GameFailRealProcess());
    }

    IEnumerator GameFailRealProcess()
    {
        //显示遗物
        yield return StartCoroutine(SingleMono<Player>.Instance.DeathReasonShowDeathProcess());
        yield return new WaitForSecondsRealtime(1);

        // The setter clamps the lowered offset, and gameFin = false makes GameEnd log a fail.
        saveData.HardLvOffsetHP -= SingletonConfigInResource<GameConfig>.Instance.HardLevelOffset_failReduce;
        gameFin = false;
        GameWindowManager.ShowWindowManaged(SingleMono<GameFinishWindow>.Instance);
        GameEnd();
    }

    /// <summary>
    /// 游戏过关
    /// </summary>
    public void GamePass()
    {
        gameFin = true;
        saveData.HardLvOffsetHP += SingletonConfigInResource<GameConfig>.Instance.HardLevelOffset_passLevelAdd;
        // A pass raises the offset to at least 1, so 0.8 + 0.1 = 0.9 becomes 1.
        if (saveData.HardLvOffsetHP < 1)
        {
            saveData.HardLvOffsetHP = 1;
        }
        // Incremented and saved before GameEnd, which is why GameEnd reports curLevel - 1.
        SingleMono<GameManager>.Instance.saveData.curLevel++;
        SingleMono<GameManager>.Instance.saveData.Save();
        GameEnd();
        StartCoroutine(GamePassProcess());
    }

    IEnumerator GamePassProcess()
    {
        // The finish window appears after 0.7 real-time seconds, unaffected by time scale.
        yield return new WaitForSecondsRealtime(0.7f);
        GameWindowManager.ShowWindowManaged(SingleMono<GameFinishWindow>.Instance);
    }
    #endregion

    /// <summary>
    /// 进入菜单页面
    /// </summary>
    public void ToMenu()
    {
        GameWindowManager.ShowWindowManaged(SingleMono<GameMenuWindow>.Instance);
        SingleMono<GameBac>.Instance.OnGameMenu();

        if (saveData.marked)
        {
            return;
        }
        var daily = CheckNewDay();
        if (saveData.curLevel > 7 && daily && SingleMono<GameManager>.Instance.MarkOn)
        {
            // markDay is stored before the window is shown, and Invoke calls Show by name half a
            // second later, so it appears at most once per day-of-year.
            PlayerPrefs.SetInt("markDay", DateTime.Now.DayOfYear);
            SingleMono<GameMarkWindow>.Instance.Invoke("Show", 0.5f);
        }
    }

    /// <summary>
    /// 相同日期内的弹，出现不了
    /// </summary>
    /// <returns></returns>
    public bool CheckNewDay()
    {
        // True when no markDay is stored or it differs from today's day-of-year; because only the
        // day-of-year is compared, the same date in a later year counts as the same day.
        if (PlayerPrefs.GetInt("markDay", -1) == -1)
            return true;
        return PlayerPrefs.GetInt("markDay", -1) != DateTime.Now.DayOfYear;
    }

}
