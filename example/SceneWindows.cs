// The game's UI built in code as the Unity editor would have saved it (the host's part): every window with its fields
// and wired buttons, the consent screen, the toast. Art is blank; FillBlanks fills the rest.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameD;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using VELMENEX;
using MT = GameMissionWindow.MissionStr.MissionType;
using RT = GameMissionWindow.MissionStr.RewardType;

public static partial class Scene
{
    /// <summary>
    /// Parent of every window and of the toast and consent screen. BuildWindows sets it before any
    /// Build call, because Win&lt;T&gt; and the later nodes hang under it.
    /// </summary>
    static Transform ui;

    // A window: its own Canvas, shown and hidden by the window code.
    static T Win<T>(string name) where T : MonoBehaviour => Node(name, ui, typeof(Canvas), typeof(T)).GetComponent<T>();

    /// <summary>
    /// Deactivates and returns the same object, so a Node or Label call can be wrapped inline.
    /// Under the inactive Root the object then stays hidden after the scene activates, until window
    /// code shows it.
    /// </summary>
    static GameObject Hidden(GameObject g)
    {
        g.SetActive(false);
        return g;
    }

    // Sets a [SerializeField] private field, as the inspector does.
    internal static void Set(object o, string field, object value) =>
        o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(o, value);

    /// <summary>
    /// The Image becomes the toggle's graphic and its caption is a child named Text, which
    /// Program's Caption prints after the name. A null group leaves the toggle free-standing, as
    /// the setting switches are.
    /// </summary>
    static Toggle Tog(Transform parent, string name, string caption, ToggleGroup group = null)
    {
        var t = Add<Toggle>(parent, name);
        t.image = t.gameObject.AddComponent<Image>();
        Label(t.transform, "Text", caption);
        t.group = group;
        return t;
    }

    // A rewarded-ad button: hidden while ads are switched off.
    static Button AdBtn(Transform parent, string name, string caption, UnityAction onClick)
    {
        // FinishWindow and MissionTemplate later fetch the MuteControlActiveState with
        // GetComponent, so every ad button must get it here.
        var b = Btn(parent, name, caption, onClick);
        b.gameObject.AddComponent<MuteControlActiveState>();
        b.gameObject.AddComponent<AdsButtonControl>();
        return b;
    }

    // Previous, current and next level number, each with a boss head for every 5th level.
    static void LevelInfo(Transform parent, out Text[] texts, out Image[] heads)
    {
        // The three arrays share index order, so heads[i] is the boss image under texts[i].
        var p = Node("LevelInfo", parent).transform;
        texts = new[] { "LevelPrev", "LevelCur", "LevelNext" }.Select(n => Label(p, n)).ToArray();
        heads = texts.Select(t => Add<Image>(t.transform, "Boss")).ToArray();
    }

    static Money Counter(Transform parent, string name, Money.MoneyType type)
    {
        // Animator and Money come in one Node call, so both exist before the counter's fields are
        // filled.
        var m = Node(name + "Counter", parent, typeof(Animator), typeof(Money)).GetComponent<Money>();
        m.moneyType = type;
        m.moneyText = Label(m.transform, name);
        m.processImg = Add<Image>(m.transform, name + "Bar");
        // Both fly curves are the same linear ramp from 0 to 1.
        m.FlyOut = m.FlyInto = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        (m.FlyOutDuring, m.FlyIntoDuring, m.FlyFinWait) = (0.3f, 0.5f, 0.1f);
        // The hidden FlyCoin child is the coin effect; Program's Show lists objects named
        // FlyCoin(Clone) as coins while a level plays.
        m.moneyEffect = Hidden(Node("FlyCoin", m.transform));
        return m;
    }

    // An upgrade row: "name(LvN)", the value, and the upgrade button showing the cost.
    static Button UpRow(Transform parent, string name, out Text lv, out Text value, out Text cost)
    {
        var r = Node(name, parent).transform;
        lv = Label(r, name + "Lv");
        value = Label(r, name + "Value");
        var b = Btn(r, name + "Button", "升级", null);
        // Cost sits under the button, so Show skips it as loose text and Caption prints it beside
        // the 升级 caption on the button's line.
        cost = Label(b.transform, "Cost");
        return b;
    }

    static (Animator, Button, Text) Help(Transform parent, string name)
    {
        var a = Add<Animator>(parent, name);
        Hidden(a.gameObject);
        // The tuple order (animator, button, info) matches the destructuring at each call site.
        return (a, Btn(a.transform, name + "Button", "点这里", null), Label(a.transform, name + "Info"));
    }

