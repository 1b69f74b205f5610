using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Play a level, fail and relive, the finish window.</summary>
public class LevelTests : GameTest
{
    const string Lv1 = "\"dLv_fireSpeed\":1,\"dLv_fireDamage\":1,\"dLv_coinValue\":1,\"dLv_coinValue2\":1";
    static GameManager GM => GameManager.Instance;
    static Player Ship => Player.Instance;
    /// <summary>
    /// Only fruits below y 11 are steered around or rammed.
    /// </summary>
    static IEnumerable<VirusCommon> Fruits => Creater.Instance.virusesLive.Where(v => v && v.transform.position.y < 11);

    /// <summary>Holds the finger at a world point (the screen is 1080x1920, the camera shows 10 units up and down).</summary>
    static void PressAt(float x, float y) => Do("press", (540 + x * 96).ToString(), (960 + y * 96).ToString());

    /// <summary>One frame of play: fire held, aim under the lowest fruit up the screen, go only where the ship keeps clear of the fruits for a moment.</summary>
    void Steer()
    {
        var s = (Vector2)Ship.transform.position;
        // The radius grows with the fruit's size node; the 0.45 leaves room for the ship.
        var fr = Fruits.Select(v => (p: (Vector2)v.transform.position, vel: (Vector2)(v.transform.rotation * v.MoveDir) * v.SpeedCur, r: 0.6f * v.SizeLevelNode.localScale.x + 0.45f)).ToList();
        float Clear(Vector2 to) => Enumerable.Range(0, 24).Min(k =>
        {
            // k counts frames ahead: the ship moves at most k units toward the spot by then.
            var at = (to - s).magnitude <= k ? to : s + (to - s).normalized * k; // the ship flies one unit a frame
            // With no fruits, every spot reads as clear by 9.
            return fr.Select(f => Vector2.Distance(at, f.p + f.vel * (k * Engine.Step)) - f.r).DefaultIfEmpty(9).Min();
        });
        // The ship aims at the lowest fruit more than 4 units above it, or holds its x if there is
        // none.
        var aim = fr.Where(f => f.p.y > s.y + 4).OrderBy(f => f.p.y).Select(f => f.p.x).DefaultIfEmpty(s.x).First();
        // The spots run from x -5 to 5 in steps of 0.5 at three heights. Clearance is capped at 1,
        // so all spots clear by a unit tie and the one nearest the aim and y -6 wins.
        var to = (from i in Enumerable.Range(-10, 21) from y in new[] { -8.5f, -6, -3.5f } select new Vector2(i * 0.5f, y))
            .OrderByDescending(c => Math.Min(Clear(c), 1)).ThenBy(c => Math.Abs(c.x - aim) + Math.Abs(c.y + 6)).First();
        PressAt(to.x, to.y);
    }

    void Play(float seconds, Func<bool> until = null)
    {
        // The condition is checked before each frame, so a true result steers no further.
        for (float t = 0; t < seconds && !(until?.Invoke() ?? false); t += Engine.Step) Steer();
    }

    /// <summary>Moves the ship onto the lowest fruit in sight until it is hit.</summary>
    static void Ram(float seconds = 30)
    {
        // It stops in the frame the ship leaves the Game state.
        for (float t = 0; t < seconds && Ship.activeState == Player.ActiveState.Game; t += Engine.Step)
        {
            var f = Fruits.Where(v => v.transform.position.y < 9).OrderBy(v => v.transform.position.y).FirstOrDefault();
            // Presses stay at y -9 or above; with no fruit in sight, a frame just passes.
            if (f) PressAt(f.transform.position.x, Math.Max(f.transform.position.y, -9)); else Engine.Frame();
        }
    }

    static void ClickPlay()
    {
        Do("click", "PlayButton");
        Engine.Run(3);
    }

