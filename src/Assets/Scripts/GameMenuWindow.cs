/*
 * Runs the main menu between games: starting a run, buying upgrades, the offline-earnings timer,
 * ad rewards with cooldowns, the second-weapon panel and the tutorial sequences. Every upgrade row
 * follows one pattern: a Dev* method checks the level cap and the gold, spends the gold, raises a
 * level in GameManager.Instance.saveData, saves, then calls the row's Fresh* method to redraw its
 * labels and button. Start subscribes to the save data's MoneyChange event so that every money
 * change redraws all rows. Levels are 1-based and read config entry [level - 1], so every level
 * must be at least 1 before any Fresh* runs. Show redraws everything and then prepares the
 * player's level unless playerNotInitGame asks it to skip that once.
 */
using VELMENEX.DevKit;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using System.Collections;
using System;
using System.Globalization;

public class GameMenuWindow : GameWindowBase<GameMenuWindow>
{
    /// <summary>
    /// Each item carries a weaponName and a secondWeaponPrefab; FreshWeapon2OnShow turns on the
    /// toggle whose weaponName equals the saved selection, and SelectSecondWeapon takes the prefab
    /// from it.
    /// </summary>
    [ArrayEx]
    public GameMenuSecondWeaponItem[] gameMenuSecondWeaponItems;
    public ToggleGroup gameMenuSecondWeaponItemsToggleGroup;
    /// <summary>
    /// Each list holds the buttons in a group that can level up right now, and SetLvUpState shows
    /// the group's indicator while its list is not empty. Group 1 is fire speed and damage, group 2
    /// is second-weapon A and B, and group 3 is the two coin rows.
    /// </summary>
    List<object> lableLvUpState_1 = new List<object>(2);
    List<object> lableLvUpState_2 = new List<object>(2);
    List<object> lableLvUpState_3 = new List<object>(2);

    /// <summary>
    /// The true argument lets GetComponentInChildren find the promo even on an inactive child, so
    /// its board is hidden whether or not that child is showing.
    /// </summary>
    public override void Close(WindowAniType? effectAni)
    {
        base.Close(effectAni);
        // 关闭推广
        var promo = GetComponentInChildren<ChannelPromo3>(true);
        promo?.HideBoard();
    }

    /// <summary>
    /// Energy is checked against the configured cost first; when it falls short, nothing is
    /// deducted and the energy-purchase window opens instead. Otherwise the cost is spent and saved
    /// before GameBegin runs.
    /// </summary>
    public void ClickPlay()
    {
        var sd = GameManager.Instance.saveData;
        var cost = SingletonConfigInResource<GameConfig>.Instance.playGameCost;
        if (sd.Energy < cost)
        {
            ShowInfo.Instance.Show("体力不足");
            OpenMoney2ToEnergyWindow();
            return;
        }
        sd.Energy -= cost;
        sd.Save();
        GameManager.Instance.GameBegin();

        // 模拟按钮按下
        Player.Instance.SimulateTouchDown();
    }