    static void BuildWindows()
    {
        // Every button click in the UI can reach the ClickVoice here; its clip is only a named
        // placeholder.
        ui = Node("UI", Root.transform, typeof(ClickVoice)).transform;
        ui.GetComponent<ClickVoice>().clip = new AudioClip { name = "click" };
        // Each Build call adds its windows under ui in this order, which is the scene order
        // Program falls back on for windows opened in the same frame.
        BuildMenu();
        BuildPlaying();
        BuildFinish();
        BuildShop();
        BuildMissions();
        BuildLogin();
        BuildPopups();

        Add<Ads>(Root.transform, "Ads"); // the SDK's ad helper: quits on Escape
        // The toast: Show prints its text as 提示 whenever the Text is enabled.
        var info = Node("ShowInfo", ui).AddComponent<ShowInfo>();
        info.text = Label(info.transform, "Toast");

        // The consent screen is the last child of ui, and Program's Click ranks it above every
        // window, so while it shows, only clicks inside it pass.
        var fs = Node("FirstStart", ui).AddComponent<FirstStart>();
        Label(fs.transform, "Welcome", "欢迎来到水果射击! 开始前请阅读并同意用户协议和隐私政策");
        // No group is given, so the consent toggle switches on and off by itself.
        fs.hasRead = Tog(fs.transform, "ConsentToggle", "我已阅读并同意用户协议和隐私政策");
        Btn(fs.transform, "AgreementButton", "《用户协议》", fs.yhxy);
        Btn(fs.transform, "PrivacyButton", "《隐私政策》", fs.yszc);
        Btn(fs.transform, "StartButton", "进入游戏", fs.FirstStartGame);
    }

