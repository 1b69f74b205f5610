/*
 * Tests the People component kit, AniEvent and several small game and SDK parts by driving a
 * scripted engine and reading its log lines. Chain builds an inactive object with People
 * components in the order given and names each PeopleAnalysis after a mark. A test then activates
 * or launches the chain, steps the engine with Engine.Frame or Engine.Run, and checks which marks
 * were logged through Did and Count. Animated builds clip players whose clip event calls AniEvent,
 * which records the player's name in hits. The later tests start the real game from a save string,
 * or bind a UDP port, and check the screen, the save and the logs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using People;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

/// <summary>The People kit chains, AniEvent, and the small parts.</summary>
public class KitTests : GameTest
{
    /// <summary>
    /// Filled by the listeners that Animated adds, in firing order. ChainsAnimateAndColour reads
    /// only its distinct entries, so repeated loops of a clip do not change the result.
    /// </summary>
    readonly List<string> hits = new List<string>();
    /// <summary>
    /// Opens a JSON save with all four upgrade levels at 1. Callers append the level number and the
    /// closing brace, so Save0 + "10}" starts the game at level 10.
    /// </summary>
    const string Save0 = "{\"dLv_fireSpeed\":1,\"dLv_fireDamage\":1,\"dLv_coinValue\":1,\"dLv_coinValue2\":1,\"curLevel\":";

    // People parts on one GameObject as a designer stacks them; each PeopleAnalysis sends a mark.
    static GameObject Chain(string marks, string parts)
    {
        // The object stays inactive so that none of the added parts runs its Awake, OnEnable or
        // Start before the test has set its fields.
        var g = new GameObject("C");
        g.SetActive(false);
        // Each word is looked up in PeopleBreaker's assembly. "Breaker" becomes PeopleBreaker and
        // any other word n becomes People.People + n, so "_T_Event" gives People.People_T_Event.
        // The components are added in word order, and the tests rely on that order.
        foreach (var n in parts.Split(' ')) g.AddComponent(typeof(PeopleBreaker).Assembly.GetType(n == "Breaker" ? "PeopleBreaker" : "People.People" + n));
        // Zip pairs the PeopleAnalysis parts with the marks by position and stops at the shorter
        // list. With "launched never", the first Analysis logs "launched" and the second logs
        // "never".
        foreach (var (a, m) in g.GetComponents<PeopleAnalysis>().Zip(marks.Split(' '))) a.evName = m;
        return g;
    }
    /// <summary>
    /// Activates the object before launching its People_T_Event, so parts that need OnEnable have
    /// run first. A chain without that component has nothing to launch.
    /// </summary>
    static void Launch(GameObject g) { g.SetActive(true); C<People_T_Event>(g).Launch(); }
    /// <summary>
    /// Did matches the exact line an Analysis logs for its mark. Count counts exact repeats of a
    /// line, which shows how often a mark fired.
    /// </summary>
    bool Did(string ev) => logs.Contains("[TJGsa] Event " + ev);
    int Count(string line) => logs.Count(l => l == line);
    static T C<T>(GameObject g) => g.GetComponent<T>();
    static T New<T>() where T : Component => new GameObject().AddComponent<T>();
    static Transform Tr(float x = 0, float y = 0) { var t = new GameObject().transform; t.position = V(x, y); return t; }
    static Vector3 V(float x, float y, float z = 0) => new Vector3(x, y, z);

    // Its clip's event calls AniEvent.Enter("hit"), which notes the name.
    T Animated<T>(string name, string clip, string on = null) where T : ClipPlayer
    {
        var p = new GameObject(name).AddComponent<T>();
        p.clips.Add(new ClipPlayer.Clip { name = "Idle", loop = true });
        // The second clip loops every 0.5 s and has an event at time 0 that calls Enter("hit"), so
        // hits gains the name each time the clip starts or loops. The on value is passed through
        // as given; the Animator test sets it to the trigger the chain fires.
        p.clips.Add(new ClipPlayer.Clip { name = clip, on = on, loop = true, length = 0.5f, events = { (0f, "Enter:hit") } });
        var e = new AniEvent.EventStr { name = "hit", unityEvent = new UnityEvent() };
        // The listener captures name, so every player built here reports under its own name.
        e.unityEvent.AddListener(() => hits.Add(name));
        p.gameObject.AddComponent<AniEvent>().eventConfigs = new List<AniEvent.EventStr> { e };
        return p;
    }

    [Fact]
    public void TriggersEnterTheirChains()
    {
        var s = Chain("started", "_T_Start Debug Analysis");
        var (on, off, ev) = (Chain("enabled", "_T_Enable Analysis"), Chain("disabled", "_T_Disable Analysis"), Chain("launched never", "_T_Event Analysis Select Analysis"));
        foreach (var g in new[] { s, on, off, ev }) g.SetActive(true);
        // One frame lets the Start and Enable triggers run. The Disable chain has not fired yet,
        // and the Event chain waits for Launch.
        Engine.Frame();
        Assert.True(Did("started") && Did("enabled") && !Did("disabled") && !Did("launched"));
        // Deactivating this object is what fires its _T_Disable chain.
        off.SetActive(false);
        Launch(ev);
        Assert.True(Did("disabled") && Did("launched") && !Did("never")); // Select ends a chain
        // Physics2D: its tags, by collision or trigger, triggerCountMax times at most.
        var p = Chain("hit", "_T_Physics2D Analysis");
        p.AddComponent<CircleCollider2D>().gameObject.AddComponent<Rigidbody2D>();
        // Collisions count only with the tag Virus, triggers only with the tag Bonus, and the
        // count is capped at three.
        var t = C<People_T_Physics2D>(p);
        (t.CollisionEnter, t.CollisionTag, t.TriggerEnter, t.TriggerTag, t.triggerCountMax) = (true, "Virus", true, "Bonus", 3);
        p.SetActive(true);
        var other = New<CircleCollider2D>();
        int Touch(string tag, bool trigger)
        {
            (other.tag, other.isTrigger) = (tag, trigger);
            // Each call moves other onto the chain's collider at x 0, then away to x 5, one frame
            // each, and returns the running count of "hit" marks.
            foreach (var x in new[] { 0, 5 }) { other.transform.position = V(x, 0); Engine.Frame(); }
            return Count("[TJGsa] Event hit");
        }
        // The expected counts trace as follows. Player by collision gives 0. Virus as a trigger
        // gives 0, because that tag counts only for collisions. Bonus as a trigger gives 1. The
        // next two Virus collisions give 2 and 3, and the last stays at 3 because triggerCountMax
        // has been reached.
        Assert.Equal(new[] { 0, 0, 1, 2, 3, 3 }, new[] { Touch("Player", false), Touch("Virus", true), Touch("Bonus", true), Touch("Virus", false), Touch("Virus", false), Touch("Virus", false) });
        NoErrors();
    }

    [Fact]
    public void ChainsWaitSkipDisabledLinksAndBreak()
    {
        // The chain runs a, then a disabled Analysis, then a Delay, b, another Delay, c, a
        // Breaker, d, a second Breaker and e.
        var g = Chain("a skipped b c d e", "_T_Event Analysis Analysis Delay Analysis Delay Analysis Breaker Analysis Breaker Analysis");
        g.GetComponents<PeopleAnalysis>()[1].enabled = false;
        // Next, both delays get randomRange (1,1), a fixed 1 s, and the second delay counts real
        // time. The first breaker always passes and the second never does, and the game runs at
        // half speed.
        var (d, br) = (g.GetComponents<PeopleDelay>(), g.GetComponents<PeopleBreaker>());
        (d[0].randomRange, d[1].randomRange, d[1].realTime, br[0].passChance, br[1].passChance, Time.timeScale) = (Vector2.one, Vector2.one, true, 1, 0, 0.5f);
        Launch(g);
        var seen = new List<string>();
        // After each step the string holds those of a to d logged so far. At 1.9 s real time only
        // 0.95 s of game time has passed, so only a is logged; by 2.1 s, b has fired. The second
        // delay then runs on real time: at 2.9 s c has not fired, and at 3.1 s c and d have.
        foreach (var s in new[] { 1.9f, 0.2f, 0.8f, 0.2f }) { Engine.Run(s); seen.Add(string.Concat("abcd".Select(c => c + "").Where(Did))); }
        Assert.Equal(new[] { "a", "ab", "ab", "abcd" }, seen); // 1 s of game time at half speed, then 1 s real
        Assert.False(Did("skipped") || Did("e"));
        NoErrors();
    }

    [Fact]
    public void ChainsSwitchMakeAndDestroyObjects()
    {
        var g = Chain("done", "_T_Event GameObjectSelect ObjectSelect SpriteRenderer Instantiate Button Event GameObjectProcess Destroy Analysis");
        // Three fresh objects on each call, so sel and proc do not share objects.
        List<GameObject> Objs() => Enumerable.Range(0, 3).Select(i => new GameObject()).ToList();
        var (sel, proc) = (Objs(), Objs());
        var beh = new List<Behaviour> { New<Camera>(), New<Camera>() };
        // Next, two of sel are to be selected, proc is switched over 1.5 s, and the two cameras
        // are the targets of ObjectSelect. The assertions expect exactly one of sel and one of beh
        // left enabled.
        var (gs, sr, ins, gp) = (C<PeopleGameObjectSelect>(g), C<PeopleSpriteRenderer>(g), C<PeopleInstantiate>(g), C<PeopleGameObjectProcess>(g));
        (gs.targets, gs.selectCount, gp.targets, gp.ProcessTime, C<PeopleObjectSelect>(g).targets) = (sel.ToList(), 2, proc.ToList(), 1.5f, beh.ToList());
        (sr.setSortLayer, sr.sortingLayer, sr.sprites) = (true, "Top", new[] { New<SpriteRenderer>() });
        // The prefab is inactive. With active set, the clone must be switched on; it is parented
        // under a fresh transform at the origin and placed at (2,3).
        var prefab = new GameObject("Coin");
        prefab.SetActive(false);
        (ins.prefabs, ins.active, ins.setParent, ins.parent, ins.setPos, ins.pos) = (new[] { prefab }, true, true, Tr(), true, Tr(2, 3));
        // The button's onClick adds 1 and PeopleEvent adds 10, so a total of 11 shows that each
        // ran exactly once.
        var clicks = 0;
        (C<PeopleButton>(g).button = New<Button>()).onClick.AddListener(() => clicks++);
        C<PeopleEvent>(g).events.AddListener(() => clicks += 10);
        Launch(g);
        Assert.True(sel.Count(o => o.activeSelf) == 1 && beh.Count(b => b.enabled) == 1 && clicks == 11 && sr.sprites[0].sortingLayerID == SortingLayer.NameToID("Top"));
        // Unity names an instantiated copy after its prefab with "(Clone)" appended.
        var coin = ins.parent.Find("Coin(Clone)");
        Assert.True(coin.gameObject.activeSelf && coin.position.Equals(V(2, 3)));
        var left = new List<int>();
        // The active proc objects are counted at 0 s, 0.6 s and 1.6 s after launch. The 2, 1, 0
        // that follows shows them switched off one by one over the 1.5 s.
        foreach (var s in new[] { 0, 0.6f, 1 }) { Engine.Run(s); left.Add(proc.Count(o => o.activeSelf)); }
        Assert.Equal(new[] { 2, 1, 0 }, left);
        // Destroy removed the chain's own object, so Unity's overloaded == reports it as null, yet
        // the Analysis after it still logged "done".
        Assert.True(g == null && Did("done"));
        NoErrors();
    }

    [Fact]
    public void ChainsPushPlaceAndShuffle()
    {
        // The chain sits at (1,0), turned 90° about z, so its up vector points along -x.
        var g = Chain("done", "_T_Event Force2D SetPos TransformProcess Analysis");
        (g.transform.rotation, g.transform.position) = (Quaternion.Euler(0, 0, 90), V(1, 0));
        var (f, sp, tp) = (C<PeopleForce2D>(g), C<PeopleSetPos>(g), C<PeopleTransformProcess>(g));
        // Next, the body gets a force of 3 from Force2D.
        var body = New<Rigidbody2D>();
        (f.targets, f.force) = (new List<Rigidbody2D> { body }, 3);
        // Next, SetPos moves a and b to (10,10) and sets their z rotation to 30. Each keeps its
        // offset from the chain's position: a at (1,1) lies (0,1) from (1,0) and ends at (10,11).
        // TransformProcess gets the three transforms at x 0, 3 and 6.
        var (a, b, ts) = (Tr(1, 1), Tr(2, 0), new[] { Tr(0), Tr(3), Tr(6) });
        (sp.targetObjs_SelfIfNull, sp.targetPos, sp.ro, sp.roZ) = (new[] { a.gameObject, b.gameObject }, Tr(10, 10), true, 30);
        (tp.targets, tp.StillTime, tp.RandomCount) = (ts, 1, 10);
        Launch(g);
        Assert.True(a.position.Equals(V(10, 11)) && b.position.Equals(V(11, 10)) && Math.Abs(b.eulerAngles.z - 30) < 1e-3); // offsets kept
        Engine.Run(0.5f);
        // Halfway through, some transform sits off a multiple of 3, but the x values still add up
        // to 0+3+6 = 9, so they are swapping places rather than drifting.
        Assert.True(ts.Any(t => t.position.x % 3 != 0) && Math.Abs(ts.Sum(t => t.position.x) - 9) < 1e-3 && !Did("done")); // trading places
        Assert.Equal(-1.5f, body.transform.position.x, 3); // pushed along the chain's up
        Engine.Run(0.6f);
        // By 1.1 s the one-second process has ended, and the chain logged done exactly once.
        Assert.Equal(1, Count("[TJGsa] Event done"));
        NoErrors();
    }

    [Fact]
    public void ChainsAnimateAndColour()
    {
        var g = Chain("done", "_T_Event Animation Animator Camera ImageProcess Analysis");
        // The Animation part plays Jump by name. The Animator part fires the trigger go on both
        // animators, 0.2 s apart.
        var (an, am, pc, ip) = (C<PeopleAnimation>(g), C<PeopleAnimator>(g), C<PeopleCamera>(g), C<PeopleImageProcess>(g));
        (an.animations, an.opers) = (new[] { Animated<Animation>("Ani", "Jump") }, new[] { new PeopleAnimation.OperStr { oper = PeopleAnimation.Oper.PlayByName, PlayByName = "Jump" } });
        (am.animators, am.delays) = (new[] { Animated<Animator>("A1", "Run", "go"), Animated<Animator>("A2", "Run", "go") }, new[] { 0.2f }); // the last delay serves the rest
        am.animatorParaTriggers = new[] { new PeopleAnimator.AnimatorParaTrigger { name = "go" } };
        // A single red key makes the gradient red at every time. Both the camera and the Image
        // part fade through it over 0.5 s, and the Image part loops twice.
        var red = new Gradient { colorKeys = new[] { new GradientColorKey(Color.red, 0) } };
        (pc.target, pc.During, pc.controlColor, pc.processColor) = (New<Camera>(), 0.5f, true, red);
        (ip.target, ip.targetsEx, ip.During, ip.loop, ip.loopCount, ip.controlColor, ip.processColor) = (New<Image>(), new[] { New<Image>() }, 0.5f, true, 2, true, red);
        Engine.Frame();
        Launch(g);
        var seen = new List<string>();
        // Each entry joins the distinct names in hits, the camera background's red channel, the
        // image's green channel, and "!" once done has been logged.
        foreach (var s in new[] { 0.1f, 0.2f, 0.2f, 0.6f, 0.5f, 0.5f })
        {
            Engine.Run(s);
            seen.Add(string.Concat(hits.Distinct()) + pc.target.backgroundColor.r + ip.target.color.g + (Did("done") ? "!" : ""));
        }
        // animators 0.2 s apart, camera red 0.5 s, image red for two 0.5 s loops
        Assert.Equal(new[] { "Ani01", "AniA101", "AniA1A211", "AniA1A200", "AniA1A200", "AniA1A201!" }, seen);
        // The extra image in targetsEx stays white.
        Assert.Equal(Color.white, ip.targetsEx[0].color);
        (Time.timeScale, pc.realTime, ip.realTime, ip.loop) = (0, true, true, false); // real time runs on while the game stands still
        // With timeScale at 0, only the realTime flags let the camera and image processes advance.
        // The second done therefore shows that real time drove them.
        pc.Enter();
        Engine.Run(1.1f);
        Assert.Equal(2, Count("[TJGsa] Event done"));
        // Enter with a name missing from eventConfigs logs exactly one error, and the test checks
        // its first line.
        an.animations[0].GetComponent<AniEvent>().Enter("nope");
        Assert.Equal("事件名nope不存在于Ani的配置", Assert.Single(errors).Split('\n')[0]);
    }

    [Fact]
    public void MenuPartsAndTheEnergyGiftByAniEvent()
    {
        StartGame(Save0 + "10}");
        // At level 10 the energy bar's fill reads 0.3.
        Assert.Equal(0.3f, Scene.Root.GetComponentInChildren<Energy>().processImg.fillAmount, 3);
        Assert.Equal("bac2", GameBac.Instance.GetComponent<Image>().sprite.name); // levels 6 to 10
        var seen = new HashSet<Bullet_ani>();
        // Collects every Bullet_ani seen over 60 frames. Destroyed ones compare equal to null
        // under Unity's ==, so at most one of them may still exist at the end.
        for (int i = 0; i < 60; i++, Engine.Frame()) seen.UnionWith(UnityEngine.Object.FindObjectsOfType<Bullet_ani>());
        Assert.True(seen.Count >= 3 && seen.Count(b => b == null) >= seen.Count - 1); // fired every 0.5 s, gone at the top

        Do("click", "PlayButton");
        Engine.Run(1);
        Do("click", "FruitInfoOkButton");
        Do("click", "TestPassLevelButton");
        Engine.Run(1);
        // The gift text shows +20 at once, but Save.Energy only reaches 45 two seconds later.
        Assert.Contains("EnergyGiftInfo: 体力礼包 +20", Screen());
        Assert.Equal(25, Save.Energy);
        Engine.Run(2);
        Assert.Equal(45, Save.Energy);
        NoErrors();
    }

    [Fact]
    public void ClicksShakesAndAdButtonsFollowTheSettings()
    {
        // The save is written and the scene is built directly, instead of through StartGame.
        PlayerPrefs.SetInt("FirstStart", 1);
        PlayerPrefs.SetString("SaveData", Save0 + "1}");
        Scene.Build();
        Engine.Run(0.5f);
        GameManager.Instance.AdsButtonOn = false; // ad buttons follow it when the online config arrives, a second after the start
        Assert.Contains("AdsCoinButton", Screen());
        Engine.Run(1);
        Assert.True(Screen().Contains("(PlayButton)") && !Screen().Contains("AdsCoinButton"));
        Do("click", "SettingButton");
        // The click sound must be the last one-shot played by the game's audio source.
        Assert.Same(Scene.Root.GetComponentInChildren<ClickVoice>().clip, GameManager.Instance.audioSource.lastOneShot);

        // The camera's resting place is (0,0,-10); the background rests at local zero.
        var (cam, bac, home) = (CameraControl.Instance.transform, GameBac.Instance.transform, V(0, 0, -10));
        CameraControl.Instance.Shock();
        GameBac.Instance.Shock();
        Engine.Frame();
        Assert.False(cam.position.Equals(home) || bac.localPosition.Equals(Vector3.zero));
        // After 0.3 s both shakes have ended and each object is back where it started.
        Engine.Run(0.3f);
        Assert.True(cam.position.Equals(home) && bac.localPosition.Equals(Vector3.zero));
        Assert.Equal("sss", Assert.Single(errors).Split('\n')[0]); // the camera's own debug line
        Save.ShakeOn = false;
        // With ShakeOn false, Shock leaves the camera in place and logs no second error.
        CameraControl.Instance.Shock();
        Engine.Frame();
        Assert.True(cam.position.Equals(home) && errors.Count == 1);
    }

    /// <summary>
    /// Counts OnInit calls, so the test can tell whether DoInit runs it more than once.
    /// </summary>
    class Once : VELMENEX.DevKit.KBI<Once> { public int inits; public override void OnInit() => inits++; }

    [Fact]
    public void SdkAndDevKitPartsWork()
    {
        New<GameD.Ads>().isOn = 1;
        // The check at 236 expects Escape to leave isOn at 0 and to log one Quit.
        Do("key", "Escape");

        var a = New<AdsNormalUI>();
        // Next, the fields are set while the part is disabled. Enabling it then runs OnEnable with
        // a banner every second and an interstitial.
        a.enabled = false;
        (a.banner, a.bannerFreshDelta, a.insertOnEnable, a.hutui) = (true, 1, true, true);
        a.enabled = true;
        Engine.Run(2.1f);
        a.enabled = false;
        // Over 2.1 s a 1 s refresh shows the banner three times, at 0, 1 and 2 s. Disabling the
        // part removes the banner as the last log line.
        Assert.True(Count("[TJAds] ShowBanner HOMEPAGE_BANNER") == 3 && Count("[TJAds] ShowNormal (interstitial)") == 1);
        Assert.True(logs.Last() == "[TJAds] RemoveBanner" && GameD.Ads.Instance.isOn == 0 && Count("[TJApp] Quit") == 1);

        var calls = typeof(VELMENEX.DevKit.ReYun).GetMethods(BindingFlags.Public | BindingFlags.Static);
        // Calls every public static ReYun method with "x" for string parameters and null for any
        // other. Each call must log one line carrying the device id.
        foreach (var m in calls) m.Invoke(null, m.GetParameters().Select(p => p.ParameterType == typeof(string) ? "x" : null).ToArray());
        Assert.Equal(calls.Length, logs.Count(l => l.StartsWith("[TJReYunAPI]") && l.Contains(SystemInfo.deviceUniqueIdentifier)));

        var once = New<Once>();
        once.DoInit();
        // The second DoInit must not run OnInit again; inits is checked as 1 below.
        once.DoInit();

        var pix = New<PixD>(); // rendered as a camera would
        var src = new RenderTexture();
        pix.mat = new Material();
        // OnRenderImage is private, so it is invoked by reflection as a camera would call it. The
        // source texture must end up as the material's main texture.
        typeof(PixD).GetMethod("OnRenderImage", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(pix, new object[] { src, new RenderTexture() });
        Assert.Same(src, pix.mat.mainTexture);

        var fx = New<ParticleSystem>();
        // ParticlePlayStop's Play and Stop start and stop the system it sits on.
        fx.gameObject.AddComponent<ParticlePlayStop>().Play();
        Assert.True(once.inits == 1 && fx.isPlaying);
        fx.GetComponent<ParticlePlayStop>().Stop();
        Assert.False(fx.isPlaying);
        NoErrors();
    }

    [Fact]
    public void UdpListenerPrintsWhatArrivesOnLoopback()
    {
        var g = new GameObject("Listener", typeof(Test));
        var to = new IPEndPoint(IPAddress.Loopback, 11000);
        // The frame runs on a task with a 3 s limit, so a receive that blocked would fail the test
        // instead of hanging it.
        Assert.True(Task.Run(Engine.Frame).Wait(3000)); // Start binds port 11000; with nothing come, the frame goes on
        // Sends the two bytes of "hi" to the port the listener bound.
        using (var u = new UdpClient()) u.Send("hi"u8.ToArray(), 2, to);
        // Polls for up to 100 frames, 10 ms apart, because the datagram arrives asynchronously.
        for (int i = 0; i < 100 && !logs.Contains(" hi"); i++) { Engine.Frame(); Task.Delay(10).Wait(); }
        UnityEngine.Object.DestroyImmediate(g);
        // Binding a new client to the same endpoint throws while the port is still held, so this
        // proves that destroying the listener released it.
        new UdpClient(to).Dispose(); // the port is free again
        Assert.True(logs.Any(l => l.StartsWith("Received broadcast from 127.0.0.1:")) && logs.Contains(" hi"));
        NoErrors();
    }
}
