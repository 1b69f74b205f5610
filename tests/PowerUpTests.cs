/*
 * Tests fruit-dropped power-ups, their buff bars, the wingman and each fruit skill by starting a
 * level from a save and steering the ship with presses. Play turns off random drops, opens the
 * level and by default picks up a shield; Dispose puts the drop chance back. PickUp creates the
 * configured item at the ship so it is collected at once, and Spawn places a chosen fruit prefab
 * into the running level through Creater. Bar reads a buff's bar through reflection, while Shots
 * and ShipSpeed measure the bullets fired over 30 frames and the drag speed. Tests then run the
 * engine and check speeds, sizes, positions, counts and the ship's state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using T = ToolItem.ToolType;

/// <summary>Power-ups dropped by fruits, their buffs and the wingman; the fruit skills.</summary>
public class PowerUpTests : GameTest, IDisposable
{
    /// <summary>
    /// Read once per test instance, before Play sets the chance to 0.
    /// </summary>
    readonly float chance = Cfg.toolItemChance;
    /// <summary>
    /// Restores the config value first, then runs the shared Dispose.
    /// </summary>
    void IDisposable.Dispose() { Cfg.toolItemChance = chance; Dispose(); }

    // Starts a level: the ship at (0,-6) fires straight up (the Play press holds it down), shielded.
    void Play(int level = 1, bool shield = true)
    {
        Cfg.toolItemChance = 0; // no other power-ups
        // Builds a save with 30 energy, the help finished, the chosen level and all upgrade levels
        // at 1.
        StartGame("{'energy':30,'newPlayerHelpFin':true,'curLevel':" + level + ",'dLv_fireSpeed':1,'dLv_fireDamage':1,'dLv_coinValue':1,'dLv_coinValue2':1}");
        Do("click", "PlayButton");
        Engine.Run(1);
        // The shield stops a fruit touching the ship from ending play during a test.
        if (shield) PickUp(T.shield);
        Engine.Frame();
    }
    static Player Ship => Player.Instance;
    static GameConfig Cfg => GameConfig.Instance;
    /// <summary>
    /// Maps world units to screen pixels at 96 per unit from the centre (540,960), so (0,-6)
    /// becomes (540,384).
    /// </summary>
    static void Press(Vector3 world) => Do("press", (540 + 96 * world.x) + "", (960 + 96 * world.y) + "");
    /// <summary>
    /// Creates the first configured item of the type at the ship's position, so the ship collects
    /// it.
    /// </summary>
    static void PickUp(T type) => Cfg.toolItems.First(i => i.toolItem.toolType == type).toolItem.CreateObjInGameArea(Ship.transform.position);
    // The buff's bar (null while hidden).
    static float? Bar(T type) => typeof(GamePlayingWindow).GetField(type + "").GetValue(GamePlayingWindow.Instance) is GamePlayingWindow.BuffStr { buffUI: var ui }
        && ui.gameObject.activeInHierarchy ? ui.fillAmount : null;

    // The ship's speed when dragged.
    static float ShipSpeed()
    {
        // The second press points 4 units sideways, toward the centre. At the usual 30 units/s the
        // ship covers 3 units in 0.1 s, short of the target, so the distance moved divided by 0.1
        // gives its speed.
        Press(Ship.transform.position);
        Press(Ship.transform.position + Vector3.right * (Ship.transform.position.x > 0 ? -4 : 4));
        var p = Ship.transform.position;
        Engine.Run(0.1f);
        return (p - Ship.transform.position).magnitude / 0.1f;
    }

    // Steers the ship under a fruit until the shots kill it.
    static void Shoot(VirusCommon v)
    {
        Press(Ship.transform.position);
        // Up to 60 presses under the fruit, stopping as soon as it leaves virusesLive.
        for (int i = 0; i < 60 && Creater.Instance.virusesLive.Contains(v); i++) Press(new Vector3(v.transform.position.x, -6));
    }

    // Bullets fired within a second.
    static List<Collision_Bullet> Shots()
    {
        // Bullets already present are excluded, so only those fired in the next 30 frames count.
        var old = Object.FindObjectsOfType<Collision_Bullet>();
        var seen = new HashSet<Collision_Bullet>();
        for (int i = 0; i < 30; i++) { Engine.Frame(); seen.UnionWith(Object.FindObjectsOfType<Collision_Bullet>().Except(old)); }
        return seen.ToList();
    }

    // A fruit of the prefab Virus/<name>, placed in the running level through Creater.
    static VirusCommon Spawn(string name, float x, float y, int size = 2, ulong hp = 1000)
    {
        var c = Creater.Instance;
        // Leaving only the requested prefab in virusesUseTest makes CreateIns build that kind of
        // fruit. The list is cleared again so later fruits come from the level.
        c.virusesUseTest = new() { Resources.Load<VirusCommon>("Virus/" + name) };
        var v = c.CreateIns();
        c.virusesUseTest.Clear();
        (v.SizeLevel, v.Hp, v.MaxHP, v.inGameArea, v.transform.position) = (size, hp, hp, true, new Vector3(x, y));
        v.gameObject.SetActive(true);
        // VirusBorn registers the fruit as alive in the level after its size, HP and position are
        // set.
        c.VirusBorn(v);
        return v;
    }
    /// <summary>
    /// Live fruits that carry component S.
    /// </summary>
    static IEnumerable<VirusCommon> Live<S>() => Creater.Instance.virusesLive.Where(v => v && v.GetComponent<S>() != null);

    [Fact]
    public void FruitsDropPowerUpsThatBounceVanishAndBuffTheShip()
    {
        Play();
        // From here every fruit killed drops an item, until the level's drop allowance runs out.
        Cfg.toolItemChance = 1;
        var seen = new Dictionary<ToolItem, List<(Vector3 at, float toShip)>>(); // each item's path, frame by frame
        // Records, for each active item, its position and its distance to the ship on this frame.
        // step=false records without advancing, for frames that a press has already advanced.
        void Frame(bool step = true)
        {
            if (step) Engine.Frame();
            foreach (var t in Object.FindObjectsOfType<ToolItem>().Where(t => t.gameObject.activeInHierarchy))
                (seen.TryGetValue(t, out var l) ? l : seen[t] = new()).Add((t.transform.position, Vector3.Distance(t.transform.position, Ship.transform.position)));
        }
        for (int i = 0; i < 300 && seen.Count == 0; i++) Frame();
        var item = seen.Keys.First();
        Assert.Equal("ToolItem_fireSpeedAdd(Clone)", item.name); // level 1 drops the first of GameConfig.toolItems
        Press(Ship.transform.position);
        // Chases the item until it is collected and destroyed.
        for (int i = 0; i < 30 && item; i++) { Press(item.transform.position); Frame(false); }
        Assert.Contains("Buff: 射速提升", Screen());
        Press(new Vector3(0, -6));
        Frame(false);

        // One placed under the top wall rises, bounces and comes down.
        var top = Cfg.toolItems[1].toolItem.CreateObjInGameArea(new Vector3(-3, 8.3f)).GetComponent<ToolItem>();
        for (int i = 0; i < 30; i++) Frame();
        // The item placed at y 8.3 peaks below 8.6 and ends lower than it started.
        Assert.True(seen[top].Max(p => p.at.y) < 8.6f && seen[top].Last().at.y < 8.3f);

        for (int i = 0; i < 300 && GameManager.Instance.toolItemDropLeft > 0; i++) Frame();
        var count = seen.Count;
        // One item was placed by hand, so it is taken off the count before comparing with the cap.
        Assert.InRange(count - 1, Cfg.toolItem_maxLevelDrop, Cfg.toolItem_maxLevelDrop + 1); // a double drop may pass the cap by one
        for (int i = 0; i < 300 && Object.FindObjectsOfType<ToolItem>().Length > 0; i++) Frame();
        Assert.Equal(count, seen.Count); // none after the cap
        Assert.Empty(Object.FindObjectsOfType<ToolItem>());
        // Items are sampled at 30 frames a second, so life is the reminder time plus the disappear
        // time, in frames.
        var life = 30 * (Cfg.toolItemRemindAfter + Cfg.toolItemDisappearAfterRemind);
        // Each item's path lasts at most life+1 frames. It lasts at least life-1 unless its last
        // point was within 1.5 of the ship, meaning it was collected.
        Assert.All(seen.Values, p => Assert.True(p.Count <= life + 1 && (p.Count >= life - 1 || p.Last().toShip < 1.5f))); // gone after the reminder unless taken
        Assert.All(seen.Values, p => Assert.InRange(p.Max(v => Mathf.Abs(v.at.x)), 0, 5.4f)); // the side walls keep them in
        NoErrors();
    }

    [Theory]
    [InlineData(T.fireSpeedAdd, 30, 1, false, false)]
    [InlineData(T.fireDamageAdd, 4, 2, false, false)]
    [InlineData(T.moneyShot, 4, 1, true, false)]
    [InlineData(T.forceHit, 4, 1, false, true)]
    public void ShotPowerUpsChangeTheShotsUntilTheBarRunsOut(T type, int perSecond, float damage, bool gold, bool hitBack)
    {
        Play();
        PickUp(type);
        Engine.Run(4);
        // About 0.6 left after 4 s. Adding the 1 s spent in Shots and the 5.1 s wait later gives
        // 10.1 s, when the bar must be gone.
        Assert.InRange(Bar(type).Value, 0.55f, 0.65f);
        void Check(int n, (float, bool, bool) kind)
        {
            var shots = Shots();
            // A shot can land on either edge of the 30-frame window, so one fewer is allowed.
            Assert.InRange(shots.Count, n - 1, n);
            Assert.All(shots, b => Assert.Equal(kind, (b.DamageP, b.hitInsMoneyForPlayer, b.hitBack)));
        }
        // DamageP, hitInsMoneyForPlayer and hitBack identify the kind of shot. Without a buff,
        // shots come 4 a second with damage 1 and neither flag.
        Check(perSecond, (damage, gold, hitBack));
        PickUp(T.shield);
        Engine.Run(5.1f);
        Assert.Null(Bar(type));
        Check(4, (1, false, false));
        NoErrors();
    }

    [Theory]
    [InlineData(T.virusSlow, 0.2f, 1f)]
    [InlineData(T.virusFast, 1.7f, 1f)]
    [InlineData(T.virusBig, 1f, 1.5f)]
    public void FruitPowerUpsChangeFruitSpeedOrSizeUntilTheBarRunsOut(T type, float speed, float size)
    {
        Play();
        var v = Spawn("Virus", 3, 3);
        // The baseline size and speed are read before the pickup.
        var (z0, s0) = (v.SizeLevelNode.localScale.x, v.SpeedCur);
        // Check compares the speed of a newly spawned fruit and the current size of v, each as a
        // ratio of the baseline.
        void Check(float sp, float sz) => // a new fruit's speed, the old one's size
            Assert.True((new Vector2(Spawn("Virus", 3, 3).SpeedCur / s0 - sp, v.SizeLevelNode.localScale.x / z0 - sz)).magnitude < 1e-3f);
        PickUp(type);
        Engine.Run(1);
        Check(speed, size);
        PickUp(T.shield);
        // 1 s plus 9.2 s gives 10.2 s after the pickup, by which time the bar is gone.
        Engine.Run(9.2f);
        Assert.Null(Bar(type));
        Check(1, 1);
        NoErrors();
    }

    [Fact]
    public void SlowShipPowerUpSlowsTheShipUntilTheBarRunsOut()
    {
        Play();
        Assert.Equal(30, ShipSpeed(), 1);
        PickUp(T.playerSlow);
        Engine.Run(1);
        // 9 is 0.3 of the normal 30 units/s.
        Assert.Equal(9, ShipSpeed(), 1);
        PickUp(T.shield);
        Engine.Run(9.2f);
        Assert.Null(Bar(T.playerSlow));
        Assert.Equal(30, ShipSpeed(), 1);
        NoErrors();
    }

    [Fact]
    public void ShieldKeepsTheShipAliveUntilTheBarRunsOut()
    {
        Play();
        Assert.NotNull(Bar(T.shield));
        // The fruit appears 0.8 above the ship at y -6, so it touches the ship almost at once.
        Spawn("Virus", 0, -5.2f);
        Engine.Run(1);
        Assert.Equal(Player.ActiveState.Game, Ship.activeState);
        Engine.Run(9.2f);
        Assert.Null(Bar(T.shield));
        Spawn("Virus", 0, -5.2f);
        Engine.Run(4);
        // The same touch without a shield costs control, and the relive window opens.
        Assert.Equal(Player.ActiveState.LoseControl, Ship.activeState);
        Assert.Contains("[GameReliveWindow]", Screen());
        NoErrors();
    }

    [Fact]
    public void WingmanFliesInFiresBesideTheShipAndLeaves()
    {
        Play();
        var prefab = GamePlayingWindow.Instance.aiPrefab;
        // Set on the prefab itself, so the instance created at pickup flies out in 0.5 s.
        prefab.outGameDuring = 0.5f; // it leaves faster than it came
        PickUp(T.wingman);
        Engine.Run(1.5f);
        var ai = GamePlayingWindow.Instance.aiIns;
        Assert.True(Vector3.Distance(ai.transform.position, Ship.wingmanPos.position) < 0.1f);
        PickUp(T.shield);
        var shots = Shots();
        var its = shots.Count(b => Mathf.Abs(b.transform.position.x - ai.FirePoint.position.x) < 0.1f);
        // Roughly half the shots leave from the wingman's fire point x, allowing one either way.
        Assert.InRange(2 * its, shots.Count - 1, shots.Count + 1);
        var last = Vector3.zero;
        // Keeps the wingman's last position before it is destroyed, for up to 400 frames.
        for (int i = 0; i < 400 && ai; i++, Engine.Frame()) last = ai.transform.position;
        Assert.Null(Bar(T.wingman));
        Assert.False(ai);
        Assert.True(Vector3.Distance(last, prefab.transform.position) < 1); // a frame from where it came from, then gone
        NoErrors();
    }

    [Fact]
    public void LaterLevelsBringTheSkillFruits()
    {
        var paths = Cfg.virusPaths;
        // Levels 6, 11, up to 61. Each main fruit must carry the component named by virusPaths[k]
        // with its first six characters dropped, looked up in VirusAttrBase's assembly.
        for (int k = 1; k <= 12; k++)
        {
            Engine.Clear();
            Play(5 * k + 1, false);
            var main = Creater.Instance.virusesUse[0]; // the level's own fruit, with its skill
            Assert.NotNull(main.GetComponent(typeof(VirusAttrBase).Assembly.GetType(paths[k].Substring(6))));
        }
        NoErrors();
    }

    [Fact]
    public void EatSwallowsASmallerFruit()
    {
        Play();
        PickUp(T.virusSlow); // keeps the level's fruits away
        var eater = Spawn("VirusEat", -3, 2);
        // The eater is size 2 and the other fruit size 1, so the other is the smaller one.
        var small = Spawn("Virus", 3, 2, 1);
        Engine.Run(8.1f); // the skill cools down first
        small.transform.position = eater.transform.position + Vector3.up * 3; // apart, then touching
        Engine.Frame();
        small.transform.position = eater.transform.position + Vector3.right * 0.8f;
        var hp = small.Hp;
        Engine.Run(1);
        Assert.False(small);
        var born = Live<VirusEat>().Single(v => v != eater);
        // The fruit born from eating is size 2 and carries the swallowed fruit's HP.
        Assert.Equal((2, hp), (born.SizeLevel, born.Hp));
        NoErrors();
    }

    [Fact]
    public void FollowChasesTheShip()
    {
        Play();
        var f = Spawn("VirusFollow", 3, -6);
        Engine.Run(1);
        // Within 2.2 units of the ship one second after spawning 3 units to its side.
        Assert.True(Vector3.Distance(f.transform.position, Ship.transform.position) < 2.2f);
        Assert.True(f.GetComponentsInChildren<ParticleSystem>().Single(p => p.name.StartsWith("FollowTail")).isPlaying);
        NoErrors();
    }

    [Fact]
    public void HealHealsNeighboursAlongItsLines()
    {
        Play();
        PickUp(T.virusSlow); // so they stay close
        var heal = Spawn("VirusHeal", 3, 3);
        var n = new[] { Spawn("Virus", 3.5f, 3), Spawn("Virus", 2.5f, 3) };
        Engine.Run(1.2f);
        Assert.All(n, v => Assert.True(v.Hp > 1000));
        // The healer itself stays at 1000, while both neighbours rise above it.
        Assert.Equal(1000ul, heal.Hp);
        Assert.True(heal.GetComponentsInChildren<LineRenderer>().Count(l => l.positionCount == 2) >= 2);
        NoErrors();
    }

    [Fact]
    public void HealSelfHealsItself()
    {
        Play();
        PickUp(T.virusSlow); // keeps it out of the shots
        var v = Spawn("VirusHealSelf", 3, 3, 2, 100);
        Engine.Run(1.1f);
        // From 100 HP to 130 after 1.1 s.
        Assert.Equal(130ul, v.Hp);
        NoErrors();
    }

    [Fact]
    public void JokerChangesSize()
    {
        Play();
        var v = Spawn("VirusJoker", 3, 3, 1);
        // Size compares the fruit's scale with the configured scale for that size level, where
        // level 1 is index 0.
        void Size(int level) => Assert.Equal(Cfg.virusSizeLevels[level - 1].scale, v.SizeLevelNode.localScale.x, 3);
        Size(1);
        Engine.Run(8.2f); // grows a size for a while
        Size(2);
        Engine.Run(5);
        Size(1);
        NoErrors();
    }

    [Fact]
    public void SlowSlowsTheShipNearby()
    {
        Play();
        var v = Spawn("VirusSlow", -3, 4);
        Engine.Frame();
        Assert.Equal(30, ShipSpeed(), 1);
        v.transform.position = Ship.transform.position + new Vector3(1, 1);
        Engine.Frame();
        Assert.Equal(2, v.GetComponent<VirusSlow>().lr_ins.positionCount);
        // Near the fruit the ship drags at 15, half its normal 30, and the slow line is drawn
        // between two points.
        Assert.Equal(15, ShipSpeed(), 1);
        NoErrors();
    }

    [Fact]
    public void Splite3SplitsInThree()
    {
        Play();
        // With 1 HP, the first shot kills it.
        var v = Spawn("VirusSplite3", 0, 0, 2, 1);
        Shoot(v);
        Assert.False(v);
        Assert.Equal(3, Live<VirusSplite3>().Count(c => c.SizeLevel == 1));
        NoErrors();
    }

    [Fact]
    public void SportSprints()
    {
        Play();
        var v = Spawn("VirusSport", 3, 3);
        var sport = v.GetComponent<VirusSport>();
        Engine.Run(5.1f);
        // After 5.1 s the sprint multiplies speed by 2.5 with its particles on; 1.5 s later both
        // are back to normal.
        Assert.Equal(2.5f, v.speedsBuff.TotalValueMultiply);
        Assert.True(sport.ps.isPlaying);
        Engine.Run(1.5f);
        Assert.Equal(1, v.speedsBuff.TotalValueMultiply);
        Assert.False(sport.ps.isPlaying);
        NoErrors();
    }

    [Fact]
    public void TeamLinksNeighbours()
    {
        Play();
        PickUp(T.virusSlow); // so they stay close
        var team = Spawn("VirusTeam", 3, 3);
        var m = Spawn("Virus", 4.5f, 3);
        Engine.Run(1);
        // Finds the link point assigned to m after the first second.
        var link = team.GetComponent<VirusTeam>().usedLinks.Single(l => l.virus == m).linkPoint;
        Engine.Run(1);
        Assert.True(Vector3.Distance(m.transform.position, link.position) < 0.15f);
        NoErrors();
    }

    [Fact]
    public void BoomExplodesAfterItDies()
    {
        Play(shield: false);
        var b = Spawn("VirusBoom", 0, 0, 1, 1);
        Shoot(b);
        // The ship is parked 1.2 below where the fruit died, inside the blast.
        Press(b.transform.position + Vector3.down * 1.2f);
        Engine.Run(0.8f);
        // 0.8 s after death the fruit still exists and the ship is fine; by 1.1 s it has exploded
        // and the ship has lost control.
        Assert.True(b);
        Assert.Equal(Player.ActiveState.Game, Ship.activeState);
        Engine.Run(0.3f);
        Assert.False(b);
        Assert.Equal(Player.ActiveState.LoseControl, Ship.activeState);
        NoErrors();
    }

    [Fact]
    public void FireBallThatHitsExplodesOnce()
    {
        Play();
        var v = Spawn("Virus", 4, 2);
        var weapon = (SecondWeaponFireBall)GameMenuWindow.Instance.gameMenuSecondWeaponItems.First(i => i.weaponName == "FireBall").secondWeaponPrefab;
        GameAreaEx.CreateObjInGameArea(weapon.bulletPrefab, v.transform.position + Vector3.down);
        var booms = new HashSet<Collision_Area>();
        // Only one Collision_Area may appear over 20 frames.
        for (int i = 0; i < 20; i++, Engine.Frame()) booms.UnionWith(Object.FindObjectsOfType<Collision_Area>());
        Assert.Single(booms);
        NoErrors();
    }

    [Fact]
    public void CollisionBouncesOffAnother()
    {
        Play();
        var m = Spawn("Virus", 0, 2);
        Engine.Run(0.6f);
        // Placed 0.8 to the right of m, close enough to touch it.
        var c = Spawn("VirusCollision", m.transform.position.x + 0.8f, m.transform.position.y);
        Engine.Run(0.1f);
        Assert.True(c.MoveDir.x > 0.95f); // sent away to the right: no fall or wall turns a fruit so flat
        NoErrors();
    }

    [Fact]
    public void CreaterSpawnsSmallFruits()
    {
        Play();
        var c = Spawn("VirusCreater", 3, 3);
        Engine.Run(6.8f);
        // After 6.8 s exactly three size-1 fruits with 100 max HP have come from the spawner.
        Assert.Equal(3, Live<VirusCreater>().Count(v => v != c && v.SizeLevel == 1 && v.MaxHP == 100));
        Do("click", "TestPassLevelButton");
        Engine.Run(3);
        Do("click", "FinishClaimButton");
        Engine.Run(3);
        Assert.Empty(Object.FindObjectsOfType<VirusCommon>()); // they go with the level
        NoErrors();
    }

    [Fact]
    public void DarkWallTakesAwayStrayFruits()
    {
        Play();
        var left = Creater.Instance.levelLeft.x;
        // At x -12 the fruit is outside the side walls. One frame later it is gone, out of
        // virusesLive, and levelLeft.x has dropped.
        var v = Spawn("Virus", -12, 0, 2, 10);
        Engine.Frame();
        Assert.False(v);
        Assert.DoesNotContain(v, Creater.Instance.virusesLive);
        Assert.True(Creater.Instance.levelLeft.x < left);
        NoErrors();
    }
}