    static void BuildMenu()
    {
        var m = Win<GameMenuWindow>("GameMenuWindow");
        var t = m.transform;
        Counter(t, "Coins", Money.MoneyType.Money);
        Counter(t, "Rubies", Money.MoneyType.Money2);
        var energy = Counter(t, "Energy", Money.MoneyType.Energy);
        // Energy shares the counter's object and its text, but keeps its own bar, as the trailing
        // comment explains.
        var bar = energy.gameObject.AddComponent<Energy>();
        (bar.processImg, bar.processText) = (Add<Image>(energy.transform, "EnergyBar100"), energy.moneyText); // its own bar (of 100); the counter's fills to the level's max
        m.energyNextText = Label(energy.transform, "EnergyNext");
        Btn(t, "AddCoinsButton", "钻石换金币", m.OpenMoney2ToMoneyWindow);
        Btn(t, "AddEnergyButton", "钻石换体力", m.OpenMoney2ToEnergyWindow);
        LevelInfo(t, out m.textsLevelInfo, out m.headsLevelInfo);

        Btn(t, "PlayButton", "开始游戏", m.ClickPlay);
        Btn(t, "ShopButton", "商店", m.ToGameShop);
        Btn(t, "VIPButton", "VIP礼包", m.ToVIPWindow);
        Btn(t, "DayGiftButton", "超值礼包", m.ShowGameDayGiftWindow);
        // These two windows are built later in BuildWindows, so the lambdas look up Instance only
        // when clicked.
        Btn(t, "LoginButton", "每日签到", () => GameLoginWindow.Instance.Show());
        Btn(t, "SettingButton", "设置", () => GameSettingWindow.Instance.Show());
        // Opening the missions opens their shown list anew, so its rows refresh their progress (as a tab switch does).
        var mission = Btn(t, "MissionButton", "任务", () =>
        {
            GameMissionWindow.Instance.Show();
            // Only the list already active is cycled; the hidden tab's list stays off.
            foreach (var l in new[] { GameMissionWindow.Instance.day.gameObject, GameMissionWindow.Instance.all.gameObject }.Where(l => l.activeSelf))
            {
                l.SetActive(false);
                l.SetActive(true);
            }
        });
        // missionRed is a private serialized field, set by reflection; its marker starts hidden.
        Set(m, "missionRed", Hidden(Label(mission.transform, "MissionRed", "(可领取)").gameObject));

        var tm = Node("TimeMoney", t).transform;
        Label(tm, "TimeMoneyTitle", "离线收益");
        m.timeMoneyValueText = Label(tm, "TimeMoneyValue");
        m.timeMoneyCountDownText = Label(tm, "TimeMoneyCountDown");
        m.timeMoneyImg = Add<Image>(tm, "TimeMoneyFill");
        Btn(tm, "TimeMoneyButton", "领取", m.TimeMoneyClaim);

        m.buyMoney2Button = AdBtn(t, "AdsRubyButton", "免费钻石", null);
        // The countdown label is a child of the button, so Caption shows it on the button's line.
        m.buyMoney2CountDownText = Label(m.buyMoney2Button.transform, "CountDown");
        m.buyMoneyAdsButton = AdBtn(t, "AdsCoinButton", "免费金币", m.OpenBuyMoneyAdsWindow);
        m.buyMoneyAdsCount = Label(m.buyMoneyAdsButton.transform, "Count");
        m.buyMoneyAdsCountDownText = Label(m.buyMoneyAdsButton.transform, "CountDown");

        // The bottom tabs (fire, second weapon, income) lift the ship while one is open; their panels stay listed.
        var tabs = m.bottomToggleGroup = Add<ToggleGroup>(t, "BottomTabs");
        // With switch-off allowed, every bottom tab can be closed at once.
        tabs.allowSwitchOff = true;
        m.step1 = Tog(tabs.transform, "FireTab", "火力", tabs);
        m.step1_Weapon2 = Tog(tabs.transform, "Weapon2Tab", "副武器", tabs);
        m.step1_Money = Tog(tabs.transform, "IncomeTab", "收益", tabs);
        // Hidden markers are left out of Caption, since it only gathers active Texts, until the
        // window shows them.
        m.LvUpEnable_1 = Hidden(Label(m.step1.transform, "CanUp", "(可升级)").gameObject);
        m.LvUpEnable_2 = Hidden(Label(m.step1_Weapon2.transform, "CanUp", "(可升级)").gameObject);
        m.LvUpEnable_3 = Hidden(Label(m.step1_Money.transform, "CanUp", "(可升级)").gameObject);
        (m.buttonNormal, m.buttonDisable) = (new Sprite { name = "buttonNormal" }, new Sprite { name = "buttonDisable" });

        var up = Node("Upgrades", t).transform;
        m.fireSpeedButton = UpRow(up, "FireSpeed", out m.fireSpeedLv, out m.fireSpeedValue, out m.fireSpeedInfoDev);
        m.fireDamageButton = UpRow(up, "FireDamage", out m.fireDamageLv, out m.fireDamageValue, out m.fireDamageInfoDev);
        m.coinValueButton = UpRow(up, "CoinValue", out m.coinValueLv, out m.coinValueValue, out m.coinValueInfoDev);
        // The fourth upgrade row is named OfflineIncome, but it fills the coinValue…2 fields.
        m.coinValueButton2 = UpRow(up, "OfflineIncome", out m.coinValueLv2, out m.coinValueValue2, out m.coinValueInfoDev2);

        var group = m.gameMenuSecondWeaponItemsToggleGroup = Add<ToggleGroup>(t, "Weapon2Select");
        group.allowSwitchOff = true;
        // The two arrays pair up by index, and the same index picks secondWeaponPrefabs[i], so all
        // three must keep one order.
        string[] names = { "FireBall", "Laser", "Missile", "FlyPan" }, captions = { "火球", "激光", "导弹", "飞盘" };
        m.gameMenuSecondWeaponItems = names.Select((n, i) =>
        {
            // Index i unlocks after level 5i+5; for example i = 2 gives Missile, LockLevel 15 and
            // the caption 导弹 (第15关后解锁).
            var tg = Tog(group.transform, n + "Item", $"{captions[i]} (第{5 * i + 5}关后解锁)", group);
            tg.interactable = false; // the item handles the click itself
            var item = tg.gameObject.AddComponent<GameMenuSecondWeaponItem>();
            (item.weaponName, item.LockLevel, item.secondWeaponPrefab) = (n, 5 * i + 5, secondWeaponPrefabs[i]);
            item.lockMask = Add<Image>(tg.transform, "Lock");
            return item;
        }).ToArray();
        // The first item (FireBall) doubles as the weapon-select step toggle.
        m.step1_WeaponSelect = m.gameMenuSecondWeaponItems[0].GetComponent<Toggle>();
        // Opening the second-weapon tab opens its list anew, so the items re-check their locks.
        m.step1_Weapon2.onValueChanged.AddListener(on =>
        {
            // Only switching the tab on reopens the list; switching off does nothing.
            if (!on) return;
            group.gameObject.SetActive(false);
            group.gameObject.SetActive(true);
        });
        var w2 = Node("Weapon2Upgrades", t);
        // A single upgrades panel serves every second weapon.
        m.secondWeaponContents = new[] { w2 };
        m.secondWeaponParaAButton = UpRow(w2.transform, "Weapon2A", out m.secondWeaponParaALv, out m.secondWeaponParaAValue, out m.secondWeaponParaAInfoDev);
        m.secondWeaponParaBButton = UpRow(w2.transform, "Weapon2B", out m.secondWeaponParaBLv, out m.secondWeaponParaBValue, out m.secondWeaponParaBInfoDev);

        (m.newPlayerHelp, m.clickButton, m.newPlayerHelpInfo) = Help(t, "NewPlayerHelp");
        (m.newPlayerHelp_Weapon2, m.clickButton3, m.newPlayerHelpInfo_Weapon2) = Help(t, "NewPlayerHelpWeapon2");
        (m.newPlayerHelp_Money, m.clickButtonMoney, m.newPlayerHelpInfo_Money) = Help(t, "NewPlayerHelpMoney");

        Add<ChannelPromo3>(t, "Promo");
        // The menu's ship animation firing at the top edge, far from the playfield so its bullets touch nothing else.
        var plane = Node("MenuPlane", t, typeof(Player_ani)).GetComponent<Player_ani>();
        plane.transform.localPosition = new Vector3(1000, 0);
        plane.fireDelta = 0.5f;
        plane.firePoint = Node("FirePoint", plane.transform).transform;
        plane.firePoint.localPosition = new Vector3(0, 0.5f);
        // The bullet template is hidden and carries a Rigidbody2D and a CircleCollider2D, so
        // clones move and collide at speed 10.
        plane.bullet = Hidden(Node("MenuBullet", plane.transform, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(Bullet_ani)));
        plane.bullet.GetComponent<Bullet_ani>().speed = 10;
        var top = Node("MenuTop", t, typeof(BoxCollider2D));
        // On the UI layer, 6 units above the plane and 10 wide by 1 high, this box is the edge the
        // menu bullets strike.
        top.layer = LayerMask.NameToLayer("UI");
        top.transform.localPosition = new Vector3(1000, 6);
        top.GetComponent<BoxCollider2D>().size = new Vector2(10, 1);

        // The test build's debug panel.
        var d = Node("Debug", t).transform;
        // Each button is named Debug plus the first word of its caption, e.g. DebugSetMoney. All
        // ten names differ, so click can find each one by name.
        foreach (var (n, a) in new (string, UnityAction)[]
        {
            ("SetMoney 100000", () => m.SetMoney("100000")), ("SetMoney2 1000", () => m.SetMoney2("1000")),
            ("SetLevel 10", () => m.SetLevel("10")), ("SetFireSpeed 10", () => m.SetFireSpeed(10)),
            ("SetFireDamage 10", () => m.SetFireDamage(10)), ("SetCoinValue 10", () => m.SetCoinValue(10)),
            ("SetCoinValue2 10", () => m.SetCoinValue2(10)), ("SetSecondWeaponParaA 5", () => m.SetSecondWeaponParaA(5)),
            ("SetSecondWeaponParaB 5", () => m.SetSecondWeaponParaB(5)), ("SendGifts", m.SendGifts),
        })
            Btn(d, "Debug" + n.Split(' ')[0], n, a);
    }

