// The game world of the one scene (the host's part): manager, camera, game area, ship, fruit spawner, background,
// and the prefabs the code loads or instantiates (fruits, power-ups, bullets, wingman, second weapons, effects).
using System;
using System.Linq;
using People;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

public static partial class Scene
{
    /// <summary>
    /// Set in BuildPowerUps to the AIPlayer on the Wingman prefab; BuildWorld never reads it.
    /// </summary>
    internal static AIPlayer wingmanPrefab;
    /// <summary>
    /// Filled at the end of BuildWeapons in the order FireBall, Laser, Missile, FlyPan.
    /// </summary>
    internal static SecondWeaponBase[] secondWeaponPrefabs;
    /// <summary>
    /// Bullet copies this clip into each shot's hitVirus, so BuildWorld assigns it before the first
    /// Bullet call.
    /// </summary>
    static AudioClip hitClip;

    static void BuildWorld()
    {
        // The sounds that can play many times a second, each with its row of GameConfig.Voice_cdSet (the JSON can't hold the clips).
        var cfg = SingletonConfigInResource<GameConfig>.Instance;
        (hitClip, cfg.Voice_coinCollectClip, cfg.Voice_coinRewardClip) = (new AudioClip { name = "hitVirus" }, new AudioClip { name = "coinCollect" }, new AudioClip { name = "coinReward" });
        (cfg.Voice_cdSet[0].clip, cfg.Voice_cdSet[1].clip, cfg.Voice_cdSet[2].clip) = (hitClip, cfg.Voice_coinCollectClip, cfg.Voice_coinRewardClip);

        var gm = Add<GameManager>(Root.transform, "GameManager");
        // FromJsonOverwrite sets only the named fields of the existing saveData. The development
        // levels start at 1 because other code indexes developDataSet with dLv_coinValue − 1.
        JsonUtility.FromJsonOverwrite("{'dLv_fireSpeed':1,'dLv_fireDamage':1,'dLv_coinValue':1,'dLv_coinValue2':1,'energy':30,'voiceOn':true,'shakeOn':true,'curLevel':1}", gm.saveData);

        var cam = Add<Camera>(Root.transform, "Main Camera");
        cam.tag = "MainCamera";
        cam.orthographicSize = 10;
        cam.transform.position = new Vector3(0, 0, -10);
        var cc = cam.gameObject.AddComponent<CameraControl>();
        (cc.during, cc.shockForce) = (0.3f, new Vector3(0.2f, 0.2f));

        // The play field: walls at the screen edges (GameArea.Awake places them from the camera), and further out
        // the DarkWall ring that takes away fruits that got past them (they move in their own turned frame).
        var area = Add<GameArea>(Root.transform, "GameArea");
        area.gameCamera = cam;
        (area.InsRangeShrink, area.sideWallOffset, area.wallDOffset) = (0.8f, 1, -1);
        // With the area at the origin and an orthographic camera of size 10 at y 0, the view spans
        // y −10 to 10. The enter point at −12 therefore sits below the bottom edge, and the
        // open-UI point at −3 sits inside the view.
        area.PlayerEnterPoint = At(Node("PlayerEnterPoint", area.transform), 0, -12);
        area.PlayerOpenUIPoint = At(Node("PlayerOpenUIPoint", area.transform), 0, -3);
        // Each normal points back into the field, for example (1, 0) for the left wall. The boxes
        // are 2 units thick and 100 long.
        area.sideWallL = MakeWall(area.transform, "WallL", "WallSide", new Vector2(1, 0), new Vector2(2, 100));
        area.sideWallR = MakeWall(area.transform, "WallR", "WallSide", new Vector2(-1, 0), new Vector2(2, 100));
        area.WallU = MakeWall(area.transform, "WallU", "WallU", new Vector2(0, -1), new Vector2(100, 2));
        area.WallD = MakeWall(area.transform, "WallD", "WallD", new Vector2(0, 1), new Vector2(100, 2));
        // x == 0 marks the top piece (y 25) and the bottom piece (y −19), which get a wide 60×6
        // box. The side pieces at x ±12 get a tall 6×60 box.
        foreach (var (x, y) in new[] { (-12, 0), (12, 0), (0, 25), (0, -19) })
            At(Node("DarkWall", Root.transform), x, y).gameObject.AddComponent<DarkWall>().gameObject.AddComponent<BoxCollider2D>().size = x == 0 ? new Vector2(60, 6) : new Vector2(6, 60);

        // The ship.
        var p = Add<Player>(Root.transform, "Player");
        var pt = At(p.gameObject, 0, -6);
        p.tag = "Player";
        Circle(p.gameObject, 0.45f, false);
        Fly(p.gameObject);
        (p.MoveEdgeDis, p.BaseMoveSpeed, p.offset) = (0.6f, 30, 0.5f);
        Add<SpriteRenderer>(pt, "Head");
        p.FirePoint = At(Node("FirePoint", pt), 0, 0.8f);
        p.wingmanPos = At(Node("wingmanPos", pt), 1.8f, -0.5f);
        p.shield = Add<ParticleSystem>(pt, "Shield");
        p.shield.gameObject.SetActive(false);
        p.deathBoom = Effect("PlayerDeathBoom", 2);
        // One HitSpark prefab is the hit effect of all eight ship bullets and, through
        // BuildWeapons, of every second-weapon shot and the laser beam.
        var spark = Effect("HitSpark", 0.5f);
        string[] kinds = { "bullet", "bulletDamage", "bulletGold", "bulletDamageGold" };
        // Prefabs 0–3 have plain names and 4–7 add F_. For example, i = 5 gives F_bulletDamage
        // with DamageP 5 % 2 + 1 = 2, no money because 5 % 4 = 1 < 2, and hit-back on.
        for (int i = 0; i < 8; i++)
        {
            var name = (i < 4 ? "" : "F_") + kinds[i % 4];
            var b = Prefab(name);
            var c = Bullet(b, 0.2f, 16, spark);
            (c.DamageP, c.hitInsMoneyForPlayer) = (i % 2 + 1, i % 4 >= 2);
            (c.hitBack, c.backMove, c.hitBackDis, c.hitBackDuring) = (i >= 4, i >= 4, 0.5f, 0.15f);
            Set(p, name, b);
        }

        // The spawner sits on the play field: LevelEnd keeps its first six children (the two points and four walls above)
        // and clears the rest, the fruits, shots and power-ups made in the area.
        area.gameObject.AddComponent<Creater>();

        var bac = Add<Image>(Root.transform, "GameBac");
        bac.gameObject.AddComponent<Animator>();
        bac.gameObject.AddComponent<GameBac>().backImg = Enumerable.Range(1, 3).Select(i => new Sprite { name = "bac" + i }).ToArray();

        BuildFruits();
        BuildPowerUps();
        BuildWeapons(spark);
    }

