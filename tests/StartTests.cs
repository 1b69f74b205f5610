/*
 * Checks the first screens: the menu built from a given save, with time away turned into energy
 * and a coin amount, and the consent screen that blocks the game until its toggle is set. Both
 * tests start through Scene.Build or StartGame, then read the Screen text, the logs and
 * PlayerPrefs.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>The start and its menu, the first-start consent.</summary>
public class StartTests : GameTest
{
    [Fact]
    public void MenuShowsTheSaveWithOfflineCoinsAndRefilledEnergy()
    {
        // Ten minutes offline and sixty seconds since the last coin claim; the menu then shows
        // energy 22, up from 12, and a timed coin value of 12.
        StartGame("{\"money\":1500,\"money2\":7,\"energy\":12,\"curLevel\":4,\"dLv_fireSpeed\":3,\"dLv_fireDamage\":1,\"dLv_coinValue\":1,\"dLv_coinValue2\":1," +
            "\"lastOnlineTime\":\"" + DateTime.Now.AddMinutes(-10) + "\",\"lastClaimTimeMoney\":\"" + DateTime.Now.AddSeconds(-60) + "\"}");
        var screen = Screen();

        Assert.Contains("[GameMenuWindow]", screen);
        Assert.Contains("LevelPrev: 3", screen);
        Assert.Contains("LevelCur: 4", screen);
        Assert.Contains("LevelNext: 5", screen);
        // 1500 coins are shown in thousands as 1.5K.
        Assert.Contains("Coins: 1.5K", screen);
        Assert.Contains("Rubies: 7", screen);
        Assert.Contains("Energy: 22", screen);
        Assert.Contains("射速(Lv3)", screen);
        Assert.Contains("伤害(Lv1)", screen);
        Assert.Contains("TimeMoneyValue: 12", screen);
        Assert.DoesNotContain("[FirstStart]", screen);
        NoErrors();
    }

    [Fact]
    public void ConsentIsNeededBeforeTheGame()
    {
        Scene.Build();
        Engine.Run(1);
        Assert.Contains("[FirstStart]", Screen());

        // Starting without consent only shows a toast, and the game stays on the consent screen.
        Do("click", "StartButton");
        Assert.Contains("[TJApp] Toast: 需要先同意用户协议和隐私政策", logs);
        Assert.Contains("[FirstStart]", Screen());

        Do("click", "AgreementButton");
        Do("click", "PrivacyButton");
        Assert.Contains("[TJApp] open the user agreement page", logs);
        Assert.Contains("[TJApp] open the privacy policy page", logs);

        Do("click", "ConsentToggle");
        Do("click", "StartButton");
        Assert.DoesNotContain("[FirstStart]", Screen());
        // Consent writes FirstStart as 1, which a later start reads.
        Assert.Equal(1, PlayerPrefs.GetInt("FirstStart"));
        NoErrors();
    }
}