    static void BuildPlaying()
    {
        var p = Win<GamePlayingWindow>("GamePlayingWindow");
        var t = p.transform;
        LevelInfo(t, out p.textsLevelInfo, out p.headsLevelInfo);
        p.sliderLevelLeft = Add<Slider>(t, "FruitLeftBar");
        p.textLevelLeft = Label(t, "FruitLeft");
        Counter(t, "LevelCoins", Money.MoneyType.LevelGotMoney);
        p.pauseMask = Add<Image>(t, "PauseMask");
        // The pause mask darkens toward black at 0.6 alpha at most.
        p.pauseMaskMax = new Color(0, 0, 0, 0.6f);
        p.gameInfoText = Label(t, "GameInfo");
        (p.fruitInfoHead, p.fruitInfoDetail) = (Label(t, "FruitInfoHead"), Label(t, "FruitInfoDetail"));
        p.aiPrefab = wingmanPrefab;
        var buffs = Node("Buffs", t).transform;
        // Each field:caption pair gives a hidden row named after the field and a BuffStr set into
        // the field of that name. For example, shield:护盾 makes the row shield and calls Set(p,
        // "shield", …). A name GamePlayingWindow lacks makes GetField return null, and the
        // SetValue call then throws.
        foreach (var b in "fireSpeedAdd:射速提升 virusSlow:水果减速 moneyShot:金币子弹 fireDamageAdd:火力提升 wingman:僚机 virusBig:水果变大 playerSlow:战机减速 virusFast:水果加速 forceHit:强力击退 shield:护盾".Split(' '))
        {
            var kv = b.Split(':');
            var row = Hidden(Node(kv[0], buffs)).transform;
            Label(row, "Buff", kv[1]);
            // Every buff gets the same 10-unit duration and its own Time image.
            Set(p, kv[0], new GamePlayingWindow.BuffStr { buffUI = Add<Image>(row, "Time"), buffDuring = 10 });
        }
        // The play help starts hidden; its button calls the window's close method.
        p.newPlayerHelp = Hidden(Node("PlayHelp", t));
        Label(p.newPlayerHelp.transform, "PlayHelpInfo", "按住屏幕移动战机并射击, 松手时间会变慢");
        Btn(p.newPlayerHelp.transform, "PlayHelpButton", "知道了", p.CloseNewPlayerHelp);
        Btn(t, "GiveUpButton", "放弃", p.ToMenu);
        Btn(t, "TestPassLevelButton", "测试过关", p.TestPassLevel);
    }