    // One prefab per fruit path, registered for Resources.Load: a plain fruit or one with its skill component.
    static void BuildFruits()
    {
        // These effects, HealLine, FollowTail and the blast are made once and shared by every
        // fruit prefab below.
        var hit = Effect("VirusHit", 0.5f);
        var death = Effect("VirusDeath", 1);
        var skillFx = Effect("SkillEffect", 1);
        var healLine = Prefab("HealLine");
        healLine.AddComponent<LineRenderer>();
        healLine.AddComponent<HealLine>();
        var tail = Prefab("FollowTail");
        tail.AddComponent<ParticleSystem>();
        // A blast aimed at the Player. Damage is set next because Boom leaves it to the caller.
        var boom = Boom("VirusBoomBlast", 1.5f, CollisionBase.HitTarget.Player);
        boom.Damage = 1;

        // Distinct stops a path listed twice from making and registering a second prefab under the
        // same resource path.
        foreach (var path in SingletonConfigInResource<GameConfig>.Instance.virusPaths.Distinct())
        {
            // Takes the part after the last '/': for "A/B/Name" the slash is at index 3, so
            // Substring(4) gives Name. With no slash, −1 + 1 = 0 keeps the whole path.
            var name = path.Substring(path.LastIndexOf('/') + 1);
            var g = Prefab(name, path);
            g.tag = "Virus";
            var v = g.AddComponent<VirusCommon>();
            v.prefab = v;
            // BeHit (0.2 s) and ExProcess (0.5 s) play once and return to Idle, which loops.
            Anim(g, Clip("Idle"), Clip("BeHit", 0.2f, false, next: "Idle"), Clip("ExProcess", 0.5f, false, next: "Idle"));
            g.AddComponent<SortingGroup>();
            // The Rigidbody2D sits on the root. The 0.6 collider below goes on SizeLevelNode
            // without a body of its own.
            g.AddComponent<Rigidbody2D>();
            v.SizeLevelNode = Node("SizeLevelNode", g.transform).transform;
            Circle(v.SizeLevelNode.gameObject, 0.6f, false);
            v.srBody = Add<SpriteRenderer>(v.SizeLevelNode, "Body");
            v.textHP = Label(Add<Canvas>(v.SizeLevelNode, "Canvas").transform, "HP");
            (v.hitEffect, v.deathEffect, v.EffectColor) = (hit, death, Color.white);
            // The skill class is the namespace-less type in VirusAttrBase's assembly whose name
            // equals the prefab's name.
            var skill = typeof(VirusAttrBase).Assembly.GetType(name);
            // If that type is missing or doesn't derive from VirusAttrBase, the result is null,
            // which matches no case and leaves a plain fruit.
            switch (skill != null && skill.IsSubclassOf(typeof(VirusAttrBase)) ? g.AddComponent(skill) : null)
            {
                case VirusSport s: (s.skillCd, s.skillDuring, s.speedP) = (5, 1.5f, 2.5f); break;
                // ~0 sets every bit, giving a mask of all layers; checkMask below uses the same
                // value.
                case VirusHeal s: (s.healLine, s.healEffect, s.skillTargetMask) = (healLine.GetComponent<HealLine>(), skillFx, ~0); break;
                case VirusFollow s: (s.tail, s.followRange, s.followSpeedP) = (tail.GetComponent<ParticleSystem>(), 4, 1.2f); break;
                case VirusEat s: s.skillEffect = skillFx.gameObject; break;
                case VirusCreater s: s.skillEffect = skillFx.gameObject; break;
                // BoomInfo is a new prefab made for each path that reaches this case, while the
                // blast is the shared one.
                case VirusBoom s: (s.boomInfo, s.boom) = (Effect("BoomInfo", 1), boom.GetComponent<ParticleSystem>()); break;
                case VirusTeam s:
                    s.checkMask = ~0;
                    s.linkPoints = Enumerable.Range(0, 3).Select(k =>
                    {
                        var l = Node("Link" + k, v.SizeLevelNode).transform;
                        l.localRotation = Quaternion.Euler(0, 0, k * 120);
                        // Rotation is set first so that l.up already points along the link's
                        // angle. With unrotated parents, k = 1 gives up (−0.87, −0.5) and a point
                        // at (−1.04, −0.6).
                        l.localPosition = l.up * 1.2f;
                        return l;
                    }).ToArray();
                    break;
            }
        }
    }