    [Fact]
    public void Level1PlayedWithTheFireHeldPasses()
    {
        // A fixed seed makes the waves, and with them the run, repeat.
        UnityEngine.Random.InitState(1);
        StartGame();
        var energyChange = 0f;
        Save.EnergyChange += (change, effect, para) => energyChange = change;
        ClickPlay();
        Assert.Equal(25, Save.Energy);
        // Starting a level costs 5 energy.
        Assert.Equal(-5, energyChange);
        Assert.Contains("PlayHelpInfo", Screen());
        Do("click", "PlayHelpButton");

        // Releasing the finger slows time and fades in the pause mask; touching again resumes; the ship follows the finger's drag.
        PressAt(0, -6);
        Do("release");
        Engine.Run(0.6f);
        var w = GamePlayingWindow.Instance;
        Assert.True(w.pauseMask.enabled);
        Assert.Equal(0.6f, w.pauseMask.color.a, 2);
        Assert.Equal(0.2f, Time.timeScale, 2);
        PressAt(2, -6);
        Assert.False(w.pauseMask.enabled);
        Assert.Equal(1, Time.timeScale);
        PressAt(1, -6);
        Engine.Run(0.2f);
        // The ship follows the drag, not the point pressed: moving the finger from 2 to 1 takes it
        // from 0 to -1.
        Assert.Equal(-1, Ship.transform.position.x, 1);
        Do("release");
        PressAt(-1, -6);

        // Each hit sound notes its time: within its 0.1 s cool-down a hit is not played again.
        var (hit, played) = (GameConfig.Instance.Voice_cdSet[0].clip, new SortedSet<float>());
        Play(10, () =>
        {
            if (GM.audioPlayCdDic.TryGetValue(hit, out var t)) played.Add(t);
            return false;
        });
        // 0.099 rather than 0.1 leaves room for float rounding of the noted times.
        Assert.True(played.Count > 10 && played.Zip(played.Skip(1)).All(p => p.Second - p.First > 0.099f));
        var mid = Screen();
        Assert.DoesNotContain("LevelCoins: 0\n", mid);
        Assert.DoesNotContain("剩余水果100%", mid);
        // Play runs for up to 180 s, until the finish window opens.
        Play(180, () => GameFinishWindow.Instance.logicOpenState);
        Do("release");
        Engine.Run(1);
        var coins = GM.moneyCurCurLevel;
        var fin = Screen();
        Assert.True(coins > 0);
        Assert.Contains("过关成功!", fin);
        Assert.Contains("(FinishClaimButton) 领取 " + coins, fin);
        Assert.Contains("Tips: ", fin);
        Assert.Equal(2, Save.curLevel);

        Do("click", "FinishClaimButton");
        Engine.Run(2);
        Assert.Equal(coins, Save.Money);
        var menu = Screen();
        Assert.Contains("[GameMenuWindow]", menu);
        Assert.Contains("LevelCur: 2", menu);
        NoErrors();
    }

    /// <summary>Plays from the menu until a fruit hits the ship; the relive window then shows.</summary>
    void PlayAndCrash()
    {
        Do("release");
        ClickPlay();
        PressAt(0, -6);
        Ram();
        // This gives the relive window time to open.
        Engine.Run(3.5f);
        Assert.Contains("[GameReliveWindow]", Screen());
    }

    [Fact]
    public void FruitOnTheShipOffersReliveByAdOrRubiesElseTheLevelFails()
    {
        UnityEngine.Random.InitState(4);
        StartGame("{\"energy\":15,\"newPlayerHelpFin\":true," + Lv1 + "}");

        // By ad: the ship flies on under a shield, which takes the next hit.
        PlayAndCrash();
        Do("click", "ReliveAdButton");
        Assert.DoesNotContain("[GameReliveWindow]", Screen());
        Assert.Equal(Player.ActiveState.Game, Ship.activeState);
        Assert.True(Ship.transform.Find("Head").GetComponent<SpriteRenderer>().enabled); // the blink ends on
        Assert.True(Ship.shield.gameObject.activeSelf);
        Ram(3);
        Assert.Equal(Player.ActiveState.Game, Ship.activeState);
        Do("click", "GiveUpButton");
        Engine.Run(3);
        Assert.Contains("挑战失败", Screen());
        Do("click", "FinishClaimButton");
        Engine.Run(2);
        Do("click", "LoginCloseButton"); // the first day's check-in waits for the first level's end

        // By rubies: none, so "钻石不足" and the ruby ad window; its 5 rubies pay the relive.
        PlayAndCrash();
        Do("click", "ReliveRubyButton");
        Assert.Contains("提示: 钻石不足", Screen());
        Do("click", "BuyMoney2AdButton");
        // Two rubies remain once the relive is paid.
        Assert.Equal(2, Save.Money2);
        Assert.Equal(Player.ActiveState.Game, Ship.activeState);
        Assert.DoesNotContain("[GameReliveWindow]", Screen());
        Do("click", "GiveUpButton");
        Engine.Run(3);
        Do("click", "FinishClaimButton");
        Engine.Run(2);

        // The countdown runs out: the level fails.
        PlayAndCrash();
        // The relive countdown runs out within these 7 s.
        Engine.Run(7);
        Assert.Contains("挑战失败", Screen());
        Do("click", "FinishClaimButton");
        Engine.Run(2);

        // Energy spent: "体力不足" and the ruby→energy window.
        Assert.True(Save.Energy < 5);
        Do("click", "PlayButton");
        Assert.Contains("提示: 体力不足", Screen());
        Assert.Contains("[GameMoney2WindowToEnergy]", Screen());
        Assert.DoesNotContain("[GamePlayingWindow]", Screen());
        NoErrors();
    }