    static void BuildFinish()
    {
        var f = Win<GameFinishWindow>("GameFinishWindow");
        var t = f.transform;
        LevelInfo(t, out f.textsLevelInfo, out f.headsLevelInfo);
        f.leftText = Label(t, "FruitLeft");
        f.leftSlider = Add<Slider>(t, "FruitLeftBar");
        f.randomGiftProcessImg = Add<Image>(t, "LuckyProgress");
        // A hidden result panel with a title and Tips on a Text. Pass and Fail are both given the
        // same two tip lists.
        GameObject Result(string name, string title, string[] success, string[] fail)
        {
            var g = Hidden(Node(name, t));
            Label(g.transform, name + "Title", title);
            var tips = Node("Tips", g.transform, typeof(Text), typeof(Tips)).GetComponent<Tips>();
            (tips.success, tips.fail) = (success.ToList(), fail.ToList());
            return g;
        }
        string[] good = { "升级射速可以发射更多子弹", "升级金币价值, 每关收获更多", "副武器等级受主武器等级限制" };
        string[] bad = { "升级火力可以更快击碎水果", "松开手指时间会变慢, 趁机躲避", "拾取护盾可以抵挡一次撞击" };
        var pass = Result("Pass", "过关成功!", good, bad);
        var fail = Result("Fail", "挑战失败", good, bad);
        // Only the fail panel gets AdsNormalUI, flagged to insert on enable.
        fail.AddComponent<AdsNormalUI>().insertOnEnable = true;
        (f.FinObjs, f.FailObjs) = (new[] { pass }, new[] { fail });

        // Every 10 levels: the energy gift, paid by its animation's event through AniEvent.
        var gift = Hidden(Node("EnergyGift", pass.transform, typeof(Animator), typeof(AniEvent)));
        Label(gift.transform, "EnergyGiftInfo", "体力礼包 +20");
        // The config name GotEnergy and the clip event Enter:GotEnergy are paired through
        // AniEvent, so they change together. The event fires at 1 s, the end of the 1-second Got
        // clip.
        var got = new AniEvent.EventStr { name = "GotEnergy", unityEvent = new UnityEvent() };
        got.unityEvent.AddListener(f.GotEnergyFormEvent);
        gift.GetComponent<AniEvent>().eventConfigs = new List<AniEvent.EventStr> { got };
        gift.GetComponent<Animator>().clips.Add(new ClipPlayer.Clip { name = "Got", length = 1, events = { (1f, "Enter:GotEnergy") } });
        f.FinAndEnergyGiftObjs = new[] { gift };

        f.moneyClaimButton = Btn(t, "FinishClaimButton", "领取", null);
        f.moneyClaimButtonText = Label(f.moneyClaimButton.transform, "Coins");
        f.moneyClaimButton3X = AdBtn(t, "FinishClaim3XButton", "3倍领取", null);
        f.moneyClaimButtonText3X = Label(f.moneyClaimButton3X.transform, "Coins");
        f.moneyClaimButtonXX = AdBtn(t, "FinishLuckyButton", "幸运转盘", null);
        // These are the MuteControlActiveState components that AdBtn added to the two ad buttons.
        f.Claim3X = f.moneyClaimButton3X.GetComponent<MuteControlActiveState>();
        f.ClaimXX = f.moneyClaimButtonXX.GetComponent<MuteControlActiveState>();
    }