    // The ten power-ups, in the order of GameConfig.toolItems (the JSON can't hold the prefab references).
    static void BuildPowerUps()
    {
        // items[i] gets the i-th prefab, so this order must match GameConfig.toolItems, which
        // needs at least ten entries. Each string must name a ToolItem.ToolType, because
        // Enum.Parse throws otherwise.
        var types = new[] { "fireSpeedAdd", "fireDamageAdd", "moneyShot", "wingman", "shield", "virusSlow", "forceHit", "virusBig", "playerSlow", "virusFast" };
        var items = SingletonConfigInResource<GameConfig>.Instance.toolItems;
        for (int i = 0; i < types.Length; i++)
        {
            var g = Prefab("ToolItem_" + types[i]);
            // i < 7 makes the first seven power-ups buffs, and the last three (virusBig,
            // playerSlow, virusFast) debuffs.
            var t = g.AddComponent<ToolItem>();
            (t.toolType, t.BuffElseDebuff, t.speed) = (Enum.Parse<ToolItem.ToolType>(types[i]), i < 7, 2);
            // DestroyTryOnLight fires at 0.2 s, halfway through the 0.4 s Process clip.
            Anim(g, Clip("Idle"), Clip("Process", 0.4f, events: new[] { (0.2f, "DestroyTryOnLight") }));
            Circle(g, 0.5f);
            items[i].toolItem = t;
        }

        var w = Prefab("Wingman");
        At(w, -7, -12);
        wingmanPrefab = w.AddComponent<AIPlayer>();
        (wingmanPrefab.inGameDuring, wingmanPrefab.outGameDuring, wingmanPrefab.StillDuring) = (1, 1, 10);
        wingmanPrefab.FirePoint = At(Node("FirePoint", w.transform), 0, 0.8f);
        Fly(w);
    }