    [Fact]
    public void FailedAdsNeitherReliveNorTripleTheCoins()
    {
        UnityEngine.Random.InitState(4);
        StartGame("{\"energy\":15,\"newPlayerHelpFin\":true," + Lv1 + "}");
        VELMENEX.TJAds.testFail = true;
        PlayAndCrash();
        Do("click", "ReliveAdButton");
        Assert.Contains("提示: 广告播放失败", Screen());
        Assert.Contains("[GameReliveWindow]", Screen());
        Engine.Run(7);
        Assert.Contains("挑战失败", Screen());

        var money = Save.Money;
        Do("click", "FinishClaim3XButton");
        Assert.Contains("提示: 播放广告失败", Screen());
        Engine.Run(3);
        Assert.Equal(money, Save.Money);
        Assert.Contains("[GameFinishWindow]", Screen());
        NoErrors();
    }

    /// <summary>Plays a level from the menu for a while, then passes it with the debug button; returns the coins picked up.</summary>
    ulong PlayThenPass(float seconds)
    {
        Do("release");
        Do("click", "PlayButton");
        Assert.Contains("LevelCoins: 0\n", Screen());
        Engine.Run(3);
        if (Screen().Contains("[GameFruitInfoWindow]")) Do("click", "FruitInfoOkButton");
        PressAt(0, -6);
        Play(seconds);
        Do("click", "TestPassLevelButton");
        Engine.Run(2); // the shots still flying may yet hit the fruits the debug pass left
        Assert.Contains("过关成功!", Screen());
        return GM.moneyCurCurLevel;
    }

    [Fact]
    public void FinishWindowPaysTheLevelCoinsOnceThriceOrByTheLuckyWheel()
    {
        UnityEngine.Random.InitState(2);
        StartGame("{\"energy\":30,\"newPlayerHelpFin\":true," + Lv1 + "}");

        var coins = PlayThenPass(6);
        var money = Save.Money;
        Assert.Equal(250, money); // the debug pass pays the level's 25 coins of value 10 at once
        Do("click", "FinishClaimButton");
        Engine.Run(2);
        Assert.Equal(money + coins, Save.Money);
        Assert.Contains("LevelCur: 2", Screen());
        Do("click", "LoginCloseButton");

        coins = PlayThenPass(6);
        money = Save.Money;
        Assert.Contains("(FinishClaim3XButton) 3倍领取", Screen());
        Do("click", "FinishClaim3XButton");
        Engine.Run(3);
        Assert.Equal(money + coins * 3, Save.Money);
        Assert.Contains("LevelCur: 3", Screen());

        for (int i = 0; i < 2; i++)
        {
            // Levels 3 and 4 are passed at once, without play.
            PlayThenPass(0);
            Do("click", "FinishClaimButton");
            Engine.Run(2);
        }

        // Level 5 opens with the fruit info window, which holds the level until closed.
        Do("release");
        ClickPlay();
        Assert.Contains("FruitName: 三分水果", Screen());
        Assert.Equal(0, Time.timeScale);
        Do("click", "FruitInfoOkButton");
        Assert.Equal(1, Time.timeScale);
        PressAt(0, -6);
        Play(6);

        // The fifth finish window offers the lucky wheel instead of ×3: the level's coins times the wheel's pick.
        Do("click", "TestPassLevelButton");
        Engine.Run(2);
        coins = GM.moneyCurCurLevel;
        money = Save.Money;
        Assert.DoesNotContain("FinishClaim3XButton", Screen());
        VELMENEX.TJAds.testFail = true; // a failed ad keeps the spin for the next try
        Do("click", "FinishLuckyButton");
        Assert.Contains("提示: 播放广告失败", Screen());
        VELMENEX.TJAds.testFail = false;
        Do("click", "FinishLuckyButton");
        var wheel = Screen();
        Assert.Contains("[GameRandomGiftWindow]", wheel);
        Assert.Contains("Gift6: X", wheel);
        // The payout matches Gift1's multiplier, read off the wheel's screen.
        var gift = ulong.Parse(System.Text.RegularExpressions.Regex.Match(wheel, @"Gift1: X(\d+)").Groups[1].Value);
        Engine.Run(3.1f);
        Assert.Equal(money + coins * gift, Save.Money);
        Engine.Run(3.5f);
        Assert.Contains("LevelCur: 6", Screen());
        NoErrors();
    }

