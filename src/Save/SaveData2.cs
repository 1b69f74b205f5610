/*
 * Persistent player data that extends GameD.SaveData with upgrade levels, secondary weapon
 * settings, current level, difficulty offset, VIP days, daily counters and claimed rewards.
 * Upgrade levels serve as 1-based indexes into GameConfig arrays, so GameBegin needs dLv_coinValue
 * of at least 1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
[Serializable]
public class SaveData2 : GameD.SaveData
{
    public int dLv_coinValue;
    public int dLv_coinValue2;
    public int dLv_fireDamage;
    public int dLv_fireSpeed;
    [System.Serializable]
    public class secondWeaponParaStr
    {
        public string weaponName;
        public int paraLvA = 1;
        public int paraLvB = 1;
    }
    [Header("副武器")]
    public List<secondWeaponParaStr> dlv_secondWeaponPara;

    public string curSelectWeapon2;
    

    [SerializeField]
    float hardLvOffsetHP = 1;

    /// <summary>
    /// The setter clamps to GameConfig.HardLevelOffset_Range, so with the default (0.8, 2) an
    /// assignment of 2.3 stores 2 and 0.5 stores 0.8.
    /// </summary>
    public float HardLvOffsetHP
    {
        get => hardLvOffsetHP;
        set
        {
            var range = SingletonConfigInResource<GameConfig>.Instance.HardLevelOffset_Range;
            hardLvOffsetHP = Mathf.Clamp(value, range.x, range.y);
        }
    }

    public int curLevel = 1;

    public string lastClaimTimeMoney;



    public int VIPEndDay;

    public int VIPLeftDay
    {
        get
        {
            // Counted by day-of-year with no year stored, so the result turns negative once the
            // end day has passed.
            return VIPEndDay - DateTime.Now.DayOfYear;
        }
    }
    public int curVIPTypeIndex;

    public int VIPClaimLastDay;

    public int dayOnlineTime;

    public int dayCostRuby;

    /// <summary>
    /// 每天任务奖励领取
    /// </summary>
    public List<string> claimFinMissionDay;
    /// <summary>
    /// 7天任务奖励领取
    /// </summary>
    public List<string> claimFinMissionAll;

    public List<string> priceGiftHas;

    /// <summary>
    /// Adds the name at most once, then saves whether or not anything was added.
    /// </summary>
    public void PriceGiftHasAndSave(string name)
    {
        if (!priceGiftHas.Contains(name))
            priceGiftHas.Add(name);
        Save();
    }
}