    // The second weapons (FireBall, Laser, Missile, FlyPan) and their shots; the explosions' damage and size are set by the weapons.
    static void BuildWeapons(ParticleSystem spark)
    {
        // FireBall, Missile and FlyPan fire through LR's two points, while the laser below is
        // built by hand with a single fire point.
        var fireBall = LR<SecondWeaponFireBall>("FireBall", Prefab("FireBallShot"));
        var c = Bullet(fireBall.bulletPrefab, 0.3f, 10, spark);
        fireBall.boomPrefab = Boom("FireBallBoom", 1, CollisionBase.HitTarget.Virus);
        // The assignment inside the array also stores the blast's GameObject in boomObj, so both
        // fields hold the same object.
        c.destroyCreate = new[] { fireBall.boomObj = fireBall.boomPrefab.gameObject };

        var laser = Prefab("SecondWeaponLaser").AddComponent<SecondWeaponLaser>();
        laser.firePoint = At(Node("FirePoint", laser.transform), 0, 0.8f);
        laser.bulletPrefab = Prefab("LaserBeam");
        var beam = Add<Collision_Bullet>(laser.bulletPrefab.transform, "Beam");
        (beam.damageMode, beam.DestroyAfterDamageTimes, beam.hitEffect, beam.hitVirus) = (CollisionBase.DmageMode.Fixed, -1, spark, hitClip);
        // A height of 20 with offset (0, 10) centres the box at y 10, so it runs from the beam's
        // origin to 20 units above it.
        var box = beam.gameObject.AddComponent<BoxCollider2D>();
        (box.size, box.offset) = (new Vector2(0.4f, 20), new Vector2(0, 10));
        beam.gameObject.AddComponent<Rigidbody2D>();

        var missile = LR<SecondWeaponMissile>("Missile", Prefab("MissileShot"));
        // Added before Bullet, which adds Move_Simple only when no MoveBase is present. The
        // missile passes speed 0 to Bullet.
        var f = missile.bulletPrefab.AddComponent<Move_Follow>();
        (f.targetType, f.speed, f.turnSpeed) = (Move_Follow.TargetType.Virus, 8, 300);
        c = Bullet(missile.bulletPrefab, 0.25f, 0, spark);
        missile.boom = Boom("MissileBoom", 1.2f, CollisionBase.HitTarget.Virus);
        c.destroyCreate = new[] { missile.boomObj = missile.boom.gameObject };

        var pan = LR<SecondWeaponFlyPan>("FlyPan", Prefab("FlyPanShot"));
        // Bullet sets PlyerDamageBase, so the CostHp override on the next line must come after
        // this call.
        c = Bullet(pan.bulletPrefab, 0.5f, 8, spark);
        (c.damageMode, c.DestroyAfterDamageTimes) = (CollisionBase.DmageMode.CostHp, -1);

        secondWeaponPrefabs = new SecondWeaponBase[] { fireBall, laser, missile, pan };
    }

