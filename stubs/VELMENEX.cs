// Stand-in for the publisher's SDK (VELMENEX: TJGsa, TJAds, TJIap, TJApp, TJCfg, RateApp, ChannelPromo3, TJReYunAPI):
// analytics and pages only log; the online config arrives a second after the start; rewarded ads succeed (a test may make them fail); purchases are refused unless a test grants one.
using System;
using System.Collections.Generic;
using UnityEngine;
using VELMENEX.DevKit;
using EventType = VELMENEX.DevKit.EventType;

namespace VELMENEX.DevKit
{
    public enum EventType { 发放奖励, 不发奖励, 没有广告, 关闭, 结束 }

    public class EventCallbacks
    {
        readonly Dictionary<EventType, Delegate> map = new Dictionary<EventType, Delegate>();
        public void Add(EventType type, Action callback) => map[type] = callback;
        public void Add(EventType type, Action<List<IAP.Param>> callback) => map[type] = callback;
        internal void Call(EventType type) => (map.GetValueOrDefault(type) as Action)?.Invoke();
        internal void Call(EventType type, List<IAP.Param> list) => (map.GetValueOrDefault(type) as Action<List<IAP.Param>>)?.Invoke(list);
    }
}

namespace VELMENEX
{
    public static class TJGsa
    {
        public class Param
        {
            public string id;
            public Dictionary<string, string> dic = new Dictionary<string, string>();
            public int amount, source;
            public float price, coin;
        }

        public static void Event(string id) => Event(new Param { id = id });
        public static void Event(Param param) => Log("Event", param);
        public static void LevelStart(Param param) => Log("LevelStart", param);
        public static void LevelFinish(Param param) => Log("LevelFinish", param);
        public static void LevelFail(Param param) => Log("LevelFail", param);
        public static void Use(Param param) => Log("Use", param);
        public static void Bonus(Param param) => Log("Bonus", param);

        static void Log(string kind, Param p)
        {
            var line = "[TJGsa] " + kind + (p.id != null ? " " + p.id : "");
            foreach (var kv in p.dic) line += $" {kv.Key}={kv.Value}";
            if (p.amount != 0) line += " amount=" + p.amount;
            if (p.price != 0) line += " price=" + p.price;
            if (p.source != 0) line += " source=" + p.source;
            if (p.coin != 0) line += " coin=" + p.coin;
            Debug.Log(line);
        }
    }

    public static class TJAds
    {
        public enum Place { HOMEPAGE_BANNER }

        public class Param
        {
            public EventCallbacks cbi = new EventCallbacks();
            public bool extraAd;
            public Place place;
        }

        // Test switch: while true, every rewarded ad reports 没有广告 (reset by Engine.Clear).
        public static bool testFail;
        static TJAds() => Engine.Cleared += () => testFail = false;

        public static void ShowReward(Param param)
        {
            if (testFail)
            {
                Debug.Log("[TJAds] ShowReward: no ad");
                param.cbi.Call(EventType.没有广告);
                return;
            }
            Debug.Log("[TJAds] ShowReward: ad watched");
            param.cbi.Call(EventType.发放奖励);
            param.cbi.Call(EventType.关闭);
        }

        public static void ShowNormal() => Debug.Log("[TJAds] ShowNormal (interstitial)");
        public static void ShowBanner(Param param) => Debug.Log("[TJAds] ShowBanner " + param.place);
        public static void RemoveBanner() => Debug.Log("[TJAds] RemoveBanner");
    }

    public static class TJIap
    {
        public class Param : IAP.Param { }

        // Test switch: the next purchase (only) is paid; set by a test's own call, nothing else.
        public static bool testGrantNext;
        static TJIap() => Engine.Cleared += () => testGrantNext = false;

        public static void Purchase(Param param)
        {
            var paid = testGrantNext;
            testGrantNext = false;
            Debug.Log($"[TJIap] Purchase {param.product.id} ¥{param.product.price}: " + (paid ? "paid (test)" : "not paid"));
            param.cbi.Call(paid ? EventType.发放奖励 : EventType.不发奖励);
        }
    }

    public static class TJApp
    {
        public static void ShowToast(string text) => Debug.Log("[TJApp] Toast: " + text);
        public static void Quit() => Debug.Log("[TJApp] Quit");
    }

    // Online config: it arrives once, a second after the start; a callback registered after that runs at once.
    public static class TJCfg
    {
        static Action waiting;
        static bool arrived;
        static TJCfg()
        {
            Engine.Cleared += () => (waiting, arrived) = (null, false);
            Engine.AfterUpdate += () => { if (!arrived && Time.unscaledTime >= 1) DeliverData(); };
        }

        public static void WaitForData(Action onData)
        {
            if (arrived) onData();
            else waiting += onData;
        }

        static void DeliverData()
        {
            Debug.Log("[TJCfg] data arrived");
            arrived = true;
            var callbacks = waiting;
            waiting = null;
            callbacks?.Invoke();
        }
    }

    public static class RateApp
    {
        public static void RateGame() => Debug.Log("[RateApp] open the store's rating page");
    }

    public class ChannelPromo3 : MonoBehaviour
    {
        public void HideBoard() => Debug.Log("[ChannelPromo3] HideBoard");
    }
}

namespace VELMENEX.APP
{
    public static class Api
    {
        public static void UserAgreement() => Debug.Log("[TJApp] open the user agreement page");
        public static void PrivacyPolicy() => Debug.Log("[TJApp] open the privacy policy page");
    }
}

namespace VELMENEX.IAP
{
    public class Product
    {
        public string id, name, description;
        public float price;
    }

    public class Param
    {
        public Product product = new Product();
        public EventCallbacks cbi = new EventCallbacks();
    }

    public static class Api
    {
        public static void QueryAll(Param param)
        {
            Debug.Log("[TJIap] QueryAll: nothing to restore");
            param.cbi.Call(EventType.结束, new List<Param>());
        }

        public static void Consume(Param param) => Debug.Log("[TJIap] Consume " + param.product.id);
    }
}

namespace VELMENEX.ReYun
{
    public static class TJReYunAPI
    {
        public static bool log;
        public static void Install(params string[] args) => Log(nameof(Install), args);
        public static void Startup(params string[] args) => Log(nameof(Startup), args);
        public static void Register(params string[] args) => Log(nameof(Register), args);
        public static void Loggedin(params string[] args) => Log(nameof(Loggedin), args);
        public static void Payment(params string[] args) => Log(nameof(Payment), args);
        public static void Economy(params string[] args) => Log(nameof(Economy), args);
        public static void Quest(params string[] args) => Log(nameof(Quest), args);
        public static void Event(params string[] args) => Log(nameof(Event), args);
        public static void Heartbeat(params string[] args) => Log(nameof(Heartbeat), args);
        static void Log(string what, string[] args) => Debug.Log("[TJReYunAPI] " + what + " " + string.Join(", ", args));
    }
}