    [Fact]
    public void WaveSharesOutAThirdOfTheLevelAndSplitsHalveHpAndCoins()
    {
        UnityEngine.Random.InitState(3);
        StartGame("{\"newPlayerHelpFin\":true," + Lv1 + "}");
        Do("click", "PlayButton");
        PressAt(0, -6);
        Do("release"); // in the level's first seconds this only stops the fire
        Engine.Run(2.5f);

        // Level 1 holds 15×40 + 50 = 650 HP; the first wave brings a third of it, each fruit's share of HP and coins over its size.
        var c = Creater.Instance;
        // 15 × 40 + 50 = 650.
        Assert.Equal(650, c.levelLeft.y);
        var wave = c.virusesLive.ToList();
        Assert.All(wave, v => Assert.True(v.gameObject.activeSelf && v.Hp == v.MaxHP && v.MaxHP >= 1));
        var hp = wave.Sum(v => (long)v.MaxHP * v.SizeLevel);
        // A third of 650 is 216.7, so 217; rounding each fruit's HP up may add up to one per size
        // unit.
        Assert.InRange(hp, 217, 217 + wave.Sum(v => v.SizeLevel));
        // The level pays 250 coins, and a third of that is 83.3, so 84, with one per size unit or
        // per fruit either way for rounding.
        Assert.InRange(wave.Sum(v => (long)v.DropMoney * v.SizeLevel), 84 - wave.Sum(v => v.SizeLevel), 84 + wave.Count);

        // Shot down, a big fruit pays its coins and splits in two of the next size down, each with half its HP and coins (rounded up).
        var big = wave.First(v => v.SizeLevel > 1);
        var (max, drop, fx, size) = (big.MaxHP, big.DropMoney, big.DropEffectCount, big.SizeLevel);
        big.Damage(big.Hp);
        Engine.Frame();
        Assert.False(big);
        var halves = c.virusesLive.Except(wave).ToList();
        Assert.Equal(2, halves.Count);
        // The halves round up: a max HP of 9 gives two fruits of 5.
        Assert.All(halves, h => Assert.Equal((size - 1, (max + 1) / 2, (max + 1) / 2, (drop + 1) / 2, (fx + 1) / 2), (h.SizeLevel, h.Hp, h.MaxHP, h.DropMoney, h.DropEffectCount)));
        // Only the big fruit's max HP leaves the counter; its halves' HP is not counted again.
        Assert.Equal(650 - max, c.levelLeft.x);

        // A smallest one just drops its coins; the level's counter shows them all.
        var one = wave.First(v => v.SizeLevel == 1);
        drop += one.DropMoney;
        one.Damage(one.Hp);
        Engine.Run(1.5f);
        Assert.False(one);
        Assert.Equal(drop, GM.moneyCurCurLevel);
        Assert.Contains("LevelCoins: " + drop, Screen());
        NoErrors();
    }

    [Fact]
    public void DifficultyOffsetScalesTheLevelHpWithinItsRange()
    {
        // A pass with 1.48 stops at 1.5, a fail with 0.85 stops at 0.8, and a pass from 0.85 gives
        // 1.
        foreach (var (start, pass, after) in new[] { (1.48f, true, 1.5f), (0.85f, false, 0.8f), (0.85f, true, 1f) })
        {
            // Three games run in one test, and the constructor clears the world only once.
            Engine.Clear();
            StartGame("{\"newPlayerHelpFin\":true,\"hardLvOffsetHP\":" + start + "," + Lv1 + "}");
            ClickPlay();
            // 650 × 1.48 = 962.
            Assert.Equal(650 * start, Creater.Instance.levelLeft.y, 2);
            Do("click", pass ? "TestPassLevelButton" : "GiveUpButton");
            Engine.Run(3);
            Assert.Equal(after, Save.HardLvOffsetHP, 3);
        }
        NoErrors();
    }
}
