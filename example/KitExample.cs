// The library parts that the game's scene doesn't use, run once (`dotnet run --project example -- kit`): a People chain
// started by its trigger, and a KitBehaviour whose one-time init calls the ReYun analytics wrapper.
using System.Collections.Generic;
using System.Linq;
using People;
using UnityEngine;
using VELMENEX.DevKit;

public static class KitExample
{
    class Analytics : KBI<Analytics>
    {
        public override void OnInit()
        {
            Debug.Log("Analytics.OnInit");
            ReYun.Startup(null);
        }
    }

    public static void Run()
    {
        var lamp = new GameObject("Lamp");
        var spark = new GameObject("Spark");
        spark.SetActive(false);

        // Start → debug line → wait 1 s → lamp off → a spark made → debug line → wait 1 s → the chain's object destroyed.
        var chain = new GameObject("Chain");
        chain.SetActive(false);
        chain.AddComponent<People_T_Start>();
        Scene.Set(chain.AddComponent<PeopleDebug>(), "info", "链: 开始");
        chain.AddComponent<PeopleDelay>().randomRange = Vector2.one;
        chain.AddComponent<PeopleGameObject>().targets = new List<GameObject> { lamp };
        var make = chain.AddComponent<PeopleInstantiate>();
        (make.prefabs, make.active) = (new[] { spark }, true);
        Scene.Set(chain.AddComponent<PeopleDebug>(), "info", "链: 关灯, 复制火花");
        chain.AddComponent<PeopleDelay>().randomRange = Vector2.one;
        chain.AddComponent<PeopleDestroy>();
        chain.SetActive(true);

        var kit = new GameObject("Kit").AddComponent<Analytics>();
        kit.DoInit();
        kit.DoInit();

        var seen = "";
        for (int i = 0; i < 3 / Engine.Step; i++)
        {
            Engine.Frame();
            var now = $"灯 {(lamp.activeSelf ? "开" : "关")}, 火花复制 {Object.FindObjectsOfType<Transform>().Count(t => t.name == "Spark(Clone)")} 个, 链 {(chain ? "在" : "已销毁")}";
            if (now != seen) Debug.Log($"{Time.time:0.00}s: " + (seen = now));
        }
    }
}