    // A weapon that fires left and right on the events of its looping clip (the animator's speed is the fire rate).
    static T LR<T>(string name, GameObject shot) where T : SecondWeaponLRAniBase
    {
        var g = Prefab("SecondWeapon" + name);
        // A 1 s looping clip with LFire at 0.25 s and RFire at 0.75 s. At animator speed 1, each
        // side fires once a second, half a second apart.
        Anim(g, Clip("Fire", 1, events: new[] { (0.25f, "LFire"), (0.75f, "RFire") }));
        var w = g.AddComponent<T>();
        w.firePointsL = At(Node("FireL", g.transform), -0.6f, 0.3f);
        w.firePointsR = At(Node("FireR", g.transform), 0.6f, 0.3f);
        w.bulletPrefab = shot;
        return w;
    }

    // A shot: flies up at speed (when it has no other mover), hits fruits for the ship's damage, dies on walls.
    static Collision_Bullet Bullet(GameObject g, float r, float speed, ParticleSystem hitEffect)
    {
        if (g.GetComponent<MoveBase>() == null) g.AddComponent<Move_Simple>().speed = new Vector2(0, speed);
        var c = g.AddComponent<Collision_Bullet>();
        (c.damageMode, c.DamageP, c.hitEffect, c.hitVirus) = (CollisionBase.DmageMode.PlyerDamageBase, 1, hitEffect, hitClip);
        Circle(g, r);
        return c;
    }

    // An explosion that hits everything of its target in range once, then goes.
    static Collision_Area Boom(string name, float r, CollisionBase.HitTarget target)
    {
        var g = Prefab(name);
        g.AddComponent<ParticleSystem>();
        Circle(g, r);
        // Damage is left unset here for the caller; BuildFruits sets 1 on its blast.
        var a = g.AddComponent<Collision_Area>();
        (a.damageMode, a.DestroyAfterDamageTimes, a.hitTarget) = (CollisionBase.DmageMode.Fixed, -1, target);
        return a;
    }

    // A particle effect prefab that removes itself after its life (People kit: start → delay → destroy).
    static ParticleSystem Effect(string name, float life)
    {
        var g = Prefab(name);
        g.AddComponent<People_T_Start>();
        // Both ends of randomRange equal life, for example (0.5, 0.5) for HitSpark, just as
        // KitExample's Vector2.one gives a 1 s wait.
        g.AddComponent<PeopleDelay>().randomRange = Vector2.one * life;
        g.AddComponent<PeopleDestroy>();
        return g.AddComponent<ParticleSystem>();
    }

    static Transform MakeWall(Transform area, string name, string tag, Vector2 normal, Vector2 size)
    {
        // Component.tag is the GameObject's tag, so the wall's object gets WallSide, WallU or
        // WallD.
        var w = Add<Wall>(area, name);
        (w.normal, w.tag) = (normal, tag);
        w.gameObject.AddComponent<BoxCollider2D>().size = size;
        return w.transform;
    }

    static void Fly(GameObject g)
    {
        g.AddComponent<PlayerFly>();
        Anim(g, Clip("Normal", on: "toNormal"), Clip("Fight", on: "toFight"));
    }

    /// <summary>
    /// body true, the default, also adds a Rigidbody2D. The ship and the fruit's size node pass
    /// false.
    /// </summary>
    static CircleCollider2D Circle(GameObject g, float r, bool body = true)
    {
        var c = g.AddComponent<CircleCollider2D>();
        c.radius = r;
        if (body) g.AddComponent<Rigidbody2D>();
        return c;
    }

    static Transform At(GameObject g, float x, float y)
    {
        g.transform.localPosition = new Vector3(x, y);
        return g.transform;
    }

    /// <summary>
    /// A null events argument becomes a new empty list, so no two clips share one. By default a
    /// clip lasts 1 s and loops.
    /// </summary>
    static ClipPlayer.Clip Clip(string name, float length = 1, bool loop = true, string on = null, string next = null, (float, string)[] events = null) =>
        new ClipPlayer.Clip { name = name, length = length, loop = loop, on = on, next = next, events = (events ?? new (float, string)[0]).ToList() };

    static Animator Anim(GameObject g, params ClipPlayer.Clip[] clips)
    {
        var a = g.AddComponent<Animator>();
        a.clips.AddRange(clips);
        return a;
    }
}
