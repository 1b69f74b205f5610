/*
 * Runs the game through GameTest to check its economy. Each test starts from a JSON save built by
 * Start, clicks named UI elements with Do, and checks the save fields, the screen text and the
 * last toast. The tests cover upgrades and their cap, second-weapon unlocks and upgrades, offline
 * and timed coins, ad-reward cooldowns, the debug setters and the ruby exchange. Every test ends
 * by asserting that the game logged no error.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Upgrades, second weapons, offline coins and ad rewards, the ruby exchange; the debug panel.</summary>
public class EconomyTests : GameTest
{
    static GameConfig Cfg => GameConfig.Instance;

    // A save with the four upgrade levels at 1, then the given fields (later keys win).
    void Start(string fields) => StartGame("{\"dLv_fireSpeed\":1,\"dLv_fireDamage\":1,\"dLv_coinValue\":1,\"dLv_coinValue2\":1,\"energy\":30,\"curLevel\":1,"
        + "\"newPlayerHelpFin\":true,\"newPlayerHelpFin2\":true,\"newPlayerHelpFin3\":true," + fields + "}");

    /// <summary>
    /// Text of the latest log line tagged [ShowInfo]; 11 is that prefix's length including its
    /// trailing space, and LINQ's Last throws when no such line was logged.
    /// </summary>
    string Toast => logs.Last(l => l.StartsWith("[ShowInfo] ")).Substring(11);

    /// <summary>
    /// The time is written with DateTime's ToString under the current culture, which GameTest sets
    /// to invariant so the game parses it back as written.
    /// </summary>
    static string Ago(double seconds) => "\"lastClaimTimeMoney\":\"" + DateTime.Now.AddSeconds(-seconds) + "\"";

    [Fact]
    public void UpgradesTakeTheirCostRaiseTheLevelAndTheNextLevelFiresWithThem()
    {
        // 370 less the four level-1 costs must leave exactly 10, so those four costs add up to
        // 360.
        Start("\"money\":370");
        Do("click", "FireTab");
        Assert.Contains("[x] FireTab 火力 (可升级)", Screen());
        Do("click", "FireSpeedButton");
        Do("click", "FireDamageButton");
        Do("click", "CoinValueButton");
        Assert.Contains("(可升级)", Screen());
        Do("click", "OfflineIncomeButton");
        Assert.Equal(10, Save.Money);
        var s = Screen();
        foreach (var row in new[] { "射速(Lv2)", "伤害(Lv2)", "金币价值(Lv2)", "离线收益(Lv2)", "(FireSpeedButton) 升级 89", "(CoinValueButton) 升级 112", "FireDamageValue: 11" })
            Assert.Contains(row, s);
        // With only 10 coins left no upgrade is affordable, so the tab loses its (可升级) marker.
        Assert.DoesNotContain("(可升级)", s);

        Do("click", "FireSpeedButton");
        Assert.Equal("金币不足", Toast);
        // Failing for lack of coins also opens the window that turns rubies into coins; it is
        // closed again before play.
        Assert.Contains("[GameMoney2WindowToMoney]", Screen());
        Assert.Equal(2, Save.dLv_fireSpeed);
        Do("click", "ToMoneyClose");

        Do("click", "PlayButton");
        // The level-2 stats sit at index 1, so developDataSet is indexed by level minus one, as
        // the next test also relies on.
        Assert.Equal(Cfg.developDataSet[1].fireDamage, Player.Instance.FireDamage);
        Assert.Equal(Cfg.developDataSet[1].fireSpeed, Player.Instance.FireSpeed);
        NoErrors();
    }

    [Fact]
    public void UpgradeCostsComeFromTheConfigStopAtTheCapAndNumbersAreShortened()
    {
        var max = 50;
        // Coins are plentiful, so a refusal can only come from the level cap.
        Start($"\"money\":1000000,\"dLv_fireSpeed\":{max},\"dLv_fireDamage\":{max},\"dLv_coinValue\":{max},\"dLv_coinValue2\":{max}");
        Assert.Equal(max, Cfg.weaponLevelMax);
        // Row max-1 is the level-50 row; the buttons still show its next costs even though no
        // further upgrade is allowed.
        var d = Cfg.developDataSet[max - 1];
        var s = Screen();
        Assert.Contains("(FireSpeedButton) 升级 " + NumberT.NumberToShort(d.fireSpeedNextCost), s);
        Assert.Contains("(FireDamageButton) 升级 " + NumberT.NumberToShort(d.fireDamageNextCost), s);
        Assert.Contains("(CoinValueButton) 升级 " + NumberT.NumberToShort(d.coinValueNextCost), s);
        Assert.Contains("(OfflineIncomeButton) 升级 " + NumberT.NumberToShort(d.coinValueNextCost2), s);
        foreach (var b in new[] { "FireSpeedButton", "FireDamageButton", "CoinValueButton", "OfflineIncomeButton" })
        {
            Do("click", b);
            Assert.Equal("等级达到上限", Toast);
        }
        Assert.Equal(1000000, Save.Money);
        Assert.Equal(max, Save.dLv_coinValue2);
        Save.Money = 0; // the cap comes before the coins
        Do("click", "FireSpeedButton");
        Assert.Equal("等级达到上限", Toast);

        // The ulong overload is checked once for each range, from no suffix up to M; the float
        // overload takes a format, and "0" gives no decimals.
        Assert.Equal("999", NumberT.NumberToShort(999ul));
        Assert.Equal("1.5K", NumberT.NumberToShort(1500ul));
        Assert.Equal("25K", NumberT.NumberToShort(25000ul));
        Assert.Equal("1.2M", NumberT.NumberToShort(1234567ul));
        Assert.Equal("3B", NumberT.NumberToShort(3e9f, "0"));
        NoErrors();
    }

    [Fact]
    public void SecondWeaponsUnlockByLevelGoOnTheShipAndUpgradeUpToTheMainWeapon()
    {
        // Level 6 unlocks FireBall but not Laser, and both main-weapon levels are 2, which bounds
        // the second weapon's levels.
        Start("\"money\":100,\"curLevel\":6,\"dLv_fireSpeed\":2,\"dLv_fireDamage\":2");
        Do("click", "Weapon2Tab");
        Do("click", "LaserItem");
        // Nothing is equipped after a locked item is clicked.
        Assert.Equal("通过第10关后解锁", Toast);
        Assert.Null(Player.Instance.secondWeaponCur);

        Do("click", "FireBallItem");
        Assert.IsType<SecondWeaponFireBall>(Player.Instance.secondWeaponCur);
        Assert.Equal(Player.Instance.transform, Player.Instance.secondWeaponCur.transform.parent);
        Assert.Equal("FireBall", Save.curSelectWeapon2);
        Assert.Contains("[x] Weapon2Tab 副武器 (可升级)", Screen());

        Do("click", "Weapon2AButton");
        // The first A upgrade costs 60 of the 100 coins.
        Assert.Equal(40, Save.Money);
        Assert.Contains("Weapon2ALv: 攻速(Lv2)", Screen());
        Do("click", "Weapon2AButton");
        // At level 2 the A upgrade is refused for its level before coins are considered, and B
        // then fails for coins, leaving money at 40.
        Assert.Equal("副武器等级不能超过主武器", Toast);
        Do("click", "Weapon2BButton");
        Assert.Equal("金币不足", Toast);
        var s = Screen();
        Assert.Contains("Weapon2BLv: 伤害(Lv1)", s);
        // Without an affordable upgrade the tab label ends right after its name; removing \r makes
        // the check independent of line endings.
        Assert.Contains("[x] Weapon2Tab 副武器\n", s.Replace("\r", ""));
        Assert.Equal(40, Save.Money);
        NoErrors();
    }

    [Theory]
    [InlineData("FireBall"), InlineData("Laser"), InlineData("Missile"), InlineData("FlyPan")]
    public void EachSecondWeaponFiresAndHurtsFruitsInALevel(string weapon)
    {
        // Level 21 is high enough for all four weapons to be selectable.
        Start("\"curLevel\":21");
        Do("click", "Weapon2Tab");
        Do("click", weapon + "Item");
        Do("click", "Weapon2Tab");
        Do("click", "PlayButton");
        Player.Instance.FireDamage = 0; // the main gun's shots do nothing: only the second weapon hurts
        var left = Creater.Instance.levelLeft;
        // The loop gives up after 24 steps of 0.5 s, 12 s of game time, and the assert then fails.
        for (int i = 0; i < 24 && left.x == left.y; i++, left = Creater.Instance.levelLeft) Engine.Run(0.5f); // until a fruit crosses its line
        Assert.True(left.x < left.y);
        // A weapon driven by an Animator must play its animation at the weapon's fire speed.
        if (Player.Instance.secondWeaponCur is SecondWeaponLRAniBase w)
            Assert.Equal(w.fireSpeed, w.GetComponent<Animator>().speed);
        NoErrors();
    }

    [Fact]
    public void OfflineCoinsCountClaimOnceOrThriceAndStopAtTheCap()
    {
        Start("\"money\":0,\"dLv_coinValue2\":2," + Ago(98));
        Assert.Contains("OfflineCoins: 40", Screen()); // 2 coins every 5 s, the window opens at the start
        Do("click", "OfflineClaimButton");
        Assert.Equal(40, Save.Money);
        Assert.Contains("TimeMoneyValue: 0", Screen());
        Assert.DoesNotContain("[GameAdsClaimWindow]", Screen());
        // The claim time is moved back instead of waiting, because offline coins are measured
        // against DateTime.Now, not game time.
        GameManager.Instance.lastClaimTimeMoney = DateTime.Now.AddSeconds(-48); // time passes on the wall clock
        Engine.Run(5);
        Assert.Contains("TimeMoneyValue: 20", Screen());
        Do("click", "TimeMoneyButton");
        Assert.Contains("OfflineCoins: 20", Screen());
        // Tripling the 20 pending coins gives 60, taking money from 40 to 100.
        Do("click", "OfflineClaim3XButton");
        Assert.Equal(100, Save.Money);
        Assert.True((DateTime.Now - DateTime.Parse(Save.lastClaimTimeMoney)).TotalSeconds < 5);

        // Clears the world so a second StartGame in the same test begins again from another save.
        Engine.Clear();
        Start("\"money\":0," + Ago(48 * 3600));
        // The cap in coins is the maximum hours in seconds divided by the seconds per coin; a
        // 48-hour absence is expected to reach it.
        var full = (ulong)(Cfg.timeMoney_maxHour * 3600 / Cfg.timeMoney_everySecondGotOne);
        var s = Screen();
        Assert.Contains("TimeMoneyCountDown: 00:00", s);
        Assert.Contains("OfflineCoins: " + NumberT.NumberToShort(full), s);
        Do("click", "OfflineClaimButton");
        Assert.Equal(full, Save.Money);
        NoErrors();
    }

    [Fact]
    public void AdCoinsAndRubiesWaitOutTheirCoolDown()
    {
        Start("\"money\":0,\"money2\":0");
        // The ad stub grants the reward unless TJAds.testFail is set, so both rewards arrive at
        // once.
        Do("click", "AdsCoinButton");
        Do("click", "AdsRubyButton");
        Assert.Equal(25000, Save.Money);
        Assert.Equal(5, Save.Money2);
        var s = Screen();
        Assert.Contains("(AdsCoinButton) 免费金币 25K 00:39", s);
        Assert.Contains("(AdsRubyButton) 免费钻石 00:39", s);
        Do("click", "AdsCoinButton");
        Assert.Equal("请等待冷却完成", Toast);
        // After 38 s both still refuse, and after 3 s more, 41 s in all, both are claimable, so
        // the cooldown ends between the two.
        Engine.Run(38);
        Do("click", "AdsRubyButton");
        Assert.Equal("请等待冷却完成", Toast);
        Assert.Equal(25000, Save.Money);
        Assert.Equal(5, Save.Money2);

        Engine.Run(3);
        s = Screen();
        Assert.Contains("(AdsCoinButton) 免费金币 25K 可领取", s);
        Assert.Contains("(AdsRubyButton) 免费钻石 可领取", s);
        Do("click", "AdsRubyButton");
        // A claim after the cooldown grants another 5 rubies.
        Assert.Equal(10, Save.Money2);
        NoErrors();
    }

    [Fact]
    public void DebugPanelSettersChangeTheSaveAndTheMenu()
    {
        Start("\"money\":0,\"money2\":0");
        foreach (var b in new[] { "SetMoney", "SetMoney2", "SetLevel", "SetFireSpeed", "SetFireDamage", "SetCoinValue", "SetCoinValue2" })
            Do("click", "Debug" + b);
        Do("click", "Weapon2Tab");
        Do("click", "FireBallItem");
        Do("click", "DebugSetSecondWeaponParaA");
        Do("click", "DebugSetSecondWeaponParaB");
        Do("click", "DebugSendGifts");
        Engine.Run(1);
        Assert.Equal((102500f, 1010f, 10), (Save.Money, Save.Money2, Save.curLevel));
        var s = Screen();
        // 1010 rubies show as 1.0K, with the decimal kept even though it is zero.
        foreach (var t in new[] { "Coins: 102.5K", "Rubies: 1.0K", "LevelCur: 10", "射速(Lv10)", "伤害(Lv10)", "金币价值(Lv10)", "离线收益(Lv10)", "攻速(Lv5)", "Weapon2BValue: 42" })
            Assert.Contains(t, s);
        NoErrors();
    }

    [Fact]
    public void RubiesBuyCoinsAndEnergyUpToTheMax()
    {
        Start("\"money\":0,\"money2\":10,\"energy\":28");
        Do("click", "AddEnergyButton");
        // Four presses of reduce bring the offer down to one ruby.
        for (int i = 0; i < 4; i++) Do("click", "ToEnergyReduce");
        Assert.Contains("(ToEnergyYes) 使用1", Screen());
        Do("click", "ToEnergyYes");
        // One ruby takes energy from 28 to its maximum of 30, and the window closes.
        Assert.Equal((30f, 9f), (Save.Energy, Save.Money2));
        Assert.DoesNotContain("[GameMoney2WindowToEnergy]", Screen());

        Do("click", "AddCoinsButton");
        Do("click", "ToMoneyAdd");
        Assert.Contains("ToMoneyGot: 兑换30K", Screen());
        Do("click", "ToMoneyYes");
        // One Add makes the offer 30K coins for 6 rubies, leaving 3 of the 9.
        Assert.Equal((30000f, 3f), (Save.Money, Save.Money2));
        Do("click", "AddCoinsButton");
        // With only 3 rubies the default exchange is refused; nothing changes and the window stays
        // open.
        Do("click", "ToMoneyYes");
        Assert.Equal("钻石不足", Toast);
        Assert.Equal((30000f, 3f), (Save.Money, Save.Money2));
        Assert.Contains("[GameMoney2WindowToMoney]", Screen());
        NoErrors();
    }
}