    /// <summary>
    /// Each item's buy button is built without a caption, so Caption shows only its Price label.
    /// </summary>
    static Transform ShopItem(Transform parent, string name, string title)
    {
        var r = Node(name, parent).transform;
        Label(r, "Title", title);
        Label(r, "RewardText");
        Label(r, "RewardTextEx");
        Label(Btn(r, "Buy" + name, null, null).transform, "Price");
        return r;
    }

    static void BuildShop()
    {
        var s = Win<GameShopWindow>("GameShopWindow");
        var t = s.transform;
        (s.money2ItemPrice, s.money2ItemReward, s.money2ItemRewardEx) = (new[] { 3, 5, 10, 20 }, new[] { 30, 50, 100, 200 }, new[] { 0, 5, 15, 40 });
        // Items and effect positions are the same array, so each row is also where its effect
        // plays.
        s.money2Items = s.money2EffectPos = Enumerable.Range(1, 4).Select(i => ShopItem(t, "Ruby" + i, "钻石")).ToArray();
        (s.VIPDays, s.VIPItemsPrice, s.VIPItemsRewardMoney2, s.VIPItemsRewardEnergy) = (new[] { 3, 7, 30 }, new[] { 3, 7, 30 }, new[] { 5, 8, 10 }, new[] { 30, 40, 50 });
        s.VIPItems = s.VIPEffectPos = new[] { "VIP三日卡", "VIP七日卡", "VIP月卡" }
            .Select((n, i) => ShopItem(t, "VIP" + (i + 1), n + " 每日钻石/体力")).ToArray();
        s.vipLeftText = Label(t, "VIPLeft");
        Btn(t, "ShopBackButton", "返回", s.BackToMenu);
    }

    static MissionItem MissionTemplate(Transform parent, string name)
    {
        // A hidden template row, to be copied per mission; its ad control is the one AdBtn
        // attached.
        var it = Hidden(Node(name, parent)).AddComponent<MissionItem>();
        it.itemIcons = new[] { "CoinIcon", "RubyIcon", "EnergyIcon" }.Select(n => Add<Image>(it.transform, n)).ToArray();
        it.info = Label(it.transform, "Mission");
        it.rewardCountText = Label(it.transform, "Reward");
        it.claim = Btn(it.transform, "ClaimButton", "领取", null);
        it.adsClaim = AdBtn(it.transform, "AdsClaimButton", "看广告领取", null);
        it.adsCntrol = it.adsClaim.GetComponent<MuteControlActiveState>();
        return it;
    }

