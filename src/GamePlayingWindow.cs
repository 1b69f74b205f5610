/*
 * Drives the in-game HUD: level progress, timed buffs, the release-to-slow pause, banner messages
 * and the first-run and fruit-info popups. Each buff stores an effect under its BuffStr key,
 * either on Player or in the virus multipliers. A BuffProcess coroutine then counts down the
 * buff's icon and removes that effect when it ends. Restarting a buff stops its old coroutine, so
 * only the new one's end callback runs. Releasing the touch starts PauseProcess, which fades in a
 * mask and lowers the time scale under the gamePauseControl key, and pressing again restores it,
 * unless an entry in GamePauseLocks blocks both handlers.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static GameManager;
using static GameMenuWindow;
using static Player;

public class GamePlayingWindow : GameWindowBase<GamePlayingWindow>
{
    public Slider sliderLevelLeft;
    public Text textLevelLeft;
    [ArrayEx]
    public Text[] textsLevelInfo;
    [ArrayEx]
    public Image[] headsLevelInfo;

    [Space]
    public Image pauseMask;
    public Color pauseMaskMax;
    public float pauseTimeMin = 0.2f;

    /// <summary>
    /// Holds one buff's icon, whose fillAmount shows the time left, and its length in seconds. The
    /// instance also serves as the key for the buff's effect, so removal at the end touches only
    /// that entry.
    /// </summary>
    [System.Serializable]
    public class BuffStr
    {
        public Image buffUI;
        public float buffDuring;
    }
    [Header("BuffArea")]
    public BuffStr fireSpeedAdd;
    public BuffStr virusSlow;
    public BuffStr moneyShot;
    public BuffStr fireDamageAdd;
    public BuffStr wingman;
    public BuffStr virusBig;
    public BuffStr playerSlow;
    public BuffStr virusFast;
    public BuffStr forceHit;
    public BuffStr shield;

    #region logic
    /// <summary>
    /// Running timer per buff; the fireSpeedAdd, moneyShot, fireDamageAdd and forceHit handles are
    /// set back to null when their timer ends.
    /// </summary>
    public UnityEngine.Coroutine buffProcess_fireSpeedAdd;
    public UnityEngine.Coroutine buffProcess_virusSlow;
    public UnityEngine.Coroutine buffProcess_moneyShot;
    public UnityEngine.Coroutine buffProcess_fireDamageAdd;
    public UnityEngine.Coroutine buffProcess_wingman;
    public UnityEngine.Coroutine buffProcess_virusBig;
    public UnityEngine.Coroutine buffProcess_playerSlow;
    public UnityEngine.Coroutine buffProcess_virusFast;
    public UnityEngine.Coroutine buffProcess_forceHit;
    public UnityEngine.Coroutine buffProcess_shield;
    Coroutine Buff_BUG_Process_ins;
    #endregion

    public void ToMenu() => SingleMono<GameManager>.Instance.GameFailReal();

    #region Logic
    /// <summary>
    /// The mask is hidden on each open; both popup coroutines exit at once when they do not apply.
    /// </summary>
    public override void Show(WindowAniType? effectAni = null)
    {
        base.Show(effectAni);
        pauseMask.enabled = false;
        StartCoroutine(ShowNewPlayerHelp());
        StartCoroutine(FruitInfoProcess());
    }

    public override void Close(WindowAniType? effectAni = null)
    {
        base.Close(effectAni);
        if (PauseProcess_ins != null)
            StopCoroutine(PauseProcess_ins);
        SingleMono<Player>.Instance.OnTouchUp();
        TimeEx.RemoveTimeScale(SingleMono<GameManager>.Instance.gamePauseControl);
    }

    /// <summary>
    /// percent is a 0–1 fraction; for 0.456 the slider gets 0.456 and the label ends in 46, since
    /// the "0" format rounds 45.6.
    /// </summary>
    public void FreshLevelProcess(float percent)
    {
        sliderLevelLeft.value = percent;

        textLevelLeft.text = "剩余水果" + (percent * 100).ToString("0") + "%";
    }

    public void FreshLevelInfo() => SingleMono<GameMenuWindow>.Instance.FreshLevelInfoC(textsLevelInfo, headsLevelInfo);

    /// <summary>
    /// Both tables are indexed by a 1-based level minus one, so curLevel 1 reads entry 0. For
    /// example, 20 coin drops at a coin value of 15 add 300 to Money before GamePass runs.
    /// </summary>
    public void TestPassLevel()
    {
        TimeEx.RemoveTimeScale(SingleMono<GameManager>.Instance.gamePauseControl);
        var sd = SingleMono<GameManager>.Instance.saveData;
        var coinDropCount = SingletonConfigInResource<GameConfig>.Instance.levelDataSet[sd.curLevel - 1].coinDropCount;
        var coinValue = SingletonConfigInResource<GameConfig>.Instance.developDataSet[sd.dLv_coinValue - 1].coinValue;
        var all = (ulong)coinDropCount * coinValue;
        sd.Money += (float)all;
        SingleMono<ShowInfo>.Instance.Show("当前关卡取得金币" + NumberT.NumberToShort(all, "0.0"));
        SingleMono<GameManager>.Instance.GamePass();
    }
    #endregion

    #region Buff
    /// <summary>
    /// Drains fillAmount from 1 to 0 over buffDuring seconds of scaled time, so the slowdown also
    /// slows the countdown; with buffDuring 10, fill reads 0.75 after 2.5 s. A false logicOpenState
    /// ends the loop early and still runs onBuffEnd, but a coroutine stopped with StopCoroutine
    /// never reaches it.
    /// </summary>
    IEnumerator BuffProcess(BuffStr buff, Action onBuffEnd)
    {
        buff.buffUI.transform.parent.gameObject.SetActive(true);
        float t = 0;
        float during = buff.buffDuring;
        while (t < during && logicOpenState)
        {
            yield return null;
            t += Time.deltaTime;
            buff.buffUI.fillAmount = 1 - (t / during);
        }
        buff.buffUI.transform.parent.gameObject.SetActive(false);
        onBuffEnd();
    }

    /// <summary>
    /// Debug toggle: the first call starts a loop that reapplies four buffs every 5 scaled seconds,
    /// and the next call stops it.
    /// </summary>
    [ContextMenu("Buff_BUG")]
    public void Buff_BUG()
    {
        if (Buff_BUG_Process_ins != null)
        {
            StopCoroutine(Buff_BUG_Process_ins);
            Buff_BUG_Process_ins = null;
        }
        else
            Buff_BUG_Process_ins = StartCoroutine(Buff_BUG_Process());
    }

    IEnumerator Buff_BUG_Process()
    {
        while (true)
        {
            Buff_fireSpeedAdd();
            Buff_fireDamageAdd();
            Buff_wingman();
            Buff_shield();
            yield return new WaitForSeconds(5);
        }
    }

    /// <summary>
    /// Adds the fireSpeed read from developDataSet index 99 under this buff's key; a repeat call
    /// restarts the timer at full length.
    /// </summary>
    [ContextMenu("Buff_fireSpeedAdd")]
    public void Buff_fireSpeedAdd()
    {
        SingleMono<Player>.Instance.fireSpeedFixed.Add(fireSpeedAdd, SingletonConfigInResource<GameConfig>.Instance.developDataSet[99].fireSpeed);
        if (buffProcess_fireSpeedAdd != null)
            StopCoroutine(buffProcess_fireSpeedAdd);
        buffProcess_fireSpeedAdd = StartCoroutine(BuffProcess(fireSpeedAdd, () =>
        {
            buffProcess_fireSpeedAdd = null;
            SingleMono<Player>.Instance.fireSpeedFixed.Remove(fireSpeedAdd);
        }));
    }

    [ContextMenu("Buff_virusSlow")]
    public void Buff_virusSlow()
    {
        virusSpeedEnv[virusSlow] = 0.2f;
        if (buffProcess_virusSlow != null)
            StopCoroutine(buffProcess_virusSlow);
        buffProcess_virusSlow = StartCoroutine(BuffProcess(virusSlow, () =>
        {
            virusSpeedEnv.Remove(virusSlow);
        }));
    }

    [ContextMenu("Buff_moneyShot")]
    public void Buff_moneyShot()
    {
        // No effect is applied here, and the same holds for fireDamageAdd and forceHit: only the
        // timer and its non-null handle mark the buff as active.
        if (buffProcess_moneyShot != null)
            StopCoroutine(buffProcess_moneyShot);
        buffProcess_moneyShot = StartCoroutine(BuffProcess(moneyShot, () =>
        {
            buffProcess_moneyShot = null;
        }));
    }

    [ContextMenu("Buff_fireDamageAdd")]
    public void Buff_fireDamageAdd()
    {
        if (buffProcess_fireDamageAdd != null)
            StopCoroutine(buffProcess_fireDamageAdd);
        buffProcess_fireDamageAdd = StartCoroutine(BuffProcess(fireDamageAdd, () =>
        {
            buffProcess_fireDamageAdd = null;
        }));
    }

    public AIPlayer aiPrefab;
    internal AIPlayer aiIns;

    [ContextMenu("Buff_wingman")]
    public void Buff_wingman()
    {
        // An existing wingman is reused, with tStill set to -1; otherwise a prefab copy is placed
        // at the prefab's position. At expiry only InGameStateOn is cleared, and aiIns keeps its
        // reference.
        if (aiIns != null)
        {
            aiIns.tStill = -1;
        }
        else
        {
            aiIns = Instantiate(aiPrefab);
            aiIns.transform.position = aiPrefab.transform.position;
            aiIns.gameObject.SetActive(true);
        }
        if (buffProcess_wingman != null)
            StopCoroutine(buffProcess_wingman);
        buffProcess_wingman = StartCoroutine(BuffProcess(wingman, () =>
        {
            aiIns.InGameStateOn = false;
        }));
    }

    [ContextMenu("Buff_virusBig")]
    public void Buff_virusBig()
    {
        virusSizeEnv.Add(virusBig, 1.5f);
        // Assigning SizeLevel its own value re-runs the property setter on each live virus. This
        // happens after the 1.5 multiplier is added and again after it is removed.
        foreach (var item in SingleMono<Creater>.Instance.virusesLive)
        {
            item.SizeLevel = item.SizeLevel;
        }
        if (buffProcess_virusBig != null)
            StopCoroutine(buffProcess_virusBig);
        buffProcess_virusBig = StartCoroutine(BuffProcess(virusBig, () =>
        {
            virusSizeEnv.Remove(virusBig);
            foreach (var item in SingleMono<Creater>.Instance.virusesLive)
            {
                item.SizeLevel = item.SizeLevel;
            }
        }));
    }

    [ContextMenu("Buff_playerSlow")]
    public void Buff_playerSlow()
    {
        SingleMono<Player>.Instance.speeds.Add(playerSlow, 0.3f);
        if (buffProcess_playerSlow != null)
            StopCoroutine(buffProcess_playerSlow);
        buffProcess_playerSlow = StartCoroutine(BuffProcess(playerSlow, () =>
        {
            SingleMono<Player>.Instance.speeds.Remove(playerSlow);
        }));
    }

    [ContextMenu("Buff_virusFast")]
    public void Buff_virusFast()
    {
        virusSpeedEnv.Add(virusFast, 1.7f);
        if (buffProcess_virusFast != null)
            StopCoroutine(buffProcess_virusFast);
        buffProcess_virusFast = StartCoroutine(BuffProcess(virusFast, () =>
        {
            virusSpeedEnv.Remove(virusFast);
        }));
    }

    [ContextMenu("Buff_forceHit")]
    public void Buff_forceHit()
    {
        if (buffProcess_forceHit != null)
            StopCoroutine(buffProcess_forceHit);
        buffProcess_forceHit = StartCoroutine(BuffProcess(forceHit, () =>
        {
            buffProcess_forceHit = null;
        }));
    }

    [ContextMenu("Buff_shield")]
    public void Buff_shield()
    {
        SingleMono<Player>.Instance.Lock_shieldOn.Add(shield);
        if (buffProcess_shield != null)
            StopCoroutine(buffProcess_shield);
        buffProcess_shield = StartCoroutine(BuffProcess(shield, () =>
        {
            SingleMono<Player>.Instance.Lock_shieldOn.Remove(shield);
        }));
    }
    #endregion

    #region Pause
    public MultiNumberValue virusSpeedEnv = new MultiNumberValue(5);
    public MultiNumberValue virusSizeEnv = new MultiNumberValue(5);
    /// <summary>
    /// Objects blocking touch input; while any entry is present, both TouchDown and TouchUp return
    /// at once.
    /// </summary>
    List<object> GamePauseLocks = new List<object>();

    /// <summary>
    /// Ends any running fade, forwards the press and sets the gamePauseControl time scale back to 1
    /// with the mask hidden. It acts only while the player is in ActiveState.Game.
    /// </summary>
    public void TouchDown()
    {
        if (GamePauseLocks.Count > 0) return;
        if (SingleMono<Player>.Instance.activeState != ActiveState.Game) return;

        if (PauseProcess_ins != null)
            StopCoroutine(PauseProcess_ins);

        SingleMono<Player>.Instance.OnTouchDown();

        TimeEx.SetTimeScale(SingleMono<GameManager>.Instance.gamePauseControl, 1);
        pauseMask.enabled = false;
    }

    public void TouchUp()
    {
        if (GamePauseLocks.Count > 0) return;
        if (SingleMono<Player>.Instance.activeState != ActiveState.Game) return;
        if (!logicOpenState) return;
        // An enabled mask means a fade has already started, so a second release does not restart
        // it from alpha 0.
        if (pauseMask.enabled) return;

        if (PauseProcess_ins != null)
            StopCoroutine(PauseProcess_ins);

        SingleMono<Player>.Instance.OnTouchUp();
        PauseProcess_ins = StartCoroutine(PauseProcess());
    }
    private Coroutine PauseProcess_ins;
    /// <summary>
    /// Uses unscaled time because it lowers the time scale itself. Mathf.Lerp clamps, so the values
    /// end exactly at pauseMaskMax.a and pauseTimeMin even when t overshoots 0.5. With pauseTimeMin
    /// 0.2, at t 0.25 the scale is 0.6 and the alpha is half the target.
    /// </summary>
    IEnumerator PauseProcess()
    {
        pauseMask.enabled = true;
        float during = 0.5f;
        float t = 0;
        var aBegin = 0f;
        while (t < during)
        {
            t += Time.unscaledDeltaTime;
            yield return null;
            var c = pauseMask.color;
            c.a = Mathf.Lerp(aBegin, pauseMaskMax.a, t / during);
            pauseMask.color = c;
            TimeEx.SetTimeScale(SingleMono<GameManager>.Instance.gamePauseControl, Mathf.Lerp(1, pauseTimeMin, t / during));
        }
    }
    #endregion

    #region GameInfo
    [Header("GameInfo")]
    public Animator gameInfoAni;
    public Text gameInfoText;

    [ContextMenu("Test")]
    public void Test() => ShowGameInfo("AA", 3);
    /// <summary>
    /// Sets the text, fires toProcess and, after the given number of scaled seconds, toNull; each
    /// call runs its own coroutine.
    /// </summary>
    public void ShowGameInfo(string info, float during)
    {
        StartCoroutine(GameInfoProcess(info, during));
    }

    IEnumerator GameInfoProcess(string info, float during)
    {
        gameInfoText.text = info;
        gameInfoAni.SetTrigger("toProcess");
        yield return new WaitForSeconds(during);
        gameInfoAni.SetTrigger("toNull");
    }
    #endregion

    #region NewPlayerHelp
    public GameObject newPlayerHelp;
    bool newPlayerHelpProcessing;

    /// <summary>
    /// Shown once per save: the flag is set before showing, after a 2 s real-time wait. It adds a
    /// pause lock and a virus speed multiplier of 0, both under newPlayerHelp, and
    /// CloseNewPlayerHelp removes both.
    /// </summary>
    public IEnumerator ShowNewPlayerHelp()
    {
        var sd = SingleMono<GameManager>.Instance.saveData;
        if (sd.newPlayerHelpFin)
            yield break;

        yield return new WaitForSecondsRealtime(2);
        sd.newPlayerHelpFin = true;
        SingleMono<Player>.Instance.OnTouchUp();
        GamePauseLocks.Add(newPlayerHelp);
        virusSpeedEnv.Add(newPlayerHelp, 0);
        newPlayerHelp.gameObject.SetActive(true);
    }

    public void CloseNewPlayerHelp()
    {
        newPlayerHelp.gameObject.SetActive(false);
        GamePauseLocks.Remove(newPlayerHelp);
        virusSpeedEnv.Remove(newPlayerHelp);
    }

    /// <summary>
    /// Runs only on every fifth level: curLevel 10 shows the window, while 7 leaves remainder 2 and
    /// exits. It locks touch and sets the window's own time scale key to 0, which CloseFruitInfo
    /// sets back to 1.
    /// </summary>
    public IEnumerator FruitInfoProcess()
    {
        if (SingleMono<GameManager>.Instance.saveData.curLevel % 5 != 0)
            yield break;
        SingleMono<GameFruitInfoWindow>.Instance.Show();
        GamePauseLocks.Add(SingleMono<GameFruitInfoWindow>.Instance);
        TimeEx.SetTimeScale(SingleMono<GameFruitInfoWindow>.Instance, 0);
    }

    [Header("FruitInfo")]
    public Text fruitInfoHead;
    public Text fruitInfoDetail;

    public void CloseFruitInfo()
    {
        SingleMono<GameFruitInfoWindow>.Instance.Close();
        GamePauseLocks.Remove(SingleMono<GameFruitInfoWindow>.Instance);
        TimeEx.SetTimeScale(SingleMono<GameFruitInfoWindow>.Instance, 1);
    }
    #endregion
}