    /// <summary>
    /// Runs only while logicOpenState is set. Each frame, the player's UI position mode follows the
    /// bottom tabs: on while any tab toggle is on, off while none is.
    /// </summary>
    private void Update()
    {
        if (!logicOpenState) return;
        if (bottomToggleGroup.AnyTogglesOn())
        {
            Player.Instance.OpenUIPosMove();
        }
        else
        {
            Player.Instance.CloseUIPosMove();
        }
        // On Android, Unity reports the back key as Escape, so the back key also quits from this
        // menu.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            TJApp.Quit();
        }
    }

    #region UpLvWindow

	public ToggleGroup bottomToggleGroup;
    [Space]
    public Sprite buttonNormal;
    public Sprite buttonDisable;
    public Text energyNextText;
    #region FireSpeed
    [Header("FireSpeed")]
    public Text fireSpeedLv;
    public Text fireSpeedValue;
    public Text fireSpeedInfoDev;
    public Button fireSpeedButton;
    void SetButtonState(Button b, bool enable)
    {
        if (!enable)
            b.image.sprite = buttonDisable;
        else
            b.image.sprite = buttonNormal;
    }

    /// <summary>
    /// Takes a float so that a slider can drive it; the value is truncated, so 3.9 sets level 3. It
    /// changes the in-memory level and redraws the row, and it never calls Save.
    /// </summary>
    public void SetFireSpeed(float v)
    {
        var sd = GameManager.Instance.saveData;
        var n = (int)v;
        sd.dLv_fireSpeed = n;
        var lv = SingletonConfigInResource<GameConfig>.Instance.developDataSet[n - 1];
        FreshFireSpeed();
    }

    /// <summary>
    /// A purchase at level 3 reads config entry [2] and charges that entry's fireSpeedNextCost. The
    /// price reported at the end is the same cost, because lv is read before the level goes up.
    /// </summary>
    public void DevFireSpeed()
    {
        var sd = GameManager.Instance.saveData;
        // The config entry is read before the cap check, so dLv_fireSpeed must be 1 or more, even
        // at the cap.
        var lv = SingletonConfigInResource<GameConfig>.Instance.developDataSet[sd.dLv_fireSpeed - 1];
        if (sd.dLv_fireSpeed >= SingletonConfigInResource<GameConfig>.Instance.weaponLevelMax)
        {
            ShowInfo.Instance.Show("等级达到上限");
            return;
        }
        if (sd.Money < (float)lv.fireSpeedNextCost)
        {
            ShowInfo.Instance.Show("金币不足");
            OpenMoney2ToMoneyWindow();
            return;
        }
        // Gold is spent and the level raised before Save, so one Save stores both changes.
        sd.Money -= (float)lv.fireSpeedNextCost;
        sd.dLv_fireSpeed++;
        sd.Save();
        FreshFireSpeed();
        Player.Instance.updateBoom.Play();
        GameMissionWindow.Instance.CheckMissionState();
        TJGsa.Use(new TJGsa.Param { id = "huoli", amount = 1, price = (float)lv.fireSpeedNextCost });
    }

    /// <summary>
    /// The button turns on only when the gold covers the next cost and the level is still below
    /// weaponLevelMax. The same result also feeds the shared group 1 indicator.
    /// </summary>
    void FreshFireSpeed()
    {
        var sd = GameManager.Instance.saveData;
        var lv = SingletonConfigInResource<GameConfig>.Instance.developDataSet[sd.dLv_fireSpeed - 1];
        fireSpeedInfoDev.text = NumberT.NumberToShort(lv.fireSpeedNextCost);
        fireSpeedLv.text = "射速(Lv" + sd.dLv_fireSpeed + ")";
        fireSpeedValue.text = lv.fireSpeed.ToString();
        // Example: with 100 gold, a next cost of 120 and a level below the cap, state is false, so
        // the button shows buttonDisable and fireSpeedButton leaves group 1.
        var state = sd.Money >= (float)lv.fireSpeedNextCost && sd.dLv_fireSpeed < SingletonConfigInResource<GameConfig>.Instance.weaponLevelMax;
        SetButtonState(fireSpeedButton, state);
        SetLvUpState(state, lableLvUpState_1, fireSpeedButton, LvUpEnable_1);
    }
    #endregion

    #region FireDamage
    [Header("FireDamage")]
    public Text fireDamageLv;
    public Text fireDamageValue;
    public Text fireDamageInfoDev;
    public Button fireDamageButton;
    /// <summary>
    /// Works like SetFireSpeed, but for the damage level: the float is truncated and nothing is
    /// saved.
    /// </summary>
    public void SetFireDamage(float v)
    {
        var sd = GameManager.Instance.saveData;
        var n = (int)v;
        sd.dLv_fireDamage = n;
        var lv = SingletonConfigInResource<GameConfig>.Instance.developDataSet[n - 1];
        FreshFireDamage();
    }

    /// <summary>
    /// Same flow as DevFireSpeed: cap check, gold check, spend, level up, save, redraw, effect,
    /// mission check, report.
    /// </summary>
    public void DevFireDamage()
    {
        var sd = GameManager.Instance.saveData;
        var lv = SingletonConfigInResource<GameConfig>.Instance.developDataSet[sd.dLv_fireDamage - 1];
        if (sd.dLv_fireDamage >= SingletonConfigInResource<GameConfig>.Instance.weaponLevelMax)
        {
            ShowInfo.Instance.Show("等级达到上限");
            return;
        }
        if (sd.Money < (float)lv.fireDamageNextCost)
        {
            ShowInfo.Instance.Show("金币不足");
            OpenMoney2ToMoneyWindow();
            return;
        }
        sd.Money -= (float)lv.fireDamageNextCost;
        sd.dLv_fireDamage++;
        sd.Save();
        FreshFireDamage();
        Player.Instance.updateBoom.Play();
        GameMissionWindow.Instance.CheckMissionState();
        TJGsa.Use(new TJGsa.Param { id = "shesu", amount = 1, price = (float)lv.fireDamageNextCost });
    }

    void FreshFireDamage()
    {
        var sd = GameManager.Instance.saveData;
        var lv = SingletonConfigInResource<GameConfig>.Instance.developDataSet[sd.dLv_fireDamage - 1];
        fireDamageInfoDev.text = NumberT.NumberToShort(lv.fireDamageNextCost);
        fireDamageLv.text = "伤害(Lv" + sd.dLv_fireDamage + ")";
        fireDamageValue.text = NumberT.NumberToShort(lv.fireDamage);
        var state = sd.Money >= (float)lv.fireDamageNextCost && sd.dLv_fireDamage < SingletonConfigInResource<GameConfig>.Instance.weaponLevelMax;
        SetButtonState(fireDamageButton, state);
        // This uses the same list as fire speed, so LvUpEnable_1 stays on while either of the two
        // buttons can level up.
        SetLvUpState(state, lableLvUpState_1, fireDamageButton, LvUpEnable_1);
    }
    #endregion



    #region Coin1
    [Header("CoinValue")]
    public Text coinValueLv;
    public Text coinValueValue;
    public Text coinValueInfoDev;
    public Button coinValueButton;
    public void SetCoinValue(float v)
    {
        var sd = GameManager.Instance.saveData;
        var n = (int)v;
        sd.dLv_coinValue = n;
        var lv = SingletonConfigInResource<GameConfig>.Instance.developDataSet[n - 1];
        FreshCoinValue();
    }

    /// <summary>
    /// Unlike the weapon rows, this plays updateMoneyEffect and skips the mission check; it opens
    /// the gold window before the message is shown.
    /// </summary>
    public void DevSetCoinValue()
    {
        var sd = GameManager.Instance.saveData;
        var lv = SingletonConfigInResource<GameConfig>.Instance.developDataSet[sd.dLv_coinValue - 1];
        if (sd.dLv_coinValue >= SingletonConfigInResource<GameConfig>.Instance.weaponLevelMax)
        {
            ShowInfo.Instance.Show("等级达到上限");
            return;
        }
        if (sd.Money < (float)lv.coinValueNextCost)
        {
            OpenMoney2ToMoneyWindow();
            ShowInfo.Instance.Show("金币不足");
            return;
        }
        sd.Money -= (float)lv.coinValueNextCost;
        sd.dLv_coinValue++;
        sd.Save();
        FreshCoinValue();
        updateMoneyEffect.Play();
        TJGsa.Use(new TJGsa.Param { id = "jiazhi", amount = 1, price = (float)lv.coinValueNextCost });
    }

    /// <summary>
    /// The level and value labels are optional, since Unity's null check skips them when unset. The
    /// cost label and the button must be assigned.
    /// </summary>
    void FreshCoinValue()
    {
        var sd = GameManager.Instance.saveData;
        var lv = SingletonConfigInResource<GameConfig>.Instance.developDataSet[sd.dLv_coinValue - 1];
        coinValueInfoDev.text = NumberT.NumberToShort(lv.coinValueNextCost);
        if (coinValueLv)
            coinValueLv.text = "金币价值(Lv" + sd.dLv_coinValue + ")";
        if (coinValueValue)
            coinValueValue.text = NumberT.NumberToShort(lv.coinValue);
        var state = sd.Money >= (float)lv.coinValueNextCost && sd.dLv_coinValue < SingletonConfigInResource<GameConfig>.Instance.weaponLevelMax;
        SetButtonState(coinValueButton, state);
        SetLvUpState(state, lableLvUpState_3, coinValueButton, LvUpEnable_3);
        #endregion

        #region Coin2
    }
    [Header("CoinValue2")]
    public Text coinValueLv2;
    public Text coinValueValue2;
    public Text coinValueInfoDev2;
    public Button coinValueButton2;
    [Header("Effect")]
    public ParticleSystem updateMoneyEffect;
    [Header("lable 1")]
    public GameObject LvUpEnable_1;
    [Header("lable 2")]
    public GameObject LvUpEnable_2;
    [Header("lable 3")]
    public GameObject LvUpEnable_3;
    /// <summary>
    /// Sets the offline-earnings level from a float, truncated as in the other Set* methods,
    /// without saving.
    /// </summary>
    public void SetCoinValue2(float v)
    {
        var sd = GameManager.Instance.saveData;
        var n = (int)v;
        sd.dLv_coinValue2 = n;
        var lv = SingletonConfigInResource<GameConfig>.Instance.developDataSet[n - 1];
        FreshCoinValue2();
    }

    /// <summary>
    /// Uses coinValueNextCost2 from entry [dLv_coinValue2 - 1]; the level reached here sets the
    /// per-interval amount that FreshTimeMoneyShow multiplies.
    /// </summary>
    public void DevSetCoinValue2()
    {
        var sd = GameManager.Instance.saveData;
        var lv = SingletonConfigInResource<GameConfig>.Instance.developDataSet[sd.dLv_coinValue2 - 1];
        if (sd.dLv_coinValue2 >= SingletonConfigInResource<GameConfig>.Instance.weaponLevelMax)
        {
            ShowInfo.Instance.Show("等级达到上限");
            return;
        }
        if (sd.Money < (float)lv.coinValueNextCost2)
        {
            OpenMoney2ToMoneyWindow();
            ShowInfo.Instance.Show("金币不足");
            return;
        }
        sd.Money -= (float)lv.coinValueNextCost2;
        sd.dLv_coinValue2++;
        sd.Save();
        FreshCoinValue2();
        updateMoneyEffect.Play();
        TJGsa.Use(new TJGsa.Param { id = "lixian", amount = 1, price = (float)lv.coinValueNextCost2 });
    }

    /// <summary>
    /// Shares group 3 with FreshCoinValue, so LvUpEnable_3 shows while either coin row can level
    /// up.
    /// </summary>
    void FreshCoinValue2()
    {
        var sd = GameManager.Instance.saveData;
        var lv = SingletonConfigInResource<GameConfig>.Instance.developDataSet[sd.dLv_coinValue2 - 1];
        coinValueInfoDev2.text = NumberT.NumberToShort(lv.coinValueNextCost2);
        if (coinValueLv2)
            coinValueLv2.text = "离线收益(Lv" + sd.dLv_coinValue2 + ")";
        if (coinValueValue2)
            coinValueValue2.text = NumberT.NumberToShort(lv.coinValue2);
        var state = sd.Money >= (float)lv.coinValueNextCost2 && sd.dLv_coinValue2 < SingletonConfigInResource<GameConfig>.Instance.weaponLevelMax;
        SetButtonState(coinValueButton2, state);
        SetLvUpState(state, lableLvUpState_3, coinValueButton2, LvUpEnable_3);
    }
    #endregion

    /// <summary>
    /// Adds addItem at most once while canLvUp holds and removes it otherwise, then shows enableObj
    /// only while the list is not empty. Example: fire speed true and damage false leaves list 1 as
    /// {fireSpeedButton}, so LvUpEnable_1 stays active.
    /// </summary>
    void SetLvUpState(bool canLvUp, List<object> list, object addItem, GameObject enableObj)
    {
        if (canLvUp)
        {
            if (!list.Contains(addItem))
                list.Add(addItem);
        }
        else
        {
            list.Remove(addItem);
        }
        enableObj.SetActive(list.Count > 0);
    }
    #endregion

    #region 第二武器

    #region SecondWeaponPara 属性
    [Header("SecondWeapon")]
    public Text secondWeaponParaALv;
    public Text secondWeaponParaAValue;
    public Text secondWeaponParaAInfoDev;
    public Button secondWeaponParaAButton;

    public Text secondWeaponParaBLv;
    public Text secondWeaponParaBValue;
    public Text secondWeaponParaBInfoDev;
    public Button secondWeaponParaBButton;


    #endregion

    #endregion

    /// <summary>
    /// The second-weapon panels start hidden and only become visible once SelectSecondWeapon runs
    /// for a weapon.
    /// </summary>
    protected override bool Awake()
    {
        foreach (var item in secondWeaponContents)
        {
            item.SetActive(false);
        }
        return base.Awake();
    }

    /// <summary>
    /// The two coin buttons may be unassigned and are wired only when present; the fire and
    /// second-weapon buttons must exist.
    /// </summary>
    void Start()
    {
        fireSpeedButton.onClick.AddListener(DevFireSpeed);
        fireDamageButton.onClick.AddListener(DevFireDamage);
        coinValueButton?.onClick.AddListener(DevSetCoinValue);
        coinValueButton2?.onClick.AddListener(DevSetCoinValue2);

        secondWeaponParaAButton.onClick.AddListener(() => DevSecondWeapon(true));
        secondWeaponParaBButton.onClick.AddListener(() => DevSecondWeapon(false));

        buyMoney2Button.onClick.AddListener(OpenBuyMoney2Window);
        buyMoney2CountDownText.text = $"可领取";
        buyMoneyAdsCountDownText.text = $"可领取";
        // The ad reward shown is 2500 times coinValue at the current coin level; with coinValue 3
        // it reads 7500. The same figure is granted in OpenBuyMoneyAdsWindow.
        buyMoneyAdsCount.text = $"{NumberT.NumberToShort(2500 * SingletonConfigInResource<GameConfig>.Instance.developDataSet[GameManager.Instance.saveData.dLv_coinValue - 1].coinValue)}";

        // From here on, every money change redraws all upgrade rows, so their buttons track the
        // current gold.
        GameManager.Instance.saveData.MoneyChange += SaveData_MoneyChange;
        StartCoroutine(TimeMoneyBeat());
    }

    /// <summary>
    /// The event arguments are ignored; any money change redraws every row.
    /// </summary>
    private void SaveData_MoneyChange(float arg1, GameD.SaveData.MoneyEffect arg2, GameD.SaveData.MoneyChangePara arg3)
    {
        FreshFireSpeed();
        FreshFireDamage();
        FreshCoinValue();
        FreshCoinValue2();
        FreshSecondWeaponUpdate();
    }

    /// <summary>
    /// The text is parsed as ulong, so a negative or non-numeric string throws before Money
    /// changes; the float cast loses precision on very large values.
    /// </summary>
    public void SetMoney(string v)
    {
        var sd = GameManager.Instance.saveData;
        sd.Money = (float)ulong.Parse(v);
    }
    [Header("LevelInfo")]
    [ArrayEx]
    public Text[] textsLevelInfo;
    [ArrayEx]
    public Image[] headsLevelInfo;

    public void FreshLevelInfo()
    {
        FreshLevelInfoC(textsLevelInfo, headsLevelInfo);
    }

    /// <summary>
    /// Shows the previous, current and next level numbers, and turns on a head icon for each that
    /// is a positive multiple of 5. Example: cur = 10 gives 9, 10, 11 with only the middle icon on;
    /// cur = 1 gives 0, 1, 2, and icon 0 stays off because 0 is not positive.
    /// </summary>
    public void FreshLevelInfoC(Text[] textsLevelInfo2, Image[] headsLevelInfo2)
    {
        var sd = GameManager.Instance.saveData;
        var cur = sd.curLevel;
        textsLevelInfo2[0].text = (cur - 1).ToString();
        textsLevelInfo2[1].text = (cur).ToString();
        textsLevelInfo2[2].text = (cur + 1).ToString();
        headsLevelInfo2[0].enabled = ((cur - 1) % 5 == 0) && ((cur - 1) > 0);
        headsLevelInfo2[1].enabled = ((cur) % 5 == 0) && ((cur) > 0);
        headsLevelInfo2[2].enabled = ((cur + 1) % 5 == 0) && ((cur + 1) > 0);
    }

    /// <summary>
    /// int.Parse throws on bad text before curLevel changes; the level is not saved here.
    /// </summary>
    public void SetLevel(string v)
    {
        var sd = GameManager.Instance.saveData;
        sd.curLevel = int.Parse(v);
        FreshLevelInfo();
    }

    public void SetMoney2(string v)
    {
        var sd = GameManager.Instance.saveData;
        sd.Money2 = (float)ulong.Parse(v);
    }

    /// <summary>
    /// A one-shot flag: when set, the next Show redraws the menu but skips level preparation and
    /// the save, then clears the flag.
    /// </summary>
    internal bool playerNotInitGame;
    /// <summary>
    /// The rows are redrawn before the day-gift check and before level preparation, so they reflect
    /// the save data as it stands when the menu opens.
    /// </summary>
    public override void Show(WindowAniType? effectAni)
    {
        base.Show(effectAni);
        FreshFireDamage();
        FreshFireSpeed();
        FreshCoinValue();
        FreshCoinValue2();
        FreshWeapon2OnShow();
        FreshLevelInfo();
        // The gift opens only when the last game has a result and it was not a finish, the level
        // is 10 or higher, there has been more than one failure, gamePayOn is set, and the gift
        // has not shown yet. dayGiftShow is then set, so it does not open again while that stays
        // true.
        if (GameManager.Instance.gameFin.HasValue &&
        !GameManager.Instance.gameFin.Value &&
        GameManager.Instance.saveData.curLevel >= 10 &&
        GameManager.Instance.gameFailCount > 1 &&
        !GameManager.Instance.dayGiftShow&&
        GameManager.Instance.gamePayOn
        )
        {
            GameDayGiftWindow.Instance.Show();
            GameManager.Instance.dayGiftShow = true;
        }
        if (playerNotInitGame)
        {
            playerNotInitGame = false;
            return;
        }

        // Runs on every normal Show, putting the player in the UI state before the mission check
        // and the save.
        Player.Instance.LevelPrepare();//铺路 出兵
        Player.Instance.activeState = Player.ActiveState.UI;
        GameMissionWindow.Instance.CheckMissionState();
        GameManager.Instance.saveData.Save();
    }

    public void ShowGameDayGiftWindow()
    {
        TJGsa.Event(new TJGsa.Param { id = "new_sc" });
        GameDayGiftWindow.Instance.Show();
    }

    [SerializeField]
    private GameObject missionRed;
    public void ShowMissionRed()
    {
        missionRed.SetActive(true);
    }
    public void CloseMissionRed()
    {
        missionRed.SetActive(false);
    }
    #region TimeMoney
    [Header("TimeMoney")]
    public Text timeMoneyValueText;
    [Header("TimeMoney")]
    public Text timeMoneyCountDownText;
    public Image timeMoneyImg;
    public Transform timeMoneyEffectPos;

    /// <summary>
    /// Loops forever: each pass waits timeMoney_everySecondGotOne seconds of unscaled time, filling
    /// timeMoneyImg from 0 to 1, then recomputes the pending amount. Unscaled time keeps the timer
    /// running while Time.timeScale is 0.
    /// </summary>
    IEnumerator TimeMoneyBeat()
    {
        var cfg = SingletonConfigInResource<GameConfig>.Instance;
        var sd = GameManager.Instance.saveData;
        var gm = GameManager.Instance;
        FreshTimeMoneyShow();
        while (true)
        {
            var t = cfg.timeMoney_everySecondGotOne;
            while (t > 0)
            {
                yield return null;
                // Example: with a 60 s interval, 15 s into a pass t is 45, so fillAmount is 1 -
                // 45/60 = 0.25.
                t -= Time.unscaledDeltaTime;
                timeMoneyImg.fillAmount = 1 - t / cfg.timeMoney_everySecondGotOne;
            }
            FreshTimeMoneyShow();
        }
    }

    /// <summary>
    /// Works out the offline earnings from the time since gm.lastClaimTimeMoney, capped at
    /// timeMoney_maxHour, and writes both the amount and the time left until the cap.
    /// </summary>
    void FreshTimeMoneyShow()
    {
        var cfg = SingletonConfigInResource<GameConfig>.Instance;
        var sd = GameManager.Instance.saveData;
        var gm = GameManager.Instance;
        // Adding half an interval before dividing rounds to the nearest interval. With a 60 s
        // interval, 590 s elapsed becomes 620 s and counts as 10 intervals rather than 9.
        var elapsed = (DateTime.Now - gm.lastClaimTimeMoney + new TimeSpan(0, 0, (int)(cfg.timeMoney_everySecondGotOne * 0.5f)));
        var cap = new TimeSpan(cfg.timeMoney_maxHour, 0, 0);
        // Example: 630 s elapsed, a 2-hour cap (7200 s) and a 60 s interval give 630 / 60 = 10.5,
        // truncated to 10, so the amount is coinValue2 times 10.
        gm.TimeMoneyCur = cfg.developDataSet[sd.dLv_coinValue2 - 1].coinValue2 * (ulong)((cap < elapsed ? cap : elapsed).TotalSeconds / cfg.timeMoney_everySecondGotOne);

        timeMoneyValueText.text = NumberT.NumberToShort(gm.TimeMoneyCur);
        // Once elapsed passes the cap, the countdown holds at zero. Otherwise it is the time left;
        // for 630 s it is 6570 s, shown as 01:49. The hh format shows only the hours component, so
        // any days are dropped.
        var trueCountDown = cap < elapsed ? new TimeSpan(0, 0, 0) : cap - elapsed;
        timeMoneyCountDownText.text = trueCountDown.ToString(@"hh\:mm");
    }

    /// <summary>
    /// Does nothing while there is nothing to claim. Otherwise it sets the normal and triple claim
    /// callbacks on GameAdsClaimWindow and opens it, and that window decides which one runs.
    /// </summary>
    public void TimeMoneyClaim()
    {
        var sd = GameManager.Instance.saveData;
        var gm = GameManager.Instance;
        if (gm.TimeMoneyCur == 0)
        {
            return;
        }

        GameAdsClaimWindow.Instance.claimNormal = () =>
         {
             // The amount is copied before TimeMoneyCur is zeroed, so the bonus report sends what
             // was actually granted.
             var claimed = gm.TimeMoneyCur;
             sd.MoneyAddWithEffect(gm.TimeMoneyCur,
               GameD.SaveData.MoneyEffect.FlyMoney, new GameD.SaveData.MoneyChangePara()
               { beginPos = timeMoneyEffectPos.position, effectCount = 15 });
             // The claim time is saved as an invariant-culture string. FreshTimeMoneyShow reads
             // gm.lastClaimTimeMoney, not this string, so the count restarts only if the call that
             // follows updates that field.
             sd.lastClaimTimeMoney = DateTime.Now.ToString(CultureInfo.InvariantCulture);
             gm.FreshTimeMoneyClaimTimeFromSave();
             gm.TimeMoneyCur = 0;
             sd.Save();
             FreshTimeMoneyShow();


             TJGsa.Event("OffLine");
             TJGsa.Bonus(new TJGsa.Param { source = 4, coin = claimed });
         };
        GameAdsClaimWindow.Instance.claim3X = () =>
        {
            var claimed = gm.TimeMoneyCur;
            // The triple claim grants three times the amount, shows 45 flying coins instead of 15,
            // and reports the tripled amount.
            sd.MoneyAddWithEffect(gm.TimeMoneyCur * 3,
              GameD.SaveData.MoneyEffect.FlyMoney, new GameD.SaveData.MoneyChangePara()
              { beginPos = timeMoneyEffectPos.position, effectCount = 45 });
            sd.lastClaimTimeMoney = DateTime.Now.ToString(CultureInfo.InvariantCulture);
            gm.FreshTimeMoneyClaimTimeFromSave();
            gm.TimeMoneyCur = 0;
            sd.Save();
            FreshTimeMoneyShow();

            TJGsa.Event("ADOffLine");
            TJGsa.Bonus(new TJGsa.Param { source = 5, coin = claimed * 3 });
        };
        GameAdsClaimWindow.Instance.Show();
    }


    public void OpenMoney2ToMoneyWindow()
    {
        GameMoney2WindowToMoney.Instance.Show();
    }

    public void OpenMoney2ToEnergyWindow()
    {
        GameMoney2WindowToEnergy.Instance.Show();
    }

    /// <summary>
    /// The button's MuteControlActiveState component must be present; the ad is ready only when
    /// that control is enabled and no 40-second cooldown is running.
    /// </summary>
    public bool AdsBuyMoney2Ready
    {
        get
        {
            return buyMoney2Button.GetComponent<GameD.MuteControlActiveState>().control.curEnableState && !AdsBuyMoney2CdProcessing;
        }
    }

    public bool AdsBuyCoinReady
    {
        get
        {
            return buyMoneyAdsButton.GetComponent<GameD.MuteControlActiveState>().control.curEnableState && !AdsBuyMoneyCdProcessing;
        }
    }
    [Header("TimeRuby")]
    public Button buyMoney2Button;
    public Button buyMoneyAdsButton;
    public Text buyMoney2CountDownText;
    public Text buyMoneyAdsCountDownText;
    public Text buyMoneyAdsCount;
    /// <summary>
    /// Set for the length of the matching cooldown coroutine; the Ready properties read them.
    /// </summary>
    bool AdsBuyMoney2CdProcessing;
    bool AdsBuyMoneyCdProcessing;

    /// <summary>
    /// While the cooldown runs or the control is disabled, only a wait message is shown. In
    /// Development run mode the gold is granted directly, with no ad.
    /// </summary>
    public void OpenBuyMoneyAdsWindow()
    {
        TJGsa.Event(new TJGsa.Param { id = "new_gold" });
        if (AdsBuyCoinReady)
        {
            if (GameManager.Instance.runMode == GameD.GameManagerBase<GameManager>.RunMode.Development)
            {
                var sd = GameManager.Instance.saveData;
                // The reward is worked out when it is granted, so an upgrade to the coin level
                // made since Start is included.
                sd.MoneyAddWithEffect(2500 * SingletonConfigInResource<GameConfig>.Instance.developDataSet[GameManager.Instance.saveData.dLv_coinValue - 1].coinValue,
                  GameD.SaveData.MoneyEffect.FlyMoney, new GameD.SaveData.MoneyChangePara()
                  { beginPos = timeMoneyEffectPos.position, effectCount = 15 });
                sd.Save();
                OpenBuyMoneyWindowInCd();
            }
            else
            {

                TJAds.Param s = new TJAds.Param();
                // Only the reward callback grants gold and starts the cooldown; the two failure
                // callbacks show a message and leave the button ready.
                s.cbi.Add(VELMENEX.DevKit.EventType.发放奖励, () =>
                {
                    var sd = GameManager.Instance.saveData;
                    sd.MoneyAddWithEffect(2500 * SingletonConfigInResource<GameConfig>.Instance.developDataSet[GameManager.Instance.saveData.dLv_coinValue - 1].coinValue,
                      GameD.SaveData.MoneyEffect.FlyMoney, new GameD.SaveData.MoneyChangePara()
                      { beginPos = timeMoneyEffectPos.position, effectCount = 15 });
                    sd.Save();
                    OpenBuyMoneyWindowInCd();
                });
                s.cbi.Add(VELMENEX.DevKit.EventType.不发奖励, () =>
                {
                    ShowInfo.Instance.Show("广告播放失败");
                });
                s.cbi.Add(VELMENEX.DevKit.EventType.没有广告, () =>
                {
                    ShowInfo.Instance.Show("广告播放失败");
                });
                s.extraAd = true;
                TJAds.ShowReward(s);
            }
        }
        else
        {
            ShowInfo.Instance.Show("请等待冷却完成");
        }
    }

    /// <summary>
    /// This only opens the purchase after the readiness check; nothing in this method starts the
    /// gem cooldown, which OpenBuyMoney2WindowInCd does.
    /// </summary>
    public void OpenBuyMoney2Window()
    {
        TJGsa.Event(new TJGsa.Param { id = "new_diam" });
        if (AdsBuyMoney2Ready)
        {
            GameBuyMoney2Window.Instance.AdsToMoney2();
        }
        else
        {
            ShowInfo.Instance.Show("请等待冷却完成");
        }
    }

    public void OpenBuyMoney2WindowInCd()
    {
        StartCoroutine(AdsBuyMoney2CdProcess());

    }
    public void OpenBuyMoneyWindowInCd()
    {
        StartCoroutine(AdsBuyMoneyCdProcess());

    }

    /// <summary>
    /// Counts 40 real seconds. The pre-decrement shows 00:39 first and 00:00 last, each held for
    /// one second, and then restores the ready text.
    /// </summary>
    IEnumerator AdsBuyMoney2CdProcess()
    {
        var cp = buyMoney2Button.GetComponent<GameD.MuteControlActiveState>();
        int waitTime = 40;
        var t = waitTime;

        AdsBuyMoney2CdProcessing = true;
        while (t > 0)
        {
            buyMoney2CountDownText.text = $"00:{(--t).ToString("00")}";
            yield return new WaitForSecondsRealtime(1);
        }
        AdsBuyMoney2CdProcessing = false;
        buyMoney2CountDownText.text = $"可领取";
    }
    IEnumerator AdsBuyMoneyCdProcess()
    {
        var cp = buyMoneyAdsButton.GetComponent<GameD.MuteControlActiveState>();
        int waitTime = 40;
        var t = waitTime;

        AdsBuyMoneyCdProcessing = true;
        while (t > 0)
        {
            buyMoneyAdsCountDownText.text = $"00:{(--t).ToString("00")}";
            yield return new WaitForSecondsRealtime(1);
        }
        AdsBuyMoneyCdProcessing = false;
        buyMoneyAdsCountDownText.text = $"可领取";
        // The gold figure is recomputed at the end of the cooldown, so it reflects any coin
        // upgrades bought in the meantime.
        buyMoneyAdsCount.text = $"{NumberT.NumberToShort(2500 * SingletonConfigInResource<GameConfig>.Instance.developDataSet[GameManager.Instance.saveData.dLv_coinValue - 1].coinValue)}";
    }
    #endregion

    #region SecondWeapon
    [ArrayEx]
    public GameObject[] secondWeaponContents;
    /// <summary>
    /// Reads the selection live from the save data, so a change made in SelectSecondWeapon shows up
    /// at once in GetCurWeapon2Save and the Fresh code.
    /// </summary>
    string SecondWeaponNameCur => GameManager.Instance.saveData.curSelectWeapon2;

    /// <summary>
    /// Brings the toggles in line with the saved selection. If no item matches, every toggle is
    /// turned off and the panels keep their state from Awake.
    /// </summary>
    void FreshWeapon2OnShow()
    {

        var sd = GameManager.Instance.saveData;
        foreach (var item in gameMenuSecondWeaponItems)
        {
            if (item.weaponName == sd.curSelectWeapon2)
            {
                // onValueChanged is invoked directly because setting isOn fires it only when the
                // value actually changes, and the matching toggle may already be on.
                item.GetComponent<Toggle>().onValueChanged.Invoke(true);
                item.GetComponent<Toggle>().isOn = true;
                SelectSecondWeapon(item.weaponName);
            }
            else
            {
                item.GetComponent<Toggle>().isOn = false;
            }
        }
    }

    /// <summary>
    /// Shows the panels, saves the choice, hands the prefab and stats to the player and redraws; it
    /// returns true on every path that does not throw. A name with no matching item makes First
    /// throw, and a name with no config leaves curWeapon2Config null.
    /// </summary>
    public bool SelectSecondWeapon(string weaponName)
    {
        foreach (var item in secondWeaponContents)
        {
            item.SetActive(true);
        }
        var curWeapon2Config = GameConfigWeapon2.Instance.devStars.FirstOrDefault(q => q.weaponName == weaponName);
        // This has to come before GetCurWeapon2Save, which finds or creates its record under the
        // current selection name.
        GameManager.Instance.saveData.curSelectWeapon2 = weaponName;
        var curWeapon2Save = GetCurWeapon2Save();
        Player.Instance.SetSecondWeapon(gameMenuSecondWeaponItems.First(q => q.weaponName == weaponName).secondWeaponPrefab);
        // Both stat arrays come from entry [level - 1] of devStar, so levels A and B must be 1 or
        // more.
        Player.Instance.SetSecondWeaponDamage(curWeapon2Config.devStar[curWeapon2Save.paraLvA - 1].paraA, curWeapon2Config.devStar[curWeapon2Save.paraLvB - 1].paraB);
        FreshSecondWeaponUpdate();
        return true;
    }

    /// <summary>
    /// Truncates the float and sets parameter A's level on the current weapon's record without
    /// saving; parameter B has a twin below.
    /// </summary>
    public void SetSecondWeaponParaA(float v)
    {
        var n = (int)v;
        var curWeapon2Save = GetCurWeapon2Save();
        curWeapon2Save.paraLvA = n;
        FreshSecondWeaponUpdate();
    }

    public void SetSecondWeaponParaB(float v)
    {
        var n = (int)v;
        var curWeapon2Save = GetCurWeapon2Save();
        curWeapon2Save.paraLvB = n;
        FreshSecondWeaponUpdate();
    }

    /// <summary>
    /// Each secondary stat is capped by a main stat: A by the fire speed level and B by the fire
    /// damage level. Example: paraLvA 3 with fire speed 3 is refused; with fire speed 4 it proceeds
    /// to the gold check.
    /// </summary>
    public void DevSecondWeapon(bool paraA)
    {
        var sd = GameManager.Instance.saveData;
        var curWeapon2Config = GameConfigWeapon2.Instance.devStars.FirstOrDefault(q => q.weaponName == SecondWeaponNameCur);
        var curWeapon2Save = GetCurWeapon2Save();
        var curLvSave = paraA ? curWeapon2Save.paraLvA : curWeapon2Save.paraLvB;
        var weaponLvSave = paraA ? sd.dLv_fireSpeed : sd.dLv_fireDamage;
        if (curLvSave >= weaponLvSave)
        {
            ShowInfo.Instance.Show("副武器等级不能超过主武器");
            return;
        }

        // The cost comes from the current level's entry, so going from level 2 to 3 costs
        // devStar[1]'s next cost.
        var cost = paraA ? curWeapon2Config.devStar[curWeapon2Save.paraLvA - 1].paraANextCost : curWeapon2Config.devStar[curWeapon2Save.paraLvB - 1].paraBNextCost;
        if (sd.Money < cost)
        {
            ShowInfo.Instance.Show("金币不足");
            OpenMoney2ToMoneyWindow();
            return;
        }
        sd.Money -= (float)cost;
        if (paraA)
            curWeapon2Save.paraLvA++;
        else
            curWeapon2Save.paraLvB++;
        sd.Save();
        FreshSecondWeaponUpdate();
        Player.Instance.updateBoom.Play();
        // The report uses the cost read before the level rose, which is the amount actually spent.
        TJGsa.Use(new TJGsa.Param { id = paraA ? "weapon2ParaA" : "weapon2ParaB", amount = 1, price = (float)cost });
    }

    /// <summary>
    /// Finds the record for the current selection, creating and adding one if none exists, so
    /// repeated calls return the same record. A new record's levels are whatever defaults its type
    /// gives.
    /// </summary>
    public SaveData2.secondWeaponParaStr GetCurWeapon2Save()
    {
        var sd = GameManager.Instance.saveData;

        var curWeapon2Save = sd.dlv_secondWeaponPara.FirstOrDefault(q => q.weaponName == SecondWeaponNameCur);
        if (curWeapon2Save == null)
        {
            curWeapon2Save = new SaveData2.secondWeaponParaStr { weaponName = SecondWeaponNameCur };
            sd.dlv_secondWeaponPara.Add(curWeapon2Save);
        }

        return curWeapon2Save;
    }

    void FreshSecondWeaponUpdate()
    {
        var sd = GameManager.Instance.saveData;
        var curWeapon2Config = GameConfigWeapon2.Instance.devStars.FirstOrDefault(q => q.weaponName == SecondWeaponNameCur);
        // When the current selection has no config entry, such as before any weapon is chosen,
        // nothing is drawn.
        if (curWeapon2Config == null) return;
        var curWeapon2Save = GetCurWeapon2Save();

        var curDevConfigParaA = curWeapon2Config.devStar[curWeapon2Save.paraLvA - 1];
        var curDevConfigParaB = curWeapon2Config.devStar[curWeapon2Save.paraLvB - 1];

        secondWeaponParaAInfoDev.text = (NumberT.NumberToShort(curDevConfigParaA.paraANextCost));
        secondWeaponParaBInfoDev.text = (NumberT.NumberToShort(curDevConfigParaB.paraBNextCost));

        secondWeaponParaALv.text = $"{curWeapon2Config.paraNameA}(Lv{curWeapon2Save.paraLvA})";
        secondWeaponParaBLv.text = $"{curWeapon2Config.paraNameB}(Lv{curWeapon2Save.paraLvB})";

        // Parameter A's first value is shown multiplied by 100 and formatted with "0"; parameter
        // B's first value is shown as is.
        secondWeaponParaAValue.text = NumberT.NumberToShort(curDevConfigParaA.paraA[0] * 100, "0");
        secondWeaponParaBValue.text = NumberT.NumberToShort(curDevConfigParaB.paraB[0]);
        // These states apply the same caps as DevSecondWeapon, so a button looks enabled only when
        // a purchase would go through.
        var state = sd.Money >= (float)curDevConfigParaA.paraANextCost && curWeapon2Save.paraLvA < sd.dLv_fireSpeed;
        SetButtonState(secondWeaponParaAButton, state);
        var state2 = sd.Money >= (float)curDevConfigParaB.paraBNextCost && curWeapon2Save.paraLvB < sd.dLv_fireDamage;
        SetButtonState(secondWeaponParaBButton, state2);
        SetLvUpState(state, lableLvUpState_2, secondWeaponParaAButton, LvUpEnable_2);
        SetLvUpState(state2, lableLvUpState_2, secondWeaponParaBButton, LvUpEnable_2);
        // The player's weapon stats are pushed again on every redraw, so a level set through
        // SetSecondWeaponParaA or B takes effect at once.
        Player.Instance.SetSecondWeaponDamage(curWeapon2Config.devStar[curWeapon2Save.paraLvA - 1].paraA, curWeapon2Config.devStar[curWeapon2Save.paraLvB - 1].paraB)
            ;
    }
    #region newPlayerHelp

    /// <summary>
    /// A menu item for testing in the editor: it clears the done flag and runs the first tutorial
    /// again.
    /// </summary>
    [ContextMenu("TestNPH")]
    public void TestNPH()
    {
        GameManager.Instance.saveData.newPlayerHelpFin2 = false;
        StartCoroutine(NewPlayerHelpProcess());
    }
    public Animator newPlayerHelp;
    [Header("NewPlayerHelp")]
    public Button clickButton;
    public Text newPlayerHelpInfo;
    public Toggle step1;
    /// <summary>
    /// A three-step tutorial. Each step waits for a tap on clickButton and then runs the real
    /// action, so step 2 buys a fire-speed level and step 3 a damage level, charging gold as normal
    /// clicks do.
    /// </summary>
    public IEnumerator NewPlayerHelpProcess()
    {
        var sd = GameManager.Instance.saveData;
        // gameFin == false is true only when the nullable holds false; when it has no value, the
        // tutorial still runs.
        if (sd.newPlayerHelpFin2 || GameManager.Instance.gameFin == false)
        {
            yield break;
        }

        //新手引导开启
        sd.newPlayerHelpFin2 = true;
        // The done flag is set before the first step, so leaving partway still counts as done; it
        // is not saved here.
        newPlayerHelp.gameObject.SetActive(true);

        newPlayerHelpInfo.text = "点击这里升级火力";
        yield return StartCoroutine(WaitTouch(1, () =>
        {
            step1.onValueChanged.Invoke(true);
        }, "Step"));

        newPlayerHelpInfo.text = "射速影响子弹数量";
        yield return StartCoroutine(WaitTouch(1, () =>
        {
            fireSpeedButton.onClick.Invoke();
        }, "Step2"));

        newPlayerHelpInfo.text = "火力影响射击伤害";
        yield return StartCoroutine(WaitTouch(1, () =>
        {
            fireDamageButton.onClick.Invoke();
        }, "Step3"));
        // Switches off the tab opened in step 1 before hiding the overlay.
        step1.onValueChanged.Invoke(false);
        newPlayerHelp.gameObject.SetActive(false);
    }

    [ContextMenu("TestNPH3")]
    public void TestNPH3()
    {
        GameManager.Instance.saveData.newPlayerHelpFin3 = false;
        StartCoroutine(NewPlayerHelpProcess3());
    }
    public Animator newPlayerHelp_Weapon2;
    [Header("NewPlayerHelp")]
    public Button clickButton3;
    public Text newPlayerHelpInfo_Weapon2;
    public Toggle step1_Weapon2, step1_WeaponSelect;
    /// <summary>
    /// The weapon tutorial checks only its own flag, so unlike the first tutorial it runs whatever
    /// the last game's result was.
    /// </summary>
    public IEnumerator NewPlayerHelpProcess3()
    {
        var sd = GameManager.Instance.saveData;
        if (sd.newPlayerHelpFin3)
        {
            yield break;//已经进行过一次新手引导 将不会进行
        }

        //新手引导开启
        sd.newPlayerHelpFin3 = true;
        newPlayerHelp_Weapon2.gameObject.SetActive(true);

        newPlayerHelpInfo_Weapon2.text = "点击这里更换武器";
        // Steps use index 2, so WaitTouch plays newPlayerHelp_Weapon2 and waits on clickButton3.
        yield return StartCoroutine(WaitTouch(2, () =>
        {
            step1_Weapon2.onValueChanged.Invoke(true);
        }, "Step"));

        //weaponSelect
        newPlayerHelpInfo_Weapon2.text = "选择一个新的武器";
        yield return StartCoroutine(WaitTouch(2, () =>
        {
            step1_WeaponSelect.onValueChanged.Invoke(true);
        }, "Step2"));


        newPlayerHelpInfo_Weapon2.text = "升级武器攻击范围";
        yield return StartCoroutine(WaitTouch(2, () =>
        {
            // Invokes the real button, so this step runs DevSecondWeapon(true), with its level cap
            // and gold checks.
            secondWeaponParaAButton.onClick.Invoke();
        }, "Step3"));

        newPlayerHelpInfo_Weapon2.text = "升级武器攻击伤害";
        yield return StartCoroutine(WaitTouch(2, () =>
        {
            secondWeaponParaBButton.onClick.Invoke();
        }, "Step4"));

        step1_Weapon2.onValueChanged.Invoke(false);
        newPlayerHelp_Weapon2.gameObject.SetActive(false);
    }

    [ContextMenu("TestNPH_simple")]
    public void TestNPHSimple()
    {
        StartCoroutine(NewPlayerHelpProcess_Simple());
    }
    /// <summary>
    /// Has no done flag and runs each time it is started; it opens the fire tab and also sets step1
    /// on, so the toggle shows as selected.
    /// </summary>
    public IEnumerator NewPlayerHelpProcess_Simple()
    {

        newPlayerHelp.gameObject.SetActive(true);

        newPlayerHelpInfo.text = "点击继续升级火力";
        yield return StartCoroutine(WaitTouch(1, () =>
        {
            step1.onValueChanged.Invoke(true);
            step1.isOn = true;
        }, "Step"));
        newPlayerHelp.gameObject.SetActive(false);
    }


    [ContextMenu("TestNPHMoney")]
    public void TestNPHMoney()
    {
        StartCoroutine(NewPlayerHelpProcess_Money());
    }
    public Animator newPlayerHelp_Money;
    [Header("NewPlayerHelp")]
    public Button clickButtonMoney;
    public Text newPlayerHelpInfo_Money;
    public Toggle step1_Money;
    /// <summary>
    /// Uses index 3 and has no done flag; steps 2 and 3 invoke the coin buttons, which run the real
    /// purchases.
    /// </summary>
    public IEnumerator NewPlayerHelpProcess_Money()
    {

        newPlayerHelp_Money.gameObject.SetActive(true);

        newPlayerHelpInfo_Money.text = "点击这里升级收益";
        yield return StartCoroutine(WaitTouch(3, () =>
        {
            step1_Money.onValueChanged.Invoke(true);
        }, "Step"));

        newPlayerHelpInfo_Money.text = "升级金币价值可以在游戏中获得更多的金币";
        yield return StartCoroutine(WaitTouch(3, () =>
        {
            coinValueButton.onClick.Invoke();
        }, "Step2"));

        newPlayerHelpInfo_Money.text = "升级离线收益可以在离线后获得更多的收益";
        yield return StartCoroutine(WaitTouch(3, () =>
        {
            coinValueButton2.onClick.Invoke();
        }, "Step3"));


        step1_Money.onValueChanged.Invoke(false);
        newPlayerHelp_Money.gameObject.SetActive(false);
    }
    /// <summary>
    /// The index picks the animator and button: 1 is the main tutorial, 2 the weapon one and 3 the
    /// money one; any other index leaves btn null. The coroutine plays the named state and ends
    /// after the first tap, which runs TouchFinFunc.
    /// </summary>
    IEnumerator WaitTouch(int index, Action TouchFinFunc, string aniPos,bool closeMaskFin=true)
    {

        Button btn = null;
        if (index == 1)
        {
            newPlayerHelp.Play(aniPos);
            btn = clickButton;
        }
        else if (index == 2)
        {
            newPlayerHelp_Weapon2.Play(aniPos);
            btn = clickButton3;
        }
        else if (index == 3)
        {
            newPlayerHelp_Money.Play(aniPos);
            btn = clickButtonMoney;
        }
        bool funButtonTouchFin = false;
        // Clears the listener left by the previous step, so a tap runs only the current step's
        // action; RemoveAllListeners does not touch listeners set in the Inspector.
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(() => { TouchFinFunc(); funButtonTouchFin = true; });

        // The flag is captured by the lambda, so the click that sets it ends this wait on the next
        // frame.
        while (!funButtonTouchFin)
        {
            yield return null;
        }
    }
    #endregion newPlayerHelp

    #endregion

    /// <summary>
    /// Opens the shop through the window manager, passing true and L2RFade as both animation
    /// arguments.
    /// </summary>
    public void ToGameShop()
    {
        GameWindowManager.ShowWindowManaged(GameShopWindow.Instance,true,
            WindowAniType.L2RFade, WindowAniType.L2RFade);

    }

    #region vip
    object VIPButtonLock = new object();

    public void ToVIPWindow()
    {
        GameVIPGiftWindow.Instance.Show();
    }
    #endregion

    #region cheat
    /// <summary>
    /// Adds 2500 gold and 10 of Money2, then saves; it ignores the current levels.
    /// </summary>
    public void SendGifts()
    {
        var sd = GameManager.Instance.saveData;
        GameManager.Instance.saveData.Money += 2500;
        GameManager.Instance.saveData.Money2 += 10;
        sd.Save();
    }
    #endregion
}