    static void BuildMissions()
    {
        var w = Win<GameMissionWindow>("GameMissionWindow");
        var t = w.transform;
        var tabs = Add<ToggleGroup>(t, "MissionTabs");
        var dayTab = Tog(tabs.transform, "DailyTab", "每日任务", tabs);
        var allTab = Tog(tabs.transform, "TotalTab", "成就任务", tabs);
        Set(w, "dayRed", Label(dayTab.transform, "Red", "(可领取)").gameObject);
        Set(w, "allRed", Label(allTab.transform, "Red", "(可领取)").gameObject);
        w.day = Add<ScrollRect>(t, "DailyMissions");
        w.all = Add<ScrollRect>(t, "TotalMissions");
        // The total list starts hidden and the daily tab starts on, to match.
        Hidden(w.all.gameObject);
        // isOn is set before the listeners are added, so no listener runs for this initial state.
        dayTab.isOn = true;
        // Each tab drives its own list directly, so switching tabs hides one list and shows the
        // other.
        dayTab.onValueChanged.AddListener(w.day.gameObject.SetActive);
        allTab.onValueChanged.AddListener(w.all.gameObject.SetActive);
        w.dayItem = MissionTemplate(w.day.transform, "DailyItem");
        w.allItem = MissionTemplate(w.all.transform, "TotalItem");
        // A shorthand to build a MissionStr: type, target, reward type, reward amount.
        GameMissionWindow.MissionStr M(MT type, int target, RT reward, int value) =>
            new GameMissionWindow.MissionStr { missionType = type, TargetValue = target, rewardType = reward, rewardValue = value };
        // For example, the first entry sets a DayOnlineTime target of 5 with a reward of 2000
        // coins.
        w.missionConfigDay = new[] { M(MT.DayOnlineTime, 5, RT.Money, 2000), M(MT.DayOnlineTime, 15, RT.Ruby, 3), M(MT.DayOnlineTime, 30, RT.Energy, 10),
            M(MT.DayCostRuby, 5, RT.Energy, 10), M(MT.DayCostRuby, 20, RT.Ruby, 5) };
        w.missionConfigAll = new[] { M(MT.TotalPassLevel, 3, RT.Ruby, 5), M(MT.TotalPassLevel, 10, RT.Ruby, 10), M(MT.TotalPassLevel, 30, RT.Ruby, 20),
            M(MT.DevFireSpeedCount, 5, RT.Money, 5000), M(MT.DevFireSpeedCount, 15, RT.Ruby, 10),
            M(MT.DevFireDamageCount, 5, RT.Money, 5000), M(MT.DevFireDamageCount, 15, RT.Ruby, 10) };
        Btn(t, "MissionCloseButton", "关闭", w.Close);
    }

    static void BuildLogin()
    {
        var l = Win<GameLoginWindow>("GameLoginWindow");
        // Day i+1 takes coins[i] and rubies[i]; day 7, for example, gives 5000 coins and 20
        // rubies.
        int[] coins = { 500, 800, 1000, 1500, 2000, 2500, 5000 }, rubies = { 0, 0, 5, 0, 10, 0, 20 };
        l.loginReward2s = coins.Select((c, i) => new GameLoginWindow.LoginReward2 { rewardMoneyCount = c, rewardMoney2 = rubies[i] }).ToArray();
        var days = Enumerable.Range(1, 7).Select(i => Node("Day" + i, l.transform).transform).ToArray();
        l.showMoneyInfoTexts = days.Select(d => Label(d, d.name + "Coins")).ToArray();
        // Each ruby label sits under its own Ruby node inside the day, next to that day's coin
        // label.
        l.showMoney2InfoTexts = days.Select(d => Label(Node("Ruby", d).transform, d.name + "Rubies")).ToArray();
        Btn(l.transform, "LoginClaimButton", "领取", l.Claim);
        Btn(l.transform, "LoginCloseButton", "关闭", l.Close);
    }

    static void Money2Window<T>(string name, bool toMoney, string title) where T : GameMoney2Window<T>
    {
        // The name prefixes every child, so the two exchange windows' buttons (ToMoneyAdd,
        // ToEnergyAdd…) can be told apart.
        var w = Win<T>("GameMoney2Window" + name);
        var t = w.transform;
        Label(t, name + "Title", title);
        w.transMoneyElseEnergy = toMoney;
        w.slider = Add<Slider>(t, name + "Slider");
        (w.slider.wholeNumbers, w.slider.maxValue, w.slider.minValue) = (true, 50, 1);
        w.textCostSingle = Label(t, name + "Rubies");
        w.textGot = Label(t, name + "Got");
        Btn(t, name + "Reduce", "-", w.Reduce);
        Btn(t, name + "Add", "+", w.Add);
        // Yes has no caption; its Text child is added next, as textCost.
        w.yes = Btn(t, name + "Yes", null, null);
        w.textCost = Label(w.yes.transform, "Text");
        Btn(t, name + "Close", "关闭", w.Close);
    }

