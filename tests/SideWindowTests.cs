/*
 * Drives the whole game through the test engine to check the windows around play: consent, shop,
 * VIP and day gifts, daily check-in, missions, settings, the rate prompt, tutorials and the save
 * kept over a quit. Each test builds a save as JSON with Sd, often dated with today or Day, and
 * starts the game from it. It then clicks named objects with Do and reads the flattened Screen
 * text, the logs and the Save fields. Engine.Clear keeps PlayerPrefs, so what one run writes is
 * what the next Scene.Build reads. A purchase is refused unless TJIap.testGrantNext is set before
 * its click.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using VELMENEX;
using Xunit;

/// <summary>Consent after a restart, shop, VIP gift, day gift, check-in, missions, settings, rating, tutorials, save.</summary>
public class SideWindowTests : GameTest
{
    /// <summary>
    /// Day of the year, the unit in which the tests write the save's VIPEndDay and markDay. today +
    /// 2 leaves a card with two days left; today itself leaves none.
    /// </summary>
    static readonly int today = DateTime.Now.DayOfYear;

    /// <summary>
    /// A save for a player past both first tutorials, at level 4, with 5000 coins, 10 rubies and 30
    /// energy, last logged in now so that no new day begins. The extra text must start with a
    /// comma. A key it repeats, such as curLevel, then appears twice, and the tests rely on the
    /// later value being the one read.
    /// </summary>
    static string Sd(string more = "") => "{\"money\":5000,\"money2\":10,\"energy\":30,\"curLevel\":4,\"dLv_fireSpeed\":1,\"dLv_fireDamage\":1," +
        "\"dLv_coinValue\":1,\"dLv_coinValue2\":1,\"newPlayerHelpFin\":true,\"newPlayerHelpFin2\":true,\"lastLoginTime\":\"" + DateTime.Now + "\"" + more + "}";

    /// <summary>
    /// A quoted date the given number of days back, formatted in the current culture like the date
    /// in Sd.
    /// </summary>
    static string Day(int ago) => "\"" + DateTime.Now.AddDays(-ago) + "\"";

    // A quit: the world goes, the PlayerPrefs file stays; then the game starts again.
    static void Restart(string save = null)
    {
        // Engine.Clear drops the scene but leaves PlayerPrefs, so without a new save the next
        // build reads what the last run wrote.
        Engine.Clear();
        if (save != null) PlayerPrefs.SetString("SaveData", save);
        Scene.Build();
        Engine.Run(1.5f);
    }

    static void PassLevel()
    {
        Do("click", "PlayButton");
        // Every fifth level first opens a fruit info dialog that must be dismissed, so levels 5
        // and 10 need the extra click.
        if (Save.curLevel % 5 == 0) Do("click", "FruitInfoOkButton");
        Finish();
    }

    static void Finish()
    {
        // Passes the level with the test button, waits for the result screen, claims, then waits
        // for the menu and any window that follows it.
        Do("click", "TestPassLevelButton");
        Engine.Run(1);
        Do("click", "FinishClaimButton");
        Engine.Run(2);
    }

    static void Clicks(params string[] names) { foreach (var n in names) Do("click", n); }
    /// <summary>
    /// Screen is read once, so every text is checked against the same frame.
    /// </summary>
    static void Has(params string[] texts) { var screen = Screen(); foreach (var t in texts) Assert.Contains(t, screen); }
    static void Hasnt(params string[] texts) { var screen = Screen(); foreach (var t in texts) Assert.DoesNotContain(t, screen); }

    // A tutorial: each step's text, then a click on the help's button.
    static void Steps(string help, params string[] texts)
    {
        foreach (var t in texts)
        {
            Has(help + "Info: " + t);
            Do("click", help + "Button"); // the next step takes the next click at once
        }
        // After the last step the help's text is gone, so a step too many or too few fails here.
        Hasnt(help + "Info");
    }

    /// <summary>
    /// Finds a mission row by the start of its text, inactive rows included; First throws if no row
    /// matches.
    /// </summary>
    static MissionItem Row(string text) => GameMissionWindow.Instance.GetComponentsInChildren<MissionItem>(true).First(m => m.info.text.StartsWith(text));
    /// <summary>
    /// A pointer click goes through Unity's Button checks, so a button that is not interactable
    /// ignores it, unlike onClick.Invoke; the frame lets the window refresh.
    /// </summary>
    static void Click(Button b) { b.OnPointerClick(new PointerEventData()); Engine.Frame(); }

    // Only the game's own line for a refused payment may be logged as an error.
    void OnlyRefusals() => Assert.All(errors, e => Assert.StartsWith("支付失败", e));

    [Fact]
    public void ConsentIsNotAskedAgainAfterARestart()
    {
        Scene.Build();
        Engine.Run(1);
        // Ticking consent and then starting writes the flag that the restart below reads.
        Clicks("ConsentToggle", "StartButton");
        Restart();
        Hasnt("[FirstStart]");
        Has("[GameMenuWindow]");
        NoErrors();
    }

    [Fact]
    public void ShopRefusesUnpaidBuysGrantsPaidOnesAndGoesBack()
    {
        StartGame(Sd(",\"VIPEndDay\":" + (today + 2) + ",\"curVIPTypeIndex\":1"));
        Assert.Contains("[TJIap] QueryAll: nothing to restore", logs);
        Do("click", "ShopButton");
        // The 50-ruby pack shows a 5-ruby extra, which the paid buy below adds: 10 + 50 + 5 = 65.
        Has("RewardText: 钻石X50", "RewardTextEx: X5", "(BuyRuby2) ¥5", "(BuyVIP3) ¥30", "VIPLeft: VIP七日卡剩余天数:2");

        // Without testGrantNext the payment is refused and logged as an error, the one this test
        // allows.
        Do("click", "BuyRuby2");
        Assert.Contains("[TJIap] Purchase ruby5 ¥5: not paid", logs);
        Assert.Equal(10, Save.Money2);
        TJIap.testGrantNext = true;
        Do("click", "BuyRuby2");
        Assert.Equal(65, Save.Money2);
        Has("提示: 获得了钻石");

        // While a card is active the shop stops before any purchase, so no vip3 purchase is
        // logged.
        Do("click", "BuyVIP1");
        Has("提示: 存在已生效的VIP");
        Assert.DoesNotContain(logs, l => l.Contains("Purchase vip3"));

        Do("click", "ShopBackButton");
        Hasnt("[GameShopWindow]");
        Has("[GameMenuWindow]");
        // Exactly one error is logged: the refused ruby buy.
        Assert.Single(errors);
        OnlyRefusals();
    }

    [Fact]
    public void VipGiftSendsToTheShopWithoutACardAndPaysOnceADayWithOne()
    {
        StartGame(Sd(",\"VIPEndDay\":" + today + ",\"curVIPTypeIndex\":2")); // the card ran out today
        Do("click", "VIPButton");
        Has("(VIPClaimButton) 购买VIP");
        Hasnt("VIPLeft");
        // With no card, the claim button leads to the shop instead of paying.
        Do("click", "VIPClaimButton");
        Has("[GameShopWindow]");
        Hasnt("[GameVIPGiftWindow]");

        Do("click", "BuyVIP2");
        Assert.Equal(0, Save.VIPLeftDay);
        TJIap.testGrantNext = true;
        Do("click", "BuyVIP2");
        // The card gives seven days, and claiming adds 8 rubies and 40 energy: (10 + 8, 30 + 40) =
        // (18, 70).
        Assert.Equal(7, Save.VIPLeftDay);
        Has("VIPLeft: VIP七日卡剩余天数:7", "VIPRubies: X8", "VIPEnergy: X40");
        Do("click", "VIPClaimButton");
        Assert.Equal((18f, 70f), (Save.Money2, Save.Energy));

        // A second claim on the same day changes nothing.
        Clicks("ShopBackButton", "VIPButton");
        Has("(VIPClaimButton) 已领取");
        Do("click", "VIPClaimButton");
        Has("提示: 今日已领取");
        Assert.Equal((18f, 70f), (Save.Money2, Save.Energy));
        OnlyRefusals();
    }

    [Fact]
    public void DayGiftShowsAfterRepeatedFailsFromLevel10AndPaysWhenPaid()
    {
        PlayerPrefs.SetInt("markDay", today); // the rate window has shown today
        StartGame(Sd(",\"curLevel\":10"));
        // Two give-ups at level 10 with no gift window before either; the window shows only after
        // the second.
        for (var i = 0; i < 2; i++)
        {
            Hasnt("[GameDayGiftWindow]");
            Clicks("PlayButton", "FruitInfoOkButton", "GiveUpButton");
            Engine.Run(2);
            Do("click", "FinishClaimButton");
            Engine.Run(1);
        }
        Has("DayGiftRubies: 钻石X10", "DayGiftCoins: X25000");

        Do("click", "DayGiftBuyButton");
        Assert.Contains("[TJIap] Purchase day1 ¥1: not paid", logs);
        Assert.Equal((5000f, 10f), (Save.Money, Save.Money2));
        TJIap.testGrantNext = true;
        Do("click", "DayGiftBuyButton");
        // The paid gift adds 25000 coins and 10 rubies, (5000 + 25000, 10 + 10). It is recorded in
        // priceGiftHas and its window closes.
        Assert.Equal((30000f, 20f), (Save.Money, Save.Money2));
        Assert.Contains("day1", Save.priceGiftHas);
        Hasnt("[GameDayGiftWindow]");
        OnlyRefusals();
    }

    [Fact]
    public void CheckInShowsOnANewDayPaysOnceThenTheVipGift()
    {
        // Yesterday's login on day 2 makes today day 3, and the active VIP card makes the VIP gift
        // follow the check-in.
        StartGame(Sd(",\"ContiueLoginDay\":2,\"lastLoginTime\":" + Day(1) + ",\"VIPEndDay\":" + (today + 3)));
        Has("Day1Coins: 5K", "Day3Rubies: x5", "Day7Coins: 50K");
        Hasnt("Day2Rubies");

        Do("click", "LoginClaimButton"); // day 3: 1000 x coin value 10, and 5 rubies
        // 5000 + 10000 coins and 10 + 5 rubies.
        Assert.Equal((15000f, 15f), (Save.Money, Save.Money2));
        Hasnt("[GameLoginWindow]");
        Has("[GameVIPGiftWindow]");

        // Reopening the check-in on the same day refuses a second claim.
        Clicks("VIPCloseButton", "LoginButton", "LoginClaimButton");
        Has("提示: 今日已领取");
        Assert.Equal((15000f, 15f), (Save.Money, Save.Money2));
        NoErrors();
    }

    [Fact]
    public void LoginDaysCountAcrossDays()
    {
        StartGame(Sd(",\"lastLoginTime\":\"\"")); // the very first day: after the first level
        Assert.Equal(1, Save.ContiueLoginDay);
        Hasnt("[GameLoginWindow]");
        PassLevel();
        Has("[GameLoginWindow]");

        Restart(); // the same day again
        // A second start on the same day keeps the count at 1 and shows no check-in.
        Assert.Equal(1, Save.ContiueLoginDay);
        Hasnt("[GameLoginWindow]");

        Restart(Sd(",\"ContiueLoginDay\":7,\"lastLoginTime\":" + Day(1))); // day 8 takes day 1's reward
        Assert.Equal(8, Save.ContiueLoginDay);
        Do("click", "LoginClaimButton");
        // Day 8 pays day 1's 5K coins: 5000 + 5000 = 10000.
        Assert.Equal(10000, Save.Money);

        Restart(Sd(",\"ContiueLoginDay\":5,\"lastLoginTime\":" + Day(3))); // a gap starts again at day 1
        Assert.Equal(1, Save.ContiueLoginDay);
        Hasnt("[GameLoginWindow]");
        NoErrors();
    }

    [Fact]
    public void MissionsClaimByButtonAndByAdWithRedDots()
    {
        // Fire speed level 5 and five online minutes leave one daily and one total mission ready,
        // so the button and both tabs show the ready mark.
        StartGame(Sd(",\"dLv_fireSpeed\":5,\"dayOnlineTime\":5"));
        Has("(MissionButton) 任务 (可领取)");
        Do("click", "MissionButton");
        Has("DailyTab 每日任务 (可领取)", "Mission: 每日在线5分钟\r (5/5)", "Mission: 每日消耗20钻石\r (0/20)");

        // The five-minute reward adds 2000 coins to 5000.
        Click(Row("每日在线5分钟").claim);
        Assert.Equal(7000, Save.Money);
        Assert.Contains("DayOnlineTime5", Save.claimFinMissionDay);
        Click(Row("每日在线5分钟").claim); // a claimed row's button takes no clicks; its own check says so too
        Hasnt("任务已完成");
        // Invoking onClick skips the button's interactable check and reaches the handler's own
        // refusal.
        Row("每日在线5分钟").claim.onClick.Invoke();
        Has("提示: 任务已完成");
        Assert.Equal(7000, Save.Money);

        Click(Row("每日在线30分钟").adsClaim); // an unfinished daily one by ad
        // The ad reward adds 10 energy to 30, and the row then reads as claimed.
        Assert.Equal(40, Save.Energy);
        Assert.Equal("已领取", Row("每日在线30分钟").claim.GetComponentInChildren<Text>().text);

        Do("click", "TotalTab");
        Has("TotalTab 成就任务 (可领取)", "Mission: 成功通关3次\r (3/3)");
        Click(Row("成功通关3次").claim);
        Click(Row("主武器射速等级达到5").claim);
        // The two total claims together add 5 rubies and 5000 coins, (10 + 5, 7000 + 5000), after
        // which no tab shows the ready mark.
        Assert.Equal((15f, 12000f), (Save.Money2, Save.Money));
        Assert.Contains("TotalPassLevel3", Save.claimFinMissionAll);
        Hasnt("(可领取)");
        NoErrors();
    }

    [Fact]
    public void MissionDaysResetAndCountOnlineMinutesAndRubiesSpent()
    {
        // Last login was yesterday, so the start resets the day counters and the daily claimed
        // list but keeps the total claimed list.
        StartGame(Sd(",\"lastLoginTime\":" + Day(1) + ",\"dayOnlineTime\":40,\"dayCostRuby\":30,\"claimFinMissionDay\":[\"DayOnlineTime5\"],\"claimFinMissionAll\":[\"TotalPassLevel3\"]"));
        Assert.Equal((0, 0), (Save.dayOnlineTime, Save.dayCostRuby));
        Assert.Empty(Save.claimFinMissionDay);
        Assert.Equal(new[] { "TotalPassLevel3" }, Save.claimFinMissionAll);
        Hasnt("(可领取)");

        // Opening the coin exchange and raising it once sets 6 rubies; confirming spends them, 10
        // - 6 = 4, and counts them in dayCostRuby.
        Clicks("AddCoinsButton", "ToMoneyAdd");
        Has("ToMoneySlider = 6");
        Do("click", "ToMoneyYes");
        Assert.Equal((4f, 6), (Save.Money2, Save.dayCostRuby));
        // Sixty seconds of running add one online minute.
        Engine.Run(60);
        Assert.Equal(1, Save.dayOnlineTime);
        Do("click", "MissionButton");
        // Six rubies spent show as (5/5) against a 5-ruby mission.
        Has("Mission: 每日在线5分钟\r (1/5)", "Mission: 每日消耗5钻石\r (5/5)");
        NoErrors();
    }

    [Fact]
    public void SoundAndVibrationAreSavedAndFollowed()
    {
        StartGame(Sd());
        var gm = GameManager.Instance;
        Assert.True(gm.audioSourceBgm.isPlaying);
        // The clip of the click sound, compared later with what the audio source plays once sound
        // is back on.
        var click = UnityEngine.Object.FindObjectOfType<ClickVoice>().clip;

        Do("click", "SettingButton");
        Has("[x] VoiceToggle", "[x] ShakeToggle");
        Clicks("VoiceToggle", "ShakeToggle");
        Assert.False(gm.audioSourceBgm.isPlaying);
        // Both settings are written into the save as soon as they change, not only at a quit.
        Assert.Contains("\"voiceOn\":false,\"shakeOn\":false", PlayerPrefs.GetString("SaveData"));
        // Cleared so that any click sound played next would show here.
        gm.audioSource.lastOneShot = null;
        Do("click", "SettingAgreementButton");
        Assert.Null(gm.audioSource.lastOneShot); // clicks make no sound
        gm.NativeShock(0.1f);
        Assert.DoesNotContain("震动 0.1s", logs);

        // Turning sound back on restarts the music, and the toggle's own click plays the click
        // clip.
        Do("click", "VoiceToggle");
        Assert.True(gm.audioSourceBgm.isPlaying);
        Assert.Same(click, gm.audioSource.lastOneShot);
        Do("click", "ShakeToggle");
        gm.NativeShock(0.1f);
        Assert.Contains("震动 0.1s", logs);
        NoErrors();
    }

    [Fact]
    public void RateWindowFromLevel8OnceADay()
    {
        // From level 6 the first pass reaches level 7 with no prompt; the second reaches level 8,
        // where the prompt starts.
        StartGame(Sd(",\"curLevel\":6"));
        PassLevel();
        Hasnt("[GameMarkWindow]");
        PassLevel();
        Has("[GameMarkWindow]");
        Do("click", "MarkLaterButton");
        Hasnt("[GameMarkWindow]");
        PassLevel();
        Hasnt("[GameMarkWindow]");

        // markDay holds the day the prompt last showed, so setting it to yesterday makes the next
        // pass a new day.
        PlayerPrefs.SetInt("markDay", today - 1); // the next day
        PassLevel();
        Do("click", "MarkButton");
        Assert.Contains("[RateApp] open the store's rating page", logs);
        // Rating adds 5 rubies: 10 + 5 = 15.
        Assert.Equal(15, Save.Money2);
        PlayerPrefs.SetInt("markDay", today - 1);
        PassLevel();
        Hasnt("[GameMarkWindow]"); // rated: never again
        NoErrors();
    }

    [Fact]
    public void TutorialsStepByTheirHelpButtons()
    {
        // With no save the player is new, so every tutorial runs.
        StartGame();
        Do("click", "PlayButton");
        Engine.Run(2.5f);
        Has("PlayHelpInfo: 按住屏幕移动战机并射击");
        Do("click", "PlayHelpButton");
        Hasnt("PlayHelpInfo");
        Finish();
        Do("click", "LoginCloseButton"); // the first day's check-in opens over the menu
        Steps("NewPlayerHelp", "点击这里升级火力", "射速影响子弹数量", "火力影响射击伤害");
        // The tutorial's own clicks raise fire speed and damage from 1 to 2.
        Assert.Equal((2, 2), (Save.dLv_fireSpeed, Save.dLv_fireDamage));

        Do("click", "PlayButton");
        Engine.Run(2.5f);
        Hasnt("PlayHelpInfo"); // the first time only
        Finish();
        Steps("NewPlayerHelpMoney", "点击这里升级收益", "升级金币价值可以在游戏中获得更多的金币", "升级离线收益可以在离线后获得更多的收益");
        Assert.Equal((2, 2), (Save.dLv_coinValue, Save.dLv_coinValue2));

        // With both fire levels at 3, a pass leads to the next fire tutorial.
        Restart(Sd(",\"dLv_fireSpeed\":3,\"dLv_fireDamage\":3"));
        PassLevel();
        Steps("NewPlayerHelp", "点击继续升级火力");
        Has("[x] FireTab");
        PassLevel();
        Steps("NewPlayerHelpWeapon2", "点击这里更换武器", "选择一个新的武器", "升级武器攻击范围", "升级武器攻击伤害");
        Assert.Equal("FireBall", Save.curSelectWeapon2);
        // FireBall becomes the second weapon, and the steps take both its parameters to level 2.
        Assert.Equal((2, 2), (Save.dlv_secondWeaponPara[0].paraLvA, Save.dlv_secondWeaponPara[0].paraLvB));
        NoErrors();
    }

    [Fact]
    public void QuitAndStartAgainKeepsTheGame()
    {
        // Energy 10 leaves 5 after one level; coming back ten minutes later, the start refills it
        // to 15.
        StartGame(Sd(",\"curLevel\":6,\"energy\":10,\"dLv_fireSpeed\":3,\"dayOnlineTime\":5,\"newPlayerHelpFin3\":true"));
        // Selects FireBall, raises its first parameter and fire speed from 3 to 4, then opens the
        // shop for a paid VIP card.
        Clicks("Weapon2Tab", "FireBallItem", "Weapon2AButton", "FireSpeedButton", "ShopButton");
        TJIap.testGrantNext = true;
        Clicks("BuyVIP1", "VIPCloseButton", "ShopBackButton", "SettingButton", "VoiceToggle", "SettingCloseButton", "MissionButton");
        Click(Row("每日在线5分钟").claim);
        Do("click", "MissionCloseButton");
        PassLevel();
        var (money, money2) = (Save.Money, Save.Money2);
        Assert.Equal(5, Save.Energy);

        Engine.Clear(); // quit, and come back ten minutes later
        // Moves the saved lastOnlineTime ten minutes back, as if the quit had happened then.
        PlayerPrefs.SetString("SaveData", System.Text.RegularExpressions.Regex.Replace(PlayerPrefs.GetString("SaveData"),
            "\"lastOnlineTime\":\"[^\"]*\"", "\"lastOnlineTime\":\"" + DateTime.Now.AddMinutes(-10) + "\""));
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("th-TH"); // the phone's language changed meanwhile
        // The saved dates were written under the earlier culture, and th-TH's default calendar is
        // not the Gregorian one, so this checks that they still read back.
        Scene.Build();
        Engine.Run(1.5f);
        // Coins and rubies are unchanged, energy has refilled from 5 to 15, and the level is 7
        // after the pass.
        Assert.Equal((money, money2, 15, 7), (Save.Money, Save.Money2, (int)Save.Energy, Save.curLevel));
        Has("LevelCur: 7", "[x] FireBallItem", "射速(Lv4)");
        Assert.Contains("(Lv2)", GameMenuWindow.Instance.secondWeaponParaALv.text);
        Assert.Equal("已领取", Row("每日在线5分钟").claim.GetComponentInChildren<Text>().text);
        Do("click", "VIPButton");
        Has("VIPLeft: VIP三日卡剩余天数:3");
        Clicks("VIPCloseButton", "SettingButton");
        Has("[ ] VoiceToggle");
        Assert.False(GameManager.Instance.audioSourceBgm.isPlaying);
        NoErrors();
    }
}
