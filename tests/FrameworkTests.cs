using System;
using UnityEngine;
using Xunit;

/// <summary>Job 17 and the framework every job runs on: the save, the game manager's start, coroutines, Instantiate.</summary>
public class FrameworkTests : GameTest
{
    [Fact]
    public void SaveComesBackWholeThroughLoad()
    {
        var sd = new SaveData2 { curLevel = 7, dLv_fireSpeed = 3, dlv_secondWeaponPara = new() };
        sd.Money = 1234;
        sd.dlv_secondWeaponPara.Add(new SaveData2.secondWeaponParaStr { weaponName = "Laser", paraLvA = 2, paraLvB = 4 });
        sd.Save();
        Engine.Clear();

        var loaded = new SaveData2();
        loaded.Load();
        Assert.Equal(1234, loaded.Money);
        Assert.Equal(7, loaded.curLevel);
        Assert.Equal(3, loaded.dLv_fireSpeed);
        Assert.Equal(("Laser", 2, 4), (loaded.dlv_secondWeaponPara[0].weaponName, loaded.dlv_secondWeaponPara[0].paraLvA, loaded.dlv_secondWeaponPara[0].paraLvB));
    }

    [Fact]
    public void GameManagerLoadsTheSaveAndCountsTheLoginDay()
    {
        PlayerPrefs.SetInt("FirstStart", 1);
        PlayerPrefs.SetString("SaveData", "{\"money\":500,\"curLevel\":3,\"dLv_fireSpeed\":1,\"dLv_fireDamage\":1,\"dLv_coinValue\":1,\"dLv_coinValue2\":1," +
            "\"ContiueLoginDay\":2,\"lastLoginTime\":\"" + DateTime.Now.AddDays(-1).ToString() + "\"}");
        Scene.Build();
        int? change = null;
        GameManager.Instance.LoginTriggered += c => change = c;
        Engine.Frame();

        Assert.Equal(1, change);
        Assert.Equal(3, Save.ContiueLoginDay);
        Assert.Equal(500, Save.Money);
        Assert.Equal(3, Save.curLevel);
        Engine.Frame();
        Assert.Equal(3, Save.ContiueLoginDay);
        NoErrors();
    }

    [Fact]
    public void WaitForSecondsResumesAfterTheSimulatedTime()
    {
        var area = new GameObject("area").AddComponent<Collision_Area>();
        area.stillTime = 0.5f;
        Engine.Run(0.4f);
        Assert.True(area);
        Engine.Run(0.2f);
        Assert.False(area);
        NoErrors();
    }

    [Fact]
    public void InstantiatedFruitPointsInsideItsClone()
    {
        StartGame();
        var prefab = Resources.Load<VirusCommon>("Virus/Virus");
        var clone = UnityEngine.Object.Instantiate(prefab);

        Assert.NotSame(prefab.SizeLevelNode, clone.SizeLevelNode);
        Assert.Same(clone.transform, clone.SizeLevelNode.root);
        Assert.Same(clone.transform, clone.textHP.transform.root);
    }
}