    static void BuildPopups()
    {
        var r = Win<GameReliveWindow>("GameReliveWindow");
        Label(r.transform, "ReliveInfo", "是否复活继续挑战?");
        r.reliveButton = AdBtn(r.transform, "ReliveAdButton", "看广告复活", null);
        r.reliveButtonRuby = Btn(r.transform, "ReliveRubyButton", "3钻石复活", null);
        // The relive countdown is an Image under the window, next to the two relive buttons.
        r.reliveCountDownImg = Add<Image>(r.transform, "ReliveCountDown");

        var g = Win<GameRandomGiftWindow>("GameRandomGiftWindow");
        Label(g.transform, "LuckyTitle", "幸运转盘");
        var wheel = Node("GiftRoot", g.transform, typeof(Animator), typeof(GiftRoot));
        g.ani2 = wheel.GetComponent<Animator>();
        // Idle loops. Process lasts 3 s and fires SendGiftOnAniEnd at its end.
        g.ani2.clips.Add(new ClipPlayer.Clip { name = "Idle", loop = true });
        g.ani2.clips.Add(new ClipPlayer.Clip { name = "Process", length = 3, events = { (3f, "SendGiftOnAniEnd") } });
        // Six gift slots are built under the wheel, but only the first is kept in select.
        g.select = Enumerable.Range(1, 6).Select(i => Node("Gift" + i, wheel.transform, typeof(Text), typeof(GiftInfo)).GetComponent<GiftInfo>()).ToArray()[0];

        Money2Window<GameMoney2WindowToMoney>("ToMoney", true, "钻石兑换金币");
        Money2Window<GameMoney2WindowToEnergy>("ToEnergy", false, "钻石兑换体力");

        var b = Win<GameBuyMoney2Window>("GameBuyMoney2Window");
        Label(b.transform, "BuyMoney2Info", "观看广告免费获得5钻石");
        AdBtn(b.transform, "BuyMoney2AdButton", "看广告", b.AdsToMoney2);
        Btn(b.transform, "BuyMoney2CloseButton", "关闭", b.Close);

        var a = Win<GameAdsClaimWindow>("GameAdsClaimWindow");
        Label(a.transform, "OfflineTitle", "离线收益");
        // coinText is a private serialized field, so it is set by reflection.
        Set(a, "coinText", Label(a.transform, "OfflineCoins"));
        a.claimButton = Btn(a.transform, "OfflineClaimButton", "领取", null);
        a.claimButton3X = AdBtn(a.transform, "OfflineClaim3XButton", "3倍领取", null);

        var v = Win<GameVIPGiftWindow>("GameVIPGiftWindow");
        Label(v.transform, "VIPTitle", "VIP每日礼包");
        (v.RubyText, v.EnergyText, v.vipLeftText) = (Label(v.transform, "VIPRubies"), Label(v.transform, "VIPEnergy"), Label(v.transform, "VIPLeft"));
        // The VIP claim button has no caption; its Text child is added next, as ClaimText.
        v.ClaimButton = Btn(v.transform, "VIPClaimButton", null, null);
        v.ClaimText = Label(v.ClaimButton.transform, "Text");
        Btn(v.transform, "VIPCloseButton", "关闭", v.Close);

        var dg = Win<GameDayGiftWindow>("GameDayGiftWindow");
        Label(dg.transform, "DayGiftTitle", "超值礼包");
        (dg.rubyText, dg.moneyText) = (Label(dg.transform, "DayGiftRubies"), Label(dg.transform, "DayGiftCoins"));
        Btn(dg.transform, "DayGiftBuyButton", "¥1 购买", dg.Buy);
        Btn(dg.transform, "DayGiftCloseButton", "关闭", dg.Close);

        var s = Win<GameSettingWindow>("GameSettingWindow");
        // The setting toggles have no group, so sound and vibration switch on and off
        // independently.
        s.voice = Tog(s.transform, "VoiceToggle", "音效");
        s.shock = Tog(s.transform, "ShakeToggle", "震动");
        Btn(s.transform, "SettingAgreementButton", "用户协议", s.yhxy);
        Btn(s.transform, "SettingPrivacyButton", "隐私政策", s.yszc);
        Btn(s.transform, "SettingCloseButton", "关闭", s.Close);

        var mk = Win<GameMarkWindow>("GameMarkWindow");
        Label(mk.transform, "MarkInfo", "喜欢这个游戏吗? 给个好评送5钻石");
        Btn(mk.transform, "MarkButton", "去评分", mk.Mark);
        Btn(mk.transform, "MarkLaterButton", "以后再说", mk.Later);

        var fi = Win<GameFruitInfoWindow>("GameFruitInfoWindow");
        (fi.head, fi.info, fi.countDown) = (Label(fi.transform, "FruitName"), Label(fi.transform, "FruitSkill"), Label(fi.transform, "FruitInfoCountDown"));
        fi.img = Add<Image>(fi.transform, "FruitImage");
        // The lambda looks up GamePlayingWindow.Instance only when clicked.
        Btn(fi.transform, "FruitInfoOkButton", "知道了", () => GamePlayingWindow.Instance.CloseFruitInfo());
    }
}
